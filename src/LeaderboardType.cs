/// <summary>
/// Which part of a leaderboard to download.
/// </summary>
public enum LeaderboardType
{
    GLOBAL,
    AROUND,
    FRIENDS
}
