/*
 * Stand-in for the console's AvatarRenderer: instead of the avatar it draws a plain placeholder,
 * an upright box 0.5 wide, 1.7 tall and 0.3 deep standing on the World origin, in the
 * description's colour, turned by the Root bone and lit by AmbientLightColor (plus a light from
 * above of the same colour, so the sides can be told apart).
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Whether an avatar renderer can draw.
    /// </summary>
    public enum AvatarRendererState
    {
        Loading,
        Ready,
        Unavailable,
    }


    /// <summary>
    /// Draws an avatar (here a box) on the GraphicsDevice of the game that holds the
    /// GamerServicesComponent.
    /// </summary>
    public class AvatarRenderer : IDisposable
    {
        #region Fields

        static readonly VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[24];
        static readonly short[] indices = new short[36];

        readonly AvatarDescription description;
        BasicEffect effect;

        #endregion

        #region Initialization

        /// <summary>
        /// Builds the box: each face has four corners and two triangles.
        /// </summary>
        static AvatarRenderer()
        {
            Vector3[] normals = { Vector3.Forward, Vector3.Backward, Vector3.Right,
                                  Vector3.Left, Vector3.Up, Vector3.Down };
            Vector3 halfSize = new Vector3(0.25f, 0.85f, 0.15f);
            Vector3 center = new Vector3(0, 0.85f, 0);

            for (int face = 0; face < 6; face++)
            {
                Vector3 normal = normals[face];
                Vector3 side1 = new Vector3(normal.Y, normal.Z, normal.X);
                Vector3 side2 = Vector3.Cross(normal, side1);
                Vector3[] corners = { normal - side1 - side2, normal - side1 + side2,
                                      normal + side1 + side2, normal + side1 - side2 };

                for (int i = 0; i < 4; i++)
                    vertices[face * 4 + i] = new VertexPositionNormalTexture(
                        center + corners[i] * halfSize, normal, Vector2.Zero);

                int[] order = { 0, 1, 2, 0, 2, 3 };
                for (int i = 0; i < 6; i++)
                    indices[face * 6 + i] = (short)(face * 4 + order[i]);
            }
        }

        /// <summary>
        /// Creates a renderer for this avatar; it is ready at once.
        /// </summary>
        public AvatarRenderer(AvatarDescription description)
        {
            this.description = description;
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
            AmbientLightColor = new Vector3(0.8f);
        }

        #endregion

        #region Properties

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        /// <summary>
        /// The light the avatar is drawn with.
        /// </summary>
        public Vector3 AmbientLightColor { get; set; }

        /// <summary>
        /// Whether the renderer can draw.
        /// </summary>
        public AvatarRendererState State
        {
            get { return AvatarRendererState.Ready; }
        }

        public bool IsDisposed { get; private set; }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the box. Of the bones only Root is used; the expression is ignored.
        /// </summary>
        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
            GraphicsDevice device = GamerServicesComponent.CurrentGame.GraphicsDevice;

            if (effect == null)
            {
                effect = new BasicEffect(device);
                effect.LightingEnabled = true;
                effect.DiffuseColor = description.Color.ToVector3();
                effect.DirectionalLight0.Enabled = true;
                effect.DirectionalLight0.Direction = Vector3.Normalize(new Vector3(-0.5f, -1, -0.7f));
                effect.DirectionalLight0.SpecularColor = Vector3.Zero;
            }

            effect.World = bones[(int)AvatarBone.Root] * World;
            effect.View = View;
            effect.Projection = Projection;
            effect.AmbientLightColor = AmbientLightColor * 0.6f;
            effect.DirectionalLight0.DiffuseColor = AmbientLightColor * 0.6f;

            // The game mirrors World in z, which turns the faces round: draw both sides.
            RasterizerState rasterizerState = device.RasterizerState;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullNone;

            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, 24, indices, 0, 12);

            device.RasterizerState = rasterizerState;
        }

        #endregion

        #region Cleanup

        public void Dispose()
        {
            if (effect != null)
                effect.Dispose();
            IsDisposed = true;
        }

        #endregion
    }
}
