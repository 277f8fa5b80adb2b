/*
 * The rag-doll a player's avatar follows: a torso, a round head, two three-part arms and two
 * two-part legs, each a dynamic body joined to its parent by an angle-limited hinge. Seen from the
 * front with y up; the right limbs are on the -x side. At rest every part has the torso's angle
 * and the arms hang down along the body. The doll is about 13 units tall (an avatar's height in
 * physics units) and its parts never collide with each other. Seen from the front, knees barely
 * bend sideways and the legs are heavy, so a doll that lands upright stays on its feet with its
 * torso centre about 6.6 units above the ground.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
#endregion

namespace FarseerPhysics.DemoBaseXNA.DemoShare
{
    /// <summary>
    /// A jointed rag-doll made of one body per part.
    /// </summary>
    public class ExtRagdoll
    {
        #region Constants

        // Heavy legs keep the doll on its feet when it lands; the whole doll weighs about 40.
        const float BodyDensity = 0.5f;
        const float ArmDensity = 1f;
        const float LegDensity = 2f;

        #endregion

        #region Fields

        // Each doll gets its own negative collision group, so its parts ignore each other.
        static short nextGroup = -1;

        /// <summary>
        /// The torso: the doll's main body.
        /// </summary>
        public Body Body;

        public Fixture _head;
        public List<Fixture> _upperLeftArm = new List<Fixture>();
        public List<Fixture> _lowerLeftArm = new List<Fixture>();
        public List<Fixture> _leftHand = new List<Fixture>();
        public List<Fixture> _upperRightArm = new List<Fixture>();
        public List<Fixture> _lowerRightArm = new List<Fixture>();
        public List<Fixture> _rightHand = new List<Fixture>();
        public List<Fixture> _upperLeftLeg = new List<Fixture>();
        public List<Fixture> _lowerLeftLeg = new List<Fixture>();
        public List<Fixture> _upperRightLeg = new List<Fixture>();
        public List<Fixture> _lowerRightLeg = new List<Fixture>();

        /// <summary>
        /// Every fixture of the doll, torso and head included.
        /// </summary>
        public List<Fixture> _allTheFixtures = new List<Fixture>();

        // The rest position of each part in the torso's frame, in _allTheFixtures order.
        List<Vector2> restOffsets = new List<Vector2>();

        World world;
        short group;

        #endregion

        #region Initialization

        /// <summary>
        /// Builds the doll standing upright with its torso centred on position.
        /// </summary>
        public ExtRagdoll(World world, Vector2 position)
        {
            this.world = world;
            group = nextGroup--;

            Fixture torso = AddPart(FixtureFactory.CreateRectangle(world, 3f, 5f, BodyDensity), position, Vector2.Zero);
            Body = torso.Body;

            _head = AddPart(FixtureFactory.CreateCircle(world, 1.6f, BodyDensity), position, new Vector2(0, 4.4f));
            Join(Body, _head, new Vector2(0, -1.75f), -30, 30);

            // side = +1 builds the left limbs (on +x), -1 the right ones; the limits mirror.
            for (int side = 1; side >= -1; side -= 2)
            {
                float x = 1.95f * side;
                Fixture upperArm = AddPart(FixtureFactory.CreateRectangle(world, 0.8f, 2.3f, ArmDensity), position, new Vector2(x, 1.25f));
                Join(Body, upperArm, new Vector2(0, 0.95f), -30 * side, 160 * side);
                Fixture lowerArm = AddPart(FixtureFactory.CreateRectangle(world, 0.7f, 2.1f, ArmDensity), position, new Vector2(x, -0.85f));
                Join(upperArm.Body, lowerArm, new Vector2(0, 0.95f), -10 * side, 130 * side);
                Fixture hand = AddPart(FixtureFactory.CreateRectangle(world, 0.7f, 0.8f, ArmDensity), position, new Vector2(x, -2.2f));
                Join(lowerArm.Body, hand, new Vector2(0, 0.3f), -40 * side, 40 * side);

                x = 0.8f * side;
                Fixture upperLeg = AddPart(FixtureFactory.CreateRectangle(world, 1.2f, 2.2f, LegDensity), position, new Vector2(x, -3.4f));
                Join(Body, upperLeg, new Vector2(0, 1f), -5 * side, 70 * side);
                Fixture lowerLeg = AddPart(FixtureFactory.CreateRectangle(world, 1.1f, 2.2f, LegDensity), position, new Vector2(x, -5.5f));
                Join(upperLeg.Body, lowerLeg, new Vector2(0, 1.05f), -5 * side, 5 * side);

                (side > 0 ? _upperLeftArm : _upperRightArm).Add(upperArm);
                (side > 0 ? _lowerLeftArm : _lowerRightArm).Add(lowerArm);
                (side > 0 ? _leftHand : _rightHand).Add(hand);
                (side > 0 ? _upperLeftLeg : _upperRightLeg).Add(upperLeg);
                (side > 0 ? _lowerLeftLeg : _lowerRightLeg).Add(lowerLeg);
            }
        }

        /// <summary>
        /// Makes a new part's body dynamic, places it at its rest offset from the torso centre
        /// and records it.
        /// </summary>
        Fixture AddPart(Fixture fixture, Vector2 position, Vector2 offset)
        {
            fixture.Body.BodyType = BodyType.Dynamic;
            fixture.Body.Position = position + offset;
            fixture.CollisionFilter.CollisionGroup = group;
            _allTheFixtures.Add(fixture);
            restOffsets.Add(offset);
            return fixture;
        }

        /// <summary>
        /// Hinges a part to its parent at anchor (in the part's frame), limiting the part's
        /// angle relative to the parent to lower..upper degrees (the two may come swapped).
        /// </summary>
        void Join(Body parent, Fixture part, Vector2 anchor, float lower, float upper)
        {
            RevoluteJoint joint = JointFactory.CreateRevoluteJoint(world, parent, part.Body, anchor);
            joint.LowerLimit = MathHelper.ToRadians(MathHelper.Min(lower, upper));
            joint.UpperLimit = MathHelper.ToRadians(MathHelper.Max(lower, upper));
            joint.LimitEnabled = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Puts every part back at its rest place and angle relative to the torso's current
        /// position and angle; the parts keep their velocities.
        /// </summary>
        public void resetDoll()
        {
            Vector2 position = Body.Position;
            float angle = Body.Rotation;
            Matrix rotation = Matrix.CreateRotationZ(angle);

            for (int i = 1; i < _allTheFixtures.Count; i++)
                _allTheFixtures[i].Body.SetTransform(
                    position + Vector2.Transform(restOffsets[i], rotation), angle);
        }

        #endregion
    }
}
