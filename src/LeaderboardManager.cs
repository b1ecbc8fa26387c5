using System;

/// <summary>
/// Base of the leaderboard services: the biggest fish per species, per map, of all fishes, of the
/// day and of the month.
/// </summary>
public abstract class LeaderboardManager
{
    protected static LeaderboardManager instance;
    public static LeaderboardManager Instance
    {
        get { return instance; }
    }

    public abstract void DownloadLeaderboard(string boardName, Action<LeaderboardEntry[], int> callback, LeaderboardType leaderboardType, int page);

    public abstract void UploadScore(string map, Fishes fish, float fishSize);

    /// <summary>
    /// The stored board's name. "Daily" and "Monthly" get the current date, so a new board
    /// starts each day and each month.
    /// </summary>
    public string GetBoardName(string name)
    {
        if (name == "Daily")
        {
            return name + "_" + DateTime.Now.ToString("yyyyMMdd");
        }
        if (name == "Monthly")
        {
            return name + "_" + DateTime.Now.ToString("yyyyMM");
        }
        return name;
    }

    public string GetBoardName(Fishes fish)
    {
        return GetBoardName(fish.ToString());
    }
}
