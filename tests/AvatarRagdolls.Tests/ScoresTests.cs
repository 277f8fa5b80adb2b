/*
 * High scores: saved after a game, loaded by the next run, shown a page at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AvatarRagdollsEngine;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SpynDoctor;
using Xunit;

namespace AvatarRagdolls.Tests
{
    public class ScoresTests
    {
        [Fact]
        public void FinishedGameIsSavedAndShownFirstByTheNextRun()
        {
            // Both runs use one temporary data folder, so the second process loads the scores file
            // that the first one wrote.
            string dataFolder = Directory.CreateTempSubdirectory("ragdolls").FullName;
            GameProcess.Play("ScoresTests.FinishAndQuit", dataFolder);
            GameProcess.Play("ScoresTests.ShowSavedScore", dataFolder);
        }

        static IEnumerable<object> FinishAndQuit(GameDriver d)
        {
            // The folder is new, so no scores file exists before the first game ends.
            Assert.False(File.Exists(GameStateManagementGame.ScoresFilePath));
            yield return d.StartGame();
            GameplayScreen g = d.Screen<GameplayScreen>();
            // Forcing the water level to 100 brings on game over quickly; the script waits for it
            // with a limit of 400.
            GameDriver.SetField(g, "waterLevel", 100f);
            yield return d.Until(() => d.Screens.Last() is GameOverScreen, "the game over screen", 400);
            // Scores are kept as whole tenths: a score of 12.34 gives (int)123.4, which is 123.
            int tenths = (int)(localPlayers._score[0] * 10);
            Assert.True(tenths > 0);
            // Choosing entry 1 on the game over screen and confirming with A leads back to the
            // main menu. By then the score has been added to list 0 and the file has been written.
            yield return d.Choose(1);
            yield return d.Tap(Buttons.A);
            yield return d.Until(() => d.Screen<MainMenuScreen>() != null, "the main menu");
            TopScoreEntry[] page = new TopScoreEntry[1];
            GameStateManagementGame.mScores.fillPageFromFullList(0, 0, page);
            Assert.Equal(tenths, page[0].Score);
            Assert.Equal(1, GameStateManagementGame.mScores.getFullListSize(0));
            Assert.True(File.Exists(GameStateManagementGame.ScoresFilePath));
        }

        static IEnumerable<object> ShowSavedScore(GameDriver d)
        {
            // With trial off, Scores opens the scores screen directly instead of the upgrade box.
            Guide.SimulateTrialMode = false;
            yield return d.Choose(1);
            ScoresScreen scores = Assert.IsType<ScoresScreen>(d.Screens.Last());
            TopScoreEntry first = GameDriver.Field<TopScoreEntry[]>(scores, "page")[0];
            // The saved entry is ranked 1 and carries the system user name as its gamertag, the
            // same name the host gamer has.
            Assert.Equal(Environment.UserName, first.Gamertag);
            Assert.Equal(1, first.RankAtLastPageFill);
            Assert.True(first.Score > 0);
            Assert.Equal(Environment.UserName, OnlineDataSyncManager.HOSTGAMER.Gamertag);
        }

        [Fact]
        public void ScoresScreenPagesAndStopsAtTheEnds() => GameProcess.Play("ScoresTests.Pages");

        static IEnumerable<object> Pages(GameDriver d)
        {
            Guide.SimulateTrialMode = false;

            // No scores yet.
            yield return d.Choose(1);
            ScoresScreen scores = Assert.IsType<ScoresScreen>(d.Screens.Last());
            yield return 10;
            // Before any entry exists, every slot of the displayed page is null.
            Assert.All(GameDriver.Field<TopScoreEntry[]>(scores, "page"), Assert.Null);
            yield return d.Tap(Buttons.B);
            yield return d.Until(() => d.Screens.Last() is MainMenuScreen, "the menu");

            // Forty-five entries get scores 1 to 45. A then reopens Scores, because the menu is
            // still on entry 1.
            for (int i = 1; i <= 45; i++)
                GameStateManagementGame.mScores.addEntry(0, new TopScoreEntry("gamer" + i, i));
            yield return d.Tap(Buttons.A);
            scores = Assert.IsType<ScoresScreen>(d.Screens.Last());
            yield return 2;
            // The third page starting at rank 41 means 20 entries per page, so 45 entries make 3
            // pages: ranks 1–20, 21–40 and 41–45.
            Assert.Equal(3, GameDriver.Field<int>(scores, "totalpages"));
            for (int i = 0; i < 3; i++)
                yield return d.Tap(Buttons.DPadDown);
            // Three taps down from page 0 end on page 2, so paging stops at the last page instead
            // of wrapping.
            Assert.Equal(2, GameDriver.Field<int>(scores, "pageIndex"));
            TopScoreEntry[] page = GameDriver.Field<TopScoreEntry[]>(scores, "page");
            // Rank 41 holds score 5, so ranking runs from the highest score down. The last page
            // holds only 5 entries, so slot 5 is empty.
            Assert.Equal(41, page[0].RankAtLastPageFill);
            Assert.Equal(5, page[0].Score);
            Assert.Null(page[5]);
            yield return d.Tap(Buttons.DPadUp);
            Assert.Equal(1, GameDriver.Field<int>(scores, "pageIndex"));
        }
    }
}
