/*
 * Stand-in for the console's Guide (system overlay): trial state, marketplace and messages. Nothing
 * opens: each Show call writes one line to standard output saying what would open for whom. The
 * game is in trial mode unless a test sets SimulateTrialMode to false.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The system Guide.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// Whether the game acts as an unpaid trial. True unless a test sets it to false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        /// <summary>
        /// Whether the game is an unpaid trial.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// Would open the marketplace; writes what would open. The trial state does not change.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Guide: marketplace would open for PlayerIndex." + player);
        }

        /// <summary>
        /// Would open a message for the player to edit and send; writes what would open.
        /// </summary>
        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            Console.WriteLine("Guide: compose message would open for PlayerIndex." + player +
                              " to " + recipients.Count() + " recipients");
        }
    }
}
