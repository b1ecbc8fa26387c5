// Stand-in for UNET's NetworkManager (UnityEngine.Networking): starts server, client or host and fires UNET's callbacks.
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.SceneManagement;
namespace UnityEngine.Networking;
public class NetworkManager : MonoBehaviour
{
	public static NetworkManager singleton;
	public static string networkSceneName = "";
	public NetworkClient client;
	public string networkAddress = "localhost";
	public int networkPort = 7777;
	public int maxConnections = 4;
	public uint matchSize = 4;
	public int matchPort = 7777;
	public NetworkMatch matchMaker;
	public GameObject playerPrefab;
	public bool autoCreatePlayer = true;
	int m_SceneFrame;
	void InitializeSingleton()
	{
		if (singleton == this) return;
		if (singleton != null) { Destroy(gameObject); return; }
		singleton = this;
		DontDestroyOnLoad(gameObject);
	}
	// The scene a server named is loaded at the end of the frame that received it; the client hears of it on the next.
	void LateUpdate()
	{
		if (m_SceneFrame == 0 || Time.frameCount <= m_SceneFrame) return;
		m_SceneFrame = 0;
		if (IsClientConnected()) OnClientSceneChanged(client.connection);
	}
	public bool StartServer()
	{
		InitializeSingleton();
		OnStartServer();
		NetworkServer.s_MaxConnections = maxConnections;
		if (!NetworkServer.Listen(networkPort)) return false;
		RegisterServerMessages();
		return true;
	}
	public NetworkClient StartClient()
	{
		InitializeSingleton();
		client = new NetworkClient();
		RegisterClientMessages(client);
		client.Connect(networkAddress, networkPort);
		OnStartClient(client);
		return client;
	}
	public virtual NetworkClient StartHost()
	{
		if (!StartServer()) return null;
		networkAddress = "localhost";
		client = ClientScene.ConnectLocalServer();
		RegisterClientMessages(client);
		OnStartClient(client);
		return client;
	}
	public void StopHost() { OnStopHost(); StopServer(); StopClient(); }
	public void StopServer() { if (!NetworkServer.active) return; OnStopServer(); NetworkServer.Shutdown(); }
	public void StopClient()
	{
		OnStopClient();
		if (client != null) { client.Disconnect(); client.Shutdown(); client = null; }
		ClientScene.DestroyAllClientObjects();
	}
	public bool IsClientConnected() => client != null && client.isConnected;
	/// <summary>
	/// Empty here, so nothing loads and no client is told; UNET's version loads the new scene on
	/// the server and sends it to clients.
	/// </summary>
	public virtual void ServerChangeScene(string newSceneName) { }
	void RegisterServerMessages()
	{
		NetworkServer.RegisterHandler(MsgType.Connect, m =>
		{
			if (!string.IsNullOrEmpty(networkSceneName)) m.conn.Send(MsgType.Scene, new StringMessage(networkSceneName));
			OnServerConnect(m.conn);
		});
		NetworkServer.RegisterHandler(MsgType.Disconnect, m => OnServerDisconnect(m.conn));
		NetworkServer.RegisterHandler(MsgType.Ready, m => OnServerReady(m.conn));
		NetworkServer.RegisterHandler(MsgType.AddPlayer, m =>
		{
			var msg = m.ReadMessage<AddPlayerMessage>();
			if (msg.msgSize != 0) OnServerAddPlayer(m.conn, msg.playerControllerId, new NetworkReader(msg.msgData));
			else OnServerAddPlayer(m.conn, msg.playerControllerId);
		});
		NetworkServer.RegisterHandler(MsgType.Error, m => OnServerError(m.conn, m.ReadMessage<ErrorMessage>().errorCode));
	}
	void RegisterClientMessages(NetworkClient c)
	{
		c.RegisterHandler(MsgType.Connect, m => OnClientConnect(m.conn));
		c.RegisterHandler(MsgType.Disconnect, m => OnClientDisconnect(m.conn));
		c.RegisterHandler(MsgType.NotReady, m => ClientScene.SetNotReady());
		c.RegisterHandler(MsgType.Error, m => OnClientError(m.conn, m.ReadMessage<ErrorMessage>().errorCode));
		c.RegisterHandler(MsgType.Scene, m =>
		{
			var scene = m.ReadMessage<StringMessage>().value;
			if (!IsClientConnected() || NetworkServer.active) return;
			SceneManager.LoadScene(networkSceneName = scene);
			m_SceneFrame = Time.frameCount;
		});
		if (playerPrefab != null) ClientScene.RegisterPrefab(playerPrefab);
	}
	public virtual void OnServerConnect(NetworkConnection conn) { }
	public virtual void OnServerDisconnect(NetworkConnection conn) => NetworkServer.DestroyPlayersForConnection(conn);
	public virtual void OnServerReady(NetworkConnection conn) => NetworkServer.SetClientReady(conn);
	/// <summary>
	/// Does nothing in this stub; UNET's default instantiates playerPrefab and calls
	/// NetworkServer.AddPlayerForConnection.
	/// </summary>
	public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }
	public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader) { }
	/// <summary>
	/// Never called here, since no RemovePlayer handler is registered; UNET's default destroys the
	/// player object.
	/// </summary>
	public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player) { }
	public virtual void OnServerError(NetworkConnection conn, int errorCode) { }
	public virtual void OnClientConnect(NetworkConnection conn) { ClientScene.Ready(conn); if (autoCreatePlayer) ClientScene.AddPlayer(0); }
	public virtual void OnClientDisconnect(NetworkConnection conn) => StopClient();
	public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
	public virtual void OnClientSceneChanged(NetworkConnection conn) { }
	public virtual void OnStartServer() { }
	public virtual void OnStartClient(NetworkClient client) { }
	public virtual void OnStopHost() { }
	public virtual void OnStopServer() { }
	public virtual void OnStopClient() { }
}
