/*
 * The lobby and the main menu's trial branches, through the gamer-services stand-in.
 */
using System.Collections.Generic;
using System.Linq;
using AvatarRagdollsEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AvatarRagdolls.Tests
{
    public class LobbyTests
    {
        /// <summary>
        /// The string names a script in this class as class and method, so renaming the method
        /// below without changing the string breaks the test.
        /// </summary>
        [Fact]
        public void StartInTheLobbyBeginsTheGameForPlayerOne() => GameProcess.Play("LobbyTests.Start");

        /// <summary>
        /// Pad One starts a game, and afterwards pad One is the controlling player and the game
        /// track is playing.
        /// </summary>
        static IEnumerable<object> Start(GameDriver d)
        {
            yield return d.StartGame();
            Assert.Equal(PlayerIndex.One, d.Screen<GameplayScreen>().ControllingPlayer);
            // There is one flag per local player slot, so a game started by pad One must leave
            // slots Two to Four inactive.
            Assert.Equal(new[] { true, false, false, false }, localPlayers._isActive);
            Assert.Equal("GameTrack", AudioManager.CurrentTrack);
        }

        [Fact]
        public void LobbyLoadsAvatarsAndLeaves() => GameProcess.Play("LobbyTests.OwnAvatar");

        /// <summary>
        /// Holding Y in the lobby swaps player One's avatar: the old renderer is disposed first and
        /// the new one is put in its place later, and the two waits check that order.
        /// </summary>
        static IEnumerable<object> OwnAvatar(GameDriver d)
        {
            yield return d.Choose(0);
            yield return d.Until(() => d.Screen<LobbyScreen>() != null, "the lobby");
            AvatarRenderer old = localPlayers._avatar[0];
            d.Pads[0].Set(Buttons.Y, true);
            yield return d.Until(() => old.IsDisposed, "the old avatar to be unloaded", 3);
            // When the old renderer is disposed it is still the one in slot 0, so the unload
            // happens before the replacement is stored.
            Assert.Same(old, localPlayers._avatar[0]);
            yield return d.Until(() => localPlayers._avatar[0] != old, "the new avatar", 10);
            Assert.False(localPlayers._avatar[0].IsDisposed);
            // The newly loaded avatar brings 71 bone transforms for slot 0.
            Assert.Equal(71, localPlayers._AvatarBoneTransforms[0].Count);
            d.Pads[0].Set(Buttons.Y, false);

            // X loads a random avatar at once; B leaves the lobby.
            AvatarRenderer own = localPlayers._avatar[0];
            // Unlike Y, a tap of X replaces and disposes the avatar within the tap itself, so no
            // wait is needed before the checks.
            yield return d.Tap(Buttons.X);
            Assert.NotSame(own, localPlayers._avatar[0]);
            Assert.True(own.IsDisposed);
            yield return d.Tap(Buttons.B);
            Assert.IsType<MainMenuScreen>(d.Screens.Last());
        }

        /// <summary>Plugs in pad Two and joins it in the lobby: an upsell box in trial, then paid.</summary>
        internal static IEnumerable<object> JoinPlayerTwo(GameDriver d)
        {
            // Attaching a virtual pad at index 1 brings in a second player, and the script waits
            // for that gamer to appear before pressing A on pad Two.
            d.Pads[1] = VirtualPad.Attach();
            yield return d.Until(() => localPlayers._gamer[1] != null, "player Two to sign in");
            // While in trial mode, A on pad Two opens a message box instead of joining, and slot 1
            // stays inactive.
            yield return d.Tap(Buttons.A, 1);
            Assert.Contains("not available in trial mode", GameDriver.Field<string>(d.Screens.Last(), "message"));
            Assert.False(localPlayers._isActive[1]);
            yield return d.Tap(Buttons.B);
            // With simulated trial mode off, the same A press on pad Two now activates slot 1.
            Guide.SimulateTrialMode = false;
            yield return d.Until(() => d.Screens.Last() is LobbyScreen, "the lobby");
            yield return d.Tap(Buttons.A, 1);
            Assert.True(localPlayers._isActive[1]);
        }

        [Fact]
        public void PadTwoJoinsOnlyWhenPaid() => GameProcess.Play("LobbyTests.PadTwo");

        static IEnumerable<object> PadTwo(GameDriver d)
        {
            yield return d.Choose(0);
            yield return d.Until(() => d.Screen<LobbyScreen>() != null, "the lobby");
            // Yielding the JoinPlayerTwo iterator runs its steps as part of this script, after the
            // lobby is open.
            yield return JoinPlayerTwo(d);
        }

        [Fact]
        public void TellAFriendComposesUnlessCommunicationIsBlocked()
        {
            string output = GameProcess.Play("LobbyTests.TellAFriend");
            // Exactly one output line may show the compose message for pad One, so the blocked
            // first attempt must not open it too.
            Assert.Single(output.Split('\n'), line => line.StartsWith("Guide: compose message would open for PlayerIndex.One"));
        }

        static IEnumerable<object> TellAFriend(GameDriver d)
        {
            // Blocking communication before choosing entry 4, Tell a Friend, makes the menu show a
            // privileges message instead of composing.
            localPlayers._gamer[0].Privileges.AllowCommunication = GamerPrivilegeSetting.Blocked;
            yield return d.Choose(4);
            Assert.Contains("communication privileges", GameDriver.Field<string>(d.Screens.Last(), "message"));
            yield return d.Tap(Buttons.A);
            yield return d.Until(() => d.Screens.Last() is MainMenuScreen, "the menu");
            // After the box is dismissed, FriendsOnly is allowed, and A on the same menu entry
            // opens the compose message while the main menu stays on top.
            localPlayers._gamer[0].Privileges.AllowCommunication = GamerPrivilegeSetting.FriendsOnly;
            yield return d.Tap(Buttons.A);
            Assert.IsType<MainMenuScreen>(d.Screens.Last());
        }

        [Fact]
        public void TrialExitDeclinedQuits() => GameProcess.Play("LobbyTests.TrialExit");

        /// <summary>
        /// Entry 5 is Exit, and in trial mode it first asks about upgrading.
        /// </summary>
        static IEnumerable<object> TrialExit(GameDriver d)
        {
            yield return d.Choose(5);
            Assert.Contains("Would you like to upgrade", GameDriver.Field<string>(d.Screens.Last(), "message"));
            // Declining with B must end the process. If control comes back after the wait of 30,
            // the game did not quit and the script fails.
            d.ExitExpected = true;
            yield return d.Tap(Buttons.B);
            yield return 30;
            Assert.Fail("the game is still running");
        }

        [Fact]
        public void TrialScoresOffersTheUpgrade()
        {
            string output = GameProcess.Play("LobbyTests.TrialScores");
            Assert.Contains("Guide: marketplace would open for PlayerIndex.One", output);
        }

        /// <summary>
        /// In trial mode, entry 1 (Scores) asks about upgrading. Accepting opens the marketplace
        /// for pad One, which the fact checks in the output, and trial mode is still on afterwards.
        /// </summary>
        static IEnumerable<object> TrialScores(GameDriver d)
        {
            yield return d.Choose(1);
            Assert.Contains("Would you like to upgrade", GameDriver.Field<string>(d.Screens.Last(), "message"));
            yield return d.Tap(Buttons.A);
            Assert.True(Guide.IsTrialMode);

            // Without purchase rights the box only informs.
            localPlayers._gamer[0].Privileges.AllowPurchaseContent = false;
            yield return d.Until(() => d.Screens.Last() is MainMenuScreen, "the menu");
            yield return d.Tap(Buttons.A);
            // Without purchase rights, the box leaves out the upgrade offer, and accepting it
            // opens no scores screen.
            Assert.DoesNotContain("upgrade", GameDriver.Field<string>(d.Screens.Last(), "message"));
            Assert.Null(d.Screen<ScoresScreen>());
        }
    }
}
