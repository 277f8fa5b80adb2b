/*
 * A unit cube (side 1, centred on the origin) for GeometricPrimitive; the game scales it into
 * ground blocks, walls and water.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace FarseerPhysics.DemoBaseXNA
{
    /// <summary>
    /// A cube of side 1 centred on the origin.
    /// </summary>
    public class CubePrimitive : GeometricPrimitive
    {
        /// <summary>
        /// Builds the cube's six faces, each two triangles with its own flat normal.
        /// </summary>
        public CubePrimitive(GraphicsDevice graphicsDevice)
        {
            Vector3[] normals =
            {
                Vector3.Backward, Vector3.Forward, Vector3.Right,
                Vector3.Left, Vector3.Up, Vector3.Down,
            };

            foreach (Vector3 normal in normals)
            {
                // Two edge directions of the face, at right angles to the normal and each other.
                Vector3 side1 = new Vector3(normal.Y, normal.Z, normal.X);
                Vector3 side2 = Vector3.Cross(normal, side1);

                AddIndex(CurrentVertex + 0);
                AddIndex(CurrentVertex + 1);
                AddIndex(CurrentVertex + 2);
                AddIndex(CurrentVertex + 0);
                AddIndex(CurrentVertex + 2);
                AddIndex(CurrentVertex + 3);

                AddVertex((normal - side1 - side2) / 2, normal);
                AddVertex((normal - side1 + side2) / 2, normal);
                AddVertex((normal + side1 + side2) / 2, normal);
                AddVertex((normal + side1 - side2) / 2, normal);
            }

            InitializePrimitive(graphicsDevice);
        }
    }
}
