/*
 * The game class that Program runs: a 1280x720 window, the ScreenManager and the gamer services,
 * audio, and the high-score lists loaded from the user's local application data folder. It starts
 * on the background and the main menu, controlled by the first player.
 */
#region Using Statements
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using SpynDoctor;
#endregion

namespace AvatarRagdollsEngine
{
    /// <summary>
    /// This main game class is extremely simple: all the interesting
    /// stuff happens in the ScreenManager component.
    /// </summary>
    public class GameStateManagementGame : Game
    {
        #region Fields

        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        /// <summary>
        /// The high-score lists: list 0 holds the best heights, written by saveNow.
        /// </summary>
        public static TopScoreListContainer mScores;

        /// <summary>
        /// The file that keeps the high-score lists between runs.
        /// </summary>
        public static string ScoresFilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "AvatarRagdolls", "scores.dat");
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Each signed-in gamer fills its local player slot.
        /// </summary>
        static GameStateManagementGame()
        {
            SignedInGamer.SignedIn += localPlayers.OnSignedIn;
            SignedInGamer.SignedOut += localPlayers.OnSignedOut;
        }


        /// <summary>
        /// The main game constructor.
        /// </summary>
        public GameStateManagementGame()
        {
            Content.RootDirectory = "Content";

            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            // The gamer services come first, so the first player is signed in before any screen
            // reads its slot.
            Components.Add(new GamerServicesComponent(this));

            screenManager = new ScreenManager(this);
            Components.Add(screenManager);

            AudioManager.Initialize(this);

            // A missing file means no scores yet.
            mScores = File.Exists(ScoresFilePath) ? TopScoreListContainer.load(ScoresFilePath)
                                                  : new TopScoreListContainer(1, 100);

            // Activate the first screens.
            screenManager.AddScreen(new BackgroundScreen(), PlayerIndex.One);
            screenManager.AddScreen(new MainMenuScreen(), PlayerIndex.One);
        }


        /// <summary>
        /// Once the gamer services have signed in the first player, it is the host gamer whose
        /// scores the scores screen marks.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            OnlineDataSyncManager.HOSTGAMER = Gamer.SignedInGamers[PlayerIndex.One];
        }


        #endregion

        #region Draw

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            // The real drawing happens inside the screen manager component.
            base.Draw(gameTime);
        }

        #endregion
    }
}
