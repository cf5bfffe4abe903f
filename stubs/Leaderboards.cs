// Stands in for XNA's leaderboards (Microsoft.Xna.Framework.GamerServices). There is no Live
// service: what a LeaderboardWriter writes is kept in memory, per identity key, for the rest of the
// run, and read back ranked by rating, highest first.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum LeaderboardKey
    {
        BestScoreLifeTime,
    }

    /// <summary>
    /// Names one board. Boards are told apart by Key alone.
    /// </summary>
    public struct LeaderboardIdentity
    {
        public string Key { get; set; }

        public static LeaderboardIdentity Create(LeaderboardKey key, int gameMode)
        {
            LeaderboardIdentity id = new LeaderboardIdentity();
            id.Key = key.ToString();
            return id;
        }
    }

    /// <summary>
    /// One gamer's row on a board; RankingEXT is its place on the whole board, from 1.
    /// </summary>
    public class LeaderboardEntry
    {
        public Gamer Gamer { get; internal set; }
        public long Rating { get; set; }
        public int RankingEXT { get; internal set; }
    }

    /// <summary>
    /// Writes one gamer's rows: the row GetLeaderboard gives is the stored one, so setting its
    /// Rating posts it.
    /// </summary>
    public class LeaderboardWriter
    {
        internal static readonly Dictionary<string, List<LeaderboardEntry>> boards = new Dictionary<string, List<LeaderboardEntry>>();

        readonly Gamer gamer;

        internal LeaderboardWriter(Gamer gamer) => this.gamer = gamer;

        public LeaderboardEntry GetLeaderboard(LeaderboardIdentity id)
        {
            lock (boards)
            {
                List<LeaderboardEntry> board;
                if (!boards.TryGetValue(id.Key, out board))
                {
                    board = new List<LeaderboardEntry>();
                    boards[id.Key] = board;
                }
                LeaderboardEntry entry = board.Find(e => e.Gamer.Gamertag == gamer.Gamertag);
                if (entry == null)
                {
                    entry = new LeaderboardEntry { Gamer = gamer };
                    board.Add(entry);
                }
                return entry;
            }
        }
    }

    /// <summary>
    /// A page of a board, read as it stood when BeginRead was called. Reads complete at once.
    /// </summary>
    public class LeaderboardReader
    {
        readonly List<LeaderboardEntry> rows;
        readonly int pageSize;
        int pageStart;

        LeaderboardReader(List<LeaderboardEntry> rows, int pageStart, int pageSize)
        {
            this.rows = rows;
            this.pageSize = pageSize;
            Show(pageStart);
        }

        public ReadOnlyCollection<LeaderboardEntry> Entries { get; private set; }
        public int TotalLeaderboardSize => rows.Count;
        public bool CanPageUp => pageStart > 0;
        public bool CanPageDown => pageStart + pageSize < rows.Count;

        // The page starting at the given place (from 0).
        public static IAsyncResult BeginRead(LeaderboardIdentity id, int pageStart, int pageSize, AsyncCallback callback, object asyncState)
        {
            return AsyncCall.Run(true, () => new LeaderboardReader(Ranked(id, null), pageStart, pageSize), callback, asyncState);
        }

        // The page centred on pivotGamer. A gamer with no row gets only their own empty row
        // (rating 0, unranked).
        public static IAsyncResult BeginRead(LeaderboardIdentity id, Gamer pivotGamer, int pageSize, AsyncCallback callback, object asyncState)
        {
            return AsyncCall.Run(true, () => Around(Ranked(id, null), pivotGamer, pageSize), callback, asyncState);
        }

        // As above, over the rows of the given gamers and pivotGamer only.
        public static IAsyncResult BeginRead(LeaderboardIdentity id, IEnumerable<Gamer> gamers, Gamer pivotGamer, int pageSize, AsyncCallback callback, object asyncState)
        {
            HashSet<string> only = new HashSet<string>(gamers.Select(g => g.Gamertag)) { pivotGamer.Gamertag };
            return AsyncCall.Run(true, () => Around(Ranked(id, only), pivotGamer, pageSize), callback, asyncState);
        }

        public static LeaderboardReader EndRead(IAsyncResult result) => AsyncCall.End<LeaderboardReader>(result);

        public IAsyncResult BeginPageUp(AsyncCallback callback, object asyncState)
        {
            return AsyncCall.Run(true, () => Math.Max(0, pageStart - pageSize), callback, asyncState);
        }

        public void EndPageUp(IAsyncResult result) => Show(AsyncCall.End<int>(result));

        public IAsyncResult BeginPageDown(AsyncCallback callback, object asyncState)
        {
            return AsyncCall.Run(true, () => pageStart + pageSize, callback, asyncState);
        }

        public void EndPageDown(IAsyncResult result) => Show(AsyncCall.End<int>(result));

        void Show(int start)
        {
            pageStart = start;
            Entries = rows.Skip(start).Take(pageSize).ToList().AsReadOnly();
        }

        // Copies of the board's rows, highest rating first (earlier rows first on a tie), each
        // with its place on the whole board; only the given gamertags' rows when only is set.
        static List<LeaderboardEntry> Ranked(LeaderboardIdentity id, ICollection<string> only)
        {
            List<LeaderboardEntry> rows = new List<LeaderboardEntry>();
            lock (LeaderboardWriter.boards)
            {
                List<LeaderboardEntry> board;
                if (!LeaderboardWriter.boards.TryGetValue(id.Key, out board))
                    return rows;
                List<LeaderboardEntry> sorted = board.OrderByDescending(e => e.Rating).ToList();
                for (int i = 0; i < sorted.Count; i++)
                {
                    if (only == null || only.Contains(sorted[i].Gamer.Gamertag))
                    {
                        rows.Add(new LeaderboardEntry { Gamer = sorted[i].Gamer, Rating = sorted[i].Rating, RankingEXT = i + 1 });
                    }
                }
            }
            return rows;
        }

        static LeaderboardReader Around(List<LeaderboardEntry> rows, Gamer pivot, int pageSize)
        {
            int at = rows.FindIndex(e => e.Gamer.Gamertag == pivot.Gamertag);
            if (at < 0)
            {
                return new LeaderboardReader(new List<LeaderboardEntry> { new LeaderboardEntry { Gamer = pivot } }, 0, pageSize);
            }
            return new LeaderboardReader(rows, Math.Max(0, Math.Min(at - pageSize / 2, rows.Count - pageSize)), pageSize);
        }
    }
}
