// Leaderboards, the main menu's top catches and tournament records.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests run one at a time in this process, so a test that changes shared objects such as
/// Configure.Instance or the tournaments puts them back in a finally block to keep the change from
/// reaching later tests.
/// </summary>
public class LeaderboardTournamentTests
{
    /// <summary>
    /// Gives a fresh persistent data folder, boots as the host does and runs frames until a Game
    /// object exists; the folder is returned so a test can edit the stored stats file or start the
    /// host program on the same data.
    /// </summary>
    static string Start()
    {
        string dataPath = GameRun.Reset();
        GameRun.Boot();
        GameRun.Until(() => UnityEngine.Object.FindObjectOfType<Game>() != null);
        return dataPath;
    }

    /// <summary>
    /// Runs 20 frames after the upload before the test goes on, so later downloads and file reads
    /// see its result.
    /// </summary>
    static void Upload(string map, Fishes fish, float size)
    {
        LeaderboardManager.Instance.UploadScore(map, fish, size);
        GameRun.Frames(20);
    }

    /// <summary>
    /// The callback fills both values; Until allows only one second of game time, so a download
    /// whose callback never runs fails the test here instead of returning null.
    /// </summary>
    static (LeaderboardEntry[] entries, int max) Download(string board, LeaderboardType type = LeaderboardType.GLOBAL, int page = 0)
    {
        LeaderboardEntry[] got = null;
        int max = -1;
        LeaderboardManager.Instance.DownloadLeaderboard(board, (e, m) => { got = e; max = m; }, type, page);
        GameRun.Until(() => got != null, 1f);
        return (got, max);
    }

    /// <summary>
    /// Static, so Ids given to added players keep rising across calls and tests and never repeat
    /// within the process; the first one is 1001.
    /// </summary>
    static int otherPlayerId = 1000;

    /// <summary>Other players' catches on a stored board, each a copy of this player's entry with another name, score and fish.</summary>
    static void AddPlayers(string board, params (string name, int score, Fishes fish, bool badMap)[] players)
    {
        // Needs Upload to have run first: the board's entry at index 0 is this player's and is
        // cloned, and an empty Entries array would throw there.
        string file = Path.Combine(Application.persistentDataPath, "steam_userstats.json");
        JsonNode root = JsonNode.Parse(File.ReadAllText(file));
        JsonArray entries = root["Boards"][LeaderboardManager.Instance.GetBoardName(board)]["Entries"].AsArray();
        JsonNode mine = entries[0];
        foreach (var p in players)
        {
            JsonNode e = mine.DeepClone();
            e["Id"] = ++otherPlayerId;
            e["Name"] = p.name;
            e["Score"] = p.score;
            // The third detail holds the fish id; badMap writes 7 into the second detail, and the
            // paging test expects such entries left out of downloads.
            e["Details"][2] = (int)p.fish;
            if (p.badMap) e["Details"][1] = 7;
            entries.Add(e);
        }
        File.WriteAllText(file, root.ToJsonString());
    }

    /// <summary>
    /// The same fish on the same map twice: each of the five boards keeps one entry, the better
    /// size, and 1500.9 comes back as score 1500, so the size is cut to a whole number, not rounded
    /// up.
    /// </summary>
    [Fact]
    public void CaughtFishGoesToFiveBoardsKeepingTheBest()
    {
        Start();
        Upload("FrozenLake", Fishes.Pike, 1500.9f);
        Upload("FrozenLake", Fishes.Pike, 900f);
        foreach (string board in new[] { "Pike", "FrozenLake", "ALL_FISHES", "Daily", "Monthly" })
        {
            var (entries, max) = Download(board);
            Assert.Equal(1, max);
            LeaderboardEntry e = Assert.Single(entries);
            Assert.Equal((1, 1500, "FrozenLake", (int)Fishes.Pike, true), (e.rank, e.score, e.map, e.fishID, e.isMe));
            Assert.Equal(SteamFriends.GetPersonaName(), e.user);
            // The date is stored as year times 10000 plus month times 100 plus day.
            Assert.Equal(DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day, e.date);
        }
        // A bigger Zander takes the top of ALL_FISHES, while the Pike board, which a Zander does
        // not reach, stays at 1500.
        Upload("PineBay", Fishes.Zander, 2000f);
        LeaderboardEntry best = Download("ALL_FISHES").entries[0];
        Assert.Equal((2000, "PineBay", (int)Fishes.Zander), (best.score, best.map, best.fishID));
        Assert.Equal(1500, Download("Pike").entries[0].score);
    }

    /// <summary>
    /// An upload and a download started in the same frame, in both orders, must not mix: each
    /// callback sees only its own board's entries.
    /// </summary>
    [Fact]
    public void UploadAndDownloadStartedTogether_EachKeepsToItsOwnBoard()
    {
        Start();
        LeaderboardEntry[] zander = null, pike = null;
        LeaderboardManager.Instance.UploadScore("FrozenLake", Fishes.Pike, 1500f);
        LeaderboardManager.Instance.DownloadLeaderboard("Zander", (e, m) => zander = e, LeaderboardType.GLOBAL, 0);
        GameRun.Frames(20);
        // Assert.Empty also fails when the callback never ran, since zander would still be null.
        Assert.Empty(zander);
        Assert.Equal(1500, Download("Monthly").entries[0].score);
        LeaderboardManager.Instance.DownloadLeaderboard("Pike", (e, m) => pike = e, LeaderboardType.GLOBAL, 0);
        LeaderboardManager.Instance.UploadScore("PineBay", Fishes.Zander, 800f);
        GameRun.Frames(20);
        Assert.Equal((1500, (int)Fishes.Pike), (Assert.Single(pike).score, pike[0].fishID));
        Assert.Equal(800, Assert.Single(Download("Zander").entries).score);
    }

    [Fact]
    public void NextStartShowsTheDaysAndMonthsBestInTheTickerAndTournamentRanksInTheProfile()
    {
        string dataPath = Start();
        GameRun.Until(() => GameObject.Find("MainMenuScene/Canvas/Ticker") != null);
        // On a first start there are no stored scores, so after 90 frames the ticker text is still
        // empty.
        GameRun.Frames(90);
        Assert.Equal("", GameObject.Find("MainMenuScene/Canvas/Ticker").GetComponent<UnityEngine.UI.Text>().text);
        Upload("FrozenLake", Fishes.Pike, 1500f);
        AddPlayers("Daily", ("Anna", 2500, Fishes.Zander, false), ("Bo", 2000, Fishes.Perch, false), ("Cid", 100, Fishes.Roach, false));
        AddPlayers("Monthly", ("Dag", 3000, Fishes.Trout, false));
        Tournament[] all = TournamentSetup.Instance.GetTournaments();
        try
        {
            // The record is saved as 2 and then set back to 0 in memory, so only the saved file,
            // which the host program reads, carries it.
            all[0].record = 2;
            DataManager.Instance.Save();
        }
        finally
        {
            all[0].record = 0;
        }
        // The in-process engine is reset before the host starts as its own program on the same
        // data folder.
        EngineLoop.Reset();
        using var host = new HostProcess(dataPath);
        host.WaitFor("Monthly leaderboard received");
        host.Type("show");
        string ticker = host.WaitFor("Canvas/Ticker: "), me = SteamFriends.GetPersonaName();
        // Sizes are shown as score divided by 1000 with two decimals, so 2500 is 2.50 kg; Cid,
        // fourth of four on the day's board, must be missing, so only the top three of the day are
        // shown.
        string[] shown = { "1:  Anna - Zander (2.50 kg)", "2:  Bo - Perch (2.00 kg)", "3:  " + me + " - Pike (1.50 kg)", "1:  Dag - Trout (3.00 kg)", "2:  " + me + " - Pike" };
        Assert.All(shown, s => Assert.Contains(s, ticker));
        // Assert.All above already ruled out -1 from IndexOf, so the lines appear in the ticker in
        // the order listed when their positions are already sorted.
        Assert.Equal(shown.Select(s => ticker.IndexOf(s)).OrderBy(i => i), shown.Select(s => ticker.IndexOf(s)));
        Assert.DoesNotContain("Cid", ticker);
        foreach (string line in new[] { "click MainMenuScene/Canvas/PlayerSettings", "wait 0.5", "click PlayerSettings/Records/Competitions", "show" }) host.Type(line);
        // The first label is expected to end with the record 2 saved above; the second
        // tournament's label shows " - " for a record of 0.
        host.WaitFor("Title: Winter Cup");
        Assert.EndsWith("Label: 2", host.WaitFor("Label:"));
        host.WaitFor("Title: Spring Open");
        Assert.EndsWith("Label:  - ", host.WaitFor("Label:"));
    }

    /// <summary>
    /// Of 24 players, the first twelve score 2000 down to 1989 and the rest 88 down to 77, so this
    /// player's 500 ranks 13 of 25; P3, rank 4, has a bad map.
    /// </summary>
    [Fact]
    public void PagesOfTenFromTheTopAndAroundThePlayerLeaveOutUnknownMaps()
    {
        Start();
        Upload("FrozenLake", Fishes.Pike, 500f);
        var players = Enumerable.Range(0, 24).Select(i => ("P" + i, i < 12 ? 2000 - i : 100 - i, Fishes.Perch, i == 3)).ToArray();
        AddPlayers("Pike", players);
        var (top, max) = Download("Pike");
        // The count of 25 includes the entry with the bad map, even though that entry is not
        // returned.
        Assert.Equal(25, max);
        // The first page covers ranks 1 to 10, but rank 4 is dropped and the others keep their
        // ranks, leaving nine entries.
        Assert.Equal(new[] { 1, 2, 3, 5, 6, 7, 8, 9, 10 }, top.Select(e => e.rank));
        Assert.Equal(new[] { "P0", "P1", "P2", "P4" }, top.Take(4).Select(e => e.user));
        Assert.All(top, e => Assert.Equal(("FrozenLake", (int)Fishes.Perch, false), (e.map, e.fishID, e.isMe)));
        // Page 2 counts from zero, so it is the third block of ten, ranks 21 to 30, of which only
        // 21 to 25 exist.
        Assert.Equal(new[] { 21, 22, 23, 24, 25 }, Download("Pike", LeaderboardType.GLOBAL, 2).entries.Select(e => e.rank));
        var around = Download("Pike", LeaderboardType.AROUND).entries;
        // The page around the player is ranks 8 to 17, with this player at 13; its next page,
        // ranks 18 to 27, holds only 18 to 25.
        Assert.Equal(Enumerable.Range(8, 10), around.Select(e => e.rank));
        Assert.True(around.Single(e => e.isMe).rank == 13);
        Assert.Equal(new[] { 18, 19, 20, 21, 22, 23, 24, 25 }, Download("Pike", LeaderboardType.AROUND, 1).entries.Select(e => e.rank));
    }

    [Fact]
    public void PiratedCopyNeitherUploadsNorDownloads()
    {
        string dataPath = Start();
        try
        {
            // Reset in the finally block, so a failed assertion does not leave later tests on a
            // pirated copy.
            Configure.Instance.Pirated = true;
            Upload("FrozenLake", Fishes.Pike, 1500f);
            bool called = false;
            LeaderboardManager.Instance.DownloadLeaderboard("Pike", (e, m) => called = true, LeaderboardType.GLOBAL, 0);
            GameRun.Frames(20);
            Assert.False(called);
            // The stats file must contain no Score key at all, so no entry was written.
            Assert.DoesNotContain("\"Score\"", File.ReadAllText(Path.Combine(dataPath, "steam_userstats.json")));
        }
        finally
        {
            Configure.Instance.Pirated = false;
        }
    }

    [Fact]
    public void AvatarIsReadOnceAndCachedPerPlayer()
    {
        GameRun.Reset();
        ulong id = SteamUser.GetSteamID().m_SteamID;
        byte[] first = SteamLeaderboards.GetAvatar(id, out int w, out int h);
        // 4096 bytes is 32 times 32 times 4, four bytes per pixel.
        Assert.Equal((32, 32, 4096), (w, h, first.Length));
        // The same player's avatar comes back as the very same array, and another player's as a
        // different one.
        Assert.Same(first, SteamLeaderboards.GetAvatar(id, out w, out h));
        Assert.NotSame(first, SteamLeaderboards.GetAvatar(id + 1, out w, out h));
    }

    [Fact]
    public void OngoingTournamentAndRecordsRoundTripThroughTheSave()
    {
        Start();
        Tournament[] all = TournamentSetup.Instance.GetTournaments();
        try
        {
            all[0].record = 2;
            Tournament t = all[1];
            t.SetOngoing(1);
            t.scores = new Dictionary<string, int> { { "Me", 40 }, { "Olli", 55 } };
            // Scores, AI levels and the biggest fish are saved, then cleared in memory, so after
            // Load the asserted values can only have come from the save.
            t.aiDifficulties = new Dictionary<string, float> { { "Me", 0f }, { "Olli", 0.75f } };
            (t.BiggestFishOwner, t.biggestFishID, t.biggestFishSize) = ("Olli", (int)Fishes.Pike, 2345.5f);
            DataManager.Instance.Save();
            all[0].record = 0;
            (t.scores, t.aiDifficulties, t.BiggestFishOwner, t.biggestFishSize) = (null, null, null, 0f);
            t.SetOngoing(0);
            Game.CurrentTournament = null;
            DataManager.Instance.Load();
            Assert.Equal((2, 0), (all[0].record, all[1].record));
            // Load makes the saved ongoing tournament current again, and it is the same object as
            // the one in the tournament list.
            Assert.Same(t, Game.CurrentTournament);
            Assert.Equal((1, 55, 0.75f), (t.CurrentCompetitionIndex, t.scores["Olli"], t.aiDifficulties["Olli"]));
            Assert.Equal(("Olli", (int)Fishes.Pike, 2345.5f), (t.BiggestFishOwner, t.biggestFishID, t.biggestFishSize));
            t.hasTournamentEnded = true;
            DataManager.Instance.Save();
            Game.CurrentTournament = null;
            DataManager.Instance.Load();
            // Once a tournament is marked ended, Load no longer makes it current, but records are
            // still restored.
            Assert.Null(Game.CurrentTournament);
            Assert.Equal(2, all[0].record);
            // An update that no longer lists the ongoing tournament.
            t.SetOngoing(1);
            DataManager.Instance.Save();
            // Changing the ID after saving makes the saved ongoing tournament unmatched: Load then
            // leaves no current tournament but still restores the first tournament's record.
            t.ID += " (removed)";
            Game.CurrentTournament = null;
            all[0].record = 0;
            DataManager.Instance.Load();
            Assert.Equal(2, all[0].record);
            Assert.Null(Game.CurrentTournament);
        }
        finally
        {
            // Puts back the ID, records and ended flags of every tournament and clears the current
            // one, since these objects remain in use after this test.
            all[1].ID = all[1].ID.Replace(" (removed)", "");
            foreach (Tournament t in all) (t.record, t.hasTournamentEnded) = (0, false);
            Game.CurrentTournament = null;
        }
    }
}
