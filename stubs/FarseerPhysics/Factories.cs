/*
 * Stand-in for the Farseer Physics 3.x factories: each FixtureFactory call makes a new static body
 * with one fixture (as Farseer did), built by Aether.Physics2D; JointFactory adds revolute joints.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using ABody = nkast.Aether.Physics2D.Dynamics.Body;
using ABodyType = nkast.Aether.Physics2D.Dynamics.BodyType;
using ARevoluteJoint = nkast.Aether.Physics2D.Dynamics.Joints.RevoluteJoint;
#endregion

namespace FarseerPhysics.Factories
{
    /// <summary>
    /// Creates bodies with a single fixture.
    /// </summary>
    public static class FixtureFactory
    {
        /// <summary>
        /// Creates a static body at the origin with a width x height rectangle centred on it.
        /// </summary>
        public static Fixture CreateRectangle(World world, float width, float height, float density)
        {
            return Wrap(world, world.Inner.CreateRectangle(width, height, density, Vector2.Zero, 0, ABodyType.Static));
        }

        /// <summary>
        /// Creates a static body at the origin with a circle centred on it.
        /// </summary>
        public static Fixture CreateCircle(World world, float radius, float density)
        {
            return Wrap(world, world.Inner.CreateCircle(radius, density, Vector2.Zero, ABodyType.Static));
        }

        static Fixture Wrap(World world, ABody body)
        {
            return new Fixture(new Body(world, body), body.FixtureList[0]);
        }
    }


    /// <summary>
    /// Creates joints between bodies.
    /// </summary>
    public static class JointFactory
    {
        /// <summary>
        /// Joins two bodies with a hinge at anchor, given in body B's local coordinates.
        /// </summary>
        public static RevoluteJoint CreateRevoluteJoint(World world, Body bodyA, Body bodyB, Vector2 anchor)
        {
            ARevoluteJoint joint = new ARevoluteJoint(bodyA.Inner, bodyB.Inner,
                bodyA.Inner.GetLocalPoint(bodyB.Inner.GetWorldPoint(anchor)), anchor);
            world.Inner.Add(joint);
            return new RevoluteJoint(joint);
        }
    }
}
