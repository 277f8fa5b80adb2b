/*
 * Stand-in for the SpynDoctor online score sharing. The original swapped high-score lists between
 * consoles through a game server; that is not rebuilt. Only the host gamer, whose rows the scores
 * screen highlights, is kept here.
 */
using Microsoft.Xna.Framework.GamerServices;

namespace SpynDoctor
{
    /// <summary>
    /// Holds the local host gamer of the high-score lists.
    /// </summary>
    public static class OnlineDataSyncManager
    {
        /// <summary>
        /// The local gamer who owns the lists; the game sets it at start-up.
        /// </summary>
        public static Gamer HOSTGAMER;
    }
}
