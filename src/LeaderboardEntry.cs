/// <summary>
/// One leaderboard row: who caught which fish, where and when (date as yyyymmdd), and its weight.
/// </summary>
public class LeaderboardEntry
{
    public int rank;
    public string user;
    public ulong id;
    public bool isMe;
    public int date;
    public int score;
    public string map;
    public int fishID;
    public string leaderboard;
}
