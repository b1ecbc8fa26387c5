/*
 * Runs the game's multiplayer session on top of Unity's NetworkManager: hosting and joining, a
 * password and version handshake, player bookkeeping, chat with slash commands, competition setup
 * and in-game sync. On connecting, a remote client sends a hashed password and its version. The
 * server answers each with 1 or 0 and records passing connections in authorizedConnections. Every
 * server handler except the password and version ones drops messages from connections IsAuthorized
 * rejects. Once both answers are positive the client calls JoinServer, which adds its player, asks
 * about the running competition and registers the start and sync handlers. Chat goes from
 * SendChatMessage to Server_ReceiveChat, which relays it or runs admin commands, and back through
 * Client_ReceiveChat for formatting.
 */
#region Using
using System;
using System.Collections;
using System.Collections.Generic;
using IceEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.UI;
#endregion

public class MyNetworkManager : NetworkManager
{
	#region Delegates
	public delegate void ChatEvent(ChatMessage msg);
	/// <summary>
	/// Static, so chat views can subscribe without a reference to the manager; Client_ReceiveChat
	/// reads and formats nothing while it has no subscribers.
	/// </summary>
	public static ChatEvent onChatReceive;

	public delegate void CompetitionEvent(CompetitionSetupMessage msg);
	/// <summary>
	/// Raised after OnClient_CompetitionSetupReceived has copied the new setup into host.
	/// </summary>
	public CompetitionEvent onCompetitionSetup;

	// Also used on client side LobbyMenu
	public delegate void LobbyPlayerReady(uint networkID, bool playerReady);
	/// <summary>
	/// Starts as an empty delegate so OnClient_LobbyStateChanged can invoke it without a null
	/// check; it carries one player's ready flag as relayed by the server.
	/// </summary>
	public event LobbyPlayerReady onLobbyStateChange = delegate {};
	#endregion

	/// <summary>
	/// Set from outside; chat uses its Name as sender and its isServer flag to tell the host apart
	/// from a remote client.
	/// </summary>
	public OnlinePlayerManager playerManager;
	public OnlineGameManager gameManager;

	/// <summary>
	/// Non-dedicated players known here; entries whose Unity objects were destroyed compare equal
	/// to null and are pruned by AddToPlayerList and RemoveFromPlayerList(ulong).
	/// </summary>
	private List<OnlinePlayerManager> playerList = new List<OnlinePlayerManager>();

	private Punchthrough punchthrough;

	/// <summary>
	/// Settings of the game being hosted or joined; the lobby manager's currentHost is set from it,
	/// and competition setup messages overwrite its map, mode and timing fields.
	/// </summary>
	public HostData host;
	/// <summary>
	/// Host settings carrying this machine's local IP and default port; its ToString form is what
	/// LAN discovery broadcasts.
	/// </summary>
	private HostData localHost;

	/// <summary>
	/// "-" marks that no address is known yet, which makes IP retry the punchthrough lookup.
	/// </summary>
	private string ip;

	/// <summary>
	/// Plain text typed by the user; only its ToHash form is sent.
	/// </summary>
	public string clientPassword;
	/// <summary>
	/// Connection JoinServer adds the player on: the connect message's connection on a remote
	/// client, client.connection on the host.
	/// </summary>
	private NetworkConnection myConnection;
	/// <summary>
	/// Both must be true before a remote client calls JoinServer; the two result messages may
	/// arrive in either order, so each handler checks both.
	/// </summary>
	private bool passwordConfirmed;
	private bool versionConfirmed;

	// Server side: connections that have given the correct host password
	private HashSet<NetworkConnection> authorizedConnections = new HashSet<NetworkConnection>();

	/// <summary>
	/// Exists only while a server runs: created in OnStartServer and cleared in OnStopServer, so
	/// Update drives weather only on the server.
	/// </summary>
	private WeatherController weatherController;

	public delegate void OnlinePlayerEvent(OnlinePlayerManager player);
	public event OnlinePlayerEvent onPlayerJoined;
	public event OnlinePlayerEvent onPlayerLeft;

	/// <summary>
	/// Added in Awake, so it is non-null afterwards; CreateHost starts it as server, and
	/// CreateClient, OnStopServer and OnStopClient stop it.
	/// </summary>
	public NetworkDiscovery discovery { get; private set; }

	public override void OnClientConnect (NetworkConnection conn)
	{
		Debug.Log ("OnClientConnect "+conn);
		base.OnClientConnect (conn);
	}

	/// <summary>
	/// Adds a NetworkMatch component on the first read and stores it in the base matchMaker field,
	/// so later reads return that same component.
	/// </summary>
	public NetworkMatch MatchMaker {
		get {
			if (matchMaker == null) {
				Debug.Log ("ADDING NETWORKMATCH TO NETWORKMANAGER");
				matchMaker = gameObject.AddComponent<NetworkMatch> ();
			}
			return matchMaker;
		}
	}

	/// <summary>
	/// Retries the punchthrough lookup on every read while no address is cached, so a caller that
	/// sees "-" may get the real address later; without a punchthrough object it caches "-".
	/// </summary>
	public string IP {
		get {
			if(string.IsNullOrEmpty(ip) || ip == "-") {
				// Try to get local IP address first
				if(punchthrough != null) {
					ip = punchthrough.IP;
				} else {
					ip = "-";
				}
			}

			return ip;
		}
		private set {
			ip = value;
		}
	}

	private void Awake () 
	{
		discovery = gameObject.AddComponent<NullNetworkDiscovery> ();
	}

	private void Start ()
	{
		// Moves this manager under ScreenManager's transform; GoToMainMenu and OnGameStarting
		// parent other objects there as well.
		transform.parent = ScreenManager.Instance.transform;

		// After every competition the local player is marked not ready, so the lobby needs a fresh
		// ready-up before the next one.
		LevelScene.OnCompetitionEnd += delegate {
			playerManager.SetLobbyReady (false);
		};

		// If the address is not known yet it arrives later through onIPFound and is stored through
		// the IP setter; otherwise it is copied at once.
		if(punchthrough == null) {
			punchthrough = new Punchthrough();

			if(string.IsNullOrEmpty(punchthrough.IP)) {
				punchthrough.onIPFound += delegate(string ip) {
					IP = ip;
				};
			} else {
				IP = punchthrough.IP;
			}
		}
	}

	/// <summary>
	/// Handler for MsgType.Connect, registered in OnStartClient. Offline, the player is added at
	/// once. Online, the host joins directly, since IsAuthorized always passes its local
	/// connection. A remote client instead starts the password and version handshake and keeps the
	/// connection for JoinServer.
	/// </summary>
	private void OnConnected(NetworkMessage netMsg) {
		Debug.Log("ON CONNECTED, IS ONLINE:"+Configure.Instance.IsOnline);

		if(Configure.Instance.IsOnline) {
			if(NetworkServer.active) {
				// This is server
				JoinServer();
				return;
			} else {
				// Reset so results left over from an earlier connection cannot let JoinServer run
				// before both new replies arrive.
				passwordConfirmed = versionConfirmed = false;
				client.RegisterHandler(MessageIDs.SERVER_SEND_PW_RESULT, Client_ConfirmPassword);
				client.RegisterHandler(MessageIDs.SERVER_SEND_VERSION_RESULT, Client_ConfirmVersion);
				// Only the hash goes out; Server_ConfirmPassword compares it with the hash of
				// host.password.
				client.Send(MessageIDs.CLIENT_SEND_PASSWORD, new StringMessage(clientPassword.ToHash()));
				client.Send(MessageIDs.CLIENT_SEND_VERSION, new StringMessage(Game.version));
				myConnection = netMsg.conn;
			}
		} else {
			ClientScene.AddPlayer(client.connection, 0);
		}
	}

	/// <summary>
	/// Reads the server's 1 or 0. A rejection with no password entered yet opens a password prompt
	/// and sends the new hash, leaving the connecting popup open. The next reply comes back here
	/// with clientPassword set, so a second rejection shows the wrong-password popup instead of
	/// prompting again.
	/// </summary>
	private void Client_ConfirmPassword(NetworkMessage netMsg) {
		var intMessage = netMsg.ReadMessage<IntegerMessage>();
		bool result = intMessage.value == 1;

		if(string.IsNullOrEmpty(clientPassword) && !result) {
			var popup = (PopupInput)ScreenManager.Instance.PushPopup("PopupInput", "#POPUP_TITLE_GIVE_PASSWORD", "#POPUP_GIVE_PASSWORD", string.Empty);
			popup.input.contentType = InputField.ContentType.Password; 
			popup.OnClose += delegate(bool ok) {
				if(ok) {
					clientPassword = popup.input.text;
					client.RegisterHandler(MessageIDs.SERVER_SEND_PW_RESULT, Client_ConfirmPassword);
					client.Send(MessageIDs.CLIENT_SEND_PASSWORD, new StringMessage(clientPassword.ToHash()));
					myConnection = netMsg.conn;
				}
			};
			return;
		}

		if(LobbyManager.Instance.connectingPopup) LobbyManager.Instance.connectingPopup.ClosePopup(result == false);

		// A null myConnection counts as a rejection, since JoinServer would have no connection to
		// add the player on.
		if(myConnection == null || result == false) {
			passwordConfirmed = false;
			ScreenManager.Instance.PushPopup("PopupOk", string.Empty, "#CONNECTION_ERROR_WRONG_PASSWORD", string.Empty);
		} else {
			passwordConfirmed = true;

			if(passwordConfirmed && versionConfirmed) {
				JoinServer();
			}
		}
	}

	/// <summary>
	/// Version half of the handshake; a mismatch shows a popup and leaves versionConfirmed false,
	/// so this connection never reaches JoinServer.
	/// </summary>
	private void Client_ConfirmVersion(NetworkMessage netMsg) {
		var intMessage = netMsg.ReadMessage<IntegerMessage>();
		versionConfirmed = intMessage.value == 1;

		if(!versionConfirmed) {
			ScreenManager.Instance.PushPopup("PopupOk", "#POPUP_TITLE_DIFFERENT_VERSION", "#POPUP_DIFFERENT_SERVER_VERSION", string.Empty);
		} else {
			if(passwordConfirmed && versionConfirmed) {
				JoinServer();
			}
		}
	}
	
	/// <summary>
	/// Final join step, reached from OnConnected on the host and from the handshake on remote
	/// clients. The start, animation and fish sync handlers are registered only at its end, so a
	/// client handles them only after joining.
	/// </summary>
	private void JoinServer() {
		if(NetworkServer.active) {
			myConnection = client.connection;
		}

		ClientScene.AddPlayer(myConnection, 0);

		// Offline play stops here: no lobby scene, no competition requests and no start or sync
		// handlers.
		if(Configure.Instance.IsOnline == false) return;

		if(NetworkServer.active) {
			ScreenManager.Instance.PushScene("OnlineLobby", false, false);
		} else {
			// Another player is joining, tell him that game is already ongoing
			LobbyManager.Instance.SetRichPresence("connect", "+connect "+host.ip+":"+host.port);
			// One empty IntegerMessage serves both requests; neither server handler reads a
			// message body.
			IntegerMessage msg = new IntegerMessage();
			NetworkManager.singleton.client.Send(MessageIDs.CLIENT_SCENE_READY, msg);
			NetworkManager.singleton.client.Send(MessageIDs.CLIENT_REQUEST_COMPETITION, msg);
		}

		client.RegisterHandler(MessageIDs.START_COMPETITION, OnGameStarting);
		client.RegisterHandler(MessageIDs.SYNC_PLAYER_ANIMATIONS, Client_SyncPlayerAnimations);
		client.RegisterHandler(MessageIDs.SYNC_CAUGHT_FISHES, Client_SyncCaughtFishes);
	}

	/// <summary>
	/// Clears rich presence before stopping the client so the join string set in JoinServer is no
	/// longer shown.
	/// </summary>
	private void OnApplicationQuit()
	{
		if (LobbyManager.Instance) {
			LobbyManager.Instance.ClearRichPresence ();
		}

		StopClient ();
	}

	/// <summary>
	/// Prunes destroyed entries and ignores players already listed or dedicated. Otherwise it adds
	/// the player and passes the new count to onPlayerJoined, the discovery broadcast and the lobby
	/// manager. On a dedicated server or the host, LobbyManager.Instance is cast to
	/// SteamServerManager and told of the join, so it must be of that type there.
	/// </summary>
	public void AddToPlayerList(OnlinePlayerManager player) {
		// Walks backwards so RemoveAt does not shift entries that are still unchecked.
		for(int i=playerList.Count-1;i>=0;i--) {
			if(playerList[i] == null) {
				playerList.RemoveAt(i);
			}
		}

		if(playerList.Contains(player)) return;

		if(player.dedicated) return;

		playerList.Add(player);

		if(onPlayerJoined != null) onPlayerJoined(player);

		RefreshBroadcast();

		if(LobbyManager.Instance) LobbyManager.Instance.currentHost.players = playerList.Count;

		if(Configure.Instance.Dedicated || (playerManager && playerManager.isServer)) {
			SteamServerManager sm = (SteamServerManager)LobbyManager.Instance;
			sm.PlayerJoined(player);
		}
	}

	/// <summary>
	/// Finds the listed player with this myID, other than the local player. It disposes that
	/// player's connection and removes it through the other overload. Does nothing offline.
	/// </summary>
	public void RemoveFromPlayerList(ulong steamID) {
		if(Configure.Instance.IsOnline == false) return;

		for(int i=0;i<playerList.Count;i++) {
			if(playerList[i] == null) {
				// Decrementing i after RemoveAt makes the loop recheck the entry that moved into
				// slot i.
				playerList.RemoveAt(i--);
			} else if(playerList[i].myID == steamID && playerList[i] != playerManager) {
				playerList[i].connectionToClient.Dispose();
				RemoveFromPlayerList(playerList[i]);
				// Stops at the first match because the list has just been modified.
				break;
			}
		}
	}

	/// <summary>
	/// Does nothing for players not in the list, so removing the same player twice raises
	/// onPlayerLeft only once.
	/// </summary>
	public void RemoveFromPlayerList(OnlinePlayerManager player) {
		if(!playerList.Contains(player)) return;

		playerList.Remove(player);

		if(onPlayerLeft != null) onPlayerLeft(player);

		// The leaving player's name travels in message, not sender; Client_ReceiveChat appends the
		// translated #LEFT_GAME text to it.
		SendChatMessage(player.Name, ChatMessageType.Info_PlayerLeft);

		RefreshBroadcast();

		LobbyManager.Instance.currentHost.players = playerList.Count;

		if(playerManager && playerManager.isServer) {
			SteamServerManager sm = (SteamServerManager)LobbyManager.Instance;
			sm.PlayerLeft(player);
		}
	}
	
	/// <summary>
	/// Acts only on an online server. It writes the current player count and map into the discovery
	/// broadcast and into host, then hands host to the lobby manager and refreshes its game tags.
	/// </summary>
	public void RefreshBroadcast() {
		if(!NetworkServer.active || Configure.Instance.IsOnline == false) return;
		
		localHost.players = playerList.Count;
		localHost.map = Game.CurrentCompetition.mapInfo.mapId;
		discovery.ChangeBroadcastMessage(localHost.ToString());
		
		host.players = playerList.Count;
		LobbyManager.Instance.currentHost = host;

		LobbyManager.Instance.RefreshGameTags();
	}

	/// <summary>
	/// Takes new settings as host and localHost, gives localHost this machine's local IP and
	/// default port for discovery, then runs the parameterless refresh.
	/// </summary>
	public void RefreshBroadcast(HostData hostData) {
		host = hostData;
		host.players = playerList.Count;
		host.maxPlayers = hostData.maxPlayers;

		localHost = hostData;
		localHost.ip = LobbyManager.LocalIPAddress();
		localHost.port = LobbyManager.DEFAULT_PORT;

		RefreshBroadcast();
	}

	/// <summary>
	/// Registers the handlers every client needs from the start, including the host's own client;
	/// registering MsgType.Connect routes connection through OnConnected and its handshake.
	/// </summary>
	public override void OnStartClient(NetworkClient client)
	{
		Debug.Log ("MyNetworkManager.OnStartClient()");
		base.OnStartClient (client);
		client.RegisterHandler (MessageIDs.SERVER_SEND_COMP_SETUP, OnClient_CompetitionSetupReceived);
		client.RegisterHandler (MessageIDs.SERVER_BROADCAST_CHAT, Client_ReceiveChat);
		client.RegisterHandler (MessageIDs.SERVER_COMP_NOT_STARTED, OnClient_CompetitionNotStarted);
		client.RegisterHandler (MessageIDs.SERVER_BROADCAST_LOBBY_STATE, OnClient_LobbyStateChanged);
		client.RegisterHandler (MsgType.Connect, OnConnected);
	}

	/// <summary>
	/// Server reply to CLIENT_SCENE_READY when no competition runs: adds the player if none exists
	/// yet and opens the lobby unless it is already showing.
	/// </summary>
	private void OnClient_CompetitionNotStarted(NetworkMessage netMsg) {
		Debug.Log ("OnClient_CompetitionNotStarted()");
		if(playerManager == null) {
			ClientScene.AddPlayer(client.connection, 0);
		}
		if(OnlineLobby.InLobby == false) {
			ScreenManager.Instance.PushScene("OnlineLobby", false,  false);
		}
	}

	private void OnClient_LobbyStateChanged(NetworkMessage netMsg) {
		Debug.Log ("OnClient_LobbyStateChanged["+netMsg+"]");
		LobbyReadyMessage lrm = netMsg.ReadMessage<LobbyReadyMessage> ();
		onLobbyStateChange (lrm.playerNetID, lrm.ready);
	}

	/// <summary>
	/// Answers CLIENT_SCENE_READY. With a level running, the client is marked not ready and sent
	/// START_COMPETITION with hasStarted set, so it joins mid-competition. Otherwise it is told to
	/// wait in the lobby.
	/// </summary>
	private void OnServer_CheckCompetitionStarted(NetworkMessage netMsg) {
		if(!IsAuthorized(netMsg.conn)) return;
		// Check if level has already been started & Game State is Game
		if (LevelScene.HasStarted) {
			CompetitionSetupMessage cs = new CompetitionSetupMessage () {
				level = Game.CurrentCompetition.mapInfo.mapId,
				timeOfDay = Game.CurrentCompetition.timeOfDay,
				competitionType = Game.CurrentCompetition.competitionType,
				season = Game.CurrentCompetition.season,
				competitionTime = Game.CurrentCompetition.competitionTime,
				hasStarted = true,
				maxPlayers = host.maxPlayers,
				fishFights = Configure.Instance.FishFights
			};
			NetworkServer.SetClientNotReady(netMsg.conn);
			NetworkServer.SendToClient (netMsg.conn.connectionId, MessageIDs.START_COMPETITION, cs);
		} else {
			EmptyMessage e = new EmptyMessage ();
			NetworkServer.SendToClient (netMsg.conn.connectionId, MessageIDs.SERVER_COMP_NOT_STARTED, e);
		}
	}

	/// <summary>
	/// Client-side entry for chat. /help and /h are answered locally and never sent. Chat text
	/// starting with / becomes a Command and, on the host or a dedicated server, is also run
	/// locally through ProcessAdminCommand. Everything else goes to the server as
	/// CLIENT_BROADCAST_CHAT with the local player's name as sender.
	/// </summary>
	public void SendChatMessage(string msg, ChatMessageType type=ChatMessageType.Chat) {
		string[] param = msg.Split (' ');
		if (param.Length > 0 && type == ChatMessageType.Chat) {
			// Help
			if (param[0].ToUpper() == "/HELP" || param[0].ToUpper() == "/H") {
				string helpMessage = "______Help______\n/help, /h - Help\n/players - Show players\n/kick [name | id] - Kick player using name or id received from /players\n/nextmap End current competition\n______When playing on dedicated server______\n/admin [password] - Get admin rights\n/setnextmap [map] [game mode] [season] [time of day] [competition time]\n/start - Immediately start next competition";
				onChatReceive (new ChatMessage () {
					message = helpMessage,
					sender = string.Empty,
					type = ChatMessageType.Announcement
				});
				return;
			} 

			// Hash the password before sending
			else if (param[0].ToUpper() == "/ADMIN" && param.Length > 1) {
				// Hashes in place: "/admin secret" becomes "/admin" plus the hash of "secret", and
				// param[1] now holds that hash too, matching what CheckAdminPassword compares.
				param[1] = param[1].ToHash();
				msg = string.Join(" ", param);
			}
		}

		// Only Chat-typed messages are promoted to Command; info and announcement types starting
		// with / are sent unchanged.
		if(type == ChatMessageType.Chat && msg.StartsWith ("/")) {
			type = ChatMessageType.Command;
			if (Configure.Instance.Dedicated || playerManager.isServer) {
				ProcessAdminCommand(param, client.connection);
			}
		}
		ChatMessage chatMessage = new ChatMessage ();
		chatMessage.message = msg;
		chatMessage.type = type;
		// Set sender name for normal chat messages
		if(playerManager != null) {
			chatMessage.sender = playerManager.Name;
		}
		if (client != null) {
			client.Send (MessageIDs.CLIENT_BROADCAST_CHAT, chatMessage);
		}
	}

	/// <summary>
	/// p[0] is the command word and each later word is a target: a connection id if it parses as an
	/// integer, else a player name. Matching players are disconnected unless they are admins.
	/// Example: "/kick 3 Bob 3" checks 3 and Bob, skips the second 3, and disconnects the non-admin
	/// whose connection id is 3.
	/// </summary>
	private void KickPlayer(params string[] p) {
		if(p == null || p.Length <= 1) return;
		for(int i=1;i<p.Length;i++) {
			string kickName = p[i];
			int kickID = -1;

			bool isID = Int32.TryParse(p[i], out kickID);

			// Self-kick guard: skips this instance's own client connection id and own player name.
			if(isID && kickID == client.connection.connectionId) continue;
			if(!isID && kickName == playerManager.Name) continue;

			//Avoid duplicates
			bool isDuplicate = false;
			// Scans every earlier word including p[0], so a target equal to the command word is
			// skipped too.
			for(int j=i;j>=0;j--) {
				if(j == i) continue;
				if(kickName == p[j]) {
					isDuplicate = true;
					break;
				}
			}
			if(isDuplicate) continue;

			// Every match is disconnected, so a name shared by two players kicks both.
			for(int j=0;j<playerList.Count;j++) {
				bool matches = false;
				if(isID) {
					matches = kickID == playerList[j].connectionToClient.connectionId;
				} else {
					matches = kickName == playerList[j].Name;
				}

				if(matches == true) {
					if(playerList[j].IsAdmin) {
						Debug.LogWarning("Cannot kick admin");
					} else {
						playerList[j].connectionToClient.Disconnect();
					}
				}
			}
		}
		
	}

	/// <summary>
	/// Handles only /KICK, passing the whole split command so KickPlayer can skip the command word;
	/// other commands are ignored.
	/// </summary>
	public void SendChatCommand(string command) {
		string[] param = command.Split (' ');
		if(param.Length == 0) return;
		param[0] = param[0].Trim();

		switch(param[0].ToUpper()) {
		case "/KICK":
			KickPlayer(param);
			break;
		}
	}

	/// <summary>
	/// A zero or negative delay sends at once; otherwise a coroutine sends later, and it stops if
	/// this GameObject is deactivated or destroyed.
	/// </summary>
	public void SendChatMessage(string msg, ChatMessageType type, float delay) {
		if(delay <= 0) {
			SendChatMessage(msg, type);
		} else {
			StartCoroutine(DelayedChatMessage(msg, type, delay));
		}
	}

	/// <summary>
	/// Counts down by each frame's deltaTime; with delay 0.05 at 0.02 s per frame it holds 0.03,
	/// then 0.01, then -0.01, so the message goes out two frames after the call.
	/// </summary>
	private IEnumerator DelayedChatMessage(string msg, ChatMessageType type, float delay) {
		while(delay > 0) {
			delay -= Time.deltaTime;
			yield return null;
		}

		SendChatMessage(msg, type);
	}

	//Client confirmation that new competition has begun, or that cancelled competition goes on
	private void OnClient_CompetitionSetupReceived(NetworkMessage netMsg) {
		// After the null check it copies the setup into host, sets the local player's fishFights
		// flag and raises onCompetitionSetup; season and time of day are stored as enum names
		// here.
		CompetitionSetupMessage csm = netMsg.ReadMessage<CompetitionSetupMessage> ();
		Debug.Log ("OnClient_CompetitionSetupReceived["+csm+"]");
		// If competition was cancelled, next game setup is sent. Display in lobby.
		if (csm == null)
			return;
			
		host.map = csm.level;
		host.gameMode = (int)csm.competitionType;
		host.time = csm.competitionTime.ToString ();
		host.season = csm.season.ToString ();
		host.dayTime = csm.timeOfDay.ToString();
		host.maxPlayers = csm.maxPlayers;
		playerManager.NetworkfishFights = csm.fishFights;

		if(onCompetitionSetup != null) onCompetitionSetup(csm);
	}

	/// <summary>
	/// Formats each message by type before handing it to onChatReceive.
	/// </summary>
	private void Client_ReceiveChat(NetworkMessage netMsg) {
		if(onChatReceive == null) return;
		ChatMessage msg = netMsg.ReadMessage<ChatMessage> ();
		switch (msg.type) {
			case ChatMessageType.Chat: {
					onChatReceive (msg);
					break;
				}
			case ChatMessageType.Info_PlayerJoin: {
					// Join notices carry the name in sender, unlike leave notices.
					msg.message = msg.sender + " " + Translate.String ("#JOINED_GAME");
					onChatReceive (msg);
				break;
					}
			case ChatMessageType.Info_PlayerLeft: {
					msg.message = msg.message + " " + Translate.String ("#LEFT_GAME");
					onChatReceive (msg);
				break;
					}
			case ChatMessageType.GotFish: {
					// Parse fish id and weight here
					string[] split = msg.message.Split (':');
					msg.message = string.Format (
                                        "{0} {1} {2}({3}).", msg.sender,
                                                                               Translate.String ("#GOT_FISH"),
                                                                               FishStats.GetFishName ((Fishes)int.Parse (split [0])),
                                                                               Formatter.FishWeightRounded (float.Parse (split [1])));
					onChatReceive (msg);
				break;
					}
			case ChatMessageType.Announcement: {
					//No translation specified
					string[] split = msg.message.Split(';');
					msg.message = string.Empty;
					for(int i=0;i<split.Length;i++) {
						if(i > 0)  msg.message += " ";
						msg.message += Translate.String(split[i]);
					}
					onChatReceive (msg);
				break;
					}
			default: {
				onChatReceive (msg);
				break;
					}
		}
	}

	/// <summary>
	/// Server side of chat. Unauthorized senders are dropped, and so are GotFish notices while
	/// ShowNotifications is off. Commands run only for the sender's listed player: admins reach
	/// ProcessAdminCommand, others can only try /admin. Any other message goes unchanged to all
	/// clients.
	/// </summary>
	private void Server_ReceiveChat(NetworkMessage netMsg) {
		if(!IsAuthorized(netMsg.conn)) return;
		ChatMessage msg = netMsg.ReadMessage<ChatMessage> ();
		if(msg.type == ChatMessageType.GotFish && ShowNotifications == false) {
			// Player got fish notifications are turned off
			return;
		}
		
		if(msg.type == ChatMessageType.Command) {
			string[] param = msg.message.Trim().Split(' ');

			for(int i=0;i<playerList.Count;i++) {
				// A command from a connection with no listed player gets no reply.
				if(playerList[i].connectionToClient == netMsg.conn) {
					if(playerList[i].IsAdmin) {
						ProcessAdminCommand(param, netMsg.conn);
					} else {
						bool properPassword = false;
						// CheckAdminPassword returns false for anything but /admin with an
						// argument, so non-admins get no reply to other commands.
						if(CheckAdminPassword(out properPassword, param)) {
							// Play can get admin rights even when server is not dedicated, to enable host to be removed from the game
							// Get admin authority with pw
							string msgString = string.Empty;
							if(properPassword) {
								playerList[i].IsAdmin = true;
								msgString = "You have been given admin rights";
							} else {
								msgString = "#POPUP_WRONG_PASSWORD";
							}
							NetworkServer.SendToClient (netMsg.conn.connectionId, MessageIDs.SERVER_BROADCAST_CHAT, new ChatMessage() {
								message = msgString,
								type = ChatMessageType.Announcement
							});
						}
					}
					break;
				}
			}
		} else {
			// Chat message, Send ChatMessage to all
			NetworkServer.SendToAll (MessageIDs.SERVER_BROADCAST_CHAT, msg);
		}
	}

	/// <summary>
	/// Runs a command already split into words; param[0] always exists because Split returns at
	/// least one element. Unknown commands do nothing, and replies go only to the sender.
	/// </summary>
	private void ProcessAdminCommand(string[] param, NetworkConnection sender) {
		switch(param[0].ToUpper()) {
			case "/NEXTMAP": {
				ForceCompetitionEnd();
				break;
			}
			case "/START": {
				OnlineLobby.Instance.ForceStart();
				break;
			}
			case "/KICK": {
				KickPlayer(param);
				break;
			}
			// Each reply line is "connectionId: name", the id form that /kick accepts.
			case "/PLAYERS": {
				for(int i=0;i<playerList.Count;i++) {
					NetworkServer.SendToClient (sender.connectionId, MessageIDs.SERVER_BROADCAST_CHAT, new ChatMessage() {
						message = playerList[i].connectionToClient.connectionId + ": "+playerList[i].Name,
						type = ChatMessageType.Announcement
					});
				}
				break;
			}
			// Needs at least the map id and four settings after the command word, and the map id
			// must equal a mapId exactly. Each failed check overwrites value, so the sender sees
			// only the last problem found. The missing-map note survives only if all four settings
			// parse. "Too few parameters" replaces it when words are missing.
			case "/SETNEXTMAP": {
				bool parseFailed = true;
				string value = "usage: /setnextmap [levelname] [competitiontype] [season] [timeofday] [competitiontime]";
				string levelID = string.Empty;
				TimeOfDay timeOfDay = TimeOfDay.Evening;
				CompetitionType competitionType = CompetitionType.Free;
				Season season = Season.Autumn;
				int competitionTime = 1;

				// Check map name
				var maps = CompetitionSetup.Instance.GetMaps();
				for(int i=0;param.Length > 1 && i<maps.Length;i++) {
					if(maps[i].mapId == param[1]) {
						levelID = maps[i].mapId;
						parseFailed = false;
						break;
					}
				}

				if(parseFailed && param.Length > 1) {
					value += "\nFailed to find map:" + param[1];
				}

				if(param.Length < 6) {
					value = "Too few parameters";
					parseFailed = true;
				} else {
					
					if(Extensions.TryParseEnum<CompetitionType>(param[2], out competitionType) == false) {
						value = "Failed to parse competition type:" + param[2];
						parseFailed = true;
					}
					if(Extensions.TryParseEnum<Season>(param[3], out season) == false) {
						value = "Failed to parse season:" + param[3];
						parseFailed = true;
					}
					if(Extensions.TryParseEnum<TimeOfDay>(param[4], out timeOfDay) == false) {
						value = "Failed to parse time of day:" + param[4];
						parseFailed = true;
					}
					if(int.TryParse(param[5], out competitionTime) == false) {
						value = "Failed to parse competition time:" + param[5];
						parseFailed = true;
					} 
				}

				if(parseFailed) {
					NetworkServer.SendToClient (sender.connectionId, MessageIDs.SERVER_BROADCAST_CHAT, new ChatMessage() {
						message = value,
						type = ChatMessageType.Announcement
					});
				} else {
					Debug.LogWarning("Changing map settings");

					// A dedicated server queues the change through ServerConfig; a listen host
					// applies it now, broadcasting the setup, unreadying players and replacing
					// Game.CurrentCompetition.
					if (Configure.Instance.Dedicated) {
						var next = new ServerConfig.ServerMapConfig() {
							DayTime = timeOfDay,
							GameMode = competitionType,
							Level = levelID,
							Season = season,
							TimeLimit = competitionTime
						};
						ServerConfig.Instance.SetNextMap (next, sender);
					} else {
                        ChangeCompetitionSettings(levelID, (int)timeOfDay, (int)competitionType, (int)season, competitionTime, host.maxPlayers, host.password);
						Configure.Instance.ActiveLevel = levelID;
						Game.CurrentCompetition = new Competition(levelID, timeOfDay, competitionType, season, competitionTime, false);
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// When false, Server_ReceiveChat drops GotFish notices instead of relaying them; as an
	/// auto-property it starts false.
	/// </summary>
	public bool ShowNotifications { get; set; }

	/// <summary>
	/// Returns true only for /admin followed by at least one word; correctPassword then tells
	/// whether that word equals the hash of the server's admin password. The client hashed it in
	/// SendChatMessage, so both sides compare hashes.
	/// </summary>
	private bool CheckAdminPassword(out bool correctPassword, string[] param) {
		correctPassword = true;
		if (param.Length <= 1) {
			return false;
		}
		if (param[0].ToUpper() == "/ADMIN") {
			correctPassword = param[1] == ServerConfig.Instance.AdminPassword.ToHash ();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// On the server it also seeds the game manager's weather from the controller made in
	/// OnStartServer, so it must follow server start.
	/// </summary>
	public void AddGameManager(OnlineGameManager gameManager) {
		this.gameManager = gameManager;
		if(NetworkServer.active) {
			weatherController.InitializeManagerWeather(gameManager);
		}
	}

	// Calls onServerAddPlayer with empty netMessageReader
	public override void OnServerAddPlayer (NetworkConnection conn, short playerControllerId)
	{
		OnServerAddPlayer(conn, playerControllerId, null);
	}

	/// Called on Server after Client calls ClientScene.AddPlayer.
	// We check if extraMessageReader is null, if it is, this is called by MainMenu or LevelScene and player object has already been initialized and player is returning to game!
	public override void OnServerAddPlayer (NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
	{
		Debug.Log("OnServerAddPlayer:"+conn);
		// An unauthorized connection gets no player object.
		if(!IsAuthorized(conn)) return;
		if(extraMessageReader == null) {
			// Player returning to lobby
			var player = Instantiate(playerPrefab);
			DontDestroyOnLoad(player);
			player.transform.parent = transform;
			NetworkServer.AddPlayerForConnection (conn, player, playerControllerId);
		} else {
			// The extra message picks the character: the skin's isMale flag selects one of two
			// prefab paths, the skin supplies mesh and material, and colorHex tints it.
			var msg = extraMessageReader.ReadMessage<PlayerPrefabMessage>();

			var cs = CharacterSetup.Instance.GetSkin(msg.playerPrefab);
			string objName = "Prefabs/Characters/OnlinePlayer";
			objName += cs.isMale ? "1" : "4";
			GameObject player = Instantiate(Resources.Load(objName), msg.startPos, Quaternion.identity) as GameObject;
            var sr = player.GetComponentInChildren<SkinnedMeshRenderer>();
            sr.sharedMesh = cs.mesh;
            sr.sharedMaterial = cs.material;
            // Reading sr.material makes Unity clone the shared material for this renderer, so the
            // tint changes only this player.
            sr.material.SetColor("_Color", Extensions.HexToColor(msg.colorHex));

			UserPlayer pl = player.GetComponent<UserPlayer>();

			pl.NetworkplayerName = msg.name;
			pl.NetworkcolorHex = msg.colorHex;
			pl.NetworkhatID = msg.hatID;
			pl.NetworkcharacterIndex = msg.playerPrefab;
			
			player.transform.parent = transform;
			NetworkServer.AddPlayerForConnection (conn, player, playerControllerId);
		}
	}


    /// <summary>
    /// Advances weather once per frame only where weatherController exists, during a started
    /// competition, with a game manager present.
    /// </summary>
    void Update()
    {
        if (weatherController != null && Game.CurrentCompetition.hasStarted && OnlineGameManager.Instance != null)
        {
            weatherController.Update();
        }
    }
    /// <summary>
    /// Registers every server handler, including the unguarded password and version checks through
    /// which a client becomes authorized, then creates weather for the current season.
    /// </summary>
    public override void OnStartServer ()
	{
		base.OnStartServer ();
		NetworkServer.RegisterHandler (MessageIDs.CLIENT_SCENE_READY, OnServer_CheckCompetitionStarted);
		NetworkServer.RegisterHandler (MessageIDs.CLIENT_BROADCAST_CHAT, Server_ReceiveChat);
		NetworkServer.RegisterHandler (MessageIDs.CLIENT_SYNC, Server_SyncClient);
		NetworkServer.RegisterHandler (MessageIDs.CLIENT_REQUEST_ITEM, Server_EquipItem);
		NetworkServer.RegisterHandler (MessageIDs.CLIENT_REQUEST_COMPETITION, Server_RequestCompetition);
		NetworkServer.RegisterHandler (MessageIDs.CLIENT_SEND_LOBBY_STATE, Server_LobbyStateChanged);

		NetworkServer.RegisterHandler (MessageIDs.CLIENT_SEND_PASSWORD, Server_ConfirmPassword);
		NetworkServer.RegisterHandler (MessageIDs.CLIENT_SEND_VERSION, Server_ConfirmVersion);

		weatherController = new WeatherController();
		
		weatherController.InitializeCompetition(Game.CurrentCompetition.season);
	}

	/// <summary>
	/// With no host password every connection passes and the message body is not read. Otherwise
	/// the client's hash must equal the hash of host.password. Entries for closed connections are
	/// pruned first. A pass adds the connection, a failure removes any earlier authorization, and
	/// the client gets 1 or 0.
	/// </summary>
	private void Server_ConfirmPassword(NetworkMessage netMsg) {
		int value = 1;
		if(string.IsNullOrEmpty(host.password) == false) {
			var response = netMsg.ReadMessage<StringMessage>();
			value = (host.password.ToHash() == response.value) ? 1 : 0;
		}
		authorizedConnections.RemoveWhere(c => !NetworkServer.connections.Contains(c));
		if(value == 1) {
			authorizedConnections.Add(netMsg.conn);
		} else {
			authorizedConnections.Remove(netMsg.conn);
		}
		NetworkServer.SendToClient(netMsg.conn.connectionId, MessageIDs.SERVER_SEND_PW_RESULT, new IntegerMessage(value));
	}

	private bool IsAuthorized(NetworkConnection conn) {
		// Local host connection and servers without password need no password confirmation
		if(conn == null) return false;
		if(conn.hostId == -1 || string.IsNullOrEmpty(host.password)) return true;
		return authorizedConnections.Contains(conn);
	}

	/// <summary>
	/// Versions must match exactly as strings; the server only replies and keeps no record, so
	/// IsAuthorized depends on the password step alone.
	/// </summary>
	private void Server_ConfirmVersion(NetworkMessage netMsg) {
		int value = 1;
		var response = netMsg.ReadMessage<StringMessage>();
		value = (response.value == Game.version) ? 1 : 0;
		NetworkServer.SendToClient(netMsg.conn.connectionId, MessageIDs.SERVER_SEND_VERSION_RESULT, new IntegerMessage(value));
	}

	public override void OnServerRemovePlayer (NetworkConnection conn, PlayerController player)
	{
		Debug.Log ("OnServerRemovePlayer "+conn+" | "+player);
		base.OnServerRemovePlayer (conn, player);
	}

	public override void OnServerConnect(NetworkConnection conn) {
		Debug.Log("OnServerConnect:"+conn);
		base.OnServerConnect (conn);
	}

	private void Server_Connect(NetworkMessage netmsg) {
		Debug.Log ("Server_Connect");
	}

	/// <summary>
	/// Stops discovery, then drops all authorizations and the weather controller so a later
	/// OnStartServer starts fresh.
	/// </summary>
	public override void OnStopServer ()
	{
		if(discovery != null) discovery.Stop();

		base.OnStopServer ();

		authorizedConnections.Clear();
		weatherController = null;
	}

	/// <summary>
	/// Raised from both OnStopClient and OnClientDisconnect, so one lost connection can raise it
	/// more than once.
	/// </summary>
	public static UnityAction onStopClient;
	public override void OnStopClient ()
	{
		if(LobbyManager.Instance) {
			LobbyManager.Instance.ClearRichPresence ();
		}
		if(onStopClient != null) {
			onStopClient();
		}
		if(discovery != null) discovery.Stop();
		base.OnStopClient();
	}

	public override void OnStopHost ()
	{
		if(LobbyManager.Instance) {
			LobbyManager.Instance.ClearRichPresence ();
		}
		base.OnStopHost();
	}

	/// <summary>
	/// Stamps the game version and marks free mode's time as "-". It builds localHost with this
	/// machine's IP and default port. Online, it creates the lobby and restarts discovery to
	/// broadcast localHost. StartHost then brings up the server and the local client on the default
	/// port, with maxConnections from the player limit.
	/// </summary>
	public void CreateHost(HostData hostData) {
		hostData.version = Game.version_int;
		if(hostData.gameMode == (int)CompetitionType.Free) {
			hostData.time = "-";
		}
		localHost = hostData;
		localHost.ip = LobbyManager.LocalIPAddress();
		localHost.port = LobbyManager.DEFAULT_PORT;

		if(Configure.Instance.IsOnline) {
			LobbyManager.Instance.CreateLobby(hostData);
			networkAddress = LobbyManager.LocalIPAddress();
			networkPort = LobbyManager.DEFAULT_PORT;
			// Stops any earlier discovery session before broadcasting begins.
			discovery.Stop();
			discovery.StartAsServer(localHost.ToString());
		}
		networkPort = LobbyManager.DEFAULT_PORT;
		host = hostData;
		maxConnections = host.maxPlayers;
		StartHost ();
	}

	/// <summary>
	/// Does nothing once the lobby manager has cancelled the join. Otherwise it stores the target
	/// in host, which JoinServer later uses for rich presence. The connection itself is left to
	/// LobbyManager.JoinLobby.
	/// </summary>
	public void CreateClient(HostData hostData) {
		if(LobbyManager.Instance.cancelJoin == true) return;

		host = hostData;
		Debug.Log ("Create Client, host["+hostData+"]");
		discovery.Stop ();
		LobbyManager.Instance.JoinLobby (hostData);
	}

	/// <summary>
	/// Client handler for START_COMPETITION, sent for instance by OnServer_CheckCompetitionStarted
	/// on a mid-game join. Stray UserPlayer objects are moved under ScreenManager first. Then the
	/// message's competition becomes Game.CurrentCompetition, HasStarted is copied, loading is
	/// shown, a missing player is added and the map scene is loaded.
	/// </summary>
	public void OnGameStarting(NetworkMessage netMsg) {
		var bugFix = FindObjectsOfType<UserPlayer> ();
		foreach (var u in bugFix) {
			Debug.Log (
				"FOUND USERPLAYER BEFORE INITIALIZING LEVEL! " + u.playerName + " parent: " + u.transform.parent);
			u.transform.parent = ScreenManager.Instance.transform;
		}

		CompetitionSetupMessage msg = netMsg.ReadMessage<CompetitionSetupMessage>();

		if(playerManager != null) playerManager.NetworkfishFights = msg.fishFights;

		Configure.Instance.ActiveLevel = msg.level;
		Game.CurrentCompetition = new Competition(msg.level, msg.timeOfDay, msg.competitionType, msg.season, msg.competitionTime, false);
		LevelScene.HasStarted = msg.hasStarted;
		LoadingScene.Load ();
		
		if(playerManager == null) {
			ClientScene.AddPlayer(client.connection, 0);
		}

		// Tells the next OnClientSceneChanged to load the competition's map again.
		loadLevel = true;
		ScreenManager.Instance.ReplaceScene(msg.level);
	}

	private bool loadLevel;
	/// <summary>
	/// Does not call the base implementation; when loadLevel is set it loads the current
	/// competition's map, and the flag is cleared either way.
	/// </summary>
	public override void OnClientSceneChanged(NetworkConnection conn)
	{
		if (loadLevel) {
			ScreenManager.Instance.ReplaceScene (Game.CurrentCompetition.mapInfo.mapId);
		}
		loadLevel = false;
	}
    // Called from ServerConfig on dedicated server when large map changes are needed.
    public override void ServerChangeScene(string newSceneName)
    {
        // Only records the scene name; the base scene loading is not run, so the callers handle
        // scene changes.
        networkSceneName = newSceneName;
    }

	/// <summary>
	/// Answers CLIENT_SYNC with two messages to the requester only, on the sync channel. Caught
	/// fish go as three parallel arrays, where index k holds one fish's type, size and owner name.
	/// Fishing state goes as all player names plus a bitmask where bit i marks player i drilling or
	/// fishing. Players A, B, C with only B fishing give names [A,B,C] and flag 2.
	/// </summary>
	private void Server_SyncClient(NetworkMessage netMsg) {
		if(!IsAuthorized(netMsg.conn)) return;
		List<int> types = new List<int> ();
		List<float> sizes = new List<float> ();
		Player[] players = Configure.Instance.CurrentLevel.Players;
		List<string> caughtPlayerNames = new List<string> ();
		List<string> playerNames = new List<string> ();
		int fishingFlags = 0;
		// Compose names and types arrays
		for(int i=0;i<players.Length;i++) {
			CaughtFish[] fishes = players[i].CaughtFishes;
			for(int j=0;j<fishes.Length;j++) {
				types.Add((int)fishes[j].Type);
				sizes.Add(fishes[j].Size);
				caughtPlayerNames.Add(players[i].playerName);
			}
			playerNames.Add (players [i].playerName);

			// Set fishing state sync variables
			if(players[i].CurrentState == Player.PlayerState.Drilling || players[i].CurrentState == Player.PlayerState.Fishing) {
				fishingFlags |= 1 << i;
			}
		}
		
		SyncCaughtFishesMessage fm = new SyncCaughtFishesMessage ();
		fm.types = types.ToArray ();
		fm.sizes = sizes.ToArray ();
		fm.playerNames = caughtPlayerNames.ToArray ();

		SyncFishingStateMessage sm = new SyncFishingStateMessage ();
		sm.playerNames = playerNames.ToArray ();
		sm.playerFishingFlag = fishingFlags;

		netMsg.conn.SendByChannel (MessageIDs.SYNC_CAUGHT_FISHES, fm, Channels.SYNC_CHANNEL);
		netMsg.conn.SendByChannel(MessageIDs.SYNC_PLAYER_ANIMATIONS, sm, Channels.SYNC_CHANNEL);
	}

	/// <summary>
	/// Fish k goes to the first local player whose name equals playerNames[k]; a fish whose owner
	/// name matches no player is dropped.
	/// </summary>
	private void Client_SyncCaughtFishes(NetworkMessage netMsg) {
		var syncMessage = netMsg.ReadMessage<SyncCaughtFishesMessage> ();
		// Find players based on fish owners names
		Player[] players = Configure.Instance.CurrentLevel.Players;
		for(int i=0;i<syncMessage.playerNames.Length;i++) {
			for(int j=0;j<players.Length;j++) {
				if(players[j].playerName == syncMessage.playerNames[i]) {
					players[j].InsertCaughtFish(new CaughtFish((Fishes)syncMessage.types[i], syncMessage.sizes[i], 0));
				break;
				}
			}
		}
	}

	/// <summary>
	/// Puts other players who were fishing at sync time straight into the sitting pose and skips
	/// their drill and backbag to fishing. Each bit is looked up by the index of the player's name,
	/// so names must be unique for flags to reach the right player.
	/// </summary>
	private void Client_SyncPlayerAnimations(NetworkMessage netMsg) {
		var syncMessage = netMsg.ReadMessage<SyncFishingStateMessage> ();

		Player[] players = Configure.Instance.CurrentLevel.Players;
		for(int j=0;j<players.Length;j++) {
			Player current = players[j];

			// No animations for self, someone else might have fished meanwhile
			if(current == playerManager.localPlayer) continue;

			for(int i=0;i<syncMessage.playerNames.Length;i++) {
				if(current.playerName == syncMessage.playerNames[i]) {
					if((syncMessage.playerFishingFlag & (1 << i)) > 0) {
						((UserPlayer)current).myAnimator.Play("IdleSitting", 0, 0);
						((UserPlayer)current).myAnimator.SetBool("Fishing", true);
						current.drill.SkipToFishingState();
						current.backbag.SkipToFishingState();
					}
					break;
				}
			}
		}
	}

	/// Called on Game Scene on the client for each client player that is added to server, when OnClient_JoinOnGoing competition is called. 
	private void Server_RequestCompetition(NetworkMessage netMsg) {
		if(!IsAuthorized(netMsg.conn)) return;
		// Sends the current setup without setting hasStarted; OnClient_CompetitionSetupReceived
		// copies it into host.
		CompetitionSetupMessage cs = new CompetitionSetupMessage () {
			level = Game.CurrentCompetition.mapInfo.mapId,
			timeOfDay = Game.CurrentCompetition.timeOfDay,
			competitionType = Game.CurrentCompetition.competitionType,
			season = Game.CurrentCompetition.season,
			competitionTime = Game.CurrentCompetition.competitionTime,
			maxPlayers = host.maxPlayers,
			fishFights = Configure.Instance.FishFights
		};
		NetworkServer.SendToClient (netMsg.conn.connectionId, MessageIDs.SERVER_SEND_COMP_SETUP, cs);
	}

	/// <summary>
	/// Takes the first player controller whose object has a Player component and equips the item
	/// named by the message string. When none is found, the logged index equals the controller
	/// count.
	/// </summary>
	private void Server_EquipItem(NetworkMessage netMsg) {
		if(!IsAuthorized(netMsg.conn)) return;
		// Get NetPlayers controller, find player and equip item with his inventory
		var playerController = netMsg.conn.playerControllers;

		Player player = null;
		int i = 0;
		for (; player == null && i < playerController.Count; i++) {
			player = playerController [i].gameObject.GetComponent<Player> ();
		}
		if (player) {
			var gearID = netMsg.ReadMessage<StringMessage> ();
			player.Inventory.EquipItem (gearID.value);
		} else {
			Debug.LogWarning (
				"On Server_EquipItem, Player Not Found! index:" + i + ", playerController count:" + playerController.Count);
		}
	}

	/// Broadcast message to all clients
	private void Server_LobbyStateChanged(NetworkMessage netMsg) {
		if(!IsAuthorized(netMsg.conn)) return;
		// Relayed unchanged to every client, sender included, so all update through
		// OnClient_LobbyStateChanged.
		var lrm = netMsg.ReadMessage<LobbyReadyMessage> ();
		NetworkServer.SendToAll (MessageIDs.SERVER_BROADCAST_LOBBY_STATE, lrm);
	}

	#region OnError
	public override void OnServerError(NetworkConnection conn, int errorCode) 
	{
		base.OnServerError (conn, errorCode);
		LobbyManager.Instance.ClearRichPresence ();
		Debug.Log ("OnServerError: conn:"+conn+", error:"+(NetworkError)errorCode);
	}
	
	/// <summary>
	/// Cleans up after losing the server: clears rich presence, raises onStopClient and ends a
	/// running competition through OnCompetitionQuit when a level is active. Then it hides loading
	/// and returns to the main menu. In VR the menu loads first and the popup follows; otherwise
	/// closing the popup loads the menu.
	/// </summary>
	public override void OnClientDisconnect(NetworkConnection conn)
	{
		LobbyManager.Instance.ClearRichPresence();
		
		if(onStopClient != null) {
			onStopClient();
		}

		base.OnClientDisconnect(conn);

		Debug.Log("OnClient disconnected: "+conn.address+" | "+conn.connectionId);

		if(LevelScene.OnCompetitionQuit != null && !string.IsNullOrEmpty(Configure.Instance.ActiveLevel)) {
			LevelScene.OnCompetitionQuit();
		}

		LoadingScene.Hide();

		if(Configure.Instance.VR) {
			MainMenuScene.onMainMenuLoaded += ShowDisconnectedPopup;
			GoToMainMenu();
		} else 
			ShowDisconnectedPopup();
	}

	/// <summary>
	/// In VR it unsubscribes itself so it runs once per disconnect; otherwise the return to the
	/// menu waits for the popup to close.
	/// </summary>
	private void ShowDisconnectedPopup() {
		var popup = ScreenManager.Instance.PushPopup("PopupOk", "#POPUP_TITLE_CONNECTION_ERROR", "#POPUP_DISCONNECTED_FROM_SERVER", string.Empty);
		if(Configure.Instance.VR) MainMenuScene.onMainMenuLoaded -= this.ShowDisconnectedPopup;
		else popup.OnClose += delegate {
			GoToMainMenu();
		};
	}

	private void GoToMainMenu() {
		StopClient();
		SoundManager.Instance.transform.parent = ScreenManager.Instance.transform;
		ScreenManager.Instance.ReplaceScene("MainMenuScene");
	}

	/// <summary>
	/// NetworkError.Ok leaves for the main menu at once. Any other code shows a popup whose key
	/// comes from the enum name and leaves when it closes. NetworkError.Timeout gives
	/// "#POPUP_CONNECTION_ERROR_TIMEOUT".
	/// </summary>
	public override void OnClientError (NetworkConnection conn, int errorCode)
	{
		base.OnClientError (conn, errorCode);
        string errorString = ((NetworkError)errorCode).ToString().ToUpper();
        if (errorCode == (int)NetworkError.Ok)
        {
            StopClient();
            discovery.Stop();
            SoundManager.Instance.transform.parent = ScreenManager.Instance.transform;
            ScreenManager.Instance.ReplaceScene("MainMenuScene");
        } else
        {
            var popup = ScreenManager.Instance.PushPopup("PopupOk", "#POPUP_TITLE_CONNECTION_ERROR", "#POPUP_CONNECTION_ERROR_" + errorString, string.Empty);
            popup.OnClose += delegate {
                StopClient();
                discovery.Stop();
                SoundManager.Instance.transform.parent = ScreenManager.Instance.transform;
                ScreenManager.Instance.ReplaceScene("MainMenuScene");
            };
        }
    }

	#endregion
	
	/// <summary>
	/// Host-side change of the next competition. It sends the setup to every client and marks every
	/// listed player not ready. It then stores the values in host, with season, time of day and
	/// time as number strings, and rebroadcasts. The int arguments are enum values, such as
	/// (int)Season.Winter.
	/// </summary>
	public void ChangeCompetitionSettings(string map, int timeOfDay, int competitionType, int seasonIndex, int competitionTime, int maxPlayers, string password) {
        CompetitionSetupMessage cs = new CompetitionSetupMessage()
        {
            level = map,
            timeOfDay = (TimeOfDay)timeOfDay,
            competitionType = (CompetitionType)competitionType,
            season = (Season)seasonIndex,
            competitionTime = competitionTime,
            maxPlayers = maxPlayers,
            fishFights = Configure.Instance.FishFights
        };

		NetworkServer.SendToAll (MessageIDs.SERVER_SEND_COMP_SETUP, cs);

		foreach (var p in playerList) {
			p.SetLobbyReady(false);
		}

		host.map = map;
		host.dayTime = timeOfDay.ToString();
		host.gameMode = competitionType;
		host.season = seasonIndex.ToString();
		host.time = competitionTime.ToString();
		host.maxPlayers = maxPlayers;
        host.password = password;

		RefreshBroadcast (host);
	}

	/// <summary>
	/// host may hold season and dayTime either as number strings, from the int overload, or as enum
	/// names, from OnClient_CompetitionSetupReceived, so both forms are accepted here. data.time
	/// must be an integer string for int.Parse.
	/// </summary>
	public void ChangeCompetitionSettings(HostData data) {
		int seasonIndex = 0;
		if(int.TryParse(data.season, out seasonIndex) == false) {
			string season = "#SEASON_"+data.season;
			// Season "Winter" builds "#SEASON_Winter", which matches when
			// Season.Winter.ToHashtag() returns that text; with no match the index stays 0.
			if(season == Season.Autumn.ToHashtag()) {
				seasonIndex = (int)Season.Autumn;
			} else if(season == Season.Spring.ToHashtag()) {
				seasonIndex = (int)Season.Spring;
			} else if(season == Season.Winter.ToHashtag()) {
				seasonIndex = (int)Season.Winter;
			}
		}

		int timeOfDayIndex = 0;
		if(int.TryParse(data.dayTime, out timeOfDayIndex) == false) {
			string time = "#TIMEOFDAY_"+data.dayTime;
			
			if (time == TimeOfDay.Evening.ToHashtag()) 								timeOfDayIndex = (int)TimeOfDay.Evening;
			else if (time == TimeOfDay.Noon.ToHashtag()) 							timeOfDayIndex = (int)TimeOfDay.Noon;
			else if (time == TimeOfDay.Morning.ToHashtag()) 						timeOfDayIndex = (int)TimeOfDay.Morning;
			else if (time == TimeOfDay.Night.ToHashtag()) 							timeOfDayIndex = (int)TimeOfDay.Night;
		}

		CompetitionSetupMessage cs = new CompetitionSetupMessage () {
			level = data.map,
			timeOfDay = (TimeOfDay) timeOfDayIndex,
			competitionType = (CompetitionType)data.gameMode,
			season = (Season)seasonIndex,
			competitionTime = int.Parse(data.time),
			maxPlayers = data.maxPlayers,
			fishFights = Configure.Instance.FishFights
		};
		NetworkServer.SendToAll (MessageIDs.SERVER_SEND_COMP_SETUP, cs);
		
		foreach (var p in playerList) {
			p.SetLobbyReady (false);
		}
		host = data;

		RefreshBroadcast (host);
	}

	/// <summary>
	/// Acts only on an active server during a started competition: flags the level as interrupted,
	/// tells each open connection that the host ended it and leaves five seconds on the clock. Null
	/// slots are skipped and a send that throws is logged, so the loop reaches every remaining
	/// connection.
	/// </summary>
	private void ForceCompetitionEnd () {
		if(NetworkServer.active && Game.CurrentCompetition.hasStarted == true) {
			Configure.Instance.CurrentLevel.competitionInterrupted = true;
			ChatMessage msg = new ChatMessage() {
				message = "#HOST_ENDED_COMPETITION",
				type = ChatMessageType.Announcement
			};
			
			for(int i=0;i<NetworkServer.connections.Count;i++) {
				try {
					if(NetworkServer.connections[i] != null) {
						NetworkServer.SendToClient(NetworkServer.connections[i].connectionId, MessageIDs.SERVER_BROADCAST_CHAT, msg);
					} 
				} catch (Exception e) {
					Debug.Log ("NULL client, failed to soend message - "+e.StackTrace);
				}
			}
			
			Game.CurrentCompetition.interrupted = true;
			Game.CurrentCompetition.timeLeft = 5f;
		}
	}

	/// <summary>
	/// Returns a new array on each read, so callers can iterate it while the list changes.
	/// </summary>
	public OnlinePlayerManager[] PlayerList {
		get {
			return playerList.ToArray ();
		}
	}
}
