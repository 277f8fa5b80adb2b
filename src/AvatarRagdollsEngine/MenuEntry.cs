/*
 * One line of a MenuScreen: its text, the Selected event raised when it is chosen, and its
 * drawing (centred on the given position, yellow and pulsing while selected).
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace AvatarRagdollsEngine
{
    /// <summary>
    /// A single entry in a MenuScreen. By default this just draws the entry text string,
    /// but it can be customized to display menu entries in different ways.
    /// </summary>
    class MenuEntry
    {
        #region Fields

        /// <summary>
        /// Fades from 0 to 1 while the entry is selected and back when it is not, so the
        /// selection pulse eases in and out.
        /// </summary>
        float selectionFade;

        #endregion

        #region Properties

        /// <summary>
        /// The text of this menu entry.
        /// </summary>
        public string Text { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Raises the Selected event.
        /// </summary>
        internal void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            Text = text;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }

        /// <summary>
        /// Draws the menu entry centred on position; the caller has begun the SpriteBatch.
        /// </summary>
        public void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            Color color = (isSelected ? Color.Yellow : Color.White) * screen.TransitionAlpha;

            // Pulsate the size of the selected menu entry.
            double time = gameTime.TotalGameTime.TotalSeconds;
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 1 + pulsate * 0.05f * selectionFade;

            SpriteFont font = screen.ScreenManager.Font;
            Vector2 origin = font.MeasureString(Text) / 2;

            screen.ScreenManager.SpriteBatch.DrawString(font, Text, position, color, 0,
                                                        origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// How much vertical space this menu entry requires.
        /// </summary>
        public int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.Font.LineSpacing;
        }

        #endregion
    }
}
