using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// How a joining player's character looks and where it starts; sent with ClientScene.AddPlayer.
/// </summary>
public class PlayerPrefabMessage : MessageBase
{
    public int playerPrefab;
    public Vector3 startPos;
    public string colorHex;
    public string name;
    public string hatID;
}
