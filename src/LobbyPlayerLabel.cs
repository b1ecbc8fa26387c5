/*
 * Marks a lobby label row with the network id of the player it shows.
 */
using UnityEngine;
using UnityEngine.Networking;

public class LobbyPlayerLabel : LabelWithCheckIcon
{
    public uint playerNetID;
}
