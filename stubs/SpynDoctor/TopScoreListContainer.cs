/*
 * Stand-in for the SpynDoctor high-score library: a set of high-score lists, each kept highest
 * score first and capped in size, read a page at a time, and saved to / loaded from a local file.
 * The original also shared the lists between consoles through a game server; that is not rebuilt.
 */
#region Using Statements
using System.Collections.Generic;
using System.IO;
#endregion

namespace SpynDoctor
{
    /// <summary>
    /// A set of high-score lists.
    /// </summary>
    public class TopScoreListContainer
    {
        #region Fields

        List<TopScoreEntry>[] lists;
        int maxListSize;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates listCount empty lists holding at most maxListSize entries each.
        /// </summary>
        public TopScoreListContainer(int listCount, int maxListSize)
        {
            this.maxListSize = maxListSize;
            lists = new List<TopScoreEntry>[listCount];

            for (int i = 0; i < listCount; i++)
                lists[i] = new List<TopScoreEntry>();
        }

        #endregion

        #region Lists

        /// <summary>
        /// Number of entries in a list.
        /// </summary>
        public int getFullListSize(int listIndex)
        {
            return lists[listIndex].Count;
        }


        /// <summary>
        /// Copies page number pageIndex (page.Length entries long) of a list into page, setting
        /// each entry's one-based rank; the slots past the end of the list are set to null.
        /// </summary>
        public void fillPageFromFullList(int listIndex, int pageIndex, TopScoreEntry[] page)
        {
            List<TopScoreEntry> list = lists[listIndex];

            for (int i = 0; i < page.Length; i++)
            {
                int rank = pageIndex * page.Length + i;

                if (rank < list.Count)
                {
                    page[i] = list[rank];
                    page[i].RankAtLastPageFill = rank + 1;
                }
                else
                {
                    page[i] = null;
                }
            }
        }


        /// <summary>
        /// Adds an entry below those with the same or a higher score; the lowest entry drops out
        /// once the list is over its maximum size.
        /// </summary>
        public void addEntry(int listIndex, TopScoreEntry entry)
        {
            List<TopScoreEntry> list = lists[listIndex];

            int index = 0;
            while (index < list.Count && list[index].Score >= entry.Score)
                index++;

            list.Insert(index, entry);

            if (list.Count > maxListSize)
                list.RemoveAt(list.Count - 1);
        }

        #endregion

        #region Save and Load

        /// <summary>
        /// Writes all the lists to a file, creating its folder if needed.
        /// </summary>
        public void save(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(lists.Length);
                writer.Write(maxListSize);

                foreach (List<TopScoreEntry> list in lists)
                {
                    writer.Write(list.Count);

                    foreach (TopScoreEntry entry in list)
                    {
                        writer.Write(entry.Gamertag);
                        writer.Write(entry.Score);
                    }
                }
            }
        }


        /// <summary>
        /// Reads back lists written by save.
        /// </summary>
        public static TopScoreListContainer load(string path)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                int listCount = reader.ReadInt32();
                TopScoreListContainer container = new TopScoreListContainer(listCount, reader.ReadInt32());

                foreach (List<TopScoreEntry> list in container.lists)
                {
                    int count = reader.ReadInt32();

                    for (int i = 0; i < count; i++)
                        list.Add(new TopScoreEntry(reader.ReadString(), reader.ReadInt32()));
                }

                return container;
            }
        }

        #endregion
    }
}
