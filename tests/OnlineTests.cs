// Online play: the dedicated server or the game's own host, and clients, as programs and in this process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using IceEngine;
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : IDisposable
{
    /// <summary>
    /// Every program started through Program, kept so Dispose can dispose each one.
    /// </summary>
    readonly List<HostProcess> programs = new List<HostProcess>();
    /// <summary>
    /// Every chat message delivered through MyNetworkManager.onChatReceive while this test runs, in
    /// arrival order; Said and the tests search it.
    /// </summary>
    readonly List<ChatMessage> chat = new List<ChatMessage>();
    /// <summary>
    /// Kept in a field so Dispose can remove the same handler the constructor added to the static
    /// event.
    /// </summary>
    readonly MyNetworkManager.ChatEvent onChat;

    public OnlineTests()
    {
        // The reset comes first so no state left over from another test is seen while the handler
        // is attached.
        GameRun.Reset();
        Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", "ip.gartania.example=127.0.0.1:17399");
        onChat = chat.Add;
        // The event is static, so this handler stays attached across tests unless Dispose removes
        // it.
        MyNetworkManager.onChatReceive += onChat;
    }

    public void Dispose()
    {
        // Teardown order: the child programs, then the chat handler, then the host, server and
        // clients, then the static settings (default port 7777, offline, not dedicated). Last, the
        // Steam game server is shut down and both callback queues are run once.
        foreach (var p in programs) p.Dispose();
        MyNetworkManager.onChatReceive -= onChat;
        // Unity's boolean conversion is false for a null or destroyed manager, so tests that never
        // booted skip StopHost.
        if (NetworkManager.singleton) NetworkManager.singleton.StopHost();
        NetworkServer.Shutdown();
        NetworkClient.ShutdownAll();
        LobbyManager.DEFAULT_PORT = 7777;
        LevelScene.HasStarted = false;
        Configure.Instance.IsOnline = false;
        Configure.Instance.Dedicated = false;
        GameRun.Reset();
        GameServer.Shutdown();
        GameServer.RunCallbacks();
        SteamAPI.RunCallbacks();
    }

    HostProcess Program(string name, params string[] args)
    {
        // The persona name is in the environment only while HostProcess is constructed. It is
        // cleared right after, so later programs and this process do not carry it.
        Environment.SetEnvironmentVariable("STEAM_PERSONA_NAME", name);
        var p = new HostProcess(GameRun.NewDataPath(), args);
        Environment.SetEnvironmentVariable("STEAM_PERSONA_NAME", null);
        programs.Add(p);
        return p;
    }

    HostProcess Server(int port)
    {
        // Runs a headless server on the given port and returns only after it has printed
        // OnServerAddPlayer, so callers can connect at once.
        var p = Program("Server", "-batchmode", "+port", port.ToString());
        p.WaitFor("OnServerAddPlayer");
        return p;
    }

    /// <summary>Runs frames in real time (the other programs answer meanwhile) until the condition holds.</summary>
    static void Pump(Func<bool> done, int seconds = 30)
    {
        // The deadline is fixed once; the condition is checked before each frame, so a condition
        // that already holds runs no frame at all.
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done())
        {
            // Fails the test with the timeout in the message, for example "not reached in 30 s"
            // with the default.
            Assert.True(DateTime.UtcNow < end, "not reached in " + seconds + " s");
            EngineLoop.RunFrame(1f / 60f);
            // The short sleep leaves time for the other programs, which run in real time beside
            // this loop.
            Thread.Sleep(2);
        }
    }

    /// <summary>
    /// True if any output line so far contains the text as a substring.
    /// </summary>
    static bool Printed(HostProcess p, string text) => p.Output.Any(l => l.Contains(text));

    /// <summary>Types "show" in the program now and then until the text is on its screen.</summary>
    static void Shows(HostProcess p, string text)
    {
        int n = 0;
        // n++ % 40 is 0 on the first pass and every 40th after (0, 40, 80...), so "show" is typed
        // repeatedly rather than once, in case the first screen dump comes too early.
        Pump(() => { if (n++ % 40 == 0) p.Type("show"); return Printed(p, text); });
    }

    /// <summary>
    /// Exact match on the message text, unlike the EndsWith checks the tests use for /players
    /// lines.
    /// </summary>
    bool Said(string text) => chat.Any(c => c.message == text);

    static T Scene<T>() where T : Component
    {
        // Null when there is no ScreenManager, when no scene is on top, or when the top scene
        // lacks a T component.
        GameObject top = ScreenManager.Instance == null ? null : ScreenManager.Instance.PeekScene();
        return top == null ? null : top.GetComponent<T>();
    }

    /// <summary>
    /// GameObject.Find returns null for a missing path, so a missing object ends in a
    /// NullReferenceException, not a false result.
    /// </summary>
    static string Shown(string path) => GameObject.Find(path).GetComponent<Text>().text;

    static void Click(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

    static MyNetworkManager Boot()
    {
        GameRun.Boot();
        // Waits for the main menu to be the top scene, then runs two more frames before the
        // network manager is used.
        Pump(() => Scene<MainMenuScene>() != null);
        GameRun.Frames(2);
        // The cast requires the singleton to be a MyNetworkManager.
        return (MyNetworkManager)NetworkManager.singleton;
    }

    /// <summary>The game hosts, as its online menu does with the player's settings.</summary>
    static MyNetworkManager Host(int port, string password = null)
    {
        var manager = Boot();
        // The port must be set before CreateHost for the host to listen on it.
        LobbyManager.DEFAULT_PORT = port;
        Configure.Instance.IsOnline = true;
        Game.CurrentCompetition = new Competition("FrozenLake", TimeOfDay.Morning, CompetitionType.TotalWeight, Season.Winter, 15, false);
        manager.CreateHost(new HostData { name = "Test Lake", maxPlayers = 4, password = password, map = "FrozenLake", time = "15", dayTime = "Morning", season = "Winter" });
        // A player count of 1 means only the host's own player is listed yet.
        Pump(() => OnlineLobby.InLobby && manager.PlayerList.Length == 1);
        return manager;
    }

    /// <summary>Steam's part when a friend picks "Join game": the join request callback.</summary>
    static void SteamJoinRequest(string connect)
    {
        // Calls Steamworks' non-public Dispatch.Post through reflection with the callback type, so
        // the game receives the join request as if Steam sent it. The connect text has the
        // "+connect host:port" form the rich presence tests assert.
        typeof(SteamAPI).Assembly.GetType("Steamworks.Dispatch").GetMethod("Post", BindingFlags.Static | BindingFlags.NonPublic)
            .MakeGenericMethod(typeof(GameRichPresenceJoinRequested_t))
            .Invoke(null, new object[] { false, new GameRichPresenceJoinRequested_t { m_rgchConnect = connect } });
    }

    /// <summary>A Steam game server that the test runs, as another machine would.</summary>
    static CSteamID SteamServer(string version, string name)
    {
        // Starts a Steam game server inside this process with the given version string. The name
        // and tags set next are what FetchLobbies reads back as the entry's name, mode, time,
        // daytime and season.
        GameServer.Init(0x7F000005, 8766, 17390, 27016, EServerMode.eServerModeAuthenticationAndSecure, version);
        SteamGameServer.SetServerName(name);
        SteamGameServer.SetGameTags("mode:1,time:-,daytime:Noon,season:Spring,players:2");
        SteamGameServer.LogOnAnonymous();
        SteamGameServer.EnableHeartbeats(true);
        return SteamGameServer.GetSteamID();
    }

    static List<HostData> FetchLobbies(int count)
    {
        var found = new List<HostData>();
        // Each HostData the lobby manager reports is added to the list.
        LobbyManager.Instance.onHostDataReceived.AddListener(found.Add);
        LobbyManager.Instance.FetchLobbies(null);
        // Waits for at least count entries, then runs three more frames so that late entries still
        // arrive. The list can hold more than count.
        Pump(() => found.Count >= count);
        GameRun.Frames(3);
        return found;
    }

    [Fact]
    public void Join_HostChecksPasswordAndVersion_JoinedPlayerReachesLobbyAndPlayerList()
    {
        // The host's password is "secret"; the joiners below test both a wrong and a right one.
        var host = Host(17310, "secret");
        // Hosting sets the host's own connect rich presence to its address and port.
        Assert.Equal("+connect 127.0.0.1:17310", SteamFriends.GetFriendRichPresence(SteamUser.GetSteamID(), "connect"));
        var listed = FetchLobbies(2);
        // The same host is listed twice: as a LAN entry with the "(LAN)" prefix, and as an online
        // entry carrying the version.
        Assert.Contains(listed, h => h.name == "(LAN)Test Lake" && h.season == "Winter" && h.time == "15" && h.ip == "127.0.0.1");
        Assert.Contains(listed, h => h.name == "Test Lake" && h.dayTime == "Morning" && h.version == Game.version_int);

        var anna = Program("Anna", "+connect", "127.0.0.1:17310");
        // A joiner with no password is asked for one, types a wrong one and is turned away.
        Shows(anna, "PopupInput/Content: This server needs a password.");
        anna.Type("type PopupInput/Input guess");
        anna.Type("click PopupInput/OK");
        Shows(anna, "PopupOk/Content: Wrong password: could not join the game.");
        // A joiner who passes the password on its command line gets straight into the lobby.
        var bert = Program("Bert", "+connect", "127.0.0.1:17310", "+password", "secret");
        Shows(bert, "OnlineLobby/Setup: FrozenLake | TotalWeight | Winter | Morning | 15");
        // The host's lobby list shows the host player ("Player") followed by the accepted joiner.
        Pump(() => Shown("OnlineLobby/Players") == "Player\nBert");
        host.SendChatMessage("/players");
        Pump(() => chat.Any(c => c.message.EndsWith(": Bert")));
        // The turned-away joiner never entered the host's player list.
        Assert.DoesNotContain(host.PlayerList, p => p.Name == "Anna");

        // A bare client that sends only a version string and skips the password step.
        var old = new NetworkClient();
        // -1 lets Pump tell "no answer yet" from an answer of 0.
        int answer = -1;
        old.RegisterHandler(MessageIDs.SERVER_SEND_VERSION_RESULT, m => answer = m.ReadMessage<IntegerMessage>().value);
        old.Connect("127.0.0.1", 17310);
        Pump(() => old.isConnected);
        old.Send(MessageIDs.CLIENT_SEND_VERSION, new StringMessage("1.8.0"));
        Pump(() => answer >= 0);
        // The host answers 0 to version "1.8.0".
        Assert.Equal(0, answer);
    }

    [Fact]
    public void DifferentVersion_ClientShowsItsPopup()
    {
        // The test plays a server of another version.
        NetworkServer.Listen(17311);
        // Every password is accepted (result 1); the version result is 1 only for "1.8.0", so a
        // joiner sending any other version gets 0.
        NetworkServer.RegisterHandler(MessageIDs.CLIENT_SEND_PASSWORD, m => NetworkServer.SendToClient(m.conn.connectionId, MessageIDs.SERVER_SEND_PW_RESULT, new IntegerMessage(1)));
        NetworkServer.RegisterHandler(MessageIDs.CLIENT_SEND_VERSION, m => NetworkServer.SendToClient(m.conn.connectionId, MessageIDs.SERVER_SEND_VERSION_RESULT,
            new IntegerMessage(m.ReadMessage<StringMessage>().value == "1.8.0" ? 1 : 0)));
        var cleo = Program("Cleo", "+connect", "127.0.0.1:17311");
        Shows(cleo, "PopupOk/Title: Different version");
        // The joiner stops at the popup and never prints a lobby line.
        Assert.False(Printed(cleo, "OnlineLobby/"));
    }

    [Fact]
    public void CompetitionStartBeforeThePlayerIsSpawned_ClientLoadsTheLevel()
    {
        // The test plays a server whose competition runs; it spawns no player for the joiner.
        NetworkServer.Listen(17319);
        NetworkServer.RegisterHandler(MessageIDs.CLIENT_SEND_PASSWORD, m => NetworkServer.SendToClient(m.conn.connectionId, MessageIDs.SERVER_SEND_PW_RESULT, new IntegerMessage(1)));
        NetworkServer.RegisterHandler(MessageIDs.CLIENT_SEND_VERSION, m => NetworkServer.SendToClient(m.conn.connectionId, MessageIDs.SERVER_SEND_VERSION_RESULT, new IntegerMessage(1)));
        NetworkServer.RegisterHandler(MessageIDs.CLIENT_SCENE_READY, m => NetworkServer.SendToClient(m.conn.connectionId, MessageIDs.START_COMPETITION,
            new CompetitionSetupMessage { level = "PineBay", competitionType = CompetitionType.MostFish, season = Season.Spring, competitionTime = 5, hasStarted = true }));
        var eve = Program("Eve", "+connect", "127.0.0.1:17319");
        Pump(() => Printed(eve, "PineBay: screen is not part of this build"));
    }

    [Fact]
    public void JoiningAnotherMachinesServer_FriendsAreToldTheServersAddress()
    {
        Server(17320);
        var manager = Boot();
        Configure.Instance.IsOnline = true;
        // The rich presence is checked right after CreateClient, before any frame runs. It holds
        // the address exactly as given, "localhost" included.
        manager.CreateClient(new HostData { ip = "localhost", port = 17320 });
        Assert.Equal("+connect localhost:17320", SteamFriends.GetFriendRichPresence(SteamUser.GetSteamID(), "connect"));
        Pump(() => OnlineLobby.InLobby);
    }

    [Fact]
    public void ServerConsole_HelpChatPlayersAndKick()
    {
        var server = Server(17312);
        var manager = Boot();
        // Joins through the Steam join callback, not through the menu.
        SteamJoinRequest("+connect 127.0.0.1:17312");
        // Also waits for playerManager, so the local player exists before the console commands act
        // on it.
        Pump(() => OnlineLobby.InLobby && manager.playerManager != null);
        server.Type("/help");
        server.WaitFor("/kick [name | id]");
        // Console text without a slash is sent as chat from "Server". It appears in the server's
        // output and arrives here with type Chat.
        server.Type("hello lake");
        server.WaitFor("Server: hello lake");
        Pump(() => chat.Any(c => c.type == ChatMessageType.Chat && c.sender == "Server" && c.message == "hello lake"));
        server.Type("/players");
        // The in-process player's name is "Player".
        server.WaitFor(": Player");
        server.Type("/kick Player");
        // The kick shows a PopupOk on top of the scene stack; clicking OK returns to the main
        // menu.
        Pump(() => ScreenManager.Instance.PeekScene(false).name == "PopupOk");
        Assert.Equal("You were disconnected from the server.", Shown("PopupOk/Content"));
        Click("PopupOk/OK");
        Pump(() => Scene<MainMenuScene>() != null);
        // The server logs the leave after the kicked player is back at the menu.
        server.WaitFor("Player left the game");
    }

    [Fact]
    public void ServerConsole_AdminSetNextMapStart_LobbyStateReachesClients()
    {
        var server = Server(17313);
        var olga = Program("Olga", "+connect", "127.0.0.1:17313");
        var manager = Boot();
        // Opens player settings first, so the Steam join request arrives while the main menu is
        // not on top.
        Click("MainMenuScene/Canvas/PlayerSettings");
        Pump(() => Scene<PlayerSettingsScene>() != null);
        SteamJoinRequest("+connect 127.0.0.1:17313");
        Pump(() => OnlineLobby.InLobby && manager.PlayerList.Length == 2);

        bool ready = false;
        // The flag ends up true only if the latest lobby change was this player's own netId with
        // ready set; any later change overwrites it.
        manager.onLobbyStateChange += (id, r) => ready = r && id == manager.playerManager.netId.Value;
        Click("OnlineLobby/Ready");
        Pump(() => ready);
        // The other joiner also sees this player as ready.
        Shows(olga, "Player Ready");

        // Without admin rights, /players gets no listing back: after the wrong admin password no
        // line ends with the other joiner's name.
        manager.SendChatMessage("/players");
        manager.SendChatMessage("/admin guess");
        Pump(() => Said("Wrong password"));
        Assert.DoesNotContain(chat, c => c.message.EndsWith(": Olga"));
        manager.SendChatMessage("/admin changeme");
        Pump(() => Said("You have been given admin rights"));
        manager.SendChatMessage("/players");
        Pump(() => chat.Any(c => c.message.EndsWith(": Olga")));

        CompetitionSetupMessage setup = null;
        manager.onCompetitionSetup += s => setup = s;
        // /setnextmap needs level, competition type, season, daytime and time. Too few arguments
        // and an unknown type are each refused with their own message.
        server.Type("/setnextmap PineBay");
        server.WaitFor("Too few parameters");
        server.Type("/setnextmap PineBay Bogus Autumn Evening 5");
        server.WaitFor("Failed to parse competition type:Bogus");
        server.Type("/setnextmap PineBay BiggestFish Autumn Evening 5");
        Pump(() => setup != null);
        Assert.Equal("PineBay", setup.level);
        Assert.Equal(CompetitionType.BiggestFish, setup.competitionType);
        Shows(olga, "OnlineLobby/Setup: PineBay | BiggestFish | Autumn | Evening | 5");

        server.Type("/start");
        // /start loads the set map in this process, with the season from the command.
        Pump(() => Configure.Instance.ActiveLevel == "PineBay");
        Assert.Equal(Season.Autumn, Game.CurrentCompetition.season);
        // The other joiner also tries to load PineBay, which its build reports as missing.
        Pump(() => Printed(olga, "PineBay: screen is not part of this build"));
    }

    [Fact]
    public void RunningCompetition_JoinerGetsStart_NextMapEndsIt()
    {
        var host = Host(17314);
        Click("OnlineLobby/Ready");
        Pump(() => Shown("OnlineLobby/Players") == "Player Ready");
        // A bare LevelScene named after the map, standing in for a running level, with the
        // competition marked as started.
        var level = new GameObject("FrozenLake").AddComponent<LevelScene>();
        LevelScene.HasStarted = Game.CurrentCompetition.hasStarted = true;
        var dan = Program("Dan", "+connect", "127.0.0.1:17314");
        // A player joining during a running competition is sent straight into its level.
        Pump(() => Printed(dan, "FrozenLake: screen is not part of this build"));
        Assert.True(Game.CurrentCompetition.hasStarted);
        // /nextmap from the host interrupts the competition: the chat says so, the level is
        // flagged, and hasStarted falls back to false within 10 s.
        host.SendChatMessage("/nextmap");
        Pump(() => Said("The host ended the competition."));
        Assert.True(level.competitionInterrupted);
        Pump(() => !Game.CurrentCompetition.hasStarted, 10);
        Assert.True(Game.CurrentCompetition.interrupted);
        // Back in the lobby, the ready mark is gone: the list shows "Player" without "Ready", then
        // the joiner.
        Pump(() => Shown("OnlineLobby/Players") == "Player\nDan");
    }

    [Fact]
    public void PlayerNamedLikeACommandLeaves_HostSaysSo_RunsNoCommand()
    {
        var host = Host(17321);
        // The joiner's name is "/start", the same as a console command.
        var start = Program("/start", "+connect", "127.0.0.1:17321");
        Pump(() => host.PlayerList.Length == 2);
        start.Type("quit");
        Pump(() => Said("/start left the game"));
        GameRun.Frames(30);
        // After its leave message and 30 more frames, the host is still in the lobby and no level
        // is active, so the name was not run as a command.
        Assert.True(OnlineLobby.InLobby);
        Assert.Empty(Configure.Instance.ActiveLevel);
    }

    [Fact]
    public void SetNextMap_OnDedicatedServer_PlaysTheMapOnce_RotationGoesOn()
    {
        var host = Host(17318);
        Configure.Instance.Dedicated = true;
        // Loads the server config that the rotation below uses.
        ServerConfig.Instance.Load();
        // Sets DedicatedServer's non-public static networkManager field through reflection, so
        // NextMap acts on this host.
        typeof(DedicatedServer).GetField("networkManager", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, host);
        DedicatedServer.NextMap();
        host.SendChatMessage("/setnextmap PineBay MostFish Spring Night 5");
        Pump(() => Game.CurrentCompetition.competitionType == CompetitionType.MostFish);
        Assert.Equal("PineBay", Configure.Instance.ActiveLevel);
        // After /setnextmap the rotation reads FrozenLake, PineBay, NorthRiver.
        Assert.Equal(new[] { "FrozenLake", "PineBay", "NorthRiver" }, ServerConfig.Instance.Maps.Select(m => m.Level));
        // The next NextMap moves on to a BiggestFish, Autumn competition, not to the set map
        // again.
        DedicatedServer.NextMap();
        Assert.Equal(CompetitionType.BiggestFish, Game.CurrentCompetition.competitionType);
        Assert.Equal(Season.Autumn, Game.CurrentCompetition.season);
    }

    [Fact]
    public void FetchLobbies_ListsSteamServers_OtherVersionsOnlyOnLan()
    {
        Boot();
        SteamServer("1.8.0", "Old Lake");
        // A server whose version is "1.8.0" is listed once, only as a LAN entry; its version reads
        // as 180, and mode and season come from its tags.
        HostData old = Assert.Single(FetchLobbies(1));
        Assert.Equal("(LAN)Old Lake", old.name);
        Assert.Equal("127.0.0.5", old.ip);
        Assert.Equal(180, old.version);
        Assert.Equal(1, old.gameMode);
        Assert.Equal("Spring", old.season);
        SteamServer("1.9.3", "New Lake");
        // A server whose version is "1.9.3" is listed both as LAN and as online. The online entry
        // uses the default lobby port, and its time is the "-" from the tags.
        var both = FetchLobbies(2);
        Assert.Contains(both, h => h.name == "(LAN)New Lake");
        Assert.Contains(both, h => h.name == "New Lake" && h.ip == "127.0.0.5" && h.port == LobbyManager.DEFAULT_PORT && h.time == "-");
    }

    static void SendTicket(CSteamID to)
    {
        // The ticket goes into a 2048-byte buffer; only the size bytes Steam reports are sent,
        // reliably, over P2P.
        byte[] ticket = new byte[2048];
        uint size;
        SteamUser.GetAuthSessionTicket(ticket, ticket.Length, out size);
        SteamNetworking.SendP2PPacket(to, ticket, size, EP2PSend.k_EP2PSendReliable);
    }

    static ConnectionMessage ReadPass()
    {
        byte[] packet = new byte[2048];
        uint size;
        CSteamID from;
        // Reads at most one waiting packet and returns null when none is waiting. The whole buffer
        // is handed to FromBytes, not just size bytes.
        return SteamNetworking.ReadP2PPacket(packet, (uint)packet.Length, out size, out from) ? ConnectionMessage.FromBytes(packet) : null;
    }

    [Fact]
    public void SteamAuth_HostAnswersTicketWithPass_FullServerEndsSession()
    {
        var host = Host(17315);
        CSteamID server = SteamGameServer.GetSteamID();
        // The host's own connection already fills a limit of 1, so the first ticket gets no pass
        // within 30 frames.
        host.maxConnections = 1;
        SendTicket(server);
        GameRun.Frames(30);
        Assert.Null(ReadPass());
        // Had the full server kept the session, this second ticket would be a duplicate and get no answer.
        host.maxConnections = 4;
        SendTicket(server);
        ConnectionMessage pass = null;
        Pump(() => (pass = ReadPass()) != null);
        // With room again, the pass names the host's server Steam ID and the host's address and
        // port.
        Assert.Equal(ConnectionMessageType.MsgServerPassAuthentication, pass.msgType);
        Assert.Equal((ulong)server, pass.id);
        // The address travels as a uint; BitConverter gives its bytes in this machine's order, and
        // IPAddress turns them back into text.
        Assert.Equal("127.0.0.1", new IPAddress(BitConverter.GetBytes(pass.ip)).ToString());
        Assert.Equal(17315, pass.port);
    }

    [Fact]
    public void SteamAuth_ClientSendsTicket_ConnectsToAddressInPass()
    {
        var server = Server(17316);
        var manager = Boot();
        // The test acts as the Steam server the client authenticates with; the real game traffic
        // goes to the dedicated server started above.
        CSteamID host = SteamServer("1.9.3", "Auth Lake");
        Configure.Instance.IsOnline = true;
        ((SteamServerManager)LobbyManager.Instance).StartConnecting(new HostData { id = (ulong)host });
        byte[] ticket = new byte[2048];
        uint size = 0;
        CSteamID from = default(CSteamID);
        // Waits for the client's ticket to arrive on the game server side; size and from are set
        // by the read that succeeds.
        Pump(() => SteamGameServerNetworking.ReadP2PPacket(ticket, (uint)ticket.Length, out size, out from));
        // The ticket must start an auth session on the server without error.
        Assert.Equal(EBeginAuthSessionResult.k_EBeginAuthSessionResultOK, SteamGameServer.BeginAuthSession(ticket, (int)size, from));
        byte[] pass = ConnectionMessage.ToBytes(new ConnectionMessage(ConnectionMessageType.MsgServerPassAuthentication, (ulong)host,
            BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes(), 0), 17316, string.Empty));
        SteamGameServerNetworking.SendP2PPacket(from, pass, (uint)pass.Length, EP2PSend.k_EP2PSendReliable);
        Pump(() => OnlineLobby.InLobby);
        // The client follows the pass: it reaches the lobby, and the dedicated server logs the
        // join.
        server.WaitFor("Player joined the game");
    }

    /// <summary>
    /// Builds the smallest UserPlayer the animation sync needs: an Animator, plus a Drill and a
    /// Backbag that each get an Animator.
    /// </summary>
    static UserPlayer Fisher(string name)
    {
        var go = new GameObject(name);
        var player = go.AddComponent<UserPlayer>();
        player.playerName = name;
        player.myAnimator = go.AddComponent<Animator>();
        player.drill = new GameObject("Drill").AddComponent<Drill>();
        player.backbag = new GameObject("Backbag").AddComponent<Backbag>();
        foreach (Component part in new Component[] { player.drill, player.backbag })
            part.GetType().GetField("animator", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(part, part.gameObject.AddComponent<Animator>());
        return player;
    }

    [Fact]
    public void SyncPlayerAnimations_FishingBitIsReadAtTheServersIndex()
    {
        Host(17317);
        var level = new GameObject("FrozenLake").AddComponent<LevelScene>();
        Fisher("Bob");
        Fisher("Carl");
        // Two frames let the level find both players.
        GameRun.Frames(2);
        Player[] players = level.Players;
        // The server lists the two in the other order and only its first (this client's second) fishes.
        NetworkServer.SendToClient(0, MessageIDs.SYNC_PLAYER_ANIMATIONS, new SyncFishingStateMessage
        {
            playerNames = new[] { players[1].playerName, players[0].playerName },
            playerFishingFlag = 1
        });
        // A player counts as fishing when layer 0 of its animator is in the IdleSitting state.
        Func<Player, bool> sitting = p => ((UserPlayer)p).myAnimator.GetCurrentAnimatorStateInfo(0).IsName("IdleSitting");
        // Flag 1 sets only bit 0, which marks the first name in the server's list, here the
        // client's second player. That one sits within 5 s; the client's first player stays up.
        Pump(() => sitting(players[1]), 5);
        Assert.False(sitting(players[0]));
    }
}
