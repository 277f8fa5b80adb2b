/*
 * A flat textured rectangle in 3D (the jump arrow is drawn on one): four vertices and two
 * triangles that face along the given normal, with texture coordinates that show a texture
 * upright and unmirrored when seen from the front.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace FarseerPhysics.DemoBaseXNA
{
    /// <summary>
    /// A rectangle centred on an origin, for DrawUserIndexedPrimitives as a triangle list.
    /// </summary>
    public struct Quad
    {
        /// <summary>
        /// Lower left, upper left, lower right and upper right corners.
        /// </summary>
        public VertexPositionNormalTexture[] Vertices;

        /// <summary>
        /// The two triangles, clockwise seen from the front.
        /// </summary>
        public short[] Indexes;

        /// <summary>
        /// Builds a width x height rectangle centred on origin, facing along normal, with up
        /// pointing to the top edge of the texture.
        /// </summary>
        public Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height)
        {
            // Seen from the front (looking against the normal), left is normal x up.
            Vector3 left = Vector3.Cross(normal, up);
            Vector3 upperCenter = origin + up * height / 2;
            Vector3 upperLeft = upperCenter + left * width / 2;
            Vector3 upperRight = upperCenter - left * width / 2;
            Vector3 lowerLeft = upperLeft - up * height;
            Vector3 lowerRight = upperRight - up * height;

            Vertices = new VertexPositionNormalTexture[]
            {
                new VertexPositionNormalTexture(lowerLeft, normal, new Vector2(0, 1)),
                new VertexPositionNormalTexture(upperLeft, normal, new Vector2(0, 0)),
                new VertexPositionNormalTexture(lowerRight, normal, new Vector2(1, 1)),
                new VertexPositionNormalTexture(upperRight, normal, new Vector2(1, 0)),
            };

            Indexes = new short[] { 0, 1, 2, 2, 1, 3 };
        }
    }
}
