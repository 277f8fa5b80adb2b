/*
 * Stand-in for the Farseer Physics 3.x Common namespace (Transform with its angle, MathUtils),
 * for use with the Aether.Physics2D adapter.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace FarseerPhysics.Common
{
    /// <summary>
    /// The position and angle of a body.
    /// </summary>
    public struct Transform
    {
        /// <summary>
        /// The position of the body's origin.
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// The body's angle in radians, between -pi and pi.
        /// </summary>
        public float Angle;
    }


    /// <summary>
    /// Math helpers.
    /// </summary>
    public static class MathUtils
    {
        /// <summary>
        /// The signed angle (-pi..pi) that rotates p1 onto p2; counter-clockwise is positive.
        /// </summary>
        public static float VectorAngle(ref Vector2 p1, ref Vector2 p2)
        {
            return (float)Math.Atan2(p1.X * p2.Y - p1.Y * p2.X, p1.X * p2.X + p1.Y * p2.Y);
        }
    }
}
