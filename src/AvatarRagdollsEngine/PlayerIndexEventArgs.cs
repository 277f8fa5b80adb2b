/*
 * Event arguments naming the player who triggered an event (a menu entry chosen, a message box
 * accepted or cancelled).
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace AvatarRagdollsEngine
{
    /// <summary>
    /// Custom event argument which includes the index of the player who
    /// triggered the event.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        /// <summary>
        /// Gets the index of the player who triggered this event.
        /// </summary>
        public PlayerIndex PlayerIndex { get; private set; }
    }
}
