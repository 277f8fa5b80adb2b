/*
 * Base class for the 3D particle effects. Particles live in a circular queue and are simulated on
 * the CPU: Update ages and moves them (their start velocity slowing towards EndVelocity, plus
 * gravity), and retires the oldest once their Duration is over. Draw builds one camera-facing
 * textured quad per particle from the inverse view matrix, growing from its start to its end size,
 * turning and fading in then out over its life, and draws them all through one BasicEffect (no
 * custom shader). The owner calls Update and Draw itself, once per frame and once per viewport.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// The main component in charge of displaying particles.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// One particle: where it is, how it moves, and the random values chosen for it.
        /// </summary>
        struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public Color Color;
            public float RotateSpeed;
            public float StartSize;
            public float EndSize;
            // Makes some particles reach the end of their life sooner (DurationRandomness).
            public float DurationScale;
            // Seconds since the particle was created.
            public float Age;
        }

        // Settings class controls the appearance and animation of this particle system.
        ParticleSettings settings = new ParticleSettings();

        // For loading the particle texture.
        ContentManager content;

        BasicEffect effect;

        // Circular queue of particles: the active ones run from firstActiveParticle up to
        // (not including) firstFreeParticle, oldest first.
        Particle[] particles;
        int firstActiveParticle;
        int firstFreeParticle;

        // Four corners per particle, two triangles each.
        VertexPositionColorTexture[] vertices;
        short[] indices;

        // Camera matrices, set by SetCamera before each Draw.
        Matrix view;
        Matrix projection;

        // Shared random number generator.
        static Random random = new Random();

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;

            InitializeSettings(settings);

            // One slot stays free, so that a full queue can be told from an empty one.
            particles = new Particle[settings.MaxParticles + 1];
            vertices = new VertexPositionColorTexture[settings.MaxParticles * 4];
            indices = new short[settings.MaxParticles * 6];

            for (int i = 0; i < settings.MaxParticles; i++)
            {
                indices[i * 6 + 0] = (short)(i * 4 + 0);
                indices[i * 6 + 1] = (short)(i * 4 + 1);
                indices[i * 6 + 2] = (short)(i * 4 + 2);
                indices[i * 6 + 3] = (short)(i * 4 + 0);
                indices[i * 6 + 4] = (short)(i * 4 + 2);
                indices[i * 6 + 5] = (short)(i * 4 + 3);
            }

            // The owner draws the system itself, once per split-screen viewport, so the game's
            // own component drawing must not draw it again over the screens.
            Visible = false;
        }


        /// <summary>
        /// Derived particle system classes should override this method
        /// and use it to initalize their tweakable settings.
        /// </summary>
        protected abstract void InitializeSettings(ParticleSettings settings);


        /// <summary>
        /// Loads the particle texture and creates the effect that draws it.
        /// </summary>
        protected override void LoadContent()
        {
            effect = new BasicEffect(GraphicsDevice);
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = true;
            effect.Texture = content.Load<Texture2D>(settings.TextureName);
        }


        /// <summary>
        /// Releases the effect; the texture goes with the owner's ContentManager.
        /// </summary>
        protected override void UnloadContent()
        {
            if (effect != null)
                effect.Dispose();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Ages and moves the particles, and retires the ones whose time is over.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            float duration = (float)settings.Duration.TotalSeconds;

            for (int i = firstActiveParticle; i != firstFreeParticle; i = (i + 1) % particles.Length)
            {
                ref Particle particle = ref particles[i];

                particle.Age += elapsed;

                float normalizedAge = Math.Min(particle.Age * particle.DurationScale / duration, 1);

                // The start velocity fades to EndVelocity times itself; gravity keeps adding up.
                Vector3 velocity = particle.Velocity * MathHelper.Lerp(1, settings.EndVelocity, normalizedAge) +
                                   settings.Gravity * particle.Age;

                particle.Position += velocity * elapsed;
            }

            // The oldest particles are at the front of the queue.
            while (firstActiveParticle != firstFreeParticle &&
                   particles[firstActiveParticle].Age >= duration)
            {
                firstActiveParticle = (firstActiveParticle + 1) % particles.Length;
            }

            base.Update(gameTime);
        }


        /// <summary>
        /// Draws the particle system as camera-facing quads.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (firstActiveParticle == firstFreeParticle)
                return;

            // The owner adds the component to the game after it started, and may draw it before
            // the game got round to loading its content.
            if (effect == null)
                LoadContent();

            // The camera's right and up directions in world space face the quads to the camera.
            Matrix cameraWorld = Matrix.Invert(view);
            Vector3 right = cameraWorld.Right;
            Vector3 up = cameraWorld.Up;
            float duration = (float)settings.Duration.TotalSeconds;
            int count = 0;

            for (int i = firstActiveParticle; i != firstFreeParticle; i = (i + 1) % particles.Length)
            {
                Particle particle = particles[i];

                float normalizedAge = Math.Min(particle.Age * particle.DurationScale / duration, 1);

                float halfSize = MathHelper.Lerp(particle.StartSize, particle.EndSize, normalizedAge) / 2;
                float rotation = particle.RotateSpeed * particle.Age;
                float cos = (float)Math.Cos(rotation) * halfSize;
                float sin = (float)Math.Sin(rotation) * halfSize;
                Vector3 axisX = right * cos + up * sin;
                Vector3 axisY = up * cos - right * sin;

                // Fade in quickly and out slowly; the curve peaks near 1 at a third of the life.
                float fade = normalizedAge * (1 - normalizedAge) * (1 - normalizedAge) * 6.7f;
                Color color = particle.Color;
                color.A = (byte)(color.A * MathHelper.Clamp(fade, 0, 1));

                // Clockwise on screen, so the quads survive counter-clockwise culling.
                int v = count * 4;
                vertices[v + 0] = new VertexPositionColorTexture(particle.Position - axisX + axisY, color, new Vector2(0, 0));
                vertices[v + 1] = new VertexPositionColorTexture(particle.Position + axisX + axisY, color, new Vector2(1, 0));
                vertices[v + 2] = new VertexPositionColorTexture(particle.Position + axisX - axisY, color, new Vector2(1, 1));
                vertices[v + 3] = new VertexPositionColorTexture(particle.Position - axisX - axisY, color, new Vector2(0, 1));
                count++;
            }

            GraphicsDevice device = GraphicsDevice;
            BlendState oldBlendState = device.BlendState;
            DepthStencilState oldDepthStencilState = device.DepthStencilState;

            // Particles are tested against the depth buffer but do not write to it.
            device.BlendState = settings.BlendState;
            device.DepthStencilState = DepthStencilState.DepthRead;

            effect.View = view;
            effect.Projection = projection;
            effect.CurrentTechnique.Passes[0].Apply();

            device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
                                             vertices, 0, count * 4, indices, 0, count * 2);

            device.BlendState = oldBlendState;
            device.DepthStencilState = oldDepthStencilState;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the camera view and projection matrices.
        /// </summary>
        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }


        /// <summary>
        /// Adds a new particle to the system. When the system is full the particle is dropped.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            int nextFreeParticle = (firstFreeParticle + 1) % particles.Length;

            if (nextFreeParticle == firstActiveParticle)
                return;

            // Adjust the input velocity based on how much
            // this particle system wants to be affected by it.
            velocity *= settings.EmitterVelocitySensitivity;

            // Add in some random amount of horizontal velocity.
            float horizontalVelocity = MathHelper.Lerp(settings.MinHorizontalVelocity,
                                                       settings.MaxHorizontalVelocity,
                                                       (float)random.NextDouble());

            double horizontalAngle = random.NextDouble() * MathHelper.TwoPi;

            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);

            // Add in some random amount of vertical velocity.
            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity,
                                          settings.MaxVerticalVelocity,
                                          (float)random.NextDouble());

            Particle particle;
            particle.Position = position;
            particle.Velocity = velocity;
            particle.Color = Color.Lerp(settings.MinColor, settings.MaxColor, (float)random.NextDouble());
            particle.RotateSpeed = MathHelper.Lerp(settings.MinRotateSpeed, settings.MaxRotateSpeed,
                                                   (float)random.NextDouble());
            particle.StartSize = MathHelper.Lerp(settings.MinStartSize, settings.MaxStartSize,
                                                 (float)random.NextDouble());
            particle.EndSize = MathHelper.Lerp(settings.MinEndSize, settings.MaxEndSize,
                                               (float)random.NextDouble());
            particle.DurationScale = 1 + (float)random.NextDouble() * settings.DurationRandomness;
            particle.Age = 0;

            particles[firstFreeParticle] = particle;
            firstFreeParticle = nextFreeParticle;
        }

        #endregion
    }
}
