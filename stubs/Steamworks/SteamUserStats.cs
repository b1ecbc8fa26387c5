// Stand-in for Steamworks.NET's SteamUserStats (Steamworks): leaderboards (highest score first, the best score kept) and stats kept in a JSON file in the persistent data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Steamworks
{
    internal sealed class StatsStore
    {
        public Dictionary<string, Board> Boards = new Dictionary<string, Board>();
        public Dictionary<string, double> Stats = new Dictionary<string, double>();
        internal sealed class Board { public List<Entry> Entries = new List<Entry>(); }
        internal sealed class Entry { public ulong Id; public string Name; public int Score; public int[] Details; public long Date; }
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        static string FilePath => Path.Combine(UnityEngine.Application.persistentDataPath, "steam_userstats.json");
        internal static StatsStore Load()
        {
            StatsStore s = File.Exists(FilePath) ? JsonSerializer.Deserialize<StatsStore>(File.ReadAllText(FilePath), options) : new StatsStore();
            foreach (var e in s.Boards.Values.SelectMany(b => b.Entries)) Local.Names[e.Id] = e.Name;
            return s;
        }
        internal static void Update(Action<StatsStore> change)
        {
            StatsStore s = Load();
            change(s);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s, options));
        }
        internal static List<Entry> Ranked(Board b) => b.Entries.OrderByDescending(e => e.Score).ThenBy(e => e.Date).ToList();
    }
    public static class SteamUserStats
    {
        static readonly List<string> boards = new List<string>();
        static readonly List<List<(StatsStore.Entry entry, int rank)>> downloads = new List<List<(StatsStore.Entry, int)>>();
        static StatsStore mine;
        static StatsStore Mine => mine ?? (mine = StatsStore.Load());
        static string Name(SteamLeaderboard_t h) => boards[(int)h.m_SteamLeaderboard - 1];
        static StatsStore.Board Board(StatsStore s, SteamLeaderboard_t h)
        {
            if (!s.Boards.TryGetValue(Name(h), out var b)) s.Boards[Name(h)] = b = new StatsStore.Board();
            return b;
        }
        /// <summary>
        /// The sort and display arguments are ignored: every board here ranks the highest score
        /// first and lives in a local JSON file, not on Steam.
        /// </summary>
        public static SteamAPICall_t FindOrCreateLeaderboard(string name, ELeaderboardSortMethod sort, ELeaderboardDisplayType display)
        {
            StatsStore.Update(s => { if (!s.Boards.ContainsKey(name)) s.Boards[name] = new StatsStore.Board(); });
            if (!boards.Contains(name)) boards.Add(name);
            return Dispatch.Call(false, new LeaderboardFindResult_t { m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)boards.IndexOf(name) + 1), m_bLeaderboardFound = 1 });
        }
        /// <summary>
        /// method is ignored and the higher score always wins, whereas Steam's keep-best follows
        /// the board's sort method.
        /// </summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t board, ELeaderboardUploadScoreMethod method, int score, int[] details, int count)
        {
            ulong me = Local.User.m_SteamID;
            StatsStore.Update(s =>
            {
                StatsStore.Board b = Board(s, board);
                StatsStore.Entry e = b.Entries.Find(x => x.Id == me);
                if (e == null || score > e.Score)
                {
                    if (e == null) b.Entries.Add(e = new StatsStore.Entry { Id = me });
                    e.Name = SteamFriends.GetPersonaName();
                    e.Score = score;
                    e.Details = (details ?? new int[0]).Take(count).ToArray();
                    e.Date = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                }
            });
            return Dispatch.Call(false, new LeaderboardScoreUploaded_t { m_bSuccess = 1 });
        }
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t board, ELeaderboardDataRequest request, int start, int end)
        {
            List<StatsStore.Entry> ranked = StatsStore.Ranked(Board(StatsStore.Load(), board));
            int user = ranked.FindIndex(x => x.Id == Local.User.m_SteamID), from = start - 1, to = end - 1;
            // A friends request yields only the user's own entry here, not the entries of Steam
            // friends.
            if (request != ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal && user < 0) to = -1;
            else if (request == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser) { from = user + start; to = user + end; }
            else if (request == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends) from = to = user;
            var list = new List<(StatsStore.Entry, int)>();
            for (int i = Math.Max(from, 0); i <= Math.Min(to, ranked.Count - 1); i++) list.Add((ranked[i], i + 1));
            downloads.Add(list);
            return Dispatch.Call(false, new LeaderboardScoresDownloaded_t { m_hSteamLeaderboard = board, m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t((ulong)downloads.Count), m_cEntryCount = list.Count });
        }
        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t entries, int index, out LeaderboardEntry_t entry, int[] details, int max)
        {
            entry = new LeaderboardEntry_t();
            int h = (int)entries.m_SteamLeaderboardEntries - 1;
            if (h < 0 || h >= downloads.Count || index < 0 || index >= downloads[h].Count) return false;
            var (e, rank) = downloads[h][index];
            entry = new LeaderboardEntry_t { m_steamIDUser = new CSteamID(e.Id), m_nGlobalRank = rank, m_nScore = e.Score };
            if (details != null) Array.Copy(e.Details, details, Math.Min(Math.Min(max, details.Length), e.Details.Length));
            return true;
        }
        public static int GetLeaderboardEntryCount(SteamLeaderboard_t board) => Board(StatsStore.Load(), board).Entries.Count;
        public static string GetLeaderboardName(SteamLeaderboard_t board) => Name(board);
        /// <summary>
        /// Stats load at once from the file and no UserStatsReceived_t is posted, unlike Steam's
        /// asynchronous request.
        /// </summary>
        public static bool RequestCurrentStats()
        {
            mine = StatsStore.Load();
            return true;
        }
        public static bool GetStat(string name, out int data)
        {
            bool found = Mine.Stats.TryGetValue(name, out double v);
            data = (int)v;
            return found;
        }
        public static bool GetStat(string name, out float data)
        {
            bool found = Mine.Stats.TryGetValue(name, out double v);
            data = (float)v;
            return found;
        }
        /// <summary>
        /// Any name is accepted and stored as a double, whereas Steam's SetStat fails for a stat
        /// not defined for the app.
        /// </summary>
        public static bool SetStat(string name, int data) { Mine.Stats[name] = data; return true; }
        public static bool SetStat(string name, float data) { Mine.Stats[name] = data; return true; }
        public static bool StoreStats()
        {
            StatsStore local = Mine;
            StatsStore.Update(s => s.Stats = local.Stats);
            return true;
        }
    }
}
