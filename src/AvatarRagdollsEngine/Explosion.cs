/*
 * One bomb explosion: when created it throws a burst of fiery particles and a burst of
 * smoke particles out from its position, then waits about as long as the burst lasts. The
 * particles themselves live on in their particle systems.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Particle3DSample;
#endregion

namespace AvatarRagdollsEngine
{
    /// <summary>
    /// Emits the particles of one explosion and tells its owner when it is over.
    /// </summary>
    class Explosion
    {
        #region Constants

        const int numExplosionParticles = 30;
        const int numExplosionSmokeParticles = 50;

        // Seconds the explosion counts as running.
        const float lifespan = 1.5f;

        #endregion

        #region Fields

        float age;

        #endregion

        /// <summary>
        /// Creates an explosion at the given world position, emitting all its particles.
        /// </summary>
        public Explosion(ParticleSystem explosionParticles,
                         ParticleSystem explosionSmokeParticles, Vector3 position)
        {
            for (int i = 0; i < numExplosionParticles; i++)
                explosionParticles.AddParticle(position, Vector3.Zero);

            for (int i = 0; i < numExplosionSmokeParticles; i++)
                explosionSmokeParticles.AddParticle(position, Vector3.Zero);
        }


        /// <summary>
        /// Updates the explosion. Returns false once it is over.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            age += (float)gameTime.ElapsedGameTime.TotalSeconds;

            return age < lifespan;
        }
    }
}
