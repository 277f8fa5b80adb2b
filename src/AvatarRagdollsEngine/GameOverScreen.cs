/*
 * Offers restart or quit after a game ends. Both paths call saveNow before changing screens.
 * Restart marks the selecting player active and loads a fresh gameplay screen. Quit first asks for
 * confirmation, then loads the background and main menu.
 */
using Microsoft.Xna.Framework;

namespace AvatarRagdollsEngine
{
    /// <summary>
    /// The game over screen lets the player restart the game or quit
    /// back to the main menu.
    /// </summary>
    internal class GameOverScreen : MenuScreen
    {
        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public GameOverScreen():base ("GAME OVER")
        {
            MenuEntry restartEntry = new MenuEntry("Restart Game");
            MenuEntry quitEntry = new MenuEntry("Quit Game");

            restartEntry.Selected += OnRestart;
            quitEntry.Selected += QuitGameMenuEntrySelected;

            MenuEntries.Add(restartEntry);
            MenuEntries.Add(quitEntry);
        }

        #endregion

        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to quit this game?");
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Saving comes first, so it happens before the screens are replaced.
            saveNow();
            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex,
                                   new BackgroundScreen(),
                                   new MainMenuScreen());

            AudioManager.StopMusic();
        }


        void OnRestart(object sender, PlayerIndexEventArgs e)
        {
            saveNow();
            AudioManager.StopMusic();
            // The selecting pad's slot is marked active before the new gameplay screen is created.
            localPlayers._isActive[(int)e.PlayerIndex] = true;
            AudioManager.PlaySoundEffect("guitarslide");
            // We create the Game Screen on the fly
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen());
        }
    }
}
