/*
 * Plume of long-lasting smoke that rises and drifts sideways.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for creating a giant plume of long lasting smoke.
    /// </summary>
    public class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles/smoke";

            settings.MaxParticles = 600;

            settings.Duration = TimeSpan.FromSeconds(10);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0.375f;

            settings.MinVerticalVelocity = 0.25f;
            settings.MaxVerticalVelocity = 0.5f;

            // Create a wind effect by tilting the gravity vector sideways.
            settings.Gravity = new Vector3(-0.05f, -0.0125f, 0);

            settings.EndVelocity = 0.75f;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 0.1f;
            settings.MaxStartSize = 0.175f;

            settings.MinEndSize = 0.875f;
            settings.MaxEndSize = 3.5f;
        }
    }
}
