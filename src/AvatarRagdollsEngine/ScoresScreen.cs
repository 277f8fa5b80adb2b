/*
 * Shows one page of a high-score list taken from a TopScoreListContainer and lets the player page
 * through it with up/down. The constructor fills page 0 into a fixed 20-slot buffer. Every Update
 * then refills that buffer for the current pageIndex and recomputes the page count, so a page
 * change made in HandleInput is drawn after the next Update. Draw shows either a "no scores"
 * message or the page's rows over a gradient panel. The screen exits itself once any other screen
 * covers it.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using SpynDoctor;
#endregion

namespace AvatarRagdollsEngine
{
    /// <summary>
    /// The scores screen shows the high scores list, one page at a time.
    /// </summary>
    internal class ScoresScreen : MenuScreen
    {
        #region Fields

        // Number of top scores to be displayed on the leaderboard.
        const int pageSize = 20;
        // Pixel jump amount between score rows
        private const int SHIFT = 26;
        // The scores to display.
        TopScoreListContainer mScores = null;
        /// <summary>
        /// Reused 20-slot buffer, filled in place by fillPageFromFullList; slots may be null, and
        /// Draw skips them.
        /// </summary>
        TopScoreEntry[] page = null;
        int listIndex;
        /// <summary>
        /// Zero-based page number, kept within 0 to totalpages - 1 by HandleInput.
        /// </summary>
        int pageIndex;
        /// <summary>
        /// Stays 0 until the first Update, so a down press before then is undone at once.
        /// </summary>
        int totalpages;
        #endregion

        Texture2D gradientTexture;

        #region Initialization


        /// <summary>
        /// Constructor
        /// </summary>
        public ScoresScreen(TopScoreListContainer mScores, int listIndex)
            : base("SCORES")
        {
            this.mScores = mScores;
            this.listIndex = listIndex;

            page = new TopScoreEntry[ScoresScreen.pageSize];
            // Filling page 0 here gives Draw data even if it runs before the first Update.
            mScores.fillPageFromFullList(listIndex, 0, page);

            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            // A zero off-transition makes the screen vanish at once when it exits.
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
        }


        #endregion

        /// <summary>
        /// Static, so every instance shares the fonts that the most recent LoadContent assigned.
        /// </summary>
        static SpriteFont scorefont;
        static SpriteFont menufont;

        #region Handle Input


        /// <summary>
        /// Responds to user input, scrolling the high scores list accordingly.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer))
            {
                if (pageIndex > 0)
                {
                    pageIndex--;
                    AudioManager.PlaySoundEffect("Pop");
                }
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                // Increment first, then step back if it passed the last page, so the sound plays
                // only when the page actually changes.
                pageIndex++;

                if (pageIndex >= totalpages)
                    pageIndex--;
                else
                {
                    AudioManager.PlaySoundEffect("Pop");
                }
            }

            PlayerIndex pl;
            if (input.IsMenuCancel(ControllingPlayer, out pl))
            {
                OnCancel(pl);
            }
        }




        #endregion

        #region Update and Draw


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            mScores.fillPageFromFullList(listIndex, pageIndex, page);
            // One page per 20 entries, rounded up, and at least one; for example, 45 entries give
            // (45 - 1) / 20 + 1 = 3 pages, numbered 0 to 2, and 40 entries give 2.
            totalpages = (mScores.getFullListSize(listIndex) - 1) / pageSize + 1;

            // Any screen pushed on top, such as a message box, makes this screen leave instead of
            // waiting underneath.
            if (coveredByOtherScreen && !IsExiting)
            {
                this.ExitScreen();
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the scores screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darkens whatever is behind to at most two-thirds black, in step with the transition.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2.0f / 3.0f);

            string message = string.Empty;

            // The empty check looks at the size of list 0, whatever listIndex is.
            if (mScores == null || page == null || page.Length < 1 || !(mScores.getFullListSize(0) > 0))
            {
                message = "No scores yet...\npress [B] to return";
            }

            if (!string.IsNullOrEmpty(message))
            {


                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textPosition = new Vector2(0, viewportSize.Y * 0.65f);

                // Squaring the transition position eases the text's slide. At position 0.5 the
                // text drops 0.25 × 256 = 64 px while sliding in, or 128 px at any other time.
                float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

                if (ScreenState == ScreenState.TransitionOn)
                    textPosition.Y += transitionOffset * 256;
                else
                    textPosition.Y += transitionOffset * 512;

                // Draw the text itself.
                ScreenManager.SpriteBatch.Begin();

                Vector2 origin = new Vector2(0, ScreenManager.Font.LineSpacing / 2);
                // The string is measured at the same 1.25 scale it is drawn at, so the X below
                // centres it horizontally.
                Vector2 tsize = scorefont.MeasureString(message) * 1.25f;
                textPosition.X = viewportSize.X / 2 - tsize.X / 2;
                ScreenManager.SpriteBatch.DrawString(scorefont, message,
                                                      textPosition,
                                                     Color.White, 0, origin, 1.25f, SpriteEffects.None, 0);



                ScreenManager.SpriteBatch.End();
            }
            else
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch; 
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport; 
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height); 
                Vector2 scoreSize = new Vector2(800, 580);
                // The 800×580 panel is centred. On a 1280×720 viewport it starts at (240, 70), and
                // the gradient grows by 32 px on each side and 16 px above and below, giving (208,
                // 54, 864, 612).
                Vector2 initPosition = (viewportSize - scoreSize) / 2; Rectangle effectRect = new Rectangle( 
                    (int)initPosition.X - 32, 
                    (int)initPosition.Y - 16, 
                    (int)scoreSize.X + 64, 
                    (int)scoreSize.Y + 32); 
                Color faceColor = Color.White * TransitionAlpha; 
                Color player0Color = Color.Yellow * TransitionAlpha; 
                Color player1Color = Color.Tomato * TransitionAlpha; 
                int shift = 0; 
                // count advances only for non-null rows, so the alternating colours and the 26-px
                // row spacing never leave gaps for empty slots; 20 rows use 520 of the 580 px.
                int count = 0; // Draw the leaderboard. 
                spriteBatch.Begin();
                spriteBatch.Draw(gradientTexture, effectRect, faceColor); 
                foreach (TopScoreEntry score in page) 
                {      
                    try    
                    {        
                        if (score != null)        
                        {          
                            Color scoreColor = faceColor;          
                            // Every second drawn row is yellow; rows whose gamertag equals the
                            // host gamer's are tomato, whatever their position.
                            if (count % 2 == 1) scoreColor = player0Color;          
                            count++;          
                            if (score.Gamertag == OnlineDataSyncManager.HOSTGAMER.Gamertag)
                                scoreColor = player1Color;          
                            Vector2 position = initPosition;          
                            position += new Vector2(0, shift);          
                            // The columns sit at the panel's left edge, +100 and +570 px: rank,
                            // gamertag, then the score divided by 10, so a stored 1234 shows as
                            // "Ft. 123.4".
                            spriteBatch.DrawString(scorefont, score.RankAtLastPageFill + ".", position, scoreColor); 
                            position += new Vector2(100, 0); 
                            spriteBatch.DrawString(scorefont, score.Gamertag, position, scoreColor); 
                            position += new Vector2(470, 0); 
                            spriteBatch.DrawString(scorefont, " Ft. " + score.Score / 10f, position, scoreColor);          
                            shift += ScoresScreen.SHIFT;        
                        }      
                    }      
                    catch (Exception)      
                    { 
                    } 
                }

                // Shows the page as one-based, for example "PAGE [1/3]" for pageIndex 0.
                string label = "Press [B] to exit, [DOWN/UP] to change page, PAGE [" + (pageIndex + 1) + "/" + totalpages + "]";
                // Centres the label on the viewport width and places it 50 px above the panel's
                // bottom (y 616 in the 1280×720 example).
                float x = (ScreenManager.GraphicsDevice.Viewport.Width - menufont.MeasureString(label).X) / 2;
                spriteBatch.DrawString(menufont, label, new Vector2(x, effectRect.Bottom - 50), Color.White * TransitionAlpha);

                spriteBatch.End();
            }
        }


        void FailedMessageBox(object sender, EventArgs e)
        {

            ExitScreen();

        }
        #endregion


        public override void LoadContent()
        {
            // Loads through the game's shared ContentManager, so these assets stay loaded after
            // the screen closes.
            scorefont = ScreenManager.Game.Content.Load<SpriteFont>("Fonts/smallfont");
            menufont = ScreenManager.Game.Content.Load<SpriteFont>("Fonts/font");
            gradientTexture = ScreenManager.Game.Content.Load<Texture2D>(@"gradient");
        }
    }
}
