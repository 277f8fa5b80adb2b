/*
 * Base class of the simple 3D shapes the game draws (ground blocks, water, balls): subclasses add
 * vertices and triangle indices, then this class puts them in GPU buffers and draws them lit by a
 * BasicEffect in one colour, see-through when the colour's alpha is below one.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace FarseerPhysics.DemoBaseXNA
{
    /// <summary>
    /// A vertex with a position and a normal, for lit untextured shapes.
    /// </summary>
    public struct VertexPositionNormal : IVertexType
    {
        public Vector3 Position;
        public Vector3 Normal;

        /// <summary>
        /// The layout of the vertex for the graphics device.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0));

        public VertexPositionNormal(Vector3 position, Vector3 normal)
        {
            Position = position;
            Normal = normal;
        }

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }
    }


    /// <summary>
    /// A shape made of triangles, drawn with a lit BasicEffect.
    /// </summary>
    public abstract class GeometricPrimitive : IDisposable
    {
        #region Fields

        List<VertexPositionNormal> vertices = new List<VertexPositionNormal>();
        List<ushort> indices = new List<ushort>();

        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;
        BasicEffect basicEffect;

        #endregion

        #region Initialization

        /// <summary>
        /// Adds a vertex to the shape while it is being built.
        /// </summary>
        protected void AddVertex(Vector3 position, Vector3 normal)
        {
            vertices.Add(new VertexPositionNormal(position, normal));
        }

        /// <summary>
        /// Adds an index; every three make a triangle, clockwise seen from its front.
        /// </summary>
        protected void AddIndex(int index)
        {
            indices.Add((ushort)index);
        }

        /// <summary>
        /// The index the next added vertex will get.
        /// </summary>
        protected int CurrentVertex
        {
            get { return vertices.Count; }
        }

        /// <summary>
        /// Copies the built shape into vertex and index buffers and creates the effect.
        /// </summary>
        protected void InitializePrimitive(GraphicsDevice graphicsDevice)
        {
            vertexBuffer = new VertexBuffer(graphicsDevice, VertexPositionNormal.VertexDeclaration,
                                            vertices.Count, BufferUsage.WriteOnly);
            vertexBuffer.SetData(vertices.ToArray());

            indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits,
                                          indices.Count, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices.ToArray());

            basicEffect = new BasicEffect(graphicsDevice);
            basicEffect.EnableDefaultLighting();
        }

        /// <summary>
        /// Frees the buffers and the effect.
        /// </summary>
        public void Dispose()
        {
            vertexBuffer.Dispose();
            indexBuffer.Dispose();
            basicEffect.Dispose();
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the shape in one colour; a colour with alpha below one is blended over what is
        /// behind it.
        /// </summary>
        public void Draw(Matrix world, Matrix view, Matrix projection, Color color)
        {
            basicEffect.World = world;
            basicEffect.View = view;
            basicEffect.Projection = projection;
            basicEffect.DiffuseColor = color.ToVector3();
            basicEffect.Alpha = color.A / 255f;

            GraphicsDevice device = basicEffect.GraphicsDevice;
            device.DepthStencilState = DepthStencilState.Default;
            device.BlendState = color.A < 255 ? BlendState.AlphaBlend : BlendState.Opaque;
            device.SetVertexBuffer(vertexBuffer);
            device.Indices = indexBuffer;

            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, indices.Count / 3);
            }
        }

        #endregion
    }
}
