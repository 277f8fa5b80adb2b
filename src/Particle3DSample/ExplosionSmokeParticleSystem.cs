/*
 * Smoke of an explosion: pale, slow particles thrown out and up that sink and spread.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for creating the smokey part of the explosions.
    /// </summary>
    public class ExplosionSmokeParticleSystem : ParticleSystem
    {
        public ExplosionSmokeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles/smoke";

            settings.MaxParticles = 200;

            settings.Duration = TimeSpan.FromSeconds(4);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 1.25f;

            settings.MinVerticalVelocity = -0.25f;
            settings.MaxVerticalVelocity = 1.25f;

            settings.Gravity = new Vector3(0, -0.25f, 0);

            settings.EndVelocity = 0;

            // Grey and partly see-through, so the fiery burst drawn before it still shows.
            settings.MinColor = new Color(128, 128, 128, 160);
            settings.MaxColor = new Color(200, 200, 200, 200);

            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;

            settings.MinStartSize = 0.25f;
            settings.MaxStartSize = 0.25f;

            settings.MinEndSize = 1.5f;
            settings.MaxEndSize = 3;
        }
    }
}
