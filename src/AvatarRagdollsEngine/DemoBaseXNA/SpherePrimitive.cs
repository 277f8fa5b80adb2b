/*
 * A sphere of diameter 1 centred on the origin for GeometricPrimitive, made of latitude rings
 * closed by a single vertex at each pole.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace FarseerPhysics.DemoBaseXNA
{
    /// <summary>
    /// A sphere of diameter 1 centred on the origin.
    /// </summary>
    public class SpherePrimitive : GeometricPrimitive
    {
        const int VerticalSegments = 12;
        const int HorizontalSegments = VerticalSegments * 2;
        const float Radius = 0.5f;

        /// <summary>
        /// Builds the sphere.
        /// </summary>
        public SpherePrimitive(GraphicsDevice graphicsDevice)
        {
            // Bottom pole, then the rings from bottom to top, then the top pole.
            AddVertex(Vector3.Down * Radius, Vector3.Down);

            for (int i = 1; i < VerticalSegments; i++)
            {
                float latitude = i * MathHelper.Pi / VerticalSegments - MathHelper.PiOver2;
                float dy = (float)Math.Sin(latitude);
                float dxz = (float)Math.Cos(latitude);

                for (int j = 0; j < HorizontalSegments; j++)
                {
                    float longitude = j * MathHelper.TwoPi / HorizontalSegments;
                    Vector3 normal = new Vector3((float)Math.Cos(longitude) * dxz, dy,
                                                 (float)Math.Sin(longitude) * dxz);
                    AddVertex(normal * Radius, normal);
                }
            }

            AddVertex(Vector3.Up * Radius, Vector3.Up);

            // Bottom cap.
            for (int j = 0; j < HorizontalSegments; j++)
            {
                AddIndex(0);
                AddIndex(1 + (j + 1) % HorizontalSegments);
                AddIndex(1 + j);
            }

            // Bands between neighbouring rings.
            for (int i = 0; i < VerticalSegments - 2; i++)
            {
                for (int j = 0; j < HorizontalSegments; j++)
                {
                    int nextJ = (j + 1) % HorizontalSegments;
                    int ring = 1 + i * HorizontalSegments;
                    int nextRing = ring + HorizontalSegments;

                    AddIndex(ring + j);
                    AddIndex(ring + nextJ);
                    AddIndex(nextRing + j);

                    AddIndex(ring + nextJ);
                    AddIndex(nextRing + nextJ);
                    AddIndex(nextRing + j);
                }
            }

            // Top cap.
            int top = CurrentVertex - 1;
            for (int j = 0; j < HorizontalSegments; j++)
            {
                AddIndex(top);
                AddIndex(top - 1 - (j + 1) % HorizontalSegments);
                AddIndex(top - 1 - j);
            }

            InitializePrimitive(graphicsDevice);
        }
    }
}
