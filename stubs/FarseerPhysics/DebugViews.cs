/*
 * Stand-in for Farseer's DebugViewXNA: hands on to Aether.Physics2D's DebugView
 * (Aether.Physics2D.Diagnostics), which loads the SpriteFont "DiagnosticsFont" from the given
 * content manager.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using nkast.Aether.Physics2D.Diagnostics;
#endregion

namespace FarseerPhysics.DebugViews
{
    /// <summary>
    /// Draws the shapes of a physics world for debugging.
    /// </summary>
    public class DebugViewXNA
    {
        readonly DebugView view;

        /// <summary>
        /// Creates a debug view of the world.
        /// </summary>
        public DebugViewXNA(World world)
        {
            view = new DebugView(world.Inner);
        }

        /// <summary>
        /// The colour of awake dynamic shapes.
        /// </summary>
        public Color DefaultShapeColor
        {
            get { return view.DefaultShapeColor; }
            set { view.DefaultShapeColor = value; }
        }

        /// <summary>
        /// The colour of sleeping shapes.
        /// </summary>
        public Color SleepingShapeColor
        {
            get { return view.SleepingShapeColor; }
            set { view.SleepingShapeColor = value; }
        }

        /// <summary>
        /// Creates the drawing resources and loads the "DiagnosticsFont" SpriteFont.
        /// </summary>
        public void LoadContent(GraphicsDevice device, ContentManager content)
        {
            view.LoadContent(device, content);
        }
    }
}
