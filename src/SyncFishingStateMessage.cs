using UnityEngine.Networking;

/// <summary>
/// The server's players in its order; bit i of playerFishingFlag is set when player i fishes.
/// </summary>
public class SyncFishingStateMessage : MessageBase
{
    public string[] playerNames;
    public int playerFishingFlag;
}
