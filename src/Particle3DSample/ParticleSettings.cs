/*
 * Settings class describing all the tweakable options used to control the appearance of a
 * particle system. Each ParticleSystem subclass fills one in its InitializeSettings.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Settings class describes all the tweakable options used
    /// to control the appearance of a particle system.
    /// </summary>
    public class ParticleSettings
    {
        /// <summary>
        /// Name of the texture used by this particle system.
        /// </summary>
        public string TextureName = null;

        /// <summary>
        /// Maximum number of particles that can be displayed at one time.
        /// </summary>
        public int MaxParticles = 100;

        /// <summary>
        /// How long these particles will last.
        /// </summary>
        public TimeSpan Duration = TimeSpan.FromSeconds(1);

        /// <summary>
        /// If greater than zero, some particles will last a shorter time than others.
        /// </summary>
        public float DurationRandomness = 0;

        /// <summary>
        /// Controls how much particles are influenced by the velocity of the object
        /// which created them.
        /// </summary>
        public float EmitterVelocitySensitivity = 1;

        /// <summary>
        /// Range of values controlling how much X and Z axis velocity to give each
        /// particle. Values for individual particles are randomly chosen from
        /// somewhere between these limits.
        /// </summary>
        public float MinHorizontalVelocity = 0;
        public float MaxHorizontalVelocity = 0;

        /// <summary>
        /// Range of values controlling how much Y axis velocity to give each particle.
        /// </summary>
        public float MinVerticalVelocity = 0;
        public float MaxVerticalVelocity = 0;

        /// <summary>
        /// Direction and strength of the gravity effect. Note that this can point in any
        /// direction, not just down! The fire effect points it upward to make the flames rise.
        /// </summary>
        public Vector3 Gravity = Vector3.Zero;

        /// <summary>
        /// Controls how the particle velocity will change over their lifetime. If set
        /// to 1, particles keep going at the same speed as when they were created. If
        /// set to 0, particles come to a complete stop right before they die.
        /// </summary>
        public float EndVelocity = 1;

        /// <summary>
        /// Range of values controlling the particle color and alpha.
        /// </summary>
        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;

        /// <summary>
        /// Range of values controlling how fast the particles rotate, in radians a second.
        /// </summary>
        public float MinRotateSpeed = 0;
        public float MaxRotateSpeed = 0;

        /// <summary>
        /// Range of values controlling how big the particles are when first created,
        /// in world units.
        /// </summary>
        public float MinStartSize = 1;
        public float MaxStartSize = 1;

        /// <summary>
        /// Range of values controlling how big particles become at the end of their life.
        /// </summary>
        public float MinEndSize = 1;
        public float MaxEndSize = 1;

        /// <summary>
        /// Alpha blending settings.
        /// </summary>
        public BlendState BlendState = BlendState.NonPremultiplied;
    }
}
