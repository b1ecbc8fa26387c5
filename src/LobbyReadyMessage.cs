using UnityEngine.Networking;

/// <summary>
/// A lobby player's ready state; playerNetID is the player object's netId.
/// </summary>
public class LobbyReadyMessage : MessageBase
{
    public uint playerNetID;
    public bool ready;
}
