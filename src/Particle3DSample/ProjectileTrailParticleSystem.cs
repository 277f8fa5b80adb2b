/*
 * Smoke trail left behind a moving projectile: small, long-lived puffs.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for leaving smoke trails behind the rocket projectiles.
    /// </summary>
    public class ProjectileTrailParticleSystem : ParticleSystem
    {
        public ProjectileTrailParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }


        /// <summary>
        /// Runs from the base constructor before the particle arrays are sized, so MaxParticles
        /// here fixes the queue at 1001 slots.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles/smoke";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(3);

            // DurationScale falls between 1 and 2.5, so a puff fades out after 1.2 to 3 seconds,
            // while Update retires it only at 3 seconds of age.
            settings.DurationRandomness = 1.5f;

            // Each puff keeps a tenth of the emitter's velocity: at 10 units a second, it starts
            // at about 1.
            settings.EmitterVelocitySensitivity = 0.1f;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0.025f;

            settings.MinVerticalVelocity = -0.025f;
            settings.MaxVerticalVelocity = 0.025f;

            // Color.Lerp blends every channel, alpha included, before Draw scales alpha by the
            // fade.
            settings.MinColor = new Color(64, 96, 128, 255);
            settings.MaxColor = new Color(255, 255, 255, 128);

            settings.MinRotateSpeed = -4;
            settings.MaxRotateSpeed = 4;

            settings.MinStartSize = 0.025f;
            settings.MaxStartSize = 0.075f;

            settings.MinEndSize = 0.1f;
            settings.MaxEndSize = 0.275f;
        }
    }
}
