/*
 * Gives each custom network message a short type number that the sending call and the receiving
 * handler must share, so the payload is read as the class it was written as. The values run
 * without gaps from 201 to 229.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Custom message IDs for UnityEngine.Networking. Values start at 201, above the range the engine
/// reserves, and each value must stay unique.
/// </summary>
public class MessageIDs
{
    /// <summary>
    /// OnlineLobby.ForceStart sends this to all clients with a CompetitionSetupMessage holding the
    /// level, time of day, type, season, length, player cap and fish-fight setting.
    /// </summary>
    public const short START_COMPETITION = 201;
    public const short REPLACE_SCENE = 202;
    public const short SERVER_COMPETITION_STARTED = 203;
    public const short CLIENT_COMPETITION_NOT_STARTED = 204;
    public const short CHAT = 205;
    public const short CLIENT_PLAYER_NEED_SYNCING = 206;
    public const short SYNC_CAUGHT_FISHES = 207;
    public const short SYNC_PLAYER_ANIMATIONS = 208;
    public const short EQUIP_ITEM = 209;
    public const short COMPETITION_END = 210;
    public const short LOBBY_PLAYER_READY = 211;
    public const short COMPETITION_SETUP_CHANGE = 212;
    public const short SYNC_COMPETITION_TIME = 213;
    public const short CONFIRM_PASSWORD = 214;
    public const short CONFIRM_VERSION = 215;
    public const short SERVER_SEND_PW_RESULT = 216;
    public const short SERVER_SEND_VERSION_RESULT = 217;
    public const short CLIENT_SEND_PASSWORD = 218;
    public const short CLIENT_SEND_VERSION = 219;
    public const short CLIENT_SCENE_READY = 220;
    public const short CLIENT_REQUEST_COMPETITION = 221;
    public const short SERVER_SEND_COMP_SETUP = 222;
    public const short SERVER_BROADCAST_CHAT = 223;
    public const short SERVER_COMP_NOT_STARTED = 224;
    public const short SERVER_BROADCAST_LOBBY_STATE = 225;
    public const short CLIENT_BROADCAST_CHAT = 226;
    public const short CLIENT_SYNC = 227;
    public const short CLIENT_REQUEST_ITEM = 228;
    /// <summary>
    /// OnlinePlayerManager.SetLobbyReady sends this with a LobbyReadyMessage; a new ID takes 230,
    /// the next free value.
    /// </summary>
    public const short CLIENT_SEND_LOBBY_STATE = 229;
};
