/*
 * The start: the game as Program creates it shows the background under the main menu.
 */
using System.Collections.Generic;
using System.Linq;
using AvatarRagdollsEngine;
using Microsoft.Xna.Framework;
using Xunit;

namespace AvatarRagdolls.Tests
{
    public class StartTests
    {
        [Fact]
        public void GameStartsOnBackgroundAndMainMenu() => GameProcess.Play("StartTests.StartScript");

        static IEnumerable<object> StartScript(GameDriver d)
        {
            // After a wait of 10, the stack holds the background under the main menu. The entry
            // order checked here is the index order the other tests pass to Choose, from 0 for
            // Play Game to 5 for Exit.
            yield return 10;
            GameScreen[] screens = d.Screens;
            Assert.Equal(2, screens.Length);
            Assert.IsType<BackgroundScreen>(screens[0]);
            MainMenuScreen menu = Assert.IsType<MainMenuScreen>(screens[1]);
            Assert.Equal(PlayerIndex.One, menu.ControllingPlayer);
            Assert.Equal(new[] { "Play Game", "Scores", "Credits", "How To Play", "Tell a Friend", "Exit" },
                         GameDriver.Field<List<MenuEntry>>(menu, "menuEntries").Select(e => e.Text));
        }
    }
}
