/*
 * The screen system through the main menu, message boxes and the pause menu.
 */
using System.Collections.Generic;
using System.Linq;
using AvatarRagdollsEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Particle3DSample;
using Xunit;

namespace AvatarRagdolls.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void CreditsShowsTheCreditsBox() => GameProcess.Play("ScreenTests.Credits");

        static IEnumerable<object> Credits(GameDriver d)
        {
            // Entry 2 is Credits, shown as a message box that B closes.
            yield return d.Choose(2);
            MessageBoxScreen box = Assert.IsType<MessageBoxScreen>(d.Screens.Last());
            Assert.Contains("CODE AND IDEATION", GameDriver.Field<string>(box, "message"));
            yield return d.Tap(Buttons.B);
            yield return d.Until(() => d.Screen<MessageBoxScreen>() == null, "the box to close");
        }

        [Fact]
        public void HowToPlayShowsTheControls() => GameProcess.Play("ScreenTests.HowToPlay");

        static IEnumerable<object> HowToPlay(GameDriver d)
        {
            // Entry 3 shows the instructions as a popup box that A closes.
            yield return d.Choose(3);
            InstructionsBoxScreen box = Assert.IsType<InstructionsBoxScreen>(d.Screens.Last());
            Assert.True(box.IsPopup);
            Assert.Contains("Left stick", GameDriver.Field<string>(box, "message"));
            yield return d.Tap(Buttons.A);
            yield return d.Until(() => d.Screen<InstructionsBoxScreen>() == null, "the box to close");
        }

        [Fact]
        public void ExitAcceptedEndsTheGame() => GameProcess.Play("ScreenTests.ExitAccepted");

        static IEnumerable<object> ExitAccepted(GameDriver d)
        {
            // With trial off, Exit asks a plain confirmation, and accepting it must end the
            // process before the wait of 30 returns.
            Guide.SimulateTrialMode = false;
            yield return d.Choose(5);
            Assert.Contains("Are you sure you want to exit", GameDriver.Field<string>(d.Screens.Last(), "message"));
            d.ExitExpected = true;
            yield return d.Tap(Buttons.A);
            yield return 30;
            Assert.Fail("the game is still running");
        }

        [Fact]
        public void MessageBoxCancelFiresCancelledAndCloses() => GameProcess.Play("ScreenTests.MessageBoxCancel");

        static IEnumerable<object> MessageBoxCancel(GameDriver d)
        {
            // The box is added straight to the screen manager for pad One. B must raise Cancelled
            // with that pad, leave Accepted unraised and remove the box.
            MessageBoxScreen box = new MessageBoxScreen("Sure?");
            PlayerIndex? cancelledBy = null;
            bool accepted = false;
            box.Cancelled += (s, e) => cancelledBy = e.PlayerIndex;
            box.Accepted += (s, e) => accepted = true;
            d.ScreenManager.AddScreen(box, PlayerIndex.One);
            yield return d.Tap(Buttons.B);
            Assert.Equal(PlayerIndex.One, cancelledBy);
            Assert.False(accepted);
            yield return d.Until(() => !d.Screens.Contains(box), "the box to close");
        }

        [Fact]
        public void PauseFreezesTheGameAndResumeReturnsToIt() => GameProcess.Play("ScreenTests.PauseResume");

        static IEnumerable<object> PauseResume(GameDriver d)
        {
            yield return d.StartGame();
            GameplayScreen game = d.Screen<GameplayScreen>();
            yield return d.Tap(Buttons.Start);
            Assert.IsType<PauseMenuScreen>(d.Screens.Last());
            // While paused, the water level must not change over the wait of 30. Entry 0 resumes
            // the game, and after resuming the water level rises again.
            float water = GameDriver.Field<float>(game, "waterLevel");
            yield return 30;
            Assert.Equal(water, GameDriver.Field<float>(game, "waterLevel"));
            yield return d.Choose(0);
            yield return d.Until(() => d.Screens.Last() == game, "the game to come back");
            yield return 10;
            Assert.True(game.IsActive);
            Assert.True(GameDriver.Field<float>(game, "waterLevel") > water);

            // Losing the controlling pad pauses the game too.
            d.Pads[0].Detach();
            yield return d.Until(() => d.Screens.Last() is PauseMenuScreen, "the pause menu");
        }

        [Fact]
        public void PauseQuitReturnsToTheMainMenu() => GameProcess.Play("ScreenTests.PauseQuit");

        static IEnumerable<object> PauseQuit(GameDriver d)
        {
            yield return d.StartGame();
            // Back also opens the pause menu. Its entry 1 asks for confirmation, and accepting
            // leaves only the background and the main menu, with the menu track playing.
            yield return d.Tap(Buttons.Back);
            yield return d.Choose(1);
            Assert.IsType<MessageBoxScreen>(d.Screens.Last());
            yield return d.Tap(Buttons.A);
            yield return d.Until(() => d.Screens.Length == 2 && d.Screens[1] is MainMenuScreen, "the main menu");
            Assert.IsType<BackgroundScreen>(d.Screens[0]);
            Assert.Equal(PlayerIndex.One, d.Screens[1].ControllingPlayer);
            Assert.Equal("MenuTrack", AudioManager.CurrentTrack);
        }
    
        [Fact]
        public void GameOverRestartSavesAndStartsANewGame() => GameProcess.Play("ScreenTests.GameOverRestart");

        static IEnumerable<object> GameOverRestart(GameDriver d)
        {
            yield return d.StartGame();
            GameplayScreen first = d.Screen<GameplayScreen>();
            // Forcing game over, then choosing entry 0, records one score at once and starts a new
            // GameplayScreen. The wait allows up to 1200 for it to be active and different from
            // the first.
            GameDriver.SetField(first, "waterLevel", 100f);
            yield return d.Until(() => d.Screens.Last() is GameOverScreen, "the game over screen", 400);
            yield return d.Choose(0);
            Assert.Equal(1, GameStateManagementGame.mScores.getFullListSize(0));
            yield return d.Until(() => d.Screens.Last() is GameplayScreen { ScreenState: ScreenState.Active } next && next != first, "a new game", 1200);
            Assert.Single(d.Screens);
            Assert.True(localPlayers._isActive[0]);
            // The first game's particle systems left with it.
            Assert.Equal(5, d.Game.Components.OfType<ParticleSystem>().Count());
        }
    }
}
