/*
 * Draws a full-screen background with a title image over it, both dimmed by the screen's
 * transition alpha. Each update advances a phase counter that makes the title gently grow and
 * shrink. Update passes false for coveredByOtherScreen, so the screen stays active while menus are
 * stacked above it. Its textures come from a ContentManager the screen creates for itself in
 * LoadContent and releases in UnloadContent.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace AvatarRagdollsEngine
{
    /// <summary>
    /// The background screen sits behind all the other menu screens.
    /// It draws a background image that remains fixed in place regardless
    /// of whatever transitions the screens on top of it may be doing.
    /// </summary>
    internal class BackgroundScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Created lazily in LoadContent, so a second LoadContent call reuses the same manager
        /// instead of making a new one.
        /// </summary>
        ContentManager content;
        Texture2D backgroundTexture;
        Texture2D titleTexture;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            popping = 0;
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MenuScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");



            backgroundTexture = content.Load<Texture2D>("menu/background");
            titleTexture = content.Load<Texture2D>("menu/title");
        }


        /// <summary>
        /// Unloads graphics content for this screen.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Phase in radians for the title's pulse; it only grows, and Math.Sin keeps the result
        /// bounded.
        /// </summary>
        double popping;

        /// <summary>
        /// Updates the background screen. Unlike most screens, this should not
        /// transition off even if it has been covered by another screen: it is
        /// supposed to be covered, after all! This overload forces the
        /// coveredByOtherScreen parameter to false in order to stop the base
        /// Update method wanting to transition off.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // At 0.025 rad per update, one full pulse takes 2π / 0.025, which is about 251
            // updates.
            popping +=0.025f;

            base.Update(gameTime, otherScreenHasFocus, false);
        }


        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);


            spriteBatch.Begin();

            // Passing TransitionAlpha as every RGB channel darkens the image toward black during
            // transitions instead of making it transparent.
            spriteBatch.Draw(backgroundTexture, fullscreen,
                             new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

            // The origin is the texture centre, so the title's centre sits at half the viewport
            // width and at y = 700 - height; a 200-px-high title is centred at y 500, with its
            // bottom edge at 600. The scale 1 + sin(popping)/50 swings between 0.98 and 1.02 about
            // that centre.
            spriteBatch.Draw(titleTexture, new Vector2(viewport.Width / 2, 700-titleTexture.Height), null,
                         new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), 0, new Vector2(titleTexture.Width / 2, titleTexture.Height / 2), 1 + (float)Math.Sin(popping) / 50, SpriteEffects.None, 0);

            spriteBatch.End();
        }
 

        #endregion
    }
}
