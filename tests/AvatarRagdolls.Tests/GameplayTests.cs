/*
 * Gameplay with a virtual pad: the rag-doll, jumping, the bomb, crates by kind, the rising water
 * and split screens. The crates are laid out by a seeded random generator (GameDriver.StartGame).
 */
using System.Collections.Generic;
using System.Linq;
using AvatarRagdollsEngine;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AvatarRagdolls.Tests
{
    /// <summary>
    /// Each Fact starts a child process with GameProcess.Play("GameplayTests.Method"). The named
    /// static script runs inside that child, stepped once per update by GameDriver, so a failed
    /// assert there fails the child's exit code and then the test.
    /// </summary>
    public class GameplayTests
    {
        /// <summary>
        /// Reads element 0 of a float array field of the screen, which is player One's value; the
        /// field is HEIGHT unless another array such as maxHEIGHT is named.
        /// </summary>
        static float Height(GameplayScreen g, string field = "HEIGHT") => GameDriver.Field<float[]>(g, field)[0];

        [Fact]
        public void DollLandsWholeOnTheFloor() => GameProcess.Play("GameplayTests.DollLands");

        static IEnumerable<object> DollLands(GameDriver d)
        {
            // StartGame seeds the crate layout with 2 by default, so every run sees the same
            // crates.
            yield return d.StartGame();
            GameplayScreen g = d.Screen<GameplayScreen>();
            // An int step waits that many updates: 120 updates give the doll time to fall and
            // settle before the heights are read.
            yield return 120;
            Assert.True(Height(g) < 0.5f, "HEIGHT " + Height(g));
            Assert.True(Height(g, "maxHEIGHT") < 1.5f, "MAX " + Height(g, "maxHEIGHT"));
            Vector2 torso = g._ragdoll[0].Body.Position;
            // Every fixture's body must stay within 8 units of the torso; a larger gap counts as a
            // limb come off.
            Assert.All(g._ragdoll[0]._allTheFixtures, f => Assert.True((f.Body.Position - torso).Length() < 8, "a limb came off"));
            // The head must sit 2 to 6 units above the torso, so the doll is upright.
            Assert.InRange(g._ragdoll[0]._head.Body.Position.Y - torso.Y, 2f, 6f);
        }

        [Fact]
        public void ChargedJumpRaisesMax() => GameProcess.Play("GameplayTests.ChargedJump");

        static IEnumerable<object> ChargedJump(GameDriver d)
        {
            yield return d.StartGame();
            GameplayScreen g = d.Screen<GameplayScreen>();
            yield return 60;
            float max = Height(g, "maxHEIGHT");
            // Stick fully up and A held down; A stays pressed through the next 60-update wait so
            // the jump charges.
            d.Pads[0].Stick(false, Vector2.UnitY);
            d.Pads[0].Set(Buttons.A, true);
            yield return 60;
            Assert.True(GameDriver.Field<bool[]>(g, "APressed")[0], "the arrow is not shown");
            d.Pads[0].Set(Buttons.A, false);
            yield return 60;
            // After A is released, the maximum height must beat the value read before the jump by
            // more than 1.
            Assert.True(Height(g, "maxHEIGHT") > max + 1, "MAX " + Height(g, "maxHEIGHT"));
        }

        [Fact]
        public void BombThrowsTheDollUpAndPushesNearbyCrates() => GameProcess.Play("GameplayTests.Bomb");

        static IEnumerable<object> Bomb(GameDriver d)
        {
            yield return d.StartGame();
            GameplayScreen g = d.Screen<GameplayScreen>();
            // The first world object is moved 15 units right of the torso, with rotation 0, so it
            // is near the doll when the bomb goes off.
            Body crate = GameDriver.Field<List<Fixture2Model>>(g, "worldobjects")[0]._fixture.Body;
            crate.SetTransform(g._ragdoll[0].Body.Position + new Vector2(15, 0), 0);
            yield return 60;
            Vector2 before = crate.Position;
            yield return d.Tap(Buttons.B);
            // Tap returns only after the game has read B down and then up, so the bomb has fired
            // by this check.
            Assert.True(GameDriver.Field<double[]>(g, "bombTimer")[0] > 4500);
            yield return 10;
            // Within 10 updates the crate must have moved more than 2 units in +X, away from the
            // doll.
            Assert.True(crate.Position.X - before.X > 2, "the crate was not pushed: " + crate.Position);
            Assert.True(g._ragdoll[0].Body.Position.Y > 3, "the doll was not thrown up");

            // The bomb waits 5 s before it works again.
            yield return 60;
            yield return d.Tap(Buttons.B);
            // The timer must be lower than right after the first blast, so the second press did
            // not restart it.
            Assert.InRange(GameDriver.Field<double[]>(g, "bombTimer")[0], 3500, 4000);
        }

        [Fact]
        public void TouchedCratesActByKind() => GameProcess.Play("GameplayTests.CrateKinds");

        static IEnumerable<object> CrateKinds(GameDriver d)
        {
            yield return d.StartGame();
            GameplayScreen g = d.Screen<GameplayScreen>();
            yield return 60;
            List<Fixture2Model> crates = GameDriver.Field<List<Fixture2Model>>(g, "worldobjects");
            // Takes the first static crate labelled 3, or 9 when kind 9 is asked for, relabels it
            // with the wanted kind and moves it to the head plus the offset, returning its body.
            Body Touch(int kind, Vector2 offset)
            {
                // Kinds 1 and 2 first appear from the 70th row up: a plain crate stands in for them.
                Fixture crate = crates.First(c => c._fixture.Body.IsStatic && (int)c._fixture.UserData == (kind == 9 ? 9 : 3))._fixture;
                crate.UserData = kind;
                crate.Body.SetTransform(g._ragdoll[0]._head.Body.Position + offset, 0);
                return crate.Body;
            }

            // A kind-2 crate floats up; a kind-1 crate is freed and falls.
            Body floating = Touch(2, new Vector2(0, 4));
            float y = floating.Position.Y;
            yield return 60;
            // Once touched, a kind-2 crate must be movable and ignore gravity.
            Assert.True(floating.IgnoreGravity && !floating.IsStatic);
            Assert.True(floating.Position.Y > y, "the crate did not go up: " + y + " -> " + floating.Position.Y);
            Body freed = Touch(1, new Vector2(0, 4));
            yield return 5;
            // Five updates after being touched, a kind-1 crate must be dynamic and feel gravity.
            Assert.Equal(BodyType.Dynamic, freed.BodyType);
            Assert.False(freed.IgnoreGravity);

            // A kind-9 crate explodes and throws the doll.
            // beside the doll, which it throws away
            Touch(9, new Vector2(9, 0));
            // Two updates after the touch there must be an explosion, a running reset timer and a
            // doll moving faster than 5.
            yield return 2;
            Assert.NotEmpty(GameDriver.Field<List<Explosion>>(g, "explosions"));
            Assert.True(GameDriver.Field<float[]>(g, "resetDollTimer")[0] > 0);
            Assert.True(g._ragdoll[0].Body.LinearVelocity.Length() > 5, "the doll was not thrown");
            // The reset timer must count down to exactly 0 within 120 updates.
            yield return d.Until(() => GameDriver.Field<float[]>(g, "resetDollTimer")[0] == 0, "the doll to be reset", 120);
        }

        [Fact]
        public void RisingWaterDrownsThePlayerAndEndsTheGame() => GameProcess.Play("GameplayTests.Drowning");

        static IEnumerable<object> Drowning(GameDriver d)
        {
            yield return d.StartGame();
            GameplayScreen g = d.Screen<GameplayScreen>();
            // The water starts just below the deadly level, then rises by itself.
            GameDriver.SetField(g, "waterLevel", 12f);
            // The drowning must happen within 900 updates of lowering the water.
            yield return d.Until(() => GameDriver.Field<bool[]>(g, "playerisDead")[0], "the player to drown", 900);
            Assert.True(GameDriver.Field<double[]>(g, "deadMessage")[0] > 0);
            // Once player One is dead, the avatar's ambient light is black.
            Assert.Equal(Vector3.Zero, localPlayers._avatar[0].AmbientLightColor);
            Assert.True(GameDriver.Field<bool>(g, "GAMEISOVER"));
            // GameOverScreen must become the topmost screen within 400 updates.
            yield return d.Until(() => d.Screens.Last() is GameOverScreen, "the game over screen", 400);
        }

        [Fact]
        public void TwoPlayersGetHalfScreens() => GameProcess.Play("GameplayTests.TwoPlayers");

        static IEnumerable<object> TwoPlayers(GameDriver d)
        {
            // LobbyTests.JoinPlayerTwo runs in the lobby before Start is pressed, so the game
            // begins with two players.
            yield return d.StartGame(2, LobbyTests.JoinPlayerTwo(d));
            GameplayScreen g = d.Screen<GameplayScreen>();
            Viewport[] viewports = GameDriver.Field<Viewport[]>(g, "viewport");
            // Two 640-wide, full-height viewports side by side: player One at x 0, player Two at x
            // 640.
            Assert.Equal(new Rectangle(0, 0, 640, 720), viewports[0].Bounds);
            Assert.Equal(new Rectangle(640, 0, 640, 720), viewports[1].Bounds);
            Assert.NotNull(g._ragdoll[1]);
            // The split game runs 30 more updates before the script ends and the driver exits.
            yield return 30;
        }
    }
}
