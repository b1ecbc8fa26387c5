using Steamworks;
using UnityEngine.Networking;

/// <summary>
/// An online player as the lobby and the server know it: name, Steam id, admin rights and lobby
/// state. Every copy is in the network manager's player list while it exists.
/// </summary>
public class OnlinePlayerManager : NetworkBehaviour
{
    [SyncVar]
    private string playerName = string.Empty;
    [SyncVar]
    public ulong myID;
    /// <summary>The dedicated server's own player, which is not listed.</summary>
    [SyncVar]
    public bool dedicated;
    [SyncVar]
    private bool fishFights;

    /// <summary>The local player's character in the current level.</summary>
    public Player localPlayer
    {
        get { return Configure.Instance.CurrentLevel ? Configure.Instance.CurrentLevel.LocalPlayer : null; }
    }

    /// <summary>Server side: may run admin commands.</summary>
    public bool IsAdmin { get; set; }

    public string Name
    {
        get { return playerName; }
    }

    public bool NetworkfishFights
    {
        set { SetSyncVar("fishFights", value); }
    }

    private MyNetworkManager Manager
    {
        get { return (MyNetworkManager)NetworkManager.singleton; }
    }

    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();
        Manager.playerManager = this;
        playerName = UserPlayerConfigure.UserName;
        myID = (ulong)SteamUser.GetSteamID();
        dedicated = Configure.Instance.Dedicated;
        SendCommand("CmdSetPlayer", playerName, myID, dedicated);
        if (!dedicated)
        {
            Manager.SendChatMessage(string.Empty, ChatMessageType.Info_PlayerJoin);
        }
    }

    [Command]
    private void CmdSetPlayer(string name, ulong id, bool isDedicated)
    {
        SetSyncVar("playerName", name);
        SetSyncVar("myID", id);
        SetSyncVar("dedicated", isDedicated);
        SendRpc("RpcPlayerSet");
    }

    /// <summary>
    /// The player's name has reached every client: their lobbies list it.
    /// </summary>
    [ClientRpc]
    private void RpcPlayerSet()
    {
        if (OnlineLobby.Instance) OnlineLobby.Instance.Refresh();
    }

    void Start()
    {
        Manager.AddToPlayerList(this);
    }

    void OnDestroy()
    {
        if (Manager != null) Manager.RemoveFromPlayerList(this);
    }

    /// <summary>
    /// Tells every client in the lobby whether this player is ready.
    /// </summary>
    public void SetLobbyReady(bool ready)
    {
        NetworkClient client = NetworkManager.singleton.client;
        if (client == null) return;
        client.Send(MessageIDs.CLIENT_SEND_LOBBY_STATE, new LobbyReadyMessage()
        {
            playerNetID = netId.Value,
            ready = ready
        });
    }
}
