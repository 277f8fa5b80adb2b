/*
 * Stand-in for the Farseer Physics 3.x dynamics classes (World, Body, Fixture, Contact,
 * RevoluteJoint): a thin adapter over Aether.Physics2D, Farseer's successor. Each adapter object
 * wraps one Aether object and is stored in that object's Tag. Aether refuses many body changes
 * while the world steps ("The World is locked"), but Farseer allowed them inside collision
 * callbacks, so every body change made during a step is queued and run, in order, once the step
 * returns.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics.Contacts;
using AWorld = nkast.Aether.Physics2D.Dynamics.World;
using ABody = nkast.Aether.Physics2D.Dynamics.Body;
using ABodyType = nkast.Aether.Physics2D.Dynamics.BodyType;
using AFixture = nkast.Aether.Physics2D.Dynamics.Fixture;
using ACategory = nkast.Aether.Physics2D.Dynamics.Category;
using AContact = nkast.Aether.Physics2D.Dynamics.Contacts.Contact;
using ARevoluteJoint = nkast.Aether.Physics2D.Dynamics.Joints.RevoluteJoint;
#endregion

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// The kinds of body: static bodies never move, kinematic ones move only by their velocity,
    /// dynamic ones respond to forces and collisions.
    /// </summary>
    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic,
    }


    /// <summary>
    /// Raised after a contact of a fixture was solved; the fixture the handler is attached to
    /// comes first.
    /// </summary>
    public delegate void AfterCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);


    /// <summary>
    /// The physics world: holds the bodies and advances the simulation.
    /// </summary>
    public class World
    {
        #region Fields

        internal readonly AWorld Inner;
        readonly Queue<Action> pending = new Queue<Action>();

        #endregion

        #region Initialization

        /// <summary>
        /// Creates an empty world with the given gravity.
        /// </summary>
        public World(Vector2 gravity)
        {
            Inner = new AWorld(gravity);
            Inner.Tag = this;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Advances the simulation by dt seconds, then applies the body changes that collision
        /// callbacks made during the step.
        /// </summary>
        public void Step(float dt)
        {
            Inner.Step(dt);
            while (pending.Count > 0)
                pending.Dequeue()();
        }

        /// <summary>
        /// Removes a body (with its fixtures and joints) from the world.
        /// </summary>
        public void RemoveBody(Body body)
        {
            Do(() => Inner.Remove(body.Inner));
        }

        /// <summary>
        /// Runs an action now, or after the current step when the world is stepping.
        /// </summary>
        internal void Do(Action action)
        {
            if (Inner.IsLocked)
                pending.Enqueue(action);
            else
                action();
        }

        #endregion
    }


    /// <summary>
    /// A rigid body. Changes made while the world steps take effect when the step ends.
    /// </summary>
    public class Body
    {
        #region Fields

        internal readonly ABody Inner;
        readonly World world;

        /// <summary>
        /// Any object the game wants to attach to the body.
        /// </summary>
        public object UserData { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// The position of the body's origin.
        /// </summary>
        public Vector2 Position
        {
            get { return Inner.Position; }
            set { world.Do(() => Inner.Position = value); }
        }

        /// <summary>
        /// The body's angle in radians (not wrapped).
        /// </summary>
        public float Rotation
        {
            get { return Inner.Rotation; }
        }

        /// <summary>
        /// Whether the body is static; setting false makes it dynamic.
        /// </summary>
        public bool IsStatic
        {
            get { return Inner.BodyType == ABodyType.Static; }
            set { BodyType = value ? BodyType.Static : BodyType.Dynamic; }
        }

        /// <summary>
        /// The kind of body.
        /// </summary>
        public BodyType BodyType
        {
            get { return (BodyType)Inner.BodyType; }
            set { world.Do(() => Inner.BodyType = (ABodyType)value); }
        }

        /// <summary>
        /// The linear velocity of the body's centre of mass.
        /// </summary>
        public Vector2 LinearVelocity
        {
            get { return Inner.LinearVelocity; }
        }

        /// <summary>
        /// Whether gravity leaves this body alone.
        /// </summary>
        public bool IgnoreGravity
        {
            get { return Inner.IgnoreGravity; }
            set { world.Do(() => Inner.IgnoreGravity = value); }
        }

        /// <summary>
        /// Whether the body may fall asleep when it comes to rest.
        /// </summary>
        public bool SleepingAllowed
        {
            get { return Inner.SleepingAllowed; }
            set { world.Do(() => Inner.SleepingAllowed = value); }
        }

        /// <summary>
        /// The rotational inertia about the centre of mass.
        /// </summary>
        public float Inertia
        {
            get { return Inner.Inertia; }
            set { world.Do(() => Inner.Inertia = value); }
        }

        #endregion

        #region Initialization

        internal Body(World world, ABody body)
        {
            this.world = world;
            Inner = body;
            Inner.Tag = this;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Moves the body's origin and sets its angle, keeping its velocities.
        /// </summary>
        public void SetTransform(Vector2 position, float rotation)
        {
            world.Do(() => Inner.SetTransform(position, rotation));
        }

        /// <summary>
        /// Gets the position and the angle (wrapped to -pi..pi) of the body.
        /// </summary>
        public void GetTransform(out FarseerPhysics.Common.Transform transform)
        {
            nkast.Aether.Physics2D.Common.Transform t = Inner.GetTransform();
            transform.Position = t.p;
            transform.Angle = t.q.Phase;
        }

        /// <summary>
        /// Applies a torque for the next step.
        /// </summary>
        public void ApplyTorque(float torque)
        {
            world.Do(() => Inner.ApplyTorque(torque));
        }

        /// <summary>
        /// Applies a force at the centre of mass for the next step.
        /// </summary>
        public void ApplyForce(Vector2 force)
        {
            world.Do(() => Inner.ApplyForce(force));
        }

        /// <summary>
        /// Applies an impulse at the centre of mass, changing the velocity at once.
        /// </summary>
        public void ApplyLinearImpulse(Vector2 impulse)
        {
            world.Do(() => Inner.ApplyLinearImpulse(impulse));
        }

        #endregion
    }


    /// <summary>
    /// Which fixtures collide with which: category bits, mask bits and group.
    /// </summary>
    public class CollisionFilter
    {
        readonly AFixture fixture;

        internal CollisionFilter(AFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The categories the fixture belongs to (bit mask).
        /// </summary>
        public int CollisionCategories
        {
            get { return (int)fixture.CollisionCategories; }
            set { fixture.CollisionCategories = (ACategory)value; }
        }

        /// <summary>
        /// The categories the fixture collides with (bit mask).
        /// </summary>
        public int CollidesWith
        {
            get { return (int)fixture.CollidesWith; }
            set { fixture.CollidesWith = (ACategory)value; }
        }

        /// <summary>
        /// Fixtures sharing a negative group never collide; sharing a positive one always do.
        /// </summary>
        public short CollisionGroup
        {
            get { return fixture.CollisionGroup; }
            set { fixture.CollisionGroup = value; }
        }
    }


    /// <summary>
    /// A shape attached to a body, with its material and collision settings.
    /// </summary>
    public class Fixture
    {
        #region Fields

        internal readonly AFixture Inner;

        /// <summary>
        /// Any object the game wants to attach to the fixture.
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// Called after each solved contact of this fixture, with this fixture first.
        /// </summary>
        public AfterCollisionEventHandler AfterCollision;

        #endregion

        #region Properties

        /// <summary>
        /// The body the fixture is attached to.
        /// </summary>
        public Body Body { get; private set; }

        /// <summary>
        /// The fixture's collision filtering.
        /// </summary>
        public CollisionFilter CollisionFilter { get; private set; }

        /// <summary>
        /// The friction coefficient.
        /// </summary>
        public float Friction
        {
            get { return Inner.Friction; }
            set { Inner.Friction = value; }
        }

        #endregion

        #region Initialization

        internal Fixture(Body body, AFixture fixture)
        {
            Body = body;
            Inner = fixture;
            Inner.Tag = this;
            CollisionFilter = new CollisionFilter(fixture);
            Inner.AfterCollision += OnAfterCollision;
        }

        #endregion

        void OnAfterCollision(AFixture a, AFixture b, AContact contact,
                              nkast.Aether.Physics2D.Dynamics.Contacts.ContactVelocityConstraint impulse)
        {
            if (AfterCollision != null)
                AfterCollision(this, (Fixture)(a == Inner ? b : a).Tag, new Contact(contact));
        }
    }
}


namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// A contact between two fixtures.
    /// </summary>
    public class Contact
    {
        readonly AContact contact;

        internal Contact(AContact contact)
        {
            this.contact = contact;
        }

        /// <summary>
        /// The contact manifold (LocalNormal, points) in fixture A's frame.
        /// </summary>
        public nkast.Aether.Physics2D.Collision.Manifold Manifold
        {
            get { return contact.Manifold; }
        }
    }
}


namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// A hinge between two bodies, optionally limited to an angle range.
    /// </summary>
    public class RevoluteJoint
    {
        readonly ARevoluteJoint joint;

        internal RevoluteJoint(ARevoluteJoint joint)
        {
            this.joint = joint;
        }

        /// <summary>
        /// Whether the angle limits are enforced.
        /// </summary>
        public bool LimitEnabled
        {
            get { return joint.LimitEnabled; }
            set { joint.LimitEnabled = value; }
        }

        /// <summary>
        /// The lowest angle of body B relative to body A, in radians.
        /// </summary>
        public float LowerLimit
        {
            get { return joint.LowerLimit; }
            set { joint.LowerLimit = value; }
        }

        /// <summary>
        /// The highest angle of body B relative to body A, in radians.
        /// </summary>
        public float UpperLimit
        {
            get { return joint.UpperLimit; }
            set { joint.UpperLimit = value; }
        }
    }
}
