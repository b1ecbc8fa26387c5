/*
 * Runs this machine as a Steam game server when hosting, as a ticket-authenticating client when
 * joining, and as a browser of Internet and LAN server lists. Hosting starts in CreateLobby, which
 * initialises the game server and advertises the host through game tags and rich presence. While
 * NetworkServer is active, Update pumps server callbacks and treats P2P packets from unknown
 * senders as auth tickets; a validated sender gets back a message carrying the host address and
 * port. Joining starts in StartConnecting, which requests a ticket; the ticket callback sends it
 * to hostSteamID, and ClientUpdate waits for the host's pass message before creating the network
 * client. m_bInitialized, ticket, hostSteamID, acceptedPlayers and cancelJoin are shared across
 * these paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using IceEngine;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public class SteamServerManager : LobbyManager
{
    /// <summary>
    /// Given as the second argument of GameServer.Init, next to DEFAULT_PORT and OUT_PORT.
    /// </summary>
    const ushort AUTHENTICATION_PORT = 8766;
    /// <summary>
    /// Callbacks created with CreateGameServer are only dispatched by GameServer.RunCallbacks,
    /// which HostUpdate calls while hosting; the fields keep each registration referenced for the
    /// component's lifetime.
    /// </summary>
    protected Callback<SteamServersConnected_t> m_CallbackServerConnected;
    protected Callback<SteamServerConnectFailure_t> m_CallbackServerConnectFailure;
    protected Callback<SteamServersDisconnected_t> m_CallbackServerDisconnected;
    protected Callback<GSPolicyResponse_t> m_CallbackPolicyResponse;
    protected Callback<ValidateAuthTicketResponse_t> m_CallbackGSAuthTicketResponse;
    protected Callback<P2PSessionRequest_t> m_CallbackP2PSessionRequest;
    protected Callback<P2PSessionConnectFail_t> m_CallbackP2PSessionConnectFail;

    protected Callback<GetAuthSessionTicketResponse_t> m_CallbackAuthSessionTicket;

    /// <summary>
    /// True only between a successful GameServer.Init in CreateLobby and ShutDown; it gates tag
    /// refreshes, HostUpdate and a repeated CreateLobby.
    /// </summary>
    private bool m_bInitialized;
    /// <summary>
    /// Set by the server connect and disconnect callbacks; while true, HostUpdate re-sends the
    /// server details every frame.
    /// </summary>
    private bool m_bConnectedToSteam;

    private Callback<GameRichPresenceJoinRequested_t> m_CallbackGameRichPresenceJoin;

    /// <summary>
    /// Reports true while hosting a game server or while OnlineLobby says a lobby is joined; the
    /// setter discards any assigned value.
    /// </summary>
    public override bool Initiated
    {
        get { return m_bInitialized || OnlineLobby.InLobby; }
        protected set { }
    }

    /// <summary>
    /// Registers every callback each time the component is enabled and resets both flags; the
    /// join-request and session-ticket callbacks use Create and therefore the client callback pump.
    /// </summary>
    void OnEnable()
    {
        m_CallbackServerConnected = Callback<SteamServersConnected_t>.CreateGameServer(OnSteamServersConnected);
        m_CallbackServerConnectFailure = Callback<SteamServerConnectFailure_t>.CreateGameServer(OnSteamServersConnectFailure);
        m_CallbackServerDisconnected = Callback<SteamServersDisconnected_t>.CreateGameServer(OnSteamServersDisconnected);
        m_CallbackPolicyResponse = Callback<GSPolicyResponse_t>.CreateGameServer(OnPolicyResponse);
        m_CallbackGameRichPresenceJoin = Callback<GameRichPresenceJoinRequested_t>.Create(OnRichPresenceJoinRequest);
        m_CallbackGSAuthTicketResponse = Callback<ValidateAuthTicketResponse_t>.CreateGameServer(OnValidateAuthTicketResponse);
        m_CallbackP2PSessionRequest = Callback<P2PSessionRequest_t>.CreateGameServer(OnP2PSessionRequest);
        m_CallbackP2PSessionConnectFail = Callback<P2PSessionConnectFail_t>.CreateGameServer(OnP2PSessionConnectFail);

        m_CallbackAuthSessionTicket = Callback<GetAuthSessionTicketResponse_t>.Create(ClientAuthTicketResponse);

        m_bInitialized = false;
        m_bConnectedToSteam = false;
    }

    void OnRichPresenceJoinRequest(GameRichPresenceJoinRequested_t request)
    {
        Debug.LogError("SteamServerManager.OnRichPresenceJoinRequest " + request.m_steamIDFriend + " | " + request.m_rgchConnect);
        string request_string = request.m_rgchConnect;
        if (request_string.StartsWith("+connect"))
        {
            int length = "+connect".Length;
            request_string = request_string.Substring(length, request_string.Length - length);
            request_string = request_string.Trim();
        }
        string[] split = request_string.Split(':');
        if (split.Length < 2)
        {
            Debug.LogError("Invalid join request string [" + request_string + "]");
            return;
        }
        int port = -1;
        if (!int.TryParse(split[1], out port))
        {
            Debug.Log("Failed to parse port from string " + split[1] + ", using default port");
            port = DEFAULT_PORT;
        }
        string ip = split[0];
        string private_ip = ip;
        if (split.Length > 2)
        {
            private_ip = split[2];
        }
        if (ip.StartsWith("+connect"))
        {
            ip = ip.Substring("+connect".Length, split[0].Length - 9);
        }
        ip = ip.Trim();

        // With the main menu already on top, the join runs at once after closing popups; otherwise
        // it is queued for the next main menu load.
        GameObject scene = ScreenManager.Instance.PeekScene();
        if (scene.GetComponent<MainMenuScene>())
        {
            ScreenManager.Instance.PopAllActivePopups();
            Configure.Instance.IsOnline = true;
            MyNetworkManager manager = (MyNetworkManager)NetworkManager.singleton;
            HostData target = new HostData { ip = ip, port = port};

            LobbyManager.Instance.OpenConnectingPopup();
            manager.CreateClient(target);
        }
        else
        {
            // MainMenuScene runs its load handlers once and then clears them, so the join runs on
            // the next main menu load only.
            MainMenuScene.onMainMenuLoaded += () =>
            {
                Configure.Instance.IsOnline = true;
                MyNetworkManager manager = (MyNetworkManager)NetworkManager.singleton;
                HostData target = new HostData { ip = ip, port = port };

                LobbyManager.Instance.OpenConnectingPopup();
                manager.CreateClient(target);
            };
            // The handler is registered before the scene swap so it is in place when the main menu
            // load fires.
            ScreenManager.Instance.ReplaceScene("MainMenuScene");
        }
    }

    /// <summary>
    /// Handles of the last list queries, kept so FetchLobbies can cancel them before starting new
    /// ones.
    /// </summary>
    HServerListRequest m_ServerListRequest;
    HServerListRequest m_LanServerListRequest;
    /// <summary>
    /// Response objects that route each list query's results to the matching Internet or LAN
    /// handlers below.
    /// </summary>
    ISteamMatchmakingServerListResponse m_ServerListResponse;
    ISteamMatchmakingServerListResponse m_LANServerListResponse;

    // Use this for initialization
    void Start()
    {
        // JoinLobby fetches this again if it is still null when called.
        networkManager = (MyNetworkManager)NetworkManager.singleton;
    }

    public void PlayerJoined(OnlinePlayerManager player)
    {
        RefreshGameTags();
    }

    public void PlayerLeft(OnlinePlayerManager player)
    {
        RefreshGameTags();
    }

    /// <summary>
    /// The tags carry currentHost serialised with ToString, which ServerResponded turns back into a
    /// HostData with HostData.FromString. Does nothing when no game server is running; PlayerJoined
    /// and PlayerLeft call it.
    /// </summary>
    public override void RefreshGameTags()
    {
        if (m_bInitialized)
        {
            SteamGameServer.SetGameTags(currentHost.ToString());
        }
    }

    public override void ClearRichPresence()
    {
        Debug.Log("Clearing Rich Presence");
        SteamFriends.ClearRichPresence();
    }

    public override void SetRichPresence(string key, string value)
    {
        Debug.Log("Set Rich Presence(" + key + ", " + value + ")");
        SteamFriends.SetRichPresence(key, value);
    }

    MyNetworkManager networkManager;

    /// <summary>
    /// Only the first call does anything: currentHost is assigned after the initialised check, so a
    /// second call keeps the first host's data. If Init fails, m_bInitialized stays false and no
    /// SteamGameServer call follows. The version string passed to Init is what ServerResponded
    /// later compares against Game.version_int.
    /// </summary>
    public override void CreateLobby(HostData hostData)
    {
        Debug.Log("Creating lobby[" + hostData + "]");
        if (m_bInitialized)
        {
            Debug.Log("Creating lobby: Already initialized");
            return;
        }
        currentHost = hostData;
        EServerMode serverMode = EServerMode.eServerModeAuthenticationAndSecure;
        m_bInitialized = GameServer.Init(0, AUTHENTICATION_PORT, (ushort)DEFAULT_PORT, (ushort)OUT_PORT, serverMode, Game.version);
        if (!m_bInitialized)
        {
            Debug.Log("SteamGameServer_Init call failed");
            return;
        }

        // The mod dir must match the "gamedir" filter in FetchLobbies, or Internet queries will
        // not find this server.
        SteamGameServer.SetModDir("IceLakes");
        SteamGameServer.SetProduct("IceLakes");
        SteamGameServer.SetGameDescription("IceLakes");
        SteamGameServer.SetGameTags(currentHost.ToString());
        // Success or failure of this logon arrives in OnSteamServersConnected or
        // OnSteamServersConnectFailure through GameServer.RunCallbacks.
        SteamGameServer.LogOnAnonymous();

        // We want to actively update the master server with our presence so players can
        // find us via the steam matchmaking/server browser interfaces
        SteamGameServer.EnableHeartbeats(true);

        Debug.Log("Steam server started. currentHost:" + currentHost.ToString());
        string hostAddress = currentHost.ip + ":" + currentHost.port;
        Debug.Log("Setting steam rich presence as host! " + currentHost.ip + ":" + currentHost.port + " | " + hostAddress);

        // When networkManager.IP is "-", the advertised address comes from GetPublicIP.
        string external_ip = string.Empty;
        if (networkManager.IP == "-") external_ip = GetPublicIP();
        else external_ip = networkManager.IP;
        string connectString = external_ip + ":" + DEFAULT_PORT;
        // Published in the "+connect ip:port" form that OnRichPresenceJoinRequest parses.
        SetRichPresence(KEY_PRESENCE_CONNECT, "+connect " + connectString);
    }

    void OnDisable()
    {
        ShutDown();
    }

    /// <summary>
    /// Any outstanding client ticket is cancelled first, whether or not this machine hosts. Server
    /// teardown only runs when initialised, in the order heartbeats off, log off, shutdown. A
    /// repeated call finds both conditions false and does nothing.
    /// </summary>
    public override void ShutDown()
    {
        if (ticket != HAuthTicket.Invalid)
        {
            SteamUser.CancelAuthTicket(ticket);
            ticket = HAuthTicket.Invalid;
        }

        if (!m_bInitialized)
        {
            return;
        }

        SteamGameServer.EnableHeartbeats(false);
        SteamGameServer.LogOff();
        GameServer.Shutdown();
        Debug.Log("Steam server shutdown.");

        m_bInitialized = false;
    }

    /// <summary>
    /// The role is chosen again every frame, so a machine switches between host and client handling
    /// as soon as NetworkServer.active changes.
    /// </summary>
    void Update()
    {
        if (NetworkServer.active)
        {
            HostUpdate();
        }
        else
        {
            ClientUpdate();
        }
    }

    /// <summary>
    /// Filled by GetAuthSessionTicket in StartConnecting; ticketSize is the number of bytes of
    /// pticket that ClientAuthTicketResponse sends.
    /// </summary>
    private uint ticketSize;
    private byte[] pticket;
    /// <summary>
    /// Set in StartConnecting; ClientAuthTicketResponse sends the ticket to it, and ClientUpdate
    /// ignores packets from anyone else.
    /// </summary>
    private CSteamID hostSteamID;
    private HAuthTicket ticket = HAuthTicket.Invalid;

    /// <summary>
    /// IDs whose tickets validated OK; a packet from one of these re-sends the pass message instead
    /// of starting another auth session.
    /// </summary>
    List<CSteamID> acceptedPlayers = new List<CSteamID>();

    /// <summary>
    /// Returns at once unless the game server is initialised, so no callbacks or packets are
    /// processed before CreateLobby succeeds. Every packet from an unaccepted sender is taken as
    /// its auth ticket and handed to BeginAuthSession; the verdict arrives later in
    /// OnValidateAuthTicketResponse. A failed read stops draining, and the remaining packets wait
    /// for the next Update.
    /// </summary>
    protected void HostUpdate()
    {
        if (!m_bInitialized)
        {
            return;
        }

        GameServer.RunCallbacks();

        if (m_bConnectedToSteam)
        {
            // send player count, etc
            SendUpdatedServerDetailsToSteam();
        }

        //Server tries to accept packet
        uint packet_size = 0;
        while (SteamGameServerNetworking.IsP2PPacketAvailable(out packet_size))
        {
            byte[] packet = new byte[packet_size];
            uint size;
            CSteamID client;

            if (!SteamGameServerNetworking.ReadP2PPacket(packet, packet_size, out size, out client))
            {
                Debug.Log("Failed to read packet");
                break;
            }
            if (!acceptedPlayers.Contains(client))
            {
                EBeginAuthSessionResult result = SteamGameServer.BeginAuthSession(packet, (int)size, client);
                Debug.Log("Trying to begin auth session, result:" + result);
            }
            else { AllowPlayerToServer(client); }
        }
    }

    /// <summary>
    /// Reads channel 0 only. A pass message creates the network client unless the join was
    /// cancelled, in which case the ticket is cancelled and reading stops. A parse exception is
    /// logged and the loop moves on to the next packet.
    /// </summary>
    void ClientUpdate()
    {
        uint packet_size = 0;
        while (SteamNetworking.IsP2PPacketAvailable(out packet_size, 0))
        {
            Debug.Log("Reading P2P message!! size:" + packet_size);
            byte[] packet = new byte[packet_size];

            uint size;
            CSteamID client;

            if (SteamNetworking.ReadP2PPacket(packet, packet_size, out size, out client))
            {
                if (client != hostSteamID)
                {
                    Debug.Log("Ignoring P2P message from " + client + ", expected host " + hostSteamID);
                    continue;
                }
                Debug.Log("Start reading ConnectionMessage");
                try
                {
                    ConnectionMessage message = ConnectionMessage.FromBytes(packet);
                    Debug.Log("Received a message: " + message.msgType);
                    if (message.msgType == ConnectionMessageType.MsgServerPassAuthentication)
                    {
                        if (cancelJoin)
                        {
                            SteamUser.CancelAuthTicket(ticket);
                            ticket = HAuthTicket.Invalid;
                            break;
                        }
                        Debug.Log("Server passed authentication, connecting!");

                        var addr = new IPAddress(BitConverter.GetBytes(message.ip));
                        string parsedIP = addr.ToString();

                        Debug.Log("NetworkManager host:" + networkManager.host.ToStringExtended() + "\n Parsed IP string " + parsedIP + " from " + message.ip);
                        var host = new HostData { id = message.id, ip = parsedIP, port = (int)message.port };
                        networkManager.CreateClient(host);
                    }
                    else
                    {
                        Debug.Log("Server didn't pass authentication");
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Failed to read ConnectionMessage!\nMessage size:" + packet_size + ", buffer len:" + packet.Length + "\n" + e.GetType() + e.StackTrace);
                }
            }
        }
    }

    /// <summary>
    /// After logon the details are pushed once here, and the hosting user is published in the
    /// server's player data under their user name with score 1.
    /// </summary>
    private void OnSteamServersConnected(SteamServersConnected_t pLogonSuccess)
    {
        Debug.Log("connected to Steam successfully");
        m_bConnectedToSteam = true;

        SendUpdatedServerDetailsToSteam();

        SteamGameServer.BUpdateUserData(SteamUser.GetSteamID(), UserPlayerConfigure.UserName, 1);
    }

    private void OnSteamServersConnectFailure(SteamServerConnectFailure_t pConnectFailure)
    {
        m_bConnectedToSteam = false;

        Debug.Log("failed to connect to Steam");
    }

    private void OnSteamServersDisconnected(SteamServersDisconnected_t pLoggedOff)
    {
        m_bConnectedToSteam = false;
        Debug.Log("got logged out of Steam");
    }

    private void OnPolicyResponse(GSPolicyResponse_t pPolicyResponse)
    {

    }

    /// <summary>
    /// The capacity check comes first: with PlayerList at 4 and maxConnections 4, even a valid
    /// ticket ends the session, and the ID is dropped from acceptedPlayers and the player list. An
    /// OK response under capacity adds the owner to acceptedPlayers and sends the pass message; any
    /// other response ends the session and drops the ID the same way.
    /// </summary>
    private void OnValidateAuthTicketResponse(ValidateAuthTicketResponse_t pResponse)
    {
        Debug.Log(" - Received validateAuthTicketResponse:" + pResponse.m_OwnerSteamID + ", " + pResponse.m_eAuthSessionResponse);
        CSteamID id = pResponse.m_OwnerSteamID;

        if (networkManager.PlayerList.Length >= networkManager.maxConnections)
        {
            Debug.Log("Server full " + networkManager.PlayerList.Length + " >= " + networkManager.maxConnections);
            SteamGameServer.EndAuthSession(id);
            if (acceptedPlayers.Contains(id))
            {
                acceptedPlayers.Remove(id);
                networkManager.RemoveFromPlayerList((ulong)id);
            }
            return;
        }

        if (pResponse.m_eAuthSessionResponse == EAuthSessionResponse.k_EAuthSessionResponseOK)
        {
            acceptedPlayers.Add(pResponse.m_OwnerSteamID);
            SendAuthResponse(pResponse);
        }
        else
        {
            SteamGameServer.EndAuthSession(pResponse.m_OwnerSteamID);
            if (acceptedPlayers.Contains(id))
            {
                acceptedPlayers.Remove(id);
                networkManager.RemoveFromPlayerList((ulong)id);
            }
        }

    }

    /// <summary>
    /// The pass message is sent to m_SteamID, while acceptedPlayers is keyed by m_OwnerSteamID.
    /// </summary>
    void SendAuthResponse(ValidateAuthTicketResponse_t pResponse)
    {
        Debug.Log("OnValidateAuthTicketResponse Called steamID: " + pResponse.m_SteamID);
        if (pResponse.m_eAuthSessionResponse == EAuthSessionResponse.k_EAuthSessionResponseOK
            || acceptedPlayers.Contains(pResponse.m_OwnerSteamID))
        {
            AllowPlayerToServer(pResponse.m_SteamID);
        }
        else
        {

        }
    }

    /// <summary>
    /// Packs the host address as a uint (public IP when networkManager.IP is "-"), the game
    /// server's Steam ID and DEFAULT_PORT into a pass message. A serialisation exception is logged
    /// and nothing is sent.
    /// </summary>
    void AllowPlayerToServer(CSteamID remoteID)
    {
        uint ip;
        if (networkManager.IP == "-")
        {
            ip = IPAddressStringToUint(GetPublicIP());
        }
        else
        {
            ip = IPAddressStringToUint(networkManager.IP);
        }
        var message = new ConnectionMessage(ConnectionMessageType.MsgServerPassAuthentication,
            (ulong)SteamGameServer.GetSteamID(), ip, (ushort)DEFAULT_PORT, "jeejee");
        byte[] buffer;

        try
        {
            buffer = ConnectionMessage.ToBytes(message);
        }
        catch (Exception e)
        {
            Debug.Log(" - Couldn't parse array from connection message\n" + e.StackTrace);
            return;
        }
        uint length = (uint)buffer.Length;
        Debug.Log("Sending P2P auth success message[" + length + "," + buffer.Length + "]");

        // The length comes from the first ToBytes call and the body from a second one, so both
        // calls must produce the same bytes.
        SteamGameServerNetworking.SendP2PPacket(remoteID, ConnectionMessage.ToBytes(message), length,
            EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Fires when the ticket requested in StartConnecting is ready; after a cancel it is ignored.
    /// The sent bytes are what HostUpdate passes to BeginAuthSession.
    /// </summary>
    void ClientAuthTicketResponse(GetAuthSessionTicketResponse_t pResponse)
    {
        if (cancelJoin) return;
        ticket = pResponse.m_hAuthTicket;
        SteamNetworking.SendP2PPacket(hostSteamID, pticket, ticketSize, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Accepting every session lets an unknown client's ticket packet be read in HostUpdate, where
    /// authentication decides whether it may join.
    /// </summary>
    private void OnP2PSessionRequest(P2PSessionRequest_t pCallback)
    {
        Debug.Log("OnP2PSesssionRequest Called steamIDRemote: " + pCallback.m_steamIDRemote);
        // we'll accept a connection from anyone
        SteamGameServerNetworking.AcceptP2PSessionWithUser(pCallback.m_steamIDRemote);

    }
    /// <summary>
    /// Ends the remote's auth session when its P2P connection fails.
    /// </summary>
    private void OnP2PSessionConnectFail(P2PSessionConnectFail_t pCallback)
    {
        Debug.Log("OnP2PSessionConnectFail Called steamIDRemote: " + pCallback.m_steamIDRemote);

        SteamGameServer.EndAuthSession(pCallback.m_steamIDRemote);
    }

    /// <summary>
    /// The password flag follows whether currentHost.password is non-empty; the dedicated flag is
    /// only ever set to true here.
    /// </summary>
    private void SendUpdatedServerDetailsToSteam()
    {
        if (Configure.Instance.Dedicated)
            SteamGameServer.SetDedicatedServer(true);
        SteamGameServer.SetMaxPlayerCount(currentHost.maxPlayers);
        SteamGameServer.SetPasswordProtected(!string.IsNullOrEmpty(currentHost.password));
        SteamGameServer.SetServerName(currentHost.name);
        SteamGameServer.SetBotPlayerCount(0);
        SteamGameServer.SetMapName(currentHost.map);
    }
    /// <summary>
    /// Cancels both previous queries, then starts a LAN query and an Internet query. The Internet
    /// query is filtered by this app's ID and the same game dir set in CreateLobby. Each server
    /// that answers is passed to onHostDataReceived by ServerResponded or LANServerResponded.
    /// </summary>
    public override void FetchLobbies(Action<List<HostData>> hosts)
    {
        SteamMatchmakingServers.CancelQuery(m_ServerListRequest);
        SteamMatchmakingServers.CancelQuery(m_LanServerListRequest);
        m_ServerListResponse = new ISteamMatchmakingServerListResponse(ServerResponded, ServerFailedToRespond, RefreshComplete);

        MatchMakingKeyValuePair_t[] filters = new MatchMakingKeyValuePair_t[] {
            new MatchMakingKeyValuePair_t { m_szKey = "appid", m_szValue = SteamUtils.GetAppID().ToString()},
            new MatchMakingKeyValuePair_t { m_szKey = "gamedir", m_szValue = "IceLakes"},
        };

        m_LANServerListResponse = new ISteamMatchmakingServerListResponse(LANServerResponded, LANServerFailedToRespond, LANRefreshComplete);

        m_LanServerListRequest = SteamMatchmakingServers.RequestLANServerList(SteamUtils.GetAppID(), m_LANServerListResponse);
        m_ServerListRequest = SteamMatchmakingServers.RequestInternetServerList(SteamUtils.GetAppID(), filters, 0, m_ServerListResponse);
    }

    /// <summary>
    /// Setting cancelJoin makes a later ticket callback and a later pass message in ClientUpdate do
    /// nothing.
    /// </summary>
    public override void CancelConnecting()
    {
        cancelJoin = true;
        Debug.Log("Canceled connecting");
        if (ticket != HAuthTicket.Invalid) { SteamUser.CancelAuthTicket(ticket); }
        networkManager.StopHost();
        networkManager.StopClient();
    }

    /// <summary>
    /// Nothing is sent here: hostSteamID must be set before the ticket callback runs, because
    /// ClientAuthTicketResponse sends to it. The ticket buffer holds at most 2048 bytes, and
    /// ticketSize receives the length actually written.
    /// </summary>
    public void StartConnecting(HostData hosti)
    {
        OpenConnectingPopup();
        Debug.Log("trying to send p2p packet to " + (CSteamID)hosti.id);

        pticket = new byte[2048];
        ticket = SteamUser.GetAuthSessionTicket(pticket, pticket.Length, out ticketSize);
        Debug.Log("Ticket: " + ticket + ", int:" + ticket.m_HAuthTicket);

        hostSteamID = (CSteamID)hosti.id;
    }
    public void ServerResponded(HServerListRequest hRequest, int iServer)
    {
        try
        {
            gameserveritem_t info = SteamMatchmakingServers.GetServerDetails(hRequest, iServer);

            string serverIP;
            // make 255.5.3.1 = 1.3.5.255
            var addr = new IPAddress(BitConverter.GetBytes(info.m_NetAdr.GetIP()));
            string parsedIP = addr.ToString();
            string[] serverIpSplit = parsedIP.Split('.');
            parsedIP = string.Empty;
            for (int i = 0; i < serverIpSplit.Length; i++)
            {
                if (i > 0)
                {
                    parsedIP += ".";
                }
                parsedIP += serverIpSplit[serverIpSplit.Length - 1 - i];
            }
            serverIP = parsedIP;

            // Fields not carried by the tags, or present in the server details, are overwritten
            // after FromString; the port is always DEFAULT_PORT.
            string serverInfoDataString = info.GetGameTags();
            HostData hostData = HostData.FromString(serverInfoDataString);
            hostData.name = info.GetServerName();
            hostData.version = info.m_nServerVersion;
            if (hostData.version != Game.version_int)
            {
                Debug.Log("Server with different version(" + hostData.version + "), my version(" + Game.version + ")");
                return;
            }

            hostData.ip = serverIP;
            hostData.port = DEFAULT_PORT;
            hostData.map = info.GetMap();
            hostData.maxPlayers = info.m_nMaxPlayers;
            hostData.ping = info.m_nPing;
            hostData.id = (ulong)info.m_steamID;
            onHostDataReceived.Invoke(hostData);
            Debug.Log("ServerResponded:" + info.GetServerName() + "(" + info.m_steamID + "," + info.GetMap() + "), desc:" + info.GetGameDescription() + ", ip:" + serverIP + ", ping:" + info.m_nPing);
        }
        catch (Exception e)
        {
            Debug.Log(" - Couldn't read server details\n" + e.GetType() + e.StackTrace);
        }
    }

    /// <summary>
    /// Only logs the unreachable server, with its address reversed as in ServerResponded.
    /// </summary>
    public void ServerFailedToRespond(HServerListRequest hRequest, int iServer)
    {
        gameserveritem_t info = SteamMatchmakingServers.GetServerDetails(hRequest, iServer);

        string serverIP;
        // make 255.5.3.1 = 1.3.5.255
        var addr = new IPAddress(BitConverter.GetBytes(info.m_NetAdr.GetIP()));
        string parsedIP = addr.ToString();
        string[] serverIpSplit = parsedIP.Split('.');
        parsedIP = string.Empty;
        for (int i = 0; i < serverIpSplit.Length; i++)
        {
            if (i > 0)
            {
                parsedIP += ".";
            }
            parsedIP += serverIpSplit[serverIpSplit.Length - 1 - i];
        }
        serverIP = parsedIP;
        Debug.Log("Server failed to respond: name:" + info.GetServerName() + ", desc:" + info.GetGameDescription() + ", ip:" + serverIP + ", ping:" + info.m_nPing);

    }

    public void RefreshComplete(HServerListRequest hRequest, EMatchMakingServerResponse response)
    {
        Debug.Log("OnRefreshComplete: " + hRequest + " - " + response);

    }
    /// <summary>
    /// Unlike ServerResponded there is no version check and no exception handling. The "(LAN)" name
    /// prefix is what JoinLobby checks to treat a host as local.
    /// </summary>
    public void LANServerResponded(HServerListRequest hRequest, int iServer)
    {
        gameserveritem_t info = SteamMatchmakingServers.GetServerDetails(hRequest, iServer);

        string serverIP;
        // make 255.5.3.1 = 1.3.5.255
        var addr = new IPAddress(BitConverter.GetBytes(info.m_NetAdr.GetIP()));
        string parsedIP = addr.ToString();
        string[] serverIpSplit = parsedIP.Split('.');
        parsedIP = string.Empty;
        for (int i = 0; i < serverIpSplit.Length; i++)
        {
            if (i > 0)
            {
                parsedIP += ".";
            }
            parsedIP += serverIpSplit[serverIpSplit.Length - 1 - i];
        }
        serverIP = parsedIP;
        string serverInfoDataString = info.GetGameTags();
        HostData hostData = HostData.FromString(serverInfoDataString);
        hostData.name = "(LAN)" + info.GetServerName();
        hostData.ip = serverIP;
        hostData.port = DEFAULT_PORT;
        hostData.map = info.GetMap();
        hostData.maxPlayers = info.m_nMaxPlayers;
        hostData.ping = info.m_nPing;
        hostData.version = info.m_nServerVersion;
        hostData.id = (ulong)info.m_steamID;
        onHostDataReceived.Invoke(hostData);
        Debug.Log("LAN ServerResponded:" + info.GetServerName() + "(" + info.m_steamID + "," + info.GetMap() + "), desc:" + info.GetGameDescription() + ", ip:" + serverIP + ", ping:" + info.m_nPing);
    }

    /// <summary>
    /// Only logs the unreachable LAN server.
    /// </summary>
    public void LANServerFailedToRespond(HServerListRequest hRequest, int iServer)
    {
        gameserveritem_t info = SteamMatchmakingServers.GetServerDetails(hRequest, iServer);

        string serverIP;
        // make 255.5.3.1 = 1.3.5.255
        var addr = new IPAddress(BitConverter.GetBytes(info.m_NetAdr.GetIP()));
        string parsedIP = addr.ToString();
        string[] serverIpSplit = parsedIP.Split('.');
        parsedIP = string.Empty;
        for (int i = 0; i < serverIpSplit.Length; i++)
        {
            if (i > 0)
            {
                parsedIP += ".";
            }
            parsedIP += serverIpSplit[serverIpSplit.Length - 1 - i];
        }
        serverIP = parsedIP;
        Debug.Log("LAN Server failed to respond: name:" + info.GetServerName() + ", desc:" + info.GetGameDescription() + ", ip:" + serverIP + ", ping:" + info.m_nPing);

    }

    public void LANRefreshComplete(HServerListRequest hRequest, EMatchMakingServerResponse response)
    {
        Debug.Log("LAN RefreshComplete: " + hRequest + " - " + response);

    }

    /// <summary>
    /// Unsubscribing before StopClient means this handler cannot run again from an onStopClient
    /// raised during that call, so each JoinLobby subscription cancels the ticket at most once.
    /// </summary>
    void DisconnectTicket()
    {
        MyNetworkManager.onStopClient -= DisconnectTicket;
        NetworkManager.singleton.StopClient();

        Debug.Log("Disconnecting Steam Ticket");
        SteamUser.CancelAuthTicket(ticket);
        ticket = HAuthTicket.Invalid;
    }

    /// <summary>
    /// A non-empty currentHost.ip overrides the requested host's address. Any existing client is
    /// stopped and dropped before connecting. A host counts as local when its IP equals this
    /// machine's or its name starts with "(LAN)". Both branches start the client at host.ip and
    /// host.port, but only the local branch records analytics, and only the remote branch publishes
    /// rich presence.
    /// </summary>
    public override void JoinLobby(HostData host)
    {
        Debug.Log("JoinLobby, steam initialized:" + SteamManager.Initialized + ", host:" + host);
        if (networkManager == null)
        {
            networkManager = (MyNetworkManager)NetworkManager.singleton;
        }
        if (!string.IsNullOrEmpty(currentHost.ip))
        {
            host.ip = currentHost.ip;
        }
        networkManager.StopClient();
        networkManager.client = null;

        host.ip = host.ip.Trim();

        Debug.Log("host:" + host.ToStringExtended() + "\n - MY IP:" + networkManager.IP);

        MyNetworkManager.onStopClient += DisconnectTicket;

        if (host.ip == networkManager.IP || (!string.IsNullOrEmpty(host.name) && host.name.StartsWith("(LAN)")))
        {
            Analytics.Event("Lan Game", "lan", "yes lan");
            Debug.Log("OnJoin local game[" + host + "], ip:" + host.ip + ", port:" + host.port);
            networkManager.networkAddress = host.ip;
            networkManager.networkPort = host.port;
            networkManager.StartClient();
        }
        else
        {
            Debug.Log("Joining lobby, ip:" + host.ip + ", port:" + host.port);
            networkManager.networkAddress = host.ip;
            networkManager.networkPort = host.port;
            networkManager.StartClient();

            string hostAddress = host.ip + ":" + host.port;
            Debug.Log("Setting steam rich presence as client, hostAddress:" + hostAddress);

            string external_ip = string.Empty;
            if (networkManager.IP == "-")
                try { external_ip = GetPublicIP(); } catch { external_ip = host.ip; }
            else external_ip = networkManager.IP;
            Debug.Log("AAAAA " + networkManager.matchPort + " , BBBB " + networkManager.networkPort);
            // Published in the "+connect ip:port" form that OnRichPresenceJoinRequest parses, so
            // friends join the same host.
            string connectString = host.ip + ":" + host.port;
            SetRichPresence(KEY_PRESENCE_CONNECT, "+connect " + connectString);
        }
    }

    /// <summary>
    /// Uses the game server's reported public IP, falling back to Configure.Instance.PublicIP when
    /// that value is 0.
    /// </summary>
    string GetPublicIP()
    {
        uint ip = SteamGameServer.GetPublicIP();
        if (ip == 0)
        {
            return Configure.Instance.PublicIP;
        }
        return IPAddressUintToString(ip);
    }
}
