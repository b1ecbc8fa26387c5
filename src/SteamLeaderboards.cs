/*
 * Connects the game's leaderboards to Steam. It downloads one page of ranked entries for a board
 * and uploads each catch to five boards, one after another. Every request first looks up the board
 * by name with find-or-create, and OnFindLeaderboard then sends the upload or the download that
 * asked for that board. The queue in scoreUpload chains the uploads: each finished upload starts
 * the lookup for the next queued entry. A map id is sent as an integer hash among the score's
 * details and turned back into a map name with mapHashes, which the constructor fills.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Steamworks;

public class SteamLeaderboards : LeaderboardManager
{
    protected SteamLeaderboards() {
        // CompetitionSetup.Instance must exist before Initialize runs. Dictionary.Add throws if
        // two map ids give the same Hash value.
        MapInformation[] maps = CompetitionSetup.Instance.GetMaps();
        mapHashes = new Dictionary<int, string>();
        for (int i = 0; i < maps.Length; i++) {
            string m = maps[i].mapId;
            mapHashes.Add(Hash(m), m);
        }
    }

    /// <summary>
    /// The cache is keyed by Steam id and filled only on success, so a failed lookup is tried again
    /// on the next call.
    /// </summary>
    private static Dictionary<ulong, byte[]> savedAvatars;
    public static byte[] GetAvatar(ulong id, out int imageWidth, out int imageHeight) {
        if (savedAvatars == null) {
            savedAvatars = new Dictionary<ulong, byte[]>();
        }
        if (savedAvatars.ContainsKey(id)) {
            // A cache hit reports 32x32, the size of Steam's small avatar, without asking Steam
            // again.
            imageWidth = 32;
            imageHeight = 32;
            return savedAvatars[id];
        }
        int imageId = SteamFriends.GetSmallFriendAvatar((CSteamID)id);
        uint imgW;
        uint imgH;
        bool ret = SteamUtils.GetImageSize(imageId, out imgW, out imgH);
        imageWidth = (int)imgW;
        imageHeight = (int)imgH;
        if (ret == false || imageWidth == 0 || imageHeight == 0) {
            Debug.LogError("Failed to get avatar image size");
            return null;
        } else {
            // The buffer holds four bytes (RGBA) per pixel, so a 32x32 avatar takes 4096 bytes.
            byte[] rgba = new byte[imageWidth * imageHeight * 4];
            ret = SteamUtils.GetImageRGBA(imageId, rgba, imageWidth * imageHeight * 4);
            if (ret == false) {
                Debug.LogError("Failed to get image rgba");
                return null;
            }                
            savedAvatars.Add(id, rgba);
            return rgba;    
        }
    }

    public static void Initialize() {
        instance = new SteamLeaderboards();
    }

    SteamLeaderboard_t currentLeaderboard;

    public int EntryCount { get; protected set; }

    CallResult<LeaderboardFindResult_t> callResult_FindLeaderboard;
    CallResult<LeaderboardFindResult_t> callResult_FindUploadBoard;
    CallResult<LeaderboardScoresDownloaded_t> callResult_ScoresDownloaded;
    CallResult<LeaderboardScoreUploaded_t> callResult_ScoresUploaded;

    Dictionary<int, string> mapHashes;    

    /// <summary>
    /// These four fields hold a single pending download, so a newer DownloadLeaderboard call
    /// replaces the earlier request's callback, board and page.
    /// </summary>
    ELeaderboardDataRequest downloadLeaderboardType;
    Action<LeaderboardEntry[], int> downloadedLeaderboard;
    string downloadBoardName;
    int pageNumber;
    public override void DownloadLeaderboard(string boardName, Action<LeaderboardEntry[], int> callback, LeaderboardType leaderboardType, int page)
    {
        boardName = GetBoardName(boardName);
        FindLeaderboard(boardName, false);
        // The callback, board and request type are stored now and read in OnFindLeaderboard once
        // the board is found.
        downloadedLeaderboard = callback;
        downloadBoardName = boardName;
        this.pageNumber = page;
        // When the callback is null, or the type is none of the three cases, the request type from
        // the previous call is kept.
        if (callback != null) {
            switch (leaderboardType) {
                case LeaderboardType.AROUND: {
                        downloadLeaderboardType = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser;
                        break;
                    }
                    case LeaderboardType.FRIENDS: {
                        downloadLeaderboardType = ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;
                        break;
                    }
                    case LeaderboardType.GLOBAL: {
                        downloadLeaderboardType = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
                        break;
                    }
            }
        }
    }

    private void FindLeaderboard(string leaderboardName, bool upload)
    {
        // Starting a new find drops the callback for the earlier pending find of the same kind; an
        // upload's find and a download's find do not cancel each other.
        CallResult<LeaderboardFindResult_t> pending = upload ? callResult_FindUploadBoard : callResult_FindLeaderboard;
        if (pending != null)
            pending.Cancel();

        // A board created here sorts descending, so higher scores rank first.
        SteamAPICall_t call = SteamUserStats.FindOrCreateLeaderboard(leaderboardName, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
        pending = CallResult<LeaderboardFindResult_t>.Create();
        pending.Set(call, OnFindLeaderboard);
        if (upload) callResult_FindUploadBoard = pending; else callResult_FindLeaderboard = pending;
    }
    
    List<LeaderboardEntry> scoreUpload;
    public override void UploadScore(string map, Fishes fish, float fishSize) {
        // The size is truncated toward zero, so 12.9 is stored as 12.
        int score = (int)fishSize;
        if (scoreUpload == null) {
            scoreUpload = new List<LeaderboardEntry>();
        }
        // Each catch queues five entries that share one date, score, map and fish: the fish's
        // board, the map's board, and the all-fishes, daily and monthly boards.
        scoreUpload.Add(new LeaderboardEntry() { date = DateToInt(System.DateTime.Now), score = score, map = map, fishID = (int)fish, leaderboard = GetBoardName(fish)});
        scoreUpload.Add(new LeaderboardEntry() { date = DateToInt(System.DateTime.Now), score = score, map = map, fishID = (int)fish, leaderboard = GetBoardName(map)});
        scoreUpload.Add(new LeaderboardEntry() { date = DateToInt(System.DateTime.Now), score = score, map = map, fishID = (int)fish, leaderboard = GetBoardName("ALL_FISHES")});
        scoreUpload.Add(new LeaderboardEntry() { date = DateToInt(System.DateTime.Now), score = score, map = map, fishID = (int)fish, leaderboard = GetBoardName("Daily")  });
        scoreUpload.Add(new LeaderboardEntry() { date = DateToInt(System.DateTime.Now), score = score, map = map, fishID = (int)fish, leaderboard = GetBoardName("Monthly") });
        // Only the head of the queue is looked up here. OnUploadScore starts the lookups for the
        // rest, one at a time.
        FindLeaderboard(scoreUpload[0].leaderboard, true);
    }

    public void DownloadScores() {
        
    }

    private void OnFindLeaderboard(LeaderboardFindResult_t result, bool IOFailure)
    {
        // When Configure reports the copy as pirated, the result is dropped, so no score is
        // uploaded and no download callback is called.
        if (Configure.Instance.Pirated) {
            return;
        }
        if (result.m_bLeaderboardFound == 0)
        {
            Debug.LogWarning("Leaderboard not found!");
            return;
        }

        // Save leaderboard ID for later to be used for upload score and download leaderboard
        currentLeaderboard = result.m_hSteamLeaderboard;
        // The upload and the download each take only the board that they asked for.
        string boardName = SteamUserStats.GetLeaderboardName(currentLeaderboard);

        // The upload is matched by board name against the head of the queue, so a lookup done for
        // a download never sends a queued score.
        if (scoreUpload != null && scoreUpload.Count > 0 && scoreUpload[0].leaderboard == boardName) {
            callResult_FindUploadBoard = null;
            if (callResult_ScoresUploaded != null)
                callResult_ScoresUploaded.Cancel();

            // The three details are date, map hash and fish id, in the order that OnDownloadScore
            // reads them back.
            int[] details = new int[] { scoreUpload[0].date, Hash(scoreUpload[0].map), scoreUpload[0].fishID };
            // With KeepBest, Steam keeps a user's new score only if it beats the stored one.
            SteamAPICall_t call = SteamUserStats.UploadLeaderboardScore(currentLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, scoreUpload[0].score, details, details.Length);
            callResult_ScoresUploaded = CallResult<LeaderboardScoreUploaded_t>.Create(OnUploadScore);
            callResult_ScoresUploaded.Set(call, OnUploadScore);
            // The head is removed once the call is sent, so OnUploadScore sees the next board at
            // index 0.
            scoreUpload.RemoveAt(0);
        }

        if (downloadedLeaderboard != null && downloadBoardName == boardName) {
            callResult_FindLeaderboard = null;
            if (callResult_ScoresDownloaded != null)
                callResult_ScoresDownloaded.Cancel();

            // Global pages cover ten ranks each: page 0 is ranks 1 to 10 and page 2 is ranks 21 to
            // 30.
            int start = 1 + pageNumber * 10;
            if (downloadLeaderboardType == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser) {
                // For the around-user request the range is relative to the player's own rank, so
                // page 0 asks for offsets -5 to 4.
                start = -5 + pageNumber * 10;
            }
            int end = (start + 10 - 1);

            SteamAPICall_t call = SteamUserStats.DownloadLeaderboardEntries(currentLeaderboard, downloadLeaderboardType, start, end);
            callResult_ScoresDownloaded = CallResult<LeaderboardScoresDownloaded_t>.Create(OnDownloadScore);
            callResult_ScoresDownloaded.Set(call, OnDownloadScore);
        }
    }

    SteamLeaderboardEntries_t boardEntries;
    void OnDownloadScore(LeaderboardScoresDownloaded_t result, bool IOFailure)
    {
        callResult_ScoresDownloaded = null;
        if (IOFailure)
        {
            Debug.LogWarning("Failed to load leaderboard");
            // On an I/O failure the callback is cleared without being called, so the caller gets
            // no reply.
            downloadedLeaderboard = null;
            return;
        }

        const int details = 3;
        int[] data = new int[details];

        boardEntries = new SteamLeaderboardEntries_t();

        LeaderboardEntry_t entry = new LeaderboardEntry_t();

        List<LeaderboardEntry> results = new List<LeaderboardEntry>();

        int count = Mathf.Min(result.m_cEntryCount, 10);
        // Steam ignores the range for friends requests, so the whole downloaded list is read
        // without the cap of ten.
        if (downloadLeaderboardType == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends) {
            count = result.m_cEntryCount;
        }
        for (int index=0;index<count;index++)
        {
            SteamUserStats.GetDownloadedLeaderboardEntry(result.m_hSteamLeaderboardEntries, index, out entry, data, details);

            // Entries with a map hash that is not in mapHashes are skipped, so the array can be
            // shorter than count.
            if (!mapHashes.ContainsKey(data[1])) {
                Debug.LogError("Invalid map hash:"+data[1]+", dateHash:"+data[0]);
                continue; // Skip faulty submissions
            }

            int date = data[0];

            string map = mapHashes[data[1]];
            string name = SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);
            results.Add(new LeaderboardEntry() {
                rank = entry.m_nGlobalRank,
                user = name,
                date = date,
                map = map,
                score = entry.m_nScore,
                isMe = entry.m_steamIDUser == SteamUser.GetSteamID(),
                id = entry.m_steamIDUser.m_SteamID,
                fishID = data[2]
            });
            SteamFriends.GetPlayerNickname(entry.m_steamIDUser);
        }

        // The second argument is the total number of entries on the board, not the number
        // returned.
        downloadedLeaderboard(results.ToArray(), SteamUserStats.GetLeaderboardEntryCount(result.m_hSteamLeaderboard));
        downloadedLeaderboard = null;
    }

    void OnUploadScore(LeaderboardScoreUploaded_t result, bool IOFailure) {
        callResult_ScoresUploaded = null;
        if (scoreUpload.Count > 0) {
            // The next lookup starts before the result is checked, so a failed upload does not
            // stop the boards after it.
            FindLeaderboard(scoreUpload[0].leaderboard, true);
        }
        if (result.m_bSuccess == 0 || IOFailure) {
            return;
        }   
    }

    private int DateToInt(DateTime date) {
        // Packs the date as year·10000 + month·100 + day. Day 7 of month 3 gives the year times
        // 10000 plus 307.
        return date.Day + date.Month * 100 + date.Year * 10000;
    }

    private int Hash(string str) {
        int v = 0;
        for (int i = 0; i < str.Length; i++) {
           // The character at index 0 is multiplied by zero, so the first character adds nothing.
           // "ab" hashes to 1·98 = 98, the same as "xb".
           v += (i * str[i])%Int32.MaxValue;
        }
        return v;
    }
}
