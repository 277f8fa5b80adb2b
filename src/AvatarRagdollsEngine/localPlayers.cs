/*
 * The four local player slots, indexed by PlayerIndex: who is signed in there, their picture,
 * avatar, animation and bone transforms, whether they play and their best height. The game
 * subscribes OnSignedIn / OnSignedOut to SignedInGamer.SignedIn / SignedOut, so every signed-in
 * gamer has a filled slot before the lobby or the gameplay look at it.
 */
#region Using Statements
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace AvatarRagdollsEngine
{
    /// <summary>
    /// Holds the state of the local players.
    /// </summary>
    static class localPlayers
    {
        #region Fields

        const int BoneCount = 71;

        /// <summary>Whether the player takes part in the match.</summary>
        public static bool[] _isActive = new bool[4];

        /// <summary>The gamer signed in at this index, or null.</summary>
        public static SignedInGamer[] _gamer = new SignedInGamer[4];

        public static Texture2D[] _gamerPicture = new Texture2D[4];
        public static AvatarRenderer[] _avatar = new AvatarRenderer[4];
        public static AvatarAnimation[] _animation = new AvatarAnimation[4];

        /// <summary>The 71 bone transforms the gameplay sets from the rag-doll.</summary>
        public static List<Matrix>[] _AvatarBoneTransforms = new List<Matrix>[4];

        /// <summary>Best height reached in the last match, in feet.</summary>
        public static float[] _score = new float[4];

        #endregion

        #region Avatars

        /// <summary>
        /// Replaces an avatar with a random one. A gamer whose Tag held the old avatar gets the
        /// new one.
        /// </summary>
        public static void LoadRandomAvatar(ref AvatarRenderer avatar)
        {
            AvatarRenderer oldAvatar = avatar;
            UnloadAvatar(oldAvatar);
            avatar = new AvatarRenderer(AvatarDescription.CreateRandom());

            foreach (SignedInGamer gamer in _gamer)
                if (gamer != null && oldAvatar != null && gamer.Tag == oldAvatar)
                    gamer.Tag = avatar;
        }

        /// <summary>
        /// Disposes an avatar, if there is one.
        /// </summary>
        public static void UnloadAvatar(AvatarRenderer avatar)
        {
            if (avatar != null)
                avatar.Dispose();
        }

        #endregion

        #region Sign-in

        /// <summary>
        /// Fills the gamer's slot: gamer, picture, a random avatar (also kept in the gamer's
        /// Tag), a standing animation and bone transforms at rest.
        /// </summary>
        public static void OnSignedIn(object sender, SignedInEventArgs e)
        {
            int i = (int)e.Gamer.PlayerIndex;

            _gamer[i] = e.Gamer;
            _gamerPicture[i] = e.Gamer.GetProfile().GamerPicture;
            LoadRandomAvatar(ref _avatar[i]);
            e.Gamer.Tag = _avatar[i];
            _animation[i] = new AvatarAnimation(AvatarAnimationPreset.Stand0);
            _AvatarBoneTransforms[i] = Enumerable.Repeat(Matrix.Identity, BoneCount).ToList();
        }

        /// <summary>
        /// Empties the gamer's slot: no gamer, picture or avatar, and not playing.
        /// </summary>
        public static void OnSignedOut(object sender, SignedOutEventArgs e)
        {
            int i = (int)e.Gamer.PlayerIndex;

            _gamer[i] = null;
            _gamerPicture[i] = null;
            UnloadAvatar(_avatar[i]);
            _avatar[i] = null;
            _isActive[i] = false;
        }

        #endregion
    }
}
