/*
 * Shows an online game's lobby. Awake subscribes to the network manager's lobby-state, player and
 * competition-setup events, and OnDestroy removes those handlers. Every event, and each
 * activation, rebuilds both texts from the manager's player list, the ready flags gathered here
 * and the host data. A client's ready toggle goes out through its OnlinePlayerManager, and only
 * the server can send the start message.
 */
using System.Collections.Generic;
using System.Text;
using IceEngine;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Lobby of an online game: lists the players and their ready state and the competition the
/// server has set up; the server starts it for everyone.
/// </summary>
public class OnlineLobby : GameScreen
{
    public static OnlineLobby Instance { get; private set; }

    public static bool InLobby
    {
        get { return Instance != null; }
    }

    [SerializeField]
    private Text playersText;
    [SerializeField]
    private Text setupText;

    /// <summary>
    /// Ready flags keyed by netId, filled only by lobby-state events; a player with no entry counts
    /// as not ready.
    /// </summary>
    private readonly Dictionary<uint, bool> readyPlayers = new Dictionary<uint, bool>();
    private MyNetworkManager manager;

    void Awake()
    {
        Instance = this;
        manager = (MyNetworkManager)NetworkManager.singleton;
        manager.onLobbyStateChange += OnLobbyStateChange;
        manager.onPlayerJoined += OnPlayersChanged;
        manager.onPlayerLeft += OnPlayersChanged;
        manager.onCompetitionSetup += OnCompetitionSetup;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
        // Removing the handlers stops the manager from calling Refresh on a destroyed screen.
        manager.onLobbyStateChange -= OnLobbyStateChange;
        manager.onPlayerJoined -= OnPlayersChanged;
        manager.onPlayerLeft -= OnPlayersChanged;
        manager.onCompetitionSetup -= OnCompetitionSetup;
    }

    public override void OnActivate()
    {
        base.OnActivate();
        this.SetVRTKRaycaster(true);
        Refresh();
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        this.SetVRTKRaycaster(false);
    }

    private void OnLobbyStateChange(uint playerNetID, bool ready)
    {
        readyPlayers[playerNetID] = ready;
        Refresh();
    }

    private void OnPlayersChanged(OnlinePlayerManager player)
    {
        Refresh();
    }

    private void OnCompetitionSetup(CompetitionSetupMessage setup)
    {
        Refresh();
    }

    private bool IsReady(OnlinePlayerManager player)
    {
        bool ready;
        // An entry can hold false after a player toggles back, so finding the key alone is not
        // enough.
        return readyPlayers.TryGetValue(player.netId.Value, out ready) && ready;
    }

    public void Refresh()
    {
        var players = new StringBuilder();
        foreach (OnlinePlayerManager player in manager.PlayerList)
        {
            players.AppendLine(player.Name + (IsReady(player) ? " " + Translate.String("#READY") : string.Empty));
        }
        // TrimEnd drops the newline that AppendLine leaves after the last name.
        if (playersText) playersText.text = players.ToString().TrimEnd();
        HostData host = manager.host;
        // Shows the host data, not Game.CurrentCompetition, with the game mode printed as its
        // CompetitionType name.
        if (setupText) setupText.text = string.Format("{0} | {1} | {2} | {3} | {4}", host.map, (CompetitionType)host.gameMode, host.season, host.dayTime, host.time);
    }

    /// <summary>
    /// Ready button: toggles the local player's ready state.
    /// </summary>
    public void OnReady()
    {
        OnlinePlayerManager me = manager.playerManager;
        // Sends the opposite of the last flag received; readyPlayers changes only when that state
        // comes back as a lobby-state event.
        if (me) me.SetLobbyReady(!IsReady(me));
    }

    /// <summary>
    /// Start button of the hosting player.
    /// </summary>
    public void OnStart()
    {
        if (NetworkServer.active) ForceStart();
    }

    public override void OnBackButton()
    {
        if (NetworkServer.active) manager.StopHost();
        else manager.StopClient();
        ScreenManager.Instance.ReplaceScene("MainMenuScene");
    }

    /// <summary>
    /// Server: starts the current competition for every client, ready or not.
    /// </summary>
    public void ForceStart()
    {
        Competition competition = Game.CurrentCompetition;
        // Clearing the flags makes a later return to the lobby start with every player not ready.
        readyPlayers.Clear();
        NetworkServer.SendToAll(MessageIDs.START_COMPETITION, new CompetitionSetupMessage()
        {
            level = competition.mapInfo.mapId,
            timeOfDay = competition.timeOfDay,
            competitionType = competition.competitionType,
            season = competition.season,
            competitionTime = competition.competitionTime,
            maxPlayers = manager.host.maxPlayers,
            fishFights = Configure.Instance.FishFights
        });
    }
}
