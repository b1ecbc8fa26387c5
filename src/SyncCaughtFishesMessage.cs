using UnityEngine.Networking;

/// <summary>
/// Every fish caught so far, one entry per fish: its type, size and the catcher's name.
/// </summary>
public class SyncCaughtFishesMessage : MessageBase
{
    public int[] types;
    public float[] sizes;
    public string[] playerNames;
}
