/*
 * Stand-in for the console's GamerServicesComponent: signs local profiles in and out and finishes
 * the pending avatar requests. PlayerIndex.One always has a profile named after the OS user;
 * PlayerIndex.Two..Four have one while a gamepad is connected at that index.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Runs the gamer services stand-in inside a game.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        #region Initialization

        /// <summary>
        /// Creates the component and keeps the game, whose GraphicsDevice the pictures and
        /// avatar renderers use.
        /// </summary>
        public GamerServicesComponent(Game game)
            : base(game)
        {
            CurrentGame = game;
        }

        /// <summary>
        /// The game of the latest component.
        /// </summary>
        internal static Game CurrentGame { get; private set; }

        /// <summary>
        /// Signs in the local profile at PlayerIndex.One.
        /// </summary>
        public override void Initialize()
        {
            SignedInGamer.SignIn(new SignedInGamer(PlayerIndex.One, Environment.UserName));
            base.Initialize();
        }

        #endregion

        #region Update

        /// <summary>
        /// Signs gamers Two..Four in or out as their gamepads come and go, then finishes the
        /// avatar requests made since the last update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            for (PlayerIndex index = PlayerIndex.Two; index <= PlayerIndex.Four; index++)
            {
                bool connected = GamePad.GetState(index).IsConnected;
                bool signedIn = Gamer.SignedInGamers[index] != null;

                if (connected && !signedIn)
                    SignedInGamer.SignIn(new SignedInGamer(index, "Player " + ((int)index + 1)));
                else if (!connected && signedIn)
                    SignedInGamer.SignOut(index);
            }

            AvatarDescription.CompletePendingRequests();

            base.Update(gameTime);
        }

        #endregion
    }
}
