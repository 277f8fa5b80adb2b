/*
 * Groups a physics fixture, the model drawn for it and the scale factor that relates the two, so
 * code can carry all three together and resize the model to match its physics body.
 */
#region Using Statements
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Graphics;
#endregion


namespace AvatarRagdollsEngine
{
    //______________________________________________________________
    //
    // We need this to encapsulate scale correction, model and fixture
    //______________________________________________________________
    class Fixture2Model
    {

        public Fixture _fixture;
        public Model _model;
        public float scaleFactor;

        /// <summary>
        /// The ref parameters are only read, so the caller's variables are left unchanged; the
        /// object keeps its own references to the fixture and model.
        /// </summary>
        public Fixture2Model(ref Fixture f, ref Model m, float s)
        {
            _fixture = f;
            _model = m;
            scaleFactor = s;
        }
    }
}
