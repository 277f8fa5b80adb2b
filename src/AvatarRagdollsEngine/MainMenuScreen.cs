/*
 * Builds the game's first menu and routes each entry's Selected event to a handler that pushes
 * another screen onto the ScreenManager. Scores, Tell a Friend and Exit read the controlling
 * gamer's privileges from localPlayers._gamer, indexed by ControllingPlayer, and Scores and Exit
 * also check Guide.IsTrialMode. In trial mode, when purchases are allowed, the message boxes offer
 * the upgrade and route acceptance to mb_Accepted, which opens the marketplace. Exit and the back
 * button share OnCancel, whose message box decides whether accepting or cancelling quits the game.
 * Building the screen also starts the menu music.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace AvatarRagdollsEngine
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up
    /// </summary>
    internal class MainMenuScreen : MenuScreen
    {


        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
            : base("")
        {
            // Create our menu entries.
            MenuEntry playGameMenuEntry = new MenuEntry("Play Game");
            MenuEntry scoresMenuEntry = new MenuEntry("Scores");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntry howtoMenuEntry = new MenuEntry("How To Play");
            MenuEntry tellafriendMenuEntry = new MenuEntry("Tell a Friend");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");


            // Hook up menu event handlers.
            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            scoresMenuEntry.Selected += ScoresMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            howtoMenuEntry.Selected += HowToMenuEntrySelected;
            // Exit has no handler of its own: it goes through OnCancel, so choosing Exit and
            // pressing back show the same confirmation box.
            exitMenuEntry.Selected += OnCancel;
            tellafriendMenuEntry.Selected += tellAfriendMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(scoresMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(howtoMenuEntry);
            MenuEntries.Add(tellafriendMenuEntry);
            MenuEntries.Add(exitMenuEntry);

            // The music starts in the constructor, not when the screen is shown, so merely
            // creating a MainMenuScreen starts the menu track.
            AudioManager.PlayMenuTrack();

        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The lobby is stacked on top of this menu and is controlled by the player who made
            // the choice.
            ScreenManager.AddScreen(new LobbyScreen(),e.PlayerIndex); 
        }

        /// <summary>
        /// Event handler for when the Scores menu entry is selected.
        /// </summary>
        void ScoresMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Trial players never reach the scores list; they only get a message box, which offers
            // the upgrade only when their gamer may buy content.
            if(Guide.IsTrialMode)
            {
                if (  localPlayers._gamer[(int)ControllingPlayer.Value].Privileges.AllowPurchaseContent)
                {
                    MessageBoxScreen confirmExitExpansionMessageBox = new MessageBoxScreen("(Online) Scoreboard is not available in trial mode.\n\nWould you like to upgrade to the full version?");

                    confirmExitExpansionMessageBox.Accepted += mb_Accepted;

                    ScreenManager.AddScreen(confirmExitExpansionMessageBox, ControllingPlayer);
                }
                else
                {
                    // This box has no Accepted handler, so it only informs.
                    MessageBoxScreen confirmExitExpansionMessageBox = new MessageBoxScreen("(Online) Scoreboard is not available in trial mode.\n\n", false);

                    ScreenManager.AddScreen(confirmExitExpansionMessageBox, ControllingPlayer);
                }
            }
            else
              ScreenManager.AddScreen(new ScoresScreen(GameStateManagementGame.mScores,0), e.PlayerIndex);
         
        }

        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {             
                ScreenManager.AddScreen(new MessageBoxScreen("AVATAR RAGDOLLS v1.01\n\nCODE AND IDEATION: Velvotra VelveLin (aka cytaza)\n\nGRAPHICS: Belvitia Zalsanor\n\nSOUNDTRACK: http://www.incompetech.com\n\nCONTACTS\n @zalvaza (http://www.zalvaza.com)\n\nSPECIAL THANKS: Farseer Phisics (http://farseerphysics.codeplex.com)", false), e.PlayerIndex);             
        }

        /// <summary>
        /// Event handler for when the How To Play menu entry is selected.
        /// </summary>
        void HowToMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new InstructionsBoxScreen(), e.PlayerIndex);
        }


        /// <summary>
        /// Event handler for when the tell a friend menu entry is selected.
        /// </summary>
        void tellAfriendMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The message is composed unless communication is fully blocked; both the allowed and
            // the friends-only settings pass this check.
            if (localPlayers._gamer[(int)ControllingPlayer.Value].Privileges.AllowCommunication != GamerPrivilegeSetting.Blocked)
            {
                try
                {
                    // The recipients are the controlling gamer's friends list, and the player
                    // edits and sends the message in the system Guide.
                    Guide.ShowComposeMessage(ControllingPlayer.Value, "Check out the Indie Game AVATAR RAGDOLLS and try to beat my record. This game features avatars and rag-doll physics and it is really funny and addictive!", localPlayers._gamer[(int)ControllingPlayer.Value].GetFriends());
                }
                catch (System.Exception)
                {
                }
            }
            else
            {
                string mess = "Your account doesn't have communication privileges, sorry.";

                MessageBoxScreen messageBox = new MessageBoxScreen(mess);                
                ScreenManager.AddScreen(messageBox, ControllingPlayer.Value);         
            }
        }





        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the sample.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            string messagec = "Thank you for playing.\nAre you sure you want to exit this game?";

            // There are three outcomes. In trial mode with purchases allowed, the box asks about
            // upgrading: accepting opens the marketplace and cancelling exits. In every other
            // case, the box asks about exiting, and accepting exits.
            if(Guide.IsTrialMode)
            {
                   if(  localPlayers._gamer[(int)ControllingPlayer.Value].Privileges.AllowPurchaseContent) 
                    messagec = "Thank you for playing.\nWould you like to upgrade to the full version now for 80mp?";
            }

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(messagec);
         
            if(Guide.IsTrialMode)
                if (  localPlayers._gamer[(int)ControllingPlayer.Value].Privileges.AllowPurchaseContent)
                {
                    confirmExitMessageBox.Accepted += mb_Accepted;
                    // Declining the upgrade quits the game, so in this case there is no way to
                    // return to the menu from this box.
                    confirmExitMessageBox.Cancelled += ConfirmExitMessageBoxAccepted;
                }
                else
                {
                    confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;
                }
            else
            {
                confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;
            }

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // This ends the whole game, not just this screen.
            ScreenManager.Game.Exit();
        }

        protected void mb_Accepted(object sender, PlayerIndexEventArgs e)
        {
            // This handler is shared by the scores prompt and the exit prompt, and it always opens
            // the marketplace for the controlling player, whoever pressed the button.
            Guide.ShowMarketplace(ControllingPlayer.Value);
        }

        #endregion
    }
}
