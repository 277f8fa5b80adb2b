/*
 * Runs a split-screen climbing game in which each active local player steers a physics ragdoll up
 * between two tall walls full of crates while water rises underneath, and each player's best
 * height becomes their score. LoadContent builds the Farseer world, the viewports, the particle
 * systems and the models. Update reads the gamepads, applies spin, jump and bomb impulses, adds
 * crate rows above the highest player, steps the world and raises the water. Draw renders every
 * player's viewport from that shared state. CharacterAfterCollision is attached to each player
 * ragdoll fixture and reads the int UserData tags on fixtures to decide when a player may jump,
 * when crates come loose and when a crate explodes. Per-player state lives in parallel arrays
 * indexed by player slot 0 to 3, and physics coordinates are multiplied by WORLDCONVERSIONFACTOR
 * for drawing.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using FarseerPhysics.DemoBaseXNA;
using FarseerPhysics.DemoBaseXNA.DemoShare;
using FarseerPhysics.DebugViews;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

using PlayerIndex = Microsoft.Xna.Framework.PlayerIndex;

using Particle3DSample;

using FarseerPhysics.Common;

#endregion

namespace AvatarRagdollsEngine
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    internal class GameplayScreen : GameScreen
    {

        #region Fields
        // Gameplayscreen Settings
        float cameraArc = CameraDefaultArc;
        float cameraRotation = CameraDefaultRotation;
        const float CameraDefaultArc = MathHelper.PiOver4;
        const float CameraDefaultRotation = MathHelper.Pi;
        const float CameraDefaultDistance = 64;
        float globalScale = 1.0f;
        /// <summary>
        /// Scale from physics coordinates to render coordinates: positions are multiplied by it for
        /// drawing and divided by it to go back, so a crate at physics Y 160 is drawn at 160 ×
        /// 0.1315 ≈ 21.0.
        /// </summary>
        const float WORLDCONVERSIONFACTOR = 0.1315f;
        /// <summary>
        /// Angle in degrees used to rotate the extra avatar placements and the ball positions about
        /// Z before they enter the physics world.
        /// </summary>
        float PENDENZA = -30f;
        /// <summary>
        /// Physics-unit offset that Draw applies to each view's vertical translation after
        /// converting it with WORLDCONVERSIONFACTOR, giving 12 × 0.1315 ≈ 1.58.
        /// </summary>
        float verticalDelta = 12f;

        // Physics Configuration
        public FarseerPhysics.Dynamics.World fWorld { get; set; }
        public FarseerPhysics.DebugViews.DebugViewXNA DebugView { get; set; }

        // Content Settings
        ContentManager content;
        SpriteFont gameFont;
        Texture2D Abutton;
        Texture2D Bbutton;

        // Particle Systems
        private List<Explosion> explosions = new List<Explosion>();
        private Random random = new Random();

        /// <summary>
        /// These five systems are registered as game components but disabled, so
        /// UpdateParticleSystem advances them and Draw renders them once per viewport with that
        /// viewport's camera.
        /// </summary>
        private ParticleSystem explosionParticles;
        private ParticleSystem explosionSmokeParticles;
        private ParticleSystem projectileTrailParticles;
        private ParticleSystem smokePlumeParticles;
        private ParticleSystem fireParticles;

        // Animation representing the player's Avatar
        AvatarExpression avatarExpression = new AvatarExpression();
        /// <summary>
        /// Render-space position of each player's ragdoll torso, refreshed by UpdateAvatarMovement;
        /// its Y drives height, score, camera, sky scroll and the choice of pivotPlayer.
        /// </summary>
        Vector3[] avatarPos;

        // Blend state used by the in-game menu transitions.
        float pauseAlpha;

        SpriteFont font;

        //FRAGILE OBJECTS
        Model[] crate;
        Model[] number;

        //physics objects
        GeometricPrimitive ground;
        GeometricPrimitive sphere;

        /// <summary>
        /// Positions in render units, divided back into physics units when their crates are
        /// created; LoadContent fills this list only for a single player.
        /// </summary>
        List<Vector2> crates2add;
        List<Vector2> balls;
        List<Vector2> activeBalls;

        /// <summary>
        /// Every crate paired with its model and scale; Draw renders from it and removes entries
        /// that sink far below the water, and both explosion paths push the bodies in it.
        /// </summary>
        List<Fixture2Model> worldobjects;

        //SKYBOX
        Texture2D sky;

        Texture2D pixel;

        Quad quad;
        VertexDeclaration vertexDeclaration;
        BasicEffect quadEffect;

        /// <summary>
        /// Set when the last living player falls below the water; HandleInput then opens the
        /// game-over screen once that player's message has run out.
        /// </summary>
        bool GAMEISOVER = false;
        /// <summary>
        /// Index of the highest active player; crate rows, falling crates, the water rise and the
        /// extra avatars' view all follow this player.
        /// </summary>
        int pivotPlayer = 0;

        Matrix world;
        Matrix[] view;
        Matrix[] projection;

        Viewport[] viewport;

        /// <summary>
        /// One ragdoll per player slot; slots of inactive players stay null.
        /// </summary>
        public ExtRagdoll[] _ragdoll;
        public ExtRagdoll[] _otherRagdolls;

        /// <summary>
        /// Camera Z distance per player, set in LoadContent from the player count and changed by
        /// the triggers in HandleCameraInput.
        /// </summary>
        float[] cameraDistance;

        /// <summary>
        /// Jump charge per player, built up while A is held in contact and then drained by elapsed
        /// milliseconds while the jump impulse is applied.
        /// </summary>
        float[] jumpTime;
        /// <summary>
        /// Pending jump impulse per player, set when A is released and decayed each frame while
        /// jumpTime stays positive.
        /// </summary>
        Vector2[] force;

        //oltre l'altezza 
        float[] maxHEIGHT;
        /// <summary>
        /// Milliseconds until the ragdoll is reset after a bomb hit; Update resets the doll once
        /// the countdown drops below zero.
        /// </summary>
        float[] resetDollTimer;

        // player state
        bool[] playerisDead;
        /// <summary>
        /// Milliseconds left on the game-over message of a fallen player, counted down in Draw.
        /// </summary>
        double[] deadMessage;
        /// <summary>
        /// Set by CharacterAfterCollision when a ragdoll part touches a fixture with a non-zero int
        /// UserData, and cleared when the player jumps or uses the bomb, so both need fresh
        /// contact.
        /// </summary>
        bool[] isTouching;
        /// <summary>
        /// True while A is held during a jump charge; it holds back the jump impulse and sideways
        /// steering and makes Draw show the arrow.
        /// </summary>
        bool[] APressed;
        bool[] BPressed;
        /// <summary>
        /// Bomb cooldown in milliseconds; a new bomb needs it at or below zero.
        /// </summary>
        double[] bombTimer;
        /// <summary>
        /// Current render-space height per player, never below zero; the HUD, sky fade, wall
        /// segments and height markers read it.
        /// </summary>
        float[] HEIGHT;

        // world state
        int lastAreaSpawned;
        /// <summary>
        /// Milliseconds until the next falling crate; it starts at zero, so the first one spawns on
        /// the first active update.
        /// </summary>
        double spawnTime;
        /// <summary>
        /// Count of falling crates so far; it shortens the spawn interval and speeds up the water.
        /// </summary>
        int spawned;
        /// <summary>
        /// Water surface in physics units; ragdoll and crate bodies are compared against it
        /// directly, and Draw scales it for rendering.
        /// </summary>
        float waterLevel;

        // sounds
        SoundEffectInstance wooshing;
        /// <summary>
        /// Game time in milliseconds of the last body-hit sound, used to space those sounds at
        /// least 40 ms apart.
        /// </summary>
        double lastHit;

        // camera
        Vector3 CameraPos;
        /// <summary>
        /// Smoothed camera offsets driven by ragdoll velocity in HandleCameraInput: Xsweep and
        /// Ysweep shift the eye, and maxDistance pulls it back during fast vertical motion.
        /// </summary>
        float[] maxDistance;
        float[] Xsweep;
        float[] Ysweep;

        // other avatars
        int OTHERAVATARS;
        /// <summary>
        /// Pose and renderer for each extra avatar; LoadContent sizes these arrays by OTHERAVATARS.
        /// </summary>
        List<Matrix>[] otherAvatarsBoneTransforms;
        AvatarRenderer[] otherAvatarsRenderer;

        //gamepad
        GamePadState[] currentGamePadState;
        /// <summary>
        /// Previous frame's pad state, which lets Update see the A button going from pressed to
        /// released.
        /// </summary>
        GamePadState[] lastGamePadState;

        /// <summary>
        /// One arrow texture per player slot, drawn while that player charges a jump.
        /// </summary>
        Texture2D[] arrow;
        #endregion

        #region Initialization
        /// <summary>
        /// Number of active players at construction; Update lowers it as players die and ends the
        /// game when the last one falls.
        /// </summary>
        int PlayersNumber = 0;
        /// <summary>
        /// Creates the physics world, the arrow quad and the per-player arrays; every array of four
        /// follows the four player slots.
        /// </summary>
        public GameplayScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Gravity pulls along negative physics Y with magnitude 20.
            fWorld = new World(new Vector2(0, -20));  //creazione del mondo fisico

            // A 1×1 quad centred at Y 0.5, so its lower edge sits on the origin; drawArrow lifts
            // and rotates it from there.
            quad = new Quad(new Vector3(0, 0.5f, 0), Vector3.Backward, Vector3.Up, 1f, 1f);

            currentGamePadState = new GamePadState[4];
            lastGamePadState = new GamePadState[4];
            avatarPos = new Vector3[4];
            playerisDead = new Boolean[4];
            deadMessage = new double[4];
            APressed = new Boolean[4];
            BPressed = new Boolean[4];
            isTouching = new Boolean[4];
            bombTimer = new double[4];
            jumpTime = new Single[4];
            force = new Vector2[4];
            HEIGHT = new Single[4];
            maxHEIGHT = new Single[4];
            resetDollTimer = new float[4];
            maxDistance = new float[4];
            Xsweep = new float[4];
            Ysweep = new float[4];
            GAMEISOVER = false;
            waterLevel = -10;
            spawned = 0;

            //numero dei giocatori attivi
            for (int i = 0; i < 4; i++)
                if (localPlayers._isActive[i] == true)
                {
                    // The count comes from the shared localPlayers data, so this screen must be
                    // created after the players have joined; it picks the camera distance and the
                    // viewport layout.
                    PlayersNumber++;
                }

            avatarExpression = new AvatarExpression();
        }
        #endregion

        #region Loading

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // The content manager is created only once, so a second load reuses it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            cameraDistance = new Single[4];
            Single incdist = 0;
            // Extra camera distance by player count: each camera sits at 64 with one player, 70
            // with two, 73 with three and 62 with four.
            if (PlayersNumber == 1) incdist = 0;
            if (PlayersNumber == 2) incdist = 6;
            if (PlayersNumber == 3) incdist = 9;
            if (PlayersNumber == 4) incdist = -2;

            cameraDistance[0] = CameraDefaultDistance+ incdist;
            cameraDistance[1] = CameraDefaultDistance + incdist;
            cameraDistance[2] = CameraDefaultDistance + incdist;
            cameraDistance[3] = CameraDefaultDistance + incdist;
            Abutton = content.Load<Texture2D>("menu/Abutton");
            Bbutton = content.Load<Texture2D>("menu/Bbutton");
            //explosion particle system
            explosionParticles = new ExplosionParticleSystem(ScreenManager.Game, content);
            explosionSmokeParticles = new ExplosionSmokeParticleSystem(ScreenManager.Game, content);
            projectileTrailParticles = new ProjectileTrailParticleSystem(ScreenManager.Game, content);
            smokePlumeParticles = new SmokePlumeParticleSystem(ScreenManager.Game, content);
            fireParticles = new FireParticleSystem(ScreenManager.Game, content);

            smokePlumeParticles.DrawOrder = 100;
            explosionSmokeParticles.DrawOrder = 200;
            projectileTrailParticles.DrawOrder = 300;
            explosionParticles.DrawOrder = 400;
            fireParticles.DrawOrder = 500;

            ScreenManager.Game.Components.Add(explosionParticles);
            ScreenManager.Game.Components.Add(explosionSmokeParticles);
            ScreenManager.Game.Components.Add(projectileTrailParticles);
            ScreenManager.Game.Components.Add(smokePlumeParticles);
            ScreenManager.Game.Components.Add(fireParticles);

            // Disabled components are not updated by the game loop; UpdateParticleSystem calls
            // Update on them once per active frame instead.
            explosionParticles.Enabled = false;
            explosionSmokeParticles.Enabled = false;
            projectileTrailParticles.Enabled = false;
            smokePlumeParticles.Enabled = false;
            fireParticles.Enabled = false;
            gameFont = content.Load<SpriteFont>("Fonts/gamefont");

            font = content.Load<SpriteFont>("Fonts/font");

            // A 1×1 white texture, stretched and tinted for the HUD banner and the viewport
            // borders.
            pixel = new Texture2D(ScreenManager.GraphicsDevice, 1, 1);
            pixel.SetData<Color>(new Color[1] { Color.White });

            sky = content.Load<Texture2D>("Clouds");
            #region Avatars Presence Load
            //OTHER AVATARS PRESENCE
            _otherRagdolls = new ExtRagdoll[OTHERAVATARS];
            otherAvatarsBoneTransforms = new List<Matrix>[OTHERAVATARS];
            otherAvatarsRenderer = new AvatarRenderer[OTHERAVATARS];

            for (int i = 0; i < OTHERAVATARS; i++)
            {

                // Each pose starts as 71 identity matrices with both upper arms given a zero
                // rotation.
                int NUM_BONES = 71;
                otherAvatarsBoneTransforms[i] = Enumerable.Repeat(Matrix.Identity, NUM_BONES).ToList();
                otherAvatarsBoneTransforms[i][(int)AvatarBone.ArmUpperLeft] =
                    Matrix.CreateRotationZ(MathHelper.ToRadians(0));
                otherAvatarsBoneTransforms[i][(int)AvatarBone.ArmUpperRight] =
                    Matrix.CreateRotationZ(MathHelper.ToRadians(0));
            }
            for (int i = 0; i < OTHERAVATARS; i++)
            {
                // Extra avatars go in rows of ten, 6 units apart from X -15, each row 80 units
                // higher; for i = 12 that is (-3, 160) before the rotation by PENDENZA.
                Vector2 position = new Vector2((i % 10) * 6 - 15, 80 * (i / 10 + 1));
                Matrix placement = Matrix.CreateTranslation(new Vector3(position.X, position.Y, 0f)) *
                                    Matrix.CreateRotationZ(MathHelper.ToRadians(PENDENZA));
                // Only the translation of the rotated placement is kept as the ragdoll's start
                // point.
                position = new Vector2(placement.Translation.X, placement.Translation.Y);
                this._otherRagdolls[i] = new ExtRagdoll(fWorld, position);

                this._otherRagdolls[i].Body.UserData = 1024;

            }
            #endregion
            #region Create World

            //crates to add
            crates2add = new List<Vector2>();
            balls = new List<Vector2>();
            activeBalls = new List<Vector2>();
            //world objects
            worldobjects = new List<Fixture2Model>();

            ground = new CubePrimitive(ScreenManager.GraphicsDevice);
            sphere = new SpherePrimitive(ScreenManager.GraphicsDevice);

            #region Models Load
            // Eleven crate models, crate1 to crate11, stored at indexes 0 to 10 to match the crate
            // type rolled later.
            crate = new Model[11];
            for (int i = 1; i <= 11; i++)
                crate[i - 1] = content.Load<Model>("Models/crate" + i);

            number = new Model[100];
            for (int i = 0; i < 100; i++)
            {
                // Height markers for 10, 20, up to 1000; an asset that fails to load leaves its
                // slot null, and Draw skips null slots.
                try { number[i] = content.Load<Model>("Models/" + (((i + 1) * 10))); }
                catch (Exception) { }
            }
            #endregion

            #region WorldFixture
            Fixture f, left, right;

            //acqua
            f = FixtureFactory.CreateRectangle(fWorld, 110, 15, 20);
            // A static slab 110 wide and 15 tall centred at Y -15, so its top is at -7.5; its
            // UserData 100 makes contact with it count as touching in CharacterAfterCollision.
            f.Body.Position = new Vector2(0, -15);
            f.Body.IsStatic = true;
            f.Body.UserData = 100;
            f.UserData = 100;

            //bordo sinistro
            left = FixtureFactory.CreateRectangle(fWorld, 20, 15000, 20);
            // Walls 20 wide and 15000 tall at X ±60, so their inner faces are at ±50 and their
            // bottoms at -7.5, level with the top of the water slab.
            left.Body.Position = new Vector2(-60, 7500 - 7.5f);
            left.Body.IsStatic = true;

            //bordo destro
            right = FixtureFactory.CreateRectangle(fWorld, 20, 15000, 20);
            right.Body.Position = new Vector2(+60, 7500 - 7.5f);
            right.Body.IsStatic = true;

            //RAGDOLL
            _ragdoll = new ExtRagdoll[4];

            //CRASH TEST DUMMIES
            for (int i = 0; i < 4; i++)
                if (localPlayers._isActive[i] == true)
                {
                    // Players start 15 units apart at Y 8: slot 0 at X -30 up to slot 3 at X 15.
                    this._ragdoll[i] = new ExtRagdoll(fWorld, new Vector2(15 * (i - 2), 8));
                    foreach (Fixture fa in this._ragdoll[i]._allTheFixtures)
                    {
                        // UserData 0 keeps contacts with ragdoll parts from counting in
                        // CharacterAfterCollision, and attaching the handler to every part lets
                        // any limb register contact.
                        fa.UserData = 0;
                        fa.Friction = 5f; //aggiungo attrito per evitare che cincino dappertutto
                        fa.AfterCollision += CharacterAfterCollision;
                    }
                }

            //in podio
            if (PlayersNumber == 1)
            {
                // Three single-player crates given in render units; the loop below divides them
                // back, giving physics positions (0,9), (10,13) and (15,16).
                crates2add.Add(new Vector2(0 * WORLDCONVERSIONFACTOR, 9 * WORLDCONVERSIONFACTOR));
                crates2add.Add(new Vector2(10 * WORLDCONVERSIONFACTOR, 13 * WORLDCONVERSIONFACTOR));
                crates2add.Add(new Vector2(15 * WORLDCONVERSIONFACTOR, 16 * WORLDCONVERSIONFACTOR));
            }

            foreach (Vector2 position in crates2add)
            {//CRATES
                // Dynamic 12×12 crates drawn with model crate[2] at scale 0.0156.
                f = FixtureFactory.CreateRectangle(fWorld, 12, 12, 2f);
                Vector2 pos = position;
                pos /= WORLDCONVERSIONFACTOR;
                f.Body.SetTransform(pos, MathHelper.ToRadians(0));
                f.CollisionFilter.CollisionCategories = int.MaxValue;
                f.CollisionFilter.CollidesWith = int.MaxValue;
                f.UserData = 1;
                f.Body.IsStatic = false;
                f.Body.BodyType = BodyType.Dynamic;
                worldobjects.Add(new Fixture2Model(ref f, ref crate[2], 0.0052f * 3));
            }

            //crate muraglia identici
            for (int i = 0; i < 50; i++)
            {
                // Fifty rows of static crates, one per row, each 8, 12 or 16 units square
                // depending on StackSize.
                int StackSize = random.Next(2, 5);
                // X is a random multiple of StackSize between -40 and 40, so StackSize 4 gives -40
                // to 40 in steps of 4 and a 16-wide crate at 40 reaches 48, inside the wall face
                // at 50; rows are 16 units apart from Y 16.
                Vector2 pos = new Vector2(random.Next(-40 / StackSize, 40 / StackSize + 1) * StackSize, 16 + 16 * i);

                Fixture t = FixtureFactory.CreateRectangle(fWorld, 4 * StackSize, 4 * StackSize, 2f);

                //Random type crate spanwned
                int typeCrate = random.Next(0, 11);

                // Certain types become type 2 in lower rows: type 8 (UserData 9, which explodes in
                // CharacterAfterCollision) below row 40, and type 1 (UserData 2) and type 0
                // (UserData 1) below rows 70 and 100, which covers all fifty rows here.
                if ((i < 40) && (typeCrate == 8))
                    typeCrate = 2;

                if ((i < 70) && (typeCrate == 1))
                    typeCrate = 2;

                if ((i < 100) && (typeCrate == 0))
                    typeCrate = 2;

                t.Body.SetTransform(pos, MathHelper.ToRadians(0));
                t.CollisionFilter.CollisionCategories = int.MaxValue;
                t.CollisionFilter.CollidesWith = int.MaxValue;
                // UserData is the type plus one, 1 to 11; CharacterAfterCollision reads it from
                // fixtureB.
                t.UserData = typeCrate + 1;
                // Rows start static; touching a crate with UserData 1 or 2 makes it dynamic.
                t.Body.IsStatic = true;
                t.Friction = 5f; //aggiungo attrito per evitare che cincino dappertutto
                worldobjects.Add(new Fixture2Model(ref t, ref crate[typeCrate], 0.0052f * StackSize));

                lastAreaSpawned = 50;
            }

            //BALLS
            foreach (Vector2 position in balls)
            {//CRATES
                // Ball positions are rotated by PENDENZA and converted to physics units; UserData
                // 1 makes contact with them count.
                f = FixtureFactory.CreateCircle(fWorld, 4f, 10f);
                Vector2 pos = position;
                pos = Vector2.Transform(pos, Matrix.CreateRotationZ(MathHelper.ToRadians(PENDENZA)));
                pos /= WORLDCONVERSIONFACTOR;
                f.Body.SetTransform(pos, MathHelper.ToRadians(PENDENZA));
                f.CollisionFilter.CollisionCategories = int.MaxValue;
                f.CollisionFilter.CollidesWith = int.MaxValue;
                f.UserData = 1;
            }

            foreach (Vector2 position in activeBalls)
            {//CRATES
                // Larger frictionless balls; UserData 20 counts as a real contact in
                // CharacterAfterCollision as fixtureA or as fixtureB.
                f = FixtureFactory.CreateCircle(fWorld, 8f, 10f);
                Vector2 pos = position;
                pos = Vector2.Transform(pos, Matrix.CreateRotationZ(MathHelper.ToRadians(PENDENZA)));
                pos /= WORLDCONVERSIONFACTOR;
                f.Body.SetTransform(pos, MathHelper.ToRadians(PENDENZA));
                f.Friction = 0f;
                f.CollisionFilter.CollisionCategories = int.MaxValue;
                f.CollisionFilter.CollidesWith = int.MaxValue;
                f.UserData = 20;
            }
            #endregion

            #endregion

            /* MULTIPLAYER VIEWPORTS */
            #region Multiplayer Viewports
            viewport = new Viewport[4];
            // Three or four players: four quadrants, each half the width and half the height,
            // taken by slot index.
            if (PlayersNumber >= 3)
            {

                viewport[0] = new Viewport
                {
                    MinDepth = 0,
                    MaxDepth = 1,
                    X = 0,
                    Y = 0,
                    Width = ScreenManager.GraphicsDevice.Viewport.Width / 2,
                    Height = ScreenManager.GraphicsDevice.Viewport.Height / 2
                };
                viewport[1] = new Viewport
                {
                    MinDepth = 0,
                    MaxDepth = 1,
                    X = ScreenManager.GraphicsDevice.Viewport.Width / 2,
                    Y = 0,
                    Width = ScreenManager.GraphicsDevice.Viewport.Width / 2,
                    Height = ScreenManager.GraphicsDevice.Viewport.Height / 2
                };
                viewport[2] = new Viewport
                {
                    MinDepth = 0,
                    MaxDepth = 1,
                    X = 0,
                    Y = ScreenManager.GraphicsDevice.Viewport.Height / 2,
                    Width = ScreenManager.GraphicsDevice.Viewport.Width / 2,
                    Height = ScreenManager.GraphicsDevice.Viewport.Height / 2
                };
                viewport[3] = new Viewport
                {
                    MinDepth = 0,
                    MaxDepth = 1,
                    X = ScreenManager.GraphicsDevice.Viewport.Width / 2,
                    Y = ScreenManager.GraphicsDevice.Viewport.Height / 2,
                    Width = ScreenManager.GraphicsDevice.Viewport.Width / 2,
                    Height = ScreenManager.GraphicsDevice.Viewport.Height / 2
                };
            }
            // One player: every slot gets the full screen, so whichever slot is active draws to
            // it.
            if (PlayersNumber == 1)
            {
                viewport[0] = new Viewport
                {
                    MinDepth = 0,
                    MaxDepth = 1,
                    X = 0,
                    Y = 0,
                    Width = ScreenManager.GraphicsDevice.Viewport.Width,
                    Height = ScreenManager.GraphicsDevice.Viewport.Height
                };
                viewport[1] = viewport[0];
                viewport[2] = viewport[0];
                viewport[3] = viewport[0];
            }
            if (PlayersNumber == 2)
            {
                // Two players: the first active slot gets the left half and the second the right
                // half, whatever their indexes; the other slots keep a default viewport.
                bool firstViewportSet = false;
                for (int i = 0; i < 4; i++)
                    if (localPlayers._isActive[i] == true)
                    {

                        if (firstViewportSet == false)
                        {
                            viewport[i] = new Viewport
                            {
                                MinDepth = 0,
                                MaxDepth = 1,
                                X = 0,
                                Y = 0,
                                Width = ScreenManager.GraphicsDevice.Viewport.Width / 2,
                                Height = ScreenManager.GraphicsDevice.Viewport.Height
                            };
                            firstViewportSet = true;
                        }
                        else
                        {
                            viewport[i] = new Viewport
                            {
                                MinDepth = 0,
                                MaxDepth = 1,
                                X = ScreenManager.GraphicsDevice.Viewport.Width / 2,
                                Y = 0,
                                Width = ScreenManager.GraphicsDevice.Viewport.Width / 2,
                                Height = ScreenManager.GraphicsDevice.Viewport.Height
                            };
                            break;
                        }
                    }
            }
            #endregion

            view = new Matrix[4];
            projection = new Matrix[4];

            // Load the player's Avatar and animation clip
            for (int p = 0; p < 4; ++p)
            {
                if (localPlayers._isActive[p] && localPlayers._avatar[p] != null)
                {
                    // A narrow field of view (π/32, about 5.6°) from a distant camera, with each
                    // viewport's own aspect ratio; inactive slots keep a zero projection.
                    projection[p] = Matrix.CreatePerspectiveFieldOfView(
                        MathHelper.PiOver4 / 8,
                        viewport[p].AspectRatio, 1f, 10000f);
                    localPlayers._avatar[p].Projection = projection[p];
                    localPlayers._avatar[p].AmbientLightColor = new Vector3(0.8f, 0.8f, 0.8f);
                }
            }

            world = Matrix.Identity;

            if (fWorld != null)
            {
                DebugView = new DebugViewXNA(fWorld);
                DebugView.DefaultShapeColor = Color.White;
                DebugView.SleepingShapeColor = Color.LightGray;
            }

            // The pivot starts at the controlling player, and Update moves it to the highest
            // player.
            pivotPlayer = (int)ControllingPlayer;

            //load load the content for the arrow direction
            arrow = new Texture2D[4];
            for (int i = 0; i < 4; i++)
                arrow[i] = content.Load<Texture2D>("arrow" + i);


            // Effect for the arrow quad; drawArrow sets its texture, view, projection and world
            // before each draw.
            quadEffect = new BasicEffect(ScreenManager.GraphicsDevice);
            quadEffect.EnableDefaultLighting();
            quadEffect.World = Matrix.Identity;

            // Turn on the texture - otherwise the quad renders as a flat black object
            quadEffect.TextureEnabled = true;
            // Start with the first arrow texture
            quadEffect.Texture = arrow[0];
            quadEffect.Alpha = 1;

            quadEffect.PreferPerPixelLighting = true;
            // Vertex layout of position, normal and texture coordinate at byte offsets 0, 12 and
            // 24.
            vertexDeclaration = new VertexDeclaration
            (
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
            );

            DebugView.LoadContent(ScreenManager.GraphicsDevice, content);
            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
            AudioManager.PlaySoundTrack();
        }


        /// <summary>
        /// Releases what LoadContent created: the particle components leave the game's component
        /// list before they are disposed, and the content manager then unloads every loaded asset.
        /// </summary>
        public override void UnloadContent()
        {
            // The particle systems and the resources made here belong to this game only.
            foreach (ParticleSystem particleSystem in new ParticleSystem[] { explosionParticles,
                explosionSmokeParticles, projectileTrailParticles, smokePlumeParticles, fireParticles })
            {
                ScreenManager.Game.Components.Remove(particleSystem);
                particleSystem.Dispose();
            }
            pixel.Dispose();
            quadEffect.Dispose();
            ground.Dispose();
            sphere.Dispose();

            content.Unload();
        }



        #endregion

        #region Update and Draw

        /// <summary>
        /// Total game time in milliseconds at the current update; CharacterAfterCollision compares
        /// it with lastHit to space hit sounds.
        /// </summary>
        double theGameTime = 0;
        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The base gets false for coveredByOtherScreen, while the real value still drives
            // pauseAlpha below.
            base.Update(gameTime, otherScreenHasFocus, false);
            theGameTime = gameTime.TotalGameTime.TotalMilliseconds;
            // Gradually fade in or out depending on whether we are covered by the pause screen.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            // Order in each active frame: explosions and particles, per-player timers and input,
            // pivot and death checks, avatar world matrices, crate rows, the physics step, falling
            // crates and the water rise; the camera is updated afterwards even while inactive.
            if (IsActive)
            {
                #region Particle Systems
                UpdateExplosions(gameTime);
                UpdateParticleSystem(gameTime);
                #endregion

                for (int i = 0; i < 4; i++)
                {
                    #region Updates
                    if (resetDollTimer[i] > 0)
                        resetDollTimer[i] -= gameTime.ElapsedGameTime.Milliseconds;

                    if (bombTimer[i] > 0)
                        bombTimer[i] -= gameTime.ElapsedGameTime.Milliseconds;

                    // The reset fires only once the timer goes below zero: from 100 with 16 ms
                    // frames it reads 84, 68, 52, 36, 20, 4 and then -12, so the doll resets on
                    // the seventh frame and gets a spin torque of 140000.
                    if (resetDollTimer[i] < 0) {
                        resetDollTimer[i] = 0;
                        _ragdoll[i].resetDoll();
                        _ragdoll[i].Body.ApplyTorque(140000);
                    }
                    #endregion

                    // Copies the ragdoll pose to the avatar and refreshes avatarPos before the
                    // pivot search below.
                    HandleAvatarInput(gameTime, i);
                    
                    if (playerisDead[i] == false)
                    {
                        // Pads are read only for living players, so a dead player's last state
                        // stays in currentGamePadState for the camera.
                        lastGamePadState[i] = currentGamePadState[i];
                        currentGamePadState[i] = GamePad.GetState((PlayerIndex)i);

                        if (currentGamePadState[i].IsConnected && localPlayers._isActive[i])
                        {
                            // Right stick X spins the torso with up to 16000 torque, opposite in
                            // sign to the stick; the whoosh starts when |X| exceeds 0.00625 and no
                            // earlier whoosh is still playing.
                            float spin = 16000f * currentGamePadState[i].ThumbSticks.Right.X;
                            _ragdoll[i].Body.ApplyTorque(-spin);

                            if (Math.Abs(spin) > 100)
                            {
                                if (wooshing == null || wooshing.State == SoundState.Stopped)
                                    AudioManager.PlaySoundEffect("Whoosh4",false, out wooshing);
                            }

                            #region Ragdoll Jump
                            // Charging: while A is held in contact, jumpTime is raised to at least
                            // 20 and then by 2 per frame until it reaches 100, and force is
                            // cleared so no earlier jump goes on.
                            if (currentGamePadState[i].Buttons.A == ButtonState.Pressed && isTouching[i])
                            {
                                APressed[i] = true;
                                if (jumpTime[i] < 20)
                                    jumpTime[i] = 20;
                                if (jumpTime[i] < 100)
                                    jumpTime[i] += 2;
                                force[i] = Vector2.Zero;
                            }

                            // On the frame A goes up, the jump force is the left stick times the
                            // charge times 9: a full up-stick after a charge of 60 gives (0, 540).
                            if (currentGamePadState[i].Buttons.A == ButtonState.Released)
                            {
                                if (lastGamePadState[i].Buttons.A == ButtonState.Pressed)
                                {
                                    //the player jump 
                                    isTouching[i] = false;

                                    // The boing plays only for charges above 30.
                                    if (jumpTime[i] > 30)
                                        AudioManager.PlaySoundEffect("boing");

                                    force[i] = currentGamePadState[i].ThumbSticks.Left * jumpTime[i] * 9;
                                }
                                APressed[i] = false;
                            }

                            // The bomb needs B newly pressed, contact, and an expired cooldown; it
                            // then starts a 5000 ms cooldown and clears contact.
                            if (((currentGamePadState[i].Buttons.B == ButtonState.Pressed) && isTouching[i] == true) &&
                                ((BPressed[i] == false) && (bombTimer[i] <= 0)))
                            {
                                bombTimer[i] = 5000; //5000 millisecondi
                                isTouching[i] = false;
                                BPressed[i] = true;

                                AudioManager.PlaySoundEffect("Whoosh4");

                                // Pops the ragdoll up, then pushes every crate within 24 units
                                // outward with impulse 5,000,000 / d²: 50,000 at d = 10 and about
                                // 8,700 at d = 24.
                                Vector2 dirup = new Vector2(0, 1) * 1000f;
                                _ragdoll[i].Body.ApplyLinearImpulse(dirup);
                                float radiusExplosion = 24;
                                float baseMagnitude = 5000000;

                                foreach (var v in worldobjects)
                                {
                                    //the new distance
                                    float distance = (v._fixture.Body.Position - _ragdoll[i].Body.Position).Length();

                                    if (distance <= radiusExplosion)
                                    {
                                        Vector2 dir = (v._fixture.Body.Position - _ragdoll[i].Body.Position);
                                        dir.Normalize();
                                        dir *= (baseMagnitude / (distance * distance));
                                        v._fixture.Body.ApplyLinearImpulse(dir);
                                    }
                                }

                                // The doll is reset after the push.
                                _ragdoll[i].resetDoll();
                            }
                            // Releasing B re-arms the bomb, so holding B fires it at most once per
                            // press.
                            if (currentGamePadState[i].Buttons.B == ButtonState.Released)
                            { BPressed[i] = false; }

                            // Each frame applies a fifth of force to the head, subtracts the
                            // elapsed milliseconds from jumpTime and shrinks force by that
                            // fraction of a second; with (0,540), a charge of 60 and 16 ms frames
                            // the head gets about 108, 106, 105 and 103 upward over four frames,
                            // ending at jumpTime -4.
                            if ((jumpTime[i] > 0 && force[i].Length() > 0) && APressed[i] == false)
                            {
                                Vector2 instantForce = force[i];
                                instantForce /= 5;
                                _ragdoll[i]._head.Body.ApplyLinearImpulse(instantForce);

                                jumpTime[i] -= gameTime.ElapsedGameTime.Milliseconds;
                                force[i] -= force[i] * gameTime.ElapsedGameTime.Milliseconds / 1000f;
                            }
                            else
                                if (APressed[i] == false)
                                {
                                    // With no jump running and A up, the left stick steers: full X
                                    // gives a sideways head force of 500 and a torso torque of
                                    // -1000.
                                    Vector2 sideForce = new Vector2(currentGamePadState[i].ThumbSticks.Left.X, 0) * 500f;
                                    _ragdoll[i]._head.Body.ApplyForce(sideForce);
                                    _ragdoll[i].Body.ApplyTorque(-1000f * currentGamePadState[i].ThumbSticks.Left.X);
                                }
                            #endregion
                        }
                    }
                }

                #region Find the center player (the highest player)
                {
                    // Picks the highest active player with an avatar as pivot and checks each of
                    // them for drowning.
                    for (int i = 0; i < 4; i++)
                        if (localPlayers._isActive[i] == true)
                            if (localPlayers._avatar[i] != null)
                            {
                                if (avatarPos[i].Y > avatarPos[pivotPlayer].Y)
                                    pivotPlayer = i;
                                // A player dies when the torso body falls 15 physics units under
                                // the water surface: its parts stop feeling gravity, the avatar
                                // turns black and the message runs for 2400 ms; each death lowers
                                // PlayersNumber, and a death with one left sets GAMEISOVER
                                // instead.
                                if (playerisDead[i] == false && _ragdoll[i].Body.Position.Y < waterLevel-15)
                                {
                                    playerisDead[i] = true;
                                    deadMessage[i] = 2400;
                                    foreach (var part in _ragdoll[i]._allTheFixtures)
                                    {
                                        part.Body.IgnoreGravity = true;
                                    }
                                    localPlayers._avatar[i].AmbientLightColor = new Vector3(0, 0, 0);
                                    if (PlayersNumber > 1)
                                    {
                                        PlayersNumber -= 1;
                                    }
                                    else
                                    {
                                        GAMEISOVER = true;
                                    }
                                }
                                // HEIGHT is the render-space Y clamped at zero, and the score
                                // changes only on a new maximum.
                                HEIGHT[i] = avatarPos[i].Y;
                                if (HEIGHT[i] < 0) HEIGHT[i] = 0;

                                if (maxHEIGHT[i] < HEIGHT[i])
                                {
                                    localPlayers._score[i] = HEIGHT[i];
                                    maxHEIGHT[i] = HEIGHT[i];
                                }
                            }
                }
                #endregion

                #region Update world translation
                //avatar world update
                for (int p = 0; p < 4; ++p)
                {
                    if (localPlayers._isActive[p] && localPlayers._avatar[p] != null)
                    {
                        // Mirrors the avatar across the Z = 0 plane before it is drawn.
                        world.Translation = avatarPos[p];
                        localPlayers._avatar[p].World =
                            world * Matrix.CreateReflection(new Plane(new Vector3(0, 0, -1), 0));
                    }
                }
                #endregion

                #region Spawning new crates

                // lastAreaSpawned is the next row index; a batch of 50 rows is added when the
                // pivot's render height passes lastAreaSpawned × 2 − 30, first at 70 and then at
                // 170, and row 100 sits at physics Y 1616, drawn near 212.
                if (HEIGHT[pivotPlayer] > (lastAreaSpawned * 2 - 30))
                {
                    for (int i = lastAreaSpawned; i < lastAreaSpawned + 50; i++)
                    {
                        int StackSize = random.Next(2, 5);
                        // Above height 500 each row is skipped with a chance of 1 in 4.
                        if (HEIGHT[pivotPlayer] > 500)
                        {
                            int skipRoll = random.Next(0, 4);
                            if (skipRoll == 1)
                                continue;
                        }

                        Vector2 pos = new Vector2(random.Next(-40 / StackSize, 40 / StackSize + 1) * StackSize, 16 + 16 * i);

                        Fixture f = FixtureFactory.CreateRectangle(fWorld, 4 * StackSize, 4 * StackSize, 2f);

                        //Random type crate spanwned
                        int typeCrate = random.Next(0, 11);

                        f.Body.SetTransform(pos, MathHelper.ToRadians(0));


                        // The same swaps as in LoadContent for types 1 and 0; type 8 is kept here.
                        if ((i < 70) && (typeCrate == 1))
                            typeCrate = 2;

                        if ((i < 100) && (typeCrate == 0))
                            typeCrate = 2;

                        f.CollisionFilter.CollisionCategories = int.MaxValue;
                        f.CollisionFilter.CollidesWith = int.MaxValue;
                        f.UserData = typeCrate + 1;
                        f.Body.IsStatic = true;
                        f.Friction = 5f; //aggiungo attrito per evitare che cincino dappertutto
                        worldobjects.Add(new Fixture2Model(ref f, ref crate[typeCrate], 0.0052f * StackSize));
                    }
                    lastAreaSpawned += 50;
                }
                #endregion

                // The step is the frame time in seconds but at most 1/30 s, so a 100 ms hitch
                // advances the world only 0.033 s.
                if (fWorld != null)
                    fWorld.Step(Math.Min((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f, 1f / 30f));


                #region Spawnning major boxes
                // When the countdown runs out, one 8×8 dynamic crate drops in from above the pivot
                // player.
                if (spawnTime <= 0)
                {
                    {
                        int StackSize = 2;
                        // X is random from -40 to 39; Y is the pivot's render height divided back
                        // into physics units plus 100.
                        Vector2 posSpawn = new Vector2(random.Next(-40, 40), 100 + avatarPos[pivotPlayer].Y / WORLDCONVERSIONFACTOR);

                        bool shouldSpawn = true;

                        if (shouldSpawn)
                        {
                            Fixture f = FixtureFactory.CreateRectangle(fWorld, 4 * StackSize, 4 * StackSize, 2f);

                            //Random type crate spanwned
                            int typeCrate = random.Next(0, 11);

                            // The type swaps use the pivot's best height: type 8 only after 40,
                            // type 1 after 70 and type 0 after 100.
                            if ((maxHEIGHT[pivotPlayer] < 40) && (typeCrate == 8))
                                typeCrate = 2;

                            if ((maxHEIGHT[pivotPlayer] < 70) && (typeCrate == 1))
                                typeCrate = 2;

                            if ((maxHEIGHT[pivotPlayer] < 100) && (typeCrate == 0))
                                typeCrate = 2;


                            f.Body.SetTransform(posSpawn, MathHelper.ToRadians(0));
                            f.CollisionFilter.CollisionCategories = int.MaxValue;
                            f.CollisionFilter.CollidesWith = int.MaxValue;
                            f.UserData = typeCrate + 1;
                            f.Body.BodyType = BodyType.Dynamic;
                            f.Body.SleepingAllowed = true;
                            f.Friction = 1.5f;
                            // Doubles the body's rotational inertia, so the same torque turns it
                            // less.
                            f.Body.Inertia *= 2;
                            worldobjects.Add(new Fixture2Model(ref f, ref crate[typeCrate], 0.0052f * StackSize));

                            // The interval starts at 8000 ms and shrinks 25 ms per crate, reaching
                            // the 4000 ms floor when spawned reaches 160.
                            spawnTime = 8000 - spawned * 25;
                            if (spawnTime < 4000)
                                spawnTime = 4000;
                            spawned++;
                        }
                    }
                }
                else
                {
                    spawnTime -= gameTime.ElapsedGameTime.TotalMilliseconds;
                }


                // The rise is per update, not per elapsed time: a base 0.0135, plus 0.000075 per
                // spawned crate, plus 0.00025 of the gap to the pivot's torso; with 10 crates,
                // torso at 200 and water at 50 that is 0.0135 + 0.00075 + 0.0375 = 0.05175.
                waterLevel += 0.0135f + spawned * 0.000075f + (_ragdoll[pivotPlayer].Body.Position.Y - waterLevel) * 0.00025f;
                #endregion
            }
            // Runs even while inactive, so the camera matrices Draw uses are always rebuilt.
            HandleCameraInput();

        }

        /// <summary>
        /// Opens the pause menu when the controlling pad asks for it or was unplugged, and the
        /// game-over screen once the game has ended and the pivot's death message has run out;
        /// ControllingPlayer must be set, since .Value throws when it is null.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");


            // Otherwise move the player position.
            int playerIndex = (int)ControllingPlayer.Value;
            var gamePadState = input.CurrentGamePadStates[playerIndex];



            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[playerIndex];

            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
            }
            if (GAMEISOVER == true && deadMessage[pivotPlayer] <= 0)
            {
                ScreenManager.AddScreen(new GameOverScreen(), ControllingPlayer);
            }
        }

        #region First modified functions

        /// <summary>
        /// When 2 physical objects collide are interested
        /// </summary>
        void CharacterAfterCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            // Attached to every fixture of each active player's ragdoll; realEvent decides whether
            // the contact counts as touching, and isExplosion whether fixtureB is an exploding
            // crate.
            bool realEvent = false; bool isExplosion = false;
            if (fixtureA.UserData is int)
            {
                int numType = (int)fixtureA.UserData;
                // fixtureA with UserData 20 or 1024 counts on its own; ragdoll parts carry 0 and
                // fall to default.
                switch (numType)
                {
                    default: break;
                    case 20:
                        {
                            realEvent = true;
                        }
                        break;
                    case 1024:
                        {
                            realEvent = true;
                        }
                        break;
                }
            }

            if (fixtureB.UserData is int)
            {
                int numType = (int)fixtureB.UserData;
                // Any non-zero int UserData on fixtureB counts: crates (1 to 11), water (100) and
                // balls; walls carry no UserData and ragdoll parts carry 0, so neither lets a
                // player jump.
                if (numType != 0)
                {
                    realEvent = true;
                    // Projects fixtureA's velocity using the contact normal's angle a: both
                    // branches give (cos a · vx, ±sin a · vy), so the length is the same; for a
                    // normal (0,1) and vy = -8 the length is 8, above the 6 needed for a sound.
                    Vector2 normal = contact.Manifold.LocalNormal;
                    float angle = (float)Math.Atan2(normal.Y, normal.X);

                    Vector2 relVel = Vector2.Zero;

                    if (angle < 0)
                        relVel = new Vector2((float)(Math.Cos(-angle) * fixtureA.Body.LinearVelocity.X), (float)Math.Sin(2 * Math.PI + angle) *
                                fixtureA.Body.LinearVelocity.Y); //inverto angolo
                    else
                        relVel = new Vector2((float)(Math.Cos(angle) * fixtureA.Body.LinearVelocity.X), (float)Math.Sin(2 * Math.PI - angle) *
                                fixtureA.Body.LinearVelocity.Y); //inverto angolo

                    // Type 2 crates make no hit sound; the others need a length of 6 and 40 ms
                    // since the last hit.
                    if (numType != 2)
                    {
                        if (relVel.Length() >= 6 && (theGameTime - lastHit) >= 40)
                        {
                            lastHit = theGameTime;
                            AudioManager.PlaySoundEffect("Body_Hit_17");
                        }
                    }
                }

                // UserData 1 crates stop being static on contact; UserData 2 crates also lose
                // gravity and get an upward impulse of 130; UserData 9 triggers the explosion for
                // the touching player.
                if (numType == 1)
                { //IL BODY E' SEPARATO
                    fixtureB.Body.IsStatic = false;
                }
                else if (numType == 2)
                { //box in cui puoi saltare
                    fixtureB.Body.IsStatic = false;
                    fixtureB.Body.IgnoreGravity = true;
                    fixtureB.Body.ApplyLinearImpulse(new Vector2(0, 130));
                }
                else if (numType == 9)
                { //BOMBOLETTA
                    realEvent = true;
                    isExplosion = true;
                }
            }

            if (realEvent == true)
            {
                // For each living active player whose ragdoll owns fixtureA: mark contact and, on
                // an explosion, blast that player and the crates near the exploding crate.
                for (int i = 0; i < 4; i++)
                    if (playerisDead[i] == false && localPlayers._isActive[i])
                    {
                        ExtRagdoll myAvatar = _ragdoll[i];
                        if (myAvatar != null)
                        {
                            foreach (Fixture f in myAvatar._allTheFixtures)
                            {
                                if (f == fixtureA)
                                {
                                    isTouching[i] = true;
                                    if (isExplosion)
                                    {
                                        AudioManager.PlaySoundEffect("Explosion");
                                        // The particle effect is placed at the exploding crate's
                                        // render position.
                                        explosions.Add(new Explosion(explosionParticles, explosionSmokeParticles, new Vector3(fixtureB.Body.Position.X * WORLDCONVERSIONFACTOR, fixtureB.Body.Position.Y * WORLDCONVERSIONFACTOR, 0)));


                                        // Every ragdoll part gets an impulse of 150 away from the
                                        // exploding crate plus a torso torque of 150000, and
                                        // resetDollTimer schedules a reset about 100 ms later.
                                        Vector2 awayFromBomb = _ragdoll[i].Body.Position - fixtureB.Body.Position;
                                        awayFromBomb.Normalize();

                                        resetDollTimer[i] = 100;
                                        Vector2 impulse = awayFromBomb * 150f;

                                        foreach (var v in _ragdoll[i]._allTheFixtures)
                                        {
                                            v.Body.ApplyLinearImpulse(impulse);
                                        }

                                        _ragdoll[i].Body.ApplyTorque(150000);


                                        // Crates within 24 units, except the exploding one, get
                                        // 4,000,000 / d² outward: 10,000 at d = 20.
                                        float radiusExplosion = 24;
                                        float baseMagnitude = 4000000;

                                        foreach (var v in worldobjects)
                                        {
                                            //the new distance
                                            if (v._fixture != fixtureB)
                                            {
                                                float distance = (v._fixture.Body.Position - fixtureB.Body.Position).Length();


                                                if (distance <= radiusExplosion)
                                                {
                                                    Vector2 dir = (v._fixture.Body.Position - fixtureB.Body.Position);
                                                    dir.Normalize();
                                                    dir *= (baseMagnitude / (distance * distance));
                                                    v._fixture.Body.ApplyLinearImpulse(dir);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
            }
        }
        #endregion

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            #region Draw first
            var spriteBatch = ScreenManager.SpriteBatch;

            ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            ScreenManager.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            #endregion

            // Saved so the full-screen viewport can be restored after the per-player passes.
            Viewport screenViewport = ScreenManager.GraphicsDevice.Viewport;


            // One pass per active player with a gamer profile, drawing into that player's viewport
            // with that player's view and projection; the shared world is drawn again in every
            // pass.
            for (int p = 0; p < 4; p++)
            {
                if (localPlayers._gamer[p] != null && localPlayers._isActive[p])
                {
                    #region Sfondo
                    // Sky brightness falls with height: 1 at 0, 0.5 at 2500 and 0 at 5000.
                    float val = 1f - (HEIGHT[p] / 5000);

                    ScreenManager.GraphicsDevice.Viewport = viewport[p];
                    spriteBatch.Begin();
                    // Eleven copies of the sky stacked upward, every other one flipped so
                    // neighbouring edges match, scrolled at five times the avatar's movement and
                    // in the opposite X direction.
                    spriteBatch.Draw(sky, new Vector2(-avatarPos[p].X * 5, avatarPos[p].Y * 5 - 120), Color.White * val);
                    spriteBatch.Draw(sky, new Vector2(-avatarPos[p].X * 5, avatarPos[p].Y * 5 - 120 - sky.Height), null, Color.White * val, 0, Vector2.Zero, 1f, SpriteEffects.FlipVertically, 0);
                    spriteBatch.Draw(sky, new Vector2(-avatarPos[p].X * 5, avatarPos[p].Y * 5 - 120 - 2 * sky.Height), null, Color.White * val, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                    spriteBatch.Draw(sky, new Vector2(-avatarPos[p].X * 5, avatarPos[p].Y * 5 - 120 - 3 * sky.Height), null, Color.White * val, 0, Vector2.Zero, 1f, SpriteEffects.FlipVertically, 0);
                    spriteBatch.Draw(sky, new Vector2(-avatarPos[p].X * 5, avatarPos[p].Y * 5 - 120 - 4 * sky.Height), null, Color.White * val, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                    spriteBatch.Draw(sky, new Vector2(-avatarPos[p].X * 5, avatarPos[p].Y * 5 - 120 - 5 * sky.Height), null, Color.White * val, 0, Vector2.Zero, 1f, SpriteEffects.FlipVertically, 0);
                    spriteBatch.Draw(sky, new Vector2(-avatarPos[p].X * 5, avatarPos[p].Y * 5 - 120 - 6 * sky.Height), null, Color.White * val, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                    spriteBatch.Draw(sky, new Vector2(-avatarPos[p].X * 5, avatarPos[p].Y * 5 - 120 - 7 * sky.Height), null, Color.White * val, 0, Vector2.Zero, 1f, SpriteEffects.FlipVertically, 0);
                    spriteBatch.Draw(sky, new Vector2(-avatarPos[p].X * 5, avatarPos[p].Y * 5 - 120 - 8 * sky.Height), null, Color.White * val, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                    spriteBatch.Draw(sky, new Vector2(-avatarPos[p].X * 5, avatarPos[p].Y * 5 - 120 - 9 * sky.Height), null, Color.White * val, 0, Vector2.Zero, 1f, SpriteEffects.FlipVertically, 0);
                    spriteBatch.Draw(sky, new Vector2(-avatarPos[p].X * 5, avatarPos[p].Y * 5 - 120 - 10 * sky.Height), null, Color.White * val, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                    spriteBatch.End();
                    #endregion
                    Matrix gWorld = Matrix.Identity;

                    // Shifts this pass's view by verticalDelta in render units, about -1.58 in Y;
                    // HandleCameraInput rebuilds view[p] on each update.
                    view[p].Translation += new Vector3(0, WORLDCONVERSIONFACTOR * -verticalDelta, 0);



                    #region the ceating ground
                    Color groundColor = Color.Orange;
                    Vector4 groundColorvector4 = groundColor.ToVector4();
                    Color colorChange = new Color(groundColorvector4 - new Vector4(0.081f, 0.1f, 0.1f, 0f));
                    Color colorChange2 = new Color(groundColorvector4 + new Vector4(0.120f, 0.1f, 0.1f, 0f));

                    // The base block under the start is drawn only while HEIGHT is below 20.
                    if (HEIGHT[p] < 20)
                        ground.Draw(Matrix.CreateScale(110 * WORLDCONVERSIONFACTOR, 25 * WORLDCONVERSIONFACTOR, 12) * Matrix.CreateTranslation(0, -20 * WORLDCONVERSIONFACTOR, 0.5f) * Matrix.CreateTranslation(0, 0.8f, 0), view[p], projection[p], groundColor);


                    // Wall decor is drawn in segments 61 physics units tall, three at a time from
                    // one below the player's segment: HEIGHT 20 is 152 units, rounded down to 122
                    // and moved to 61, so segments at 61, 122 and 183 are drawn.
                    int heightInUnits = (int)(HEIGHT[p] / WORLDCONVERSIONFACTOR);
                    int firstSegment = (heightInUnits - heightInUnits % 61);
                    if (firstSegment >= 61)
                        firstSegment -= 61;
                    for (float w = firstSegment; w < firstSegment + 61 * 3; w += 61)
                    {
                        // Nothing is drawn past 15000, near the wall tops; above 7500 all three
                        // colours lose 0.75 alpha, and lower down each loses 0.4 alpha past its
                        // own threshold of 400, 800 or 1200, and changed colours carry over to
                        // later segments in the same pass.
                        if (w > 15000)
                        {
                            break;
                        }
                        else if (w > 7500)
                        {
                            groundColor = new Color(groundColorvector4 - new Vector4(0, 0, 0, 0.75f));
                            colorChange = new Color(groundColorvector4 - new Vector4(0.081f, 0.1f, 0.1f, 0.75f));
                            colorChange2 = new Color(groundColorvector4 + new Vector4(0.120f, 0.1f, 0.1f, -(0.75f)));
                        }
                        else
                        {
                            if (w > 400)
                                groundColor = new Color(groundColorvector4 - new Vector4(0, 0, 0, 0.4f));
                            if (w > 800)
                                colorChange = new Color(groundColorvector4 - new Vector4(0.081f, 0.1f, 0.1f, 0.4f));
                            if (w > 1200)
                                colorChange2 = new Color(groundColorvector4 + new Vector4(0.120f, 0.1f, 0.1f, -(0.4f)));
                        }
                        // Each segment has two stacked blocks per side at X ±52.5 with alternating
                        // depth and colour, and four back tiles at Z -5 whose widths of 30 and 80
                        // swap sides between the lower and upper row.
                        ground.Draw(Matrix.CreateScale(4.5f * WORLDCONVERSIONFACTOR, 30 * WORLDCONVERSIONFACTOR, 11.5f) * Matrix.CreateTranslation(52.5f * WORLDCONVERSIONFACTOR, (7.5f + w) * WORLDCONVERSIONFACTOR, 0.5f) * Matrix.CreateTranslation(0, 0.8f, 0), view[p], projection[p], colorChange);
                        ground.Draw(Matrix.CreateScale(5.5f * WORLDCONVERSIONFACTOR, 30 * WORLDCONVERSIONFACTOR, 12.5f) * Matrix.CreateTranslation(52.5f * WORLDCONVERSIONFACTOR, (38f + w) * WORLDCONVERSIONFACTOR, 0.5f) * Matrix.CreateTranslation(0, 0.8f, 0), view[p], projection[p], groundColor);

                        ground.Draw(Matrix.CreateScale(5.5f * WORLDCONVERSIONFACTOR, 30 * WORLDCONVERSIONFACTOR, 12.5f) * Matrix.CreateTranslation(-(52.5f * WORLDCONVERSIONFACTOR), (7.5f + w) * WORLDCONVERSIONFACTOR, 0.5f) * Matrix.CreateTranslation(0, 0.8f, 0), view[p], projection[p], colorChange2);
                        ground.Draw(Matrix.CreateScale(4.5f * WORLDCONVERSIONFACTOR, 30 * WORLDCONVERSIONFACTOR, 11.5f) * Matrix.CreateTranslation(-(52.5f * WORLDCONVERSIONFACTOR), (38f + w) * WORLDCONVERSIONFACTOR, 0.5f) * Matrix.CreateTranslation(0, 0.8f, 0), view[p], projection[p], groundColor);

                        ground.Draw(Matrix.CreateScale(30 * WORLDCONVERSIONFACTOR, 30 * WORLDCONVERSIONFACTOR, 2.5f) * Matrix.CreateTranslation(-(40.5f * WORLDCONVERSIONFACTOR), (7.5f + w) * WORLDCONVERSIONFACTOR, -5) * Matrix.CreateTranslation(0, 0.8f, 0), view[p], projection[p], colorChange2);
                        ground.Draw(Matrix.CreateScale(80 * WORLDCONVERSIONFACTOR, 30 * WORLDCONVERSIONFACTOR, 3.5f) * Matrix.CreateTranslation(15.5f * WORLDCONVERSIONFACTOR, (7.5f + w) * WORLDCONVERSIONFACTOR, -5) * Matrix.CreateTranslation(0, 0.8f, 0), view[p], projection[p], groundColor);
                        ground.Draw(Matrix.CreateScale(80 * WORLDCONVERSIONFACTOR, 30 * WORLDCONVERSIONFACTOR, 2.5f) * Matrix.CreateTranslation(-(15.5f * WORLDCONVERSIONFACTOR), (38f + w) * WORLDCONVERSIONFACTOR, -5) * Matrix.CreateTranslation(0, 0.8f, 0), view[p], projection[p], groundColor);
                        ground.Draw(Matrix.CreateScale(30 * WORLDCONVERSIONFACTOR, 30 * WORLDCONVERSIONFACTOR, 3.5f) * Matrix.CreateTranslation(40.5f * WORLDCONVERSIONFACTOR, (38f + w) * WORLDCONVERSIONFACTOR, -5) * Matrix.CreateTranslation(0, 0.8f, 0), view[p], projection[p], colorChange);
                    }
                    #endregion
                    #region the creating Text
                    // Height markers: model i shows 10 × (i + 1) and is drawn at that render Y;
                    // HEIGHT 47 gives startAlt 3, so the 40 and 50 markers are drawn.
                    int startAlt = (int)Math.Max(0, HEIGHT[p] - 10) / 10;
                    int endAlt = Math.Min(startAlt + 2, number.Length);

                    if (endAlt >= startAlt)
                        for (int i = startAlt; i < endAlt; i++)
                        {
                            if (number[i] != null)
                            {
                                number[i].Root.Transform = Matrix.CreateScale(new Vector3(0.132f, 0.013f, 0.013f)) * Matrix.CreateTranslation(0, 10 * (i + 1), -1.5f);
                                number[i].Draw(gWorld, view[p], projection[p]);
                            }
                        }
                    #endregion

                    #region Worlds fixture
                    for (int i = 0; i < worldobjects.Count; i++)
                    {
                        Fixture2Model worldObject = worldobjects[i];
                        Body body = worldObject._fixture.Body;
                        // Physics to render transform: model scale, body rotation, position times
                        // WORLDCONVERSIONFACTOR, and the same 0.8 Y offset used for the walls,
                        // water and ground.
                        worldObject._model.Root.Transform = Matrix.CreateScale(worldObject.scaleFactor) * Matrix.CreateRotationZ(body.Rotation) * Matrix.CreateTranslation(body.Position.X * WORLDCONVERSIONFACTOR, body.Position.Y * WORLDCONVERSIONFACTOR, 0) * Matrix.CreateTranslation(0, 0.8f, 0);


                        worldObject._model.Draw(gWorld, view[p], projection[p]);

                        // Crates more than 10 units under the water freeze as static; past 50
                        // under, they leave the world and the list, and i steps back so the next
                        // entry is not skipped; this runs in each viewport pass.
                        if ((body.Position.Y < waterLevel - 10 && body.BodyType == BodyType.Dynamic))
                            body.BodyType = BodyType.Static;

                        if (body.Position.Y < waterLevel - 50)
                        {
                            fWorld.RemoveBody(body);
                            worldobjects.RemoveAt(i);
                            i--;
                        }
                    }

                    foreach (Vector2 position in activeBalls)
                    {//CRATES
                        sphere.Draw(Matrix.CreateScale(2) * Matrix.CreateTranslation(position.X, position.Y, 0.5f) *
                            Matrix.CreateRotationZ((float)(-(Math.PI / 6)))  * Matrix.CreateTranslation(0, 0.8f, 0), view[p], projection[p], Color.Red);
                    }
                    foreach (Vector2 position in balls)
                    {//CRATES
                        sphere.Draw(Matrix.CreateScale(2/2) * Matrix.CreateTranslation(position.X, position.Y, 0.5f) *
                            Matrix.CreateRotationZ((float)( - (Math.PI / 6))) * Matrix.CreateTranslation(0, 0.8f, 0), view[p], projection[p], Color.Black);
                    }
                    #region Arrow 
                    // Every charging player's arrow is shown in every viewport.
                    for (int i = 0; i < 4; i++)
                        if (APressed[i] == true && localPlayers._avatar[i] != null && localPlayers._isActive[i])
                        {
                            Vector2 newdirection = currentGamePadState[i].ThumbSticks.Left;
                            // A stick inside 0.15 points the arrow straight up; its length grows
                            // with the charge and doubles at jumpTime 100.
                            if (newdirection.Length() < .15f)
                                newdirection = new Vector2(0, 1);
                            Vector2 originalDirection = new Vector2(0, 1);
                            double theAngle = MathUtils.VectorAngle(ref newdirection, ref originalDirection);

                            drawArrow(localPlayers._avatar[i].World.Translation,(float)theAngle, new Vector3(1, 1 + jumpTime[i] / 100f, 1), view[p], projection[p], arrow[i]);
                        }
                    #endregion
                    #endregion



                    #region avatars
                    // Draw the player's Avatar and the other's Avatar
                    for(int i=0;i<4;i++)
                    if (localPlayers._avatar[i] != null && localPlayers._avatar[i].IsDisposed == false && localPlayers._isActive[i])
                    {
                        // Each avatar's View is overwritten per pass, so it draws from this
                        // viewport's camera.
                        localPlayers._avatar[i].View = view[p];
                        localPlayers._avatar[i].Draw(localPlayers._AvatarBoneTransforms[i], avatarExpression);
                    }


                    for (int i = 0; i < OTHERAVATARS; i++)
                    {
                        // Extra avatars shift their own view by the pivot's X and the
                        // verticalDelta offset before drawing.
                        Matrix otherView = otherAvatarsRenderer[i].View;
                        otherView.Translation += new Vector3(avatarPos[pivotPlayer].X, WORLDCONVERSIONFACTOR * -verticalDelta, 0);
                        otherAvatarsRenderer[i].View = otherView;
                        otherAvatarsRenderer[i].Draw(otherAvatarsBoneTransforms[i], avatarExpression);
                    }
                    #endregion

                    #region particles
                    // Particles are drawn once per viewport with that viewport's camera.
                    explosionParticles.SetCamera(view[p], projection[p]);
                    explosionSmokeParticles.SetCamera(view[p], projection[p]);
                    projectileTrailParticles.SetCamera(view[p], projection[p]);
                    smokePlumeParticles.SetCamera(view[p], projection[p]);
                    fireParticles.SetCamera(view[p], projection[p]);

                    explosionParticles.Draw(gameTime);
                    explosionSmokeParticles.Draw(gameTime);
                    projectileTrailParticles.Draw(gameTime);
                    smokePlumeParticles.Draw(gameTime);
                    fireParticles.Draw(gameTime);
                    #endregion
                    #region acqua
                    // Water is drawn only once waterLevel is positive (it starts at -10), scaled
                    // to height waterLevel and centred at waterLevel/2 − 7.5, so it rises from the
                    // slab top at -7.5.
                    if (waterLevel > 0)
                        ground.Draw(
                            Matrix.CreateScale(100 * WORLDCONVERSIONFACTOR, waterLevel * WORLDCONVERSIONFACTOR, 12) *
                            Matrix.CreateTranslation(0, (waterLevel / 2f - 7.5f) * WORLDCONVERSIONFACTOR, 0.5f) *
                            Matrix.CreateTranslation(0, 0.8f, 0),
                            view[p], projection[p], new Color(64, 64, 255, 180));
                    #endregion
                    #region hud
                    spriteBatch.Begin();

                    Color nameTagColors = Color.White;
                    if (playerisDead[p] == true)
                        nameTagColors = Color.Gray;

                    // HUD scale against a 720-pixel-high viewport: 1 for a full 720p screen, and
                    // 0.5 for a quadrant, raised to 0.65 because values below 0.7 get 0.15 added.
                    float wideScreenFix = ScreenManager.GraphicsDevice.Viewport.Height / 720f;
                    if (wideScreenFix < .7f) wideScreenFix += .15f;

                    // A translucent black banner 94 scaled pixels tall, 68 pixels from the top.
                    spriteBatch.Draw(pixel, new Rectangle(0, 68, ScreenManager.GraphicsDevice.Viewport.Width, (int)(94 * wideScreenFix)), new Color(0, 0, 0, 128));



                    spriteBatch.Draw(localPlayers._gamerPicture[p], new Vector2(148, 68 + 20 * wideScreenFix), null, nameTagColors, 0, Vector2.Zero, wideScreenFix, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, localPlayers._gamer[p].Gamertag, new Vector2(218, 68 + 4 * wideScreenFix), nameTagColors, 0, Vector2.Zero, wideScreenFix, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, "HEIGHT: " + HEIGHT[p].ToString("0.0"), new Vector2(218, 68 + 32 * wideScreenFix), nameTagColors, 0, Vector2.Zero, wideScreenFix, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, "MAX: " + maxHEIGHT[p].ToString("0.0"), new Vector2(218, 68 + 60 * wideScreenFix), nameTagColors, 0, Vector2.Zero, wideScreenFix, SpriteEffects.None, 0);


                    //bottoni
                    if (isTouching[p] == true)
                        spriteBatch.Draw(Abutton, new Vector2(124, 68 + 20 * wideScreenFix), null, nameTagColors, 0, Vector2.Zero, wideScreenFix, SpriteEffects.None, 0);

                    #region hud - gameover
                    // Game-over text for 2400 ms: its scale grows from 0.6 to 3 as deadMessage
                    // falls, and it stays opaque until 1000 ms remain, then fades to 10% alpha.
                    if (deadMessage[p] > 0 && localPlayers._gamer[p] != null)
                    {
                        string name = localPlayers._gamer[p].Gamertag;
                        string gameover = "GAME OVER";
                        string score = maxHEIGHT[p].ToString("0.0") + " feet";
                        float scale = 1 + (2 - (float)deadMessage[p] / 1000);
                        Color colore = Color.White * MathHelper.Clamp(((float)deadMessage[p] / 1000), 0.1f, 1f);
                        spriteBatch.DrawString(gameFont, name, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2) - new Vector2(0, 40 * scale),
                            colore, 0, gameFont.MeasureString(name) / 2, scale, SpriteEffects.None, 0);
                        spriteBatch.DrawString(gameFont, gameover, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2) + new Vector2(0, 0 * scale),
                            colore, 0, gameFont.MeasureString(gameover) / 2, scale, SpriteEffects.None, 0);
                        spriteBatch.DrawString(gameFont, score, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2) + new Vector2(0, 40 * scale),
                            colore, 0, gameFont.MeasureString(score) / 2, scale, SpriteEffects.None, 0);
                        // The countdown runs in Draw, so HandleInput's game-over check waits on
                        // frames being drawn.
                        deadMessage[p] -= gameTime.ElapsedGameTime.TotalMilliseconds;
                    }

                    #endregion
                    spriteBatch.End();

                    // Borders are drawn after the HUD, on top of everything in this viewport.
                    DrawViewportEdges(viewport[p], spriteBatch);
                    #endregion
                }
            }
            #region Draw second
            // Restores render states for whatever is drawn after this screen.
            ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            ScreenManager.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            ScreenManager.GraphicsDevice.BlendState = BlendState.AlphaBlend;

            // reset the viewport to draw directly on screen, not a part of the game screen
            ScreenManager.GraphicsDevice.Viewport = screenViewport;

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // With 1 − TransitionAlpha at 0 and pauseAlpha at 1 the fade is Lerp(0, 1, 0.5) =
                // 0.5.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
            #endregion
        }
        #endregion

        #region animation

        /// <summary>
        /// Forwards to UpdateAvatarMovement for the given slot.
        /// </summary>
        void HandleAvatarInput(GameTime gameTime, int i)
        {
            UpdateAvatarMovement(gameTime, i);
        }

        /// <summary>
        /// Only for active slots with an avatar and a bone list: copies the ragdoll pose into the
        /// bones, stores the render position in avatarPos and rebuilds the avatar's mirrored world
        /// and its projection.
        /// </summary>
        void UpdateAvatarMovement(GameTime gameTime, int i)
        {
            if (localPlayers._avatar[i] != null && localPlayers._AvatarBoneTransforms[i] != null && localPlayers._isActive[i])
            {
                avatarPos[i] = updateAvatarDoll(_ragdoll[i], ref localPlayers._AvatarBoneTransforms[i]);

                Matrix theWorld = Matrix.Identity;
                theWorld.Translation = avatarPos[i];
                localPlayers._avatar[i].Projection = projection[i];
                localPlayers._avatar[i].World =
                    theWorld * Matrix.CreateReflection(new Plane(new Vector3(0, 0, -1), 0));

            }
        }

        /// <summary>
        /// Turns ragdoll body angles into avatar bone rotations, each the negated angle of its body
        /// relative to the parent body, and returns the torso's render position; only the first
        /// body of each limb array is read.
        /// </summary>
        Vector3 updateAvatarDoll(ExtRagdoll ragdoll, ref List<Matrix> BoneTransforms)
        {
            Transform t;

            // The root rotates by the negated torso angle about the point 0.1 above the origin.
            ragdoll.Body.GetTransform(out t);
            //CORPO ROOT
            BoneTransforms[(int)AvatarBone.Root] = Matrix.CreateTranslation(new Vector3(0, -0.1f, 0)) *
                        Matrix.CreateRotationZ(-ragdoll.Body.Rotation) * Matrix.CreateTranslation(new Vector3(0, 0.1f, 0));
            float baseangle = t.Angle;



            BoneTransforms[(int)AvatarBone.Head] = Matrix.CreateRotationZ(-ragdoll._head.Body.Rotation + baseangle);
            //END            

            //RIGHT ARM
            float angle;
            ragdoll._upperRightArm[0].Body.GetTransform(out t);
            // Upper arms add +90° on the right and −90° on the left to the relative angle.
            angle = -t.Angle + baseangle + MathHelper.ToRadians(90);
            BoneTransforms[(int)AvatarBone.ArmUpperRight] = Matrix.CreateRotationZ(angle);
            baseangle = t.Angle;

            ragdoll._lowerRightArm[0].Body.GetTransform(out t);
            angle = -t.Angle + baseangle;
            BoneTransforms[(int)AvatarBone.ElbowRight] = Matrix.CreateRotationZ(angle);
            baseangle = t.Angle;

            ragdoll._rightHand[0].Body.GetTransform(out t);
            BoneTransforms[(int)AvatarBone.HandRight] = Matrix.CreateRotationZ(-t.Angle + baseangle);


            // baseangle is reset to the torso angle before each limb chain, since the arm chain
            // left it at a hand angle.
            ragdoll.Body.GetTransform(out t);
            baseangle = t.Angle;
            ragdoll._upperLeftArm[0].Body.GetTransform(out t);
            angle = -t.Angle + baseangle - MathHelper.ToRadians(90);
            BoneTransforms[(int)AvatarBone.ArmUpperLeft] = Matrix.CreateRotationZ(angle);
            baseangle = t.Angle;

            ragdoll._lowerLeftArm[0].Body.GetTransform(out t);
            BoneTransforms[(int)AvatarBone.ElbowLeft] = Matrix.CreateRotationZ(-t.Angle + baseangle);
            baseangle = t.Angle;

            ragdoll._leftHand[0].Body.GetTransform(out t);
            BoneTransforms[(int)AvatarBone.HandLeft] = Matrix.CreateRotationZ(-t.Angle + baseangle);

            //--------------------------------------------------------------
            // LEGS
            ragdoll.Body.GetTransform(out t);
            baseangle = t.Angle;
            ragdoll._upperRightLeg[0].Body.GetTransform(out t);
            float upperRightLeg = -t.Angle + baseangle;
            BoneTransforms[(int)AvatarBone.LegRight] = Matrix.CreateRotationZ(upperRightLeg);

            ragdoll._lowerRightLeg[0].Body.GetTransform(out t);
            // The knee works out to the upper leg angle minus the lower leg angle: upper 0.3 rad
            // and lower 0.5 rad give -0.2.
            BoneTransforms[(int)AvatarBone.KneeRight] = Matrix.CreateRotationZ(-t.Angle + baseangle - upperRightLeg);

            ////////////////////
            ragdoll.Body.GetTransform(out t);
            baseangle = t.Angle;
            ragdoll._upperLeftLeg[0].Body.GetTransform(out t);
            float upperLeftLeg = -t.Angle + baseangle;
            BoneTransforms[(int)AvatarBone.LegLeft] = Matrix.CreateRotationZ(upperLeftLeg);

            ragdoll._lowerLeftLeg[0].Body.GetTransform(out t);
            BoneTransforms[(int)AvatarBone.KneeLeft] = Matrix.CreateRotationZ(-t.Angle + baseangle - upperLeftLeg);

            return new Vector3(ragdoll.Body.Position.X * WORLDCONVERSIONFACTOR, ragdoll.Body.Position.Y * WORLDCONVERSIONFACTOR, 0);
        }

        /// <summary>
        /// Builds each active player's view from trigger zoom and smoothed velocity offsets,
        /// reading currentGamePadState as Update last stored it.
        /// </summary>
        void HandleCameraInput()
        {
            for (int i = 0; i < 4; i++)
                if (localPlayers._isActive[i])
                {
                    // A full trigger changes the distance by 0.333 per call, kept between 38.4 and
                    // 115.2, which is 0.6 and 1.8 times the default 64.
                    cameraDistance[i] += currentGamePadState[i].Triggers.Left * 0.333f;
                    cameraDistance[i] -= currentGamePadState[i].Triggers.Right * 0.333f;

                    if (cameraDistance[i] < 38.4f) {
                        cameraDistance[i] = 38.4f;
                    }
                    if (cameraDistance[i] > 115.2f)
                    {
                        cameraDistance[i] = 115.2f;
                    }                    

                    Vector2 v = _ragdoll[i].Body.LinearVelocity;
                    // Each sweep closes 20% of the gap to its target per call: at X velocity 30
                    // the target is -2, so from 0 Xsweep goes to -0.4 and then -0.72.
                    Xsweep[i] = MathHelper.Lerp(Xsweep[i], -MathHelper.Clamp((v.X/15), -10, 10), 0.2f);

                    Ysweep[i] = MathHelper.Lerp(Ysweep[i], -MathHelper.Clamp(v.Y / 15, -10, 10), 0.2f);

                    // Fast vertical motion pulls the camera back: at Y velocity -60 the target is
                    // -20, which adds up to 20 to the eye's Z.
                    maxDistance[i] = MathHelper.Lerp(maxDistance[i], -Math.Abs(MathHelper.Clamp((v.Y / 3), -20, 20)), 0.2f);

                    // The eye stays near X 0 and follows the avatar only in Y while looking at the
                    // avatar, so sideways movement turns the camera rather than moving it.
                    Vector3 cameraPosition = new Vector3(Xsweep[i], Ysweep[i], cameraDistance[i]-maxDistance[i]);
                    cameraPosition += new Vector3(0, avatarPos[i].Y, 0);
                    // CameraPos ends up holding the last active player's eye.
                    CameraPos = cameraPosition;

                    view[i] = Matrix.CreateLookAt(cameraPosition,
                                                  new Vector3(avatarPos[i].X, avatarPos[i].Y, 0),
                                                  Vector3.Up);
                    // Moves the view by half of maxDistance/15 the other way: a maxDistance of -20
                    // adds about 0.67.
                    view[i].Translation = view[i].Translation + new Vector3(0, - ((maxDistance[i]/15)/2), 0);
                        

                    if (localPlayers._avatar[i] != null) {
                        localPlayers._avatar[i].View = view[i];
                    }
                        
                }
        }

        /// <summary>
        /// Helper for updating the explosion effects.
        /// </summary>
        void UpdateExplosions(GameTime gameTime)
        {
            // Advances explosions in place; the index moves on only when nothing was removed, so
            // no entry is skipped.
            int i = 0;
            while (i < explosions.Count)
            {
                if (!explosions[i].Update(gameTime))
                {
                    // Remove the explosion from the list once it's over.
                    explosions.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }




        /// <summary>
        /// Helper for updating the smoke plume effect.
        /// </summary>
        void UpdateSmokePlume()
        {
            // Add one new particle to the smoke plume.
            smokePlumeParticles.AddParticle(Vector3.Zero, Vector3.Zero);
        }


        /// <summary>
        /// Helper for updating the explosion particle systems.
        /// </summary>
        void UpdateParticleSystem(GameTime gameTime)
        {
            // Called once per active update, since the systems are disabled as components.
            explosionParticles.Update(gameTime);
            explosionSmokeParticles.Update(gameTime);
            projectileTrailParticles.Update(gameTime);
            smokePlumeParticles.Update(gameTime);
            fireParticles.Update(gameTime);
        }

        // UTILITY
        // Find a point on a circle, given a point and a radius
        private Vector3 RandomPointOnCircle(float radius, float X, float Y)
        {
            // Picks a uniform random angle and returns the point at that angle on a circle of the
            // given radius centred at (Y, X).
            double radians = random.NextDouble() * Math.PI * 2;
            float x = (float)Math.Cos(radians);
            float y = (float)Math.Sin(radians);
            return new Vector3((x * radius) + Y, (y * radius) + X, 0);
        }

        /// <summary>
        /// Draws the quad with tex: scaled, rotated by −rot about its lower edge, lifted 1 unit and
        /// moved to pos; depth testing and alpha blending are set before the indexed draw of 4
        /// vertices and 2 triangles.
        /// </summary>
        void drawArrow(Vector3 pos, float rot, Vector3 scale, Matrix view, Matrix projection, Texture2D tex)
        {
            quadEffect.Texture = tex;
            quadEffect.View = view;
            quadEffect.Projection = projection;
            quadEffect.World =Matrix.CreateScale(scale) * Matrix.CreateRotationZ(-rot) * Matrix.CreateTranslation(0, 1, 0)* Matrix.CreateTranslation(pos);

            GraphicsDevice device = quadEffect.GraphicsDevice;

            device.DepthStencilState = DepthStencilState.Default;
            device.BlendState = BlendState.AlphaBlend;

            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                ScreenManager.GraphicsDevice.DrawUserIndexedPrimitives(
                    PrimitiveType.TriangleList, quad.Vertices, 0, 4, quad.Indexes, 0, 2);
            }
        }


        /// <summary>
        /// Each line is 2 pixels wide and centred on the viewport edge, one pixel either side, so
        /// viewports that touch share one border line.
        /// </summary>
        private void DrawViewportEdges(Viewport viewport, SpriteBatch spriteBatch)
        {
            // Draw a black border around the drawn viewport portion

            // Top
            Rectangle top = new Rectangle(
                viewport.X - 1,
                viewport.Y - 1,
                viewport.Width + 2,
                2);

            // Bottom
            Rectangle bottom = new Rectangle(
                viewport.X - 1,
                viewport.Y + viewport.Height - 1,
                viewport.Width + 2,
                2);

            // Left
            Rectangle left = new Rectangle(
                viewport.X - 1,
                viewport.Y - 1,
                2,
                viewport.Height + 2);

            // Right
            Rectangle right = new Rectangle(
                viewport.X + viewport.Width - 1,
                viewport.Y - 1,
                2,
                viewport.Height + 2);

            spriteBatch.Begin();

            spriteBatch.Draw(pixel, top, Color.Black);
            spriteBatch.Draw(pixel, bottom, Color.Black);
            spriteBatch.Draw(pixel, left, Color.Black);
            spriteBatch.Draw(pixel, right, Color.Black);

            spriteBatch.End();
        }


        #endregion
    }
}
