/*
 * Backs the AchievementManager counters with Steam user stats. Reads return the stat's current
 * value, and every write stores the stats with Steam at once.
 */
using Steamworks;

/// <summary>
/// Keeps the counters as the user's Steam stats.
/// </summary>
public class SteamAchievementManager : AchievementManager
{
    protected override void Awake()
    {
        base.Awake();
        // Steam returns stats only after they have been requested, so the request is made as the
        // object wakes.
        SteamUserStats.RequestCurrentStats();
    }

    protected override int GetInt(string stat)
    {
        int value;
        SteamUserStats.GetStat(stat, out value);
        return value;
    }

    protected override void SetInt(string stat, int value)
    {
        SteamUserStats.SetStat(stat, value);
        SteamUserStats.StoreStats();
    }

    protected override float GetFloat(string stat)
    {
        float value;
        SteamUserStats.GetStat(stat, out value);
        return value;
    }

    protected override void SetFloat(string stat, float value)
    {
        SteamUserStats.SetStat(stat, value);
        SteamUserStats.StoreStats();
    }
}
