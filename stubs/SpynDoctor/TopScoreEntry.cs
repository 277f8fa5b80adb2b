/*
 * Stand-in for the SpynDoctor high-score library: one entry of a high-score list. The original
 * also shared the lists between consoles online through a game server; that is not rebuilt, the
 * lists here are local only.
 */
namespace SpynDoctor
{
    /// <summary>
    /// One row of a high-score list.
    /// </summary>
    public class TopScoreEntry
    {
        /// <summary>
        /// Gamertag of the player who made the score.
        /// </summary>
        public string Gamertag;

        /// <summary>
        /// The score: the height reached, in tenths of a foot.
        /// </summary>
        public int Score;

        /// <summary>
        /// One-based rank in the full list, set when the entry was last copied into a page.
        /// </summary>
        public int RankAtLastPageFill;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TopScoreEntry(string gamertag, int score)
        {
            Gamertag = gamertag;
            Score = score;
        }
    }
}
