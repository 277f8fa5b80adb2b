/*
 * Stand-in for the console's gamer services (Microsoft.Xna.Framework.GamerServices): local
 * profiles, their privileges, friends and gamer pictures. Nothing is rebuilt: a profile is a name
 * and a flat-colour picture, and no one has friends. GamerServicesComponent signs the gamers in
 * and out.
 */
#region Using Statements
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// How far a privilege reaches.
    /// </summary>
    public enum GamerPrivilegeSetting
    {
        Blocked,
        FriendsOnly,
        Everyone,
    }


    /// <summary>
    /// A gamer: a name and a slot for the game's own data.
    /// </summary>
    public abstract class Gamer
    {
        #region Fields

        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        GamerProfile profile;

        #endregion

        #region Properties

        /// <summary>
        /// The gamers signed in on this machine.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        /// <summary>
        /// The gamer's name.
        /// </summary>
        public string Gamertag { get; internal set; }

        /// <summary>
        /// Anything the game wants to keep with this gamer.
        /// </summary>
        public object Tag { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the gamer's profile (made on first use, with a 64x64 flat-colour picture).
        /// </summary>
        public GamerProfile GetProfile()
        {
            if (profile == null)
                profile = new GamerProfile(PictureColor);
            return profile;
        }

        /// <summary>
        /// The colour of the gamer's picture.
        /// </summary>
        internal virtual Color PictureColor
        {
            get { return Color.Gray; }
        }

        #endregion
    }


    /// <summary>
    /// A local gamer signed in at one controller.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        #region Fields

        static readonly Color[] pictureColors = { Color.ForestGreen, Color.Firebrick, Color.RoyalBlue, Color.Goldenrod };

        readonly GamerPrivileges privileges = new GamerPrivileges();

        #endregion

        #region Events

        /// <summary>
        /// Raised when a gamer signs in.
        /// </summary>
        public static event EventHandler<SignedInEventArgs> SignedIn;

        /// <summary>
        /// Raised when a gamer signs out.
        /// </summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        #endregion

        #region Initialization

        internal SignedInGamer(PlayerIndex playerIndex, string gamertag)
        {
            PlayerIndex = playerIndex;
            Gamertag = gamertag;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The controller this gamer uses.
        /// </summary>
        public PlayerIndex PlayerIndex { get; private set; }

        /// <summary>
        /// What this gamer may do (all allowed unless changed).
        /// </summary>
        public GamerPrivileges Privileges
        {
            get { return privileges; }
        }

        internal override Color PictureColor
        {
            get { return pictureColors[(int)PlayerIndex]; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the gamer's friends. A local profile has none.
        /// </summary>
        public FriendCollection GetFriends()
        {
            return new FriendCollection();
        }

        /// <summary>
        /// Puts the gamer in the signed-in list and raises SignedIn.
        /// </summary>
        internal static void SignIn(SignedInGamer gamer)
        {
            SignedInGamers.Set(gamer.PlayerIndex, gamer);
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs(gamer));
        }

        /// <summary>
        /// Takes the gamer at this index out of the signed-in list and raises SignedOut.
        /// </summary>
        internal static void SignOut(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = SignedInGamers[playerIndex];
            SignedInGamers.Set(playerIndex, null);
            if (SignedOut != null)
                SignedOut(null, new SignedOutEventArgs(gamer));
        }

        #endregion
    }


    /// <summary>
    /// What a gamer may do. Settable, so tests can choose.
    /// </summary>
    public class GamerPrivileges
    {
        /// <summary>
        /// Whether the gamer may buy content.
        /// </summary>
        public bool AllowPurchaseContent { get; set; } = true;

        /// <summary>
        /// Whom the gamer may send messages to.
        /// </summary>
        public GamerPrivilegeSetting AllowCommunication { get; set; } = GamerPrivilegeSetting.Everyone;
    }


    /// <summary>
    /// A gamer's profile.
    /// </summary>
    public class GamerProfile
    {
        readonly Color color;
        Texture2D gamerPicture;

        internal GamerProfile(Color color)
        {
            this.color = color;
        }

        /// <summary>
        /// The gamer's 64x64 picture, made on first use on the game's GraphicsDevice.
        /// </summary>
        public Texture2D GamerPicture
        {
            get
            {
                if (gamerPicture == null)
                {
                    gamerPicture = new Texture2D(GamerServicesComponent.CurrentGame.GraphicsDevice, 64, 64);
                    Color[] pixels = new Color[64 * 64];
                    Array.Fill(pixels, color);
                    gamerPicture.SetData(pixels);
                }
                return gamerPicture;
            }
        }
    }


    /// <summary>
    /// The gamers signed in on this machine, one slot per controller.
    /// </summary>
    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        readonly SignedInGamer[] gamers = new SignedInGamer[4];

        /// <summary>
        /// The gamer signed in at this controller, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers[(int)index]; }
        }

        internal void Set(PlayerIndex index, SignedInGamer gamer)
        {
            gamers[(int)index] = gamer;
        }

        /// <summary>
        /// Enumerates the signed-in gamers in controller order.
        /// </summary>
        public IEnumerator<SignedInGamer> GetEnumerator()
        {
            foreach (SignedInGamer gamer in gamers)
                if (gamer != null)
                    yield return gamer;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }


    /// <summary>
    /// A friend of a gamer.
    /// </summary>
    public class FriendGamer : Gamer
    {
    }


    /// <summary>
    /// A gamer's friends list.
    /// </summary>
    public class FriendCollection : ReadOnlyCollection<FriendGamer>
    {
        internal FriendCollection()
            : base(new List<FriendGamer>())
        {
        }
    }


    /// <summary>
    /// Data of the SignedIn event.
    /// </summary>
    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        /// <summary>
        /// The gamer who signed in.
        /// </summary>
        public SignedInGamer Gamer { get; private set; }
    }


    /// <summary>
    /// Data of the SignedOut event.
    /// </summary>
    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        /// <summary>
        /// The gamer who signed out.
        /// </summary>
        public SignedInGamer Gamer { get; private set; }
    }
}
