/// <summary>
/// Network channels of the game (index into the NetworkManager's channel list).
/// </summary>
public static class Channels
{
    /// <summary>Late-join sync goes on the reliable sequenced channel, the first one configured.</summary>
    public const int SYNC_CHANNEL = 0;
}
