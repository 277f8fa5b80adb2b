using System;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace AvatarRagdollsEngine
{
    /// <summary>
    /// The lobby screen lets local players join the match, pick their avatars
    /// and lets the controlling player start the game.
    /// </summary>
    class LobbyScreen : GameScreen
    {
        Texture2D avatarWindow;
        Texture2D background;
        Texture2D blankTexture;

        // Tracks the lobby scren pause alpha stuffs
        float pauseAlpha;

        //tracks how long the lobby has been up
        int blinking = 0;

        // Holds server gamer asynch avatar result state
        IAsyncResult[] results;

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public LobbyScreen()
        {
            SetMenuEntryText();

            // Program should initially only wait for Xbox 360 controller A button 
            for (int i = 0; i < 4; i++)
            {
                localPlayers._isActive[i] = false;
                localPlayers._animation[i] = new AvatarAnimation(AvatarAnimationPreset.Stand0);                
            }

            // Create the avatar async results
            results = new IAsyncResult[4];
        }

        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            avatarWindow = content.Load<Texture2D>("menu/avatar_window");
            background = content.Load<Texture2D>("menu/background");
            blankTexture = content.Load<Texture2D>("blank");
        }


        /// <summary>
        /// Updates the text used by the menu entries.
        /// </summary>
        void SetMenuEntryText()
        {

        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If the game is covered by another screen...
            if (coveredByOtherScreen)
               // ...make the game screen darker...
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            // Update avatars
            for (int i = 0; i < 4; i++)
            {
                if (localPlayers._avatar[i] != null && !localPlayers._avatar[i].IsDisposed && localPlayers._avatar[i].State == AvatarRendererState.Ready)
                {
                    localPlayers._animation[i].Update(gameTime.ElapsedGameTime, true);
                }
            }
            //increment our interface counter
            blinking++;
        }

        /// <summary>
        /// Responds to user input, exiting the screen
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                return;

            // If the user pressed the A button on any controller...

            PlayerIndex playerIndex;

            if (input.IsNewButtonPress(Buttons.A, null, out playerIndex))
            {
                if (!playerIndex.Equals(ControllingPlayer) || ControllingPlayer == null)
                {
                    if (Guide.IsTrialMode)
                    {
                        // Can't do multiplayer match if in trial mode - give upsell screen
                        if (localPlayers._gamer[(int)ControllingPlayer].Privileges.AllowPurchaseContent)
                        {
                            MessageBoxScreen mb = new MessageBoxScreen("Multiplayer is not available in trial mode.\n\nWould you like to upgrade to the full version?");
                            mb.Accepted += mb_Accepted;
                            ScreenManager.AddScreen(mb, ControllingPlayer);
                        }
                        else
                        {
                            MessageBoxScreen mb = new MessageBoxScreen("Multiplayer is not available in trial mode.\n\n", false);
                            ScreenManager.AddScreen(mb, ControllingPlayer);
                        }
                    }
                    else
                    {
                        AudioManager.PlaySoundEffect("Whoosh4");
                        localPlayers._isActive[(int)playerIndex] = !localPlayers._isActive[(int)playerIndex];    
                    }
                }
            }

            // If the user pressed the Start button on any controller...

            if (input.IsNewButtonPress(Buttons.Start, null, out playerIndex))
            {
                if (playerIndex.Equals(ControllingPlayer) && ControllingPlayer != null)
                {
                    localPlayers._isActive[(int)playerIndex] = true;
                    AudioManager.StopMusic();
                    AudioManager.PlaySoundEffect("guitarslide");

                    LoadingScreen.Load(ScreenManager, true, playerIndex,
                                               new GameplayScreen());
                }
            }

            if (input.IsNewButtonPress(Buttons.B, null, out playerIndex) ||
                input.IsNewButtonPress(Buttons.Back, null, out playerIndex))
            {

                if (playerIndex.Equals(ControllingPlayer) && ControllingPlayer != null)
                {
                    AudioManager.PlaySoundEffect("back");
                    ScreenManager.RemoveScreen(this);
                }
            }

            if (input.IsNewButtonPress(Buttons.X, null, out playerIndex))
            {
                if (localPlayers._gamer[(int)playerIndex] != null)
                {
                    localPlayers.LoadRandomAvatar(ref localPlayers._avatar[(int)playerIndex]);
                }
            }

            if (input.IsNewButtonPress(Buttons.Y, null, out playerIndex))
            {
                if (localPlayers._gamer[(int)playerIndex] != null)
                {
                    LoadAvatar(localPlayers._gamer[(int)playerIndex]);
                }
            }
            base.HandleInput(input);
        }

        /// <summary>
        /// Draws the lobby screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            ScreenManager.SpriteBatch.Begin();
            ScreenManager.SpriteBatch.Draw(background, Vector2.Zero, Color.White * TransitionAlpha);
            ScreenManager.SpriteBatch.End();

            //set up the avatar expression that we want
            AvatarExpression expression = new AvatarExpression();
            expression.Mouth = AvatarMouth.Happy;
            expression.LeftEye = AvatarEye.Happy;
            expression.RightEye = AvatarEye.Happy;

            Color selectedColor;

            for (int i = 0; i < 4; i++)
            {
                ScreenManager.SpriteBatch.Begin();
                ScreenManager.SpriteBatch.Draw(avatarWindow, new Vector2(100 + i * 280, 180), Color.White * TransitionAlpha);

                float buttonPulseAmount = 0.9f + (float)Math.Sin(blinking / 100f) / 50;

                //related to current enabled gestures
                string gestureText;

                if (localPlayers._gamer[i] != null)
                {
                    gestureText = "";
                    if (localPlayers._gamerPicture[i] != null)
                    {
                        ScreenManager.SpriteBatch.Draw(localPlayers._gamerPicture[i],
                            new Vector2(100 + i * 280 + (avatarWindow.Width - localPlayers._gamerPicture[i].Width) / 2, 72),
                            Color.White * TransitionAlpha);
                    }

                    Vector2 nameOrigin = ScreenManager.Font.MeasureString(localPlayers._gamer[i].Gamertag) / 2;

                    ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, localPlayers._gamer[i].Gamertag,
                        new Vector2(100 + i * 280 + avatarWindow.Width / 2, 155),
                        Color.Black * TransitionAlpha, 0, nameOrigin, 1, 0, 0);

                    if (i != (int)ControllingPlayer)
                    {

                        if (!localPlayers._isActive[i])
                        {
                            selectedColor = Color.Red;
                            gestureText = "A to join";
                        }
                        else
                        {
                            selectedColor = Color.Green;
                            gestureText = "READY!";
                        }
                    }
                    else
                    {
                        selectedColor = Color.Green;
                        if ((blinking % 90) < (90 / 2))
                        {
                            gestureText = "PRESS START";
                        }
                        else
                        {
                            gestureText = "START GAME";
                        }
                    }


                    //calculate the origin to draw this text around
                    Vector2 textOrigin = ScreenManager.Font.MeasureString(gestureText) / 2 * buttonPulseAmount;
                    //draw the text
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, gestureText,
                        new Vector2(100 + i * 280 + avatarWindow.Width / 2 - 10, 540), selectedColor * TransitionAlpha,
                        0, textOrigin, buttonPulseAmount, 0, 0);

                }
                else
                {
                    selectedColor = Color.Gray;
                    gestureText = "Sign-in";

                    //calculate the origin to draw this text around
                    Vector2 textOrigin = ScreenManager.Font.MeasureString(gestureText) / 2 * buttonPulseAmount;

                    //draw the text
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, gestureText,
                        new Vector2(100 + i * 280 + avatarWindow.Width / 2, 540), selectedColor * TransitionAlpha,
                        0, textOrigin, buttonPulseAmount, 0, 0);
                }

                //Show some static gesture options in the lobby, once, over the last window
                if (i == 3)
                {
                    ScreenManager.SpriteBatch.Draw(blankTexture,new Rectangle(0, 615, 1280, 105),
                                new Color(0f, 0f, 0f, .15f * TransitionAlpha));

                    selectedColor = Color.White;
                    gestureText = "[X] load a random Avatar  [Y] load my Avatar";
                    Vector2 textOrigin = ScreenManager.Font.MeasureString(gestureText) / 2;

                    ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, gestureText,
                        new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 640), selectedColor * TransitionAlpha,
                        0, textOrigin, 1, 0, 0);
                }


                //draw the avatar
                ScreenManager.SpriteBatch.End();
                if (localPlayers._avatar[i] != null && !localPlayers._avatar[i].IsDisposed)
                {
                    localPlayers._avatar[i].World = Matrix.Identity;
                    
                    Matrix avatarView = Matrix.CreateLookAt(new Vector3(0, 0, -5), new Vector3(0, 0, 0), Vector3.Up) *
                        Matrix.CreateTranslation(-2.3f + i * 1.55f, -.59f, 0f);

                    localPlayers._avatar[i].View = avatarView;

                    localPlayers._avatar[i].Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                        ScreenManager.GraphicsDevice.Viewport.AspectRatio, 0.01f, 200f);

                    localPlayers._avatar[i].AmbientLightColor = new Vector3(0.75f, 0.75f, 0.75f) * TransitionAlpha;

                    localPlayers._avatar[i].Draw(localPlayers._animation[i].BoneTransforms,
                        expression);
                }
            }

            // If the lobby is transitioning on or off, or covered, fade it out to black.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }

        #endregion

        #region Handle Input

        protected void mb_Accepted(object sender, PlayerIndexEventArgs e)
        {
            // User agreed to go to the marketplace and purchase the game
            Guide.ShowMarketplace((PlayerIndex)this.ControllingPlayer);
        }

        #endregion

        #region Avatars

        /// <summary>
        /// Reloads a new avatar model for the associated user from the Guide
        /// </summary>
        /// <param name="gamer">Local player requesting their Avatar model</param>

        private void LoadAvatar(SignedInGamer gamer)
        {
            localPlayers.UnloadAvatar((AvatarRenderer)gamer.Tag);

            results[(int)gamer.PlayerIndex] = AvatarDescription.BeginGetFromGamer(gamer,
                new AsyncCallback(LoadAvatarDescription),
                gamer.PlayerIndex);
        }

        /// <summary>
        /// Initiated by 'LoadAvatar'. Deferred call to finish creation of
        /// an AvatarRenderer object.
        /// </summary>
        /// <param name="result">Store async result of call; its state is the gamer's PlayerIndex</param>
        void LoadAvatarDescription(IAsyncResult result)
        {
            AvatarDescription description = AvatarDescription.EndGetFromGamer(result);
            int playerIndex = (int)(PlayerIndex)result.AsyncState;

            //Forget the stored call, if it was stored before it completed
            for (int i = 0; i < 4; i++)
            {
                if (results[i] == result)
                {
                    results[i] = null;
                }
            }

            // Use our local fallbacks if there was a problem loading
            if (description != null && description.IsValid)
            {
                localPlayers._avatar[playerIndex] = new AvatarRenderer(description);
            }
            else
            {
                localPlayers.LoadRandomAvatar(ref localPlayers._avatar[playerIndex]);
            }

            #region Instantiate player bone matrix array

            int BoneCount = 71;

            localPlayers._AvatarBoneTransforms[playerIndex] = Enumerable.Repeat(Matrix.Identity, BoneCount).ToList();

            //Upper body
            localPlayers._AvatarBoneTransforms[playerIndex][22] = Matrix.CreateRotationZ(MathHelper.ToRadians(0));
            localPlayers._AvatarBoneTransforms[playerIndex][20] = Matrix.CreateRotationZ(MathHelper.ToRadians(0));

            #endregion
        }

        #endregion
        
    }
}
