// Stand-in for UNET's NetworkClient and ClientScene (UnityEngine.Networking): TCP or in-process client, copies of server objects.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.NetworkSystem;
namespace UnityEngine.Networking;
public class NetworkClient
{
	public static List<NetworkClient> allClients { get; } = new();
	public static bool active { get; private set; }
	readonly Dictionary<short, NetworkMessageDelegate> m_Handlers = new();
	internal ConcurrentQueue<Ev> m_Queue = new();
	internal NetworkConnection m_Connection;
	public NetworkConnection connection => m_Connection;
	public bool isConnected { get; internal set; }
	public NetworkClient() { allClients.Add(this); active = true; Net.Hook(); }
	public void RegisterHandler(short msgType, NetworkMessageDelegate handler) => m_Handlers[msgType] = handler;
	public bool Send(short msgType, MessageBase msg)
	{
		if (m_Connection != null && isConnected) return m_Connection.Send(msgType, msg);
		Debug.LogError("NetworkClient Send when not connected to a server");
		return false;
	}
	public void Connect(string serverIp, int serverPort)
	{
		var peer = new Peer(m_Queue, serverIp);
		m_Connection = new NetworkConnection { hostId = Net.s_NextHostId++, connectionId = 1, address = serverIp, peer = peer };
		peer.Start(null, serverPort);
	}
	public virtual void Disconnect() { isConnected = false; m_Connection?.Disconnect(); m_Connection = null; }
	public void Shutdown()
	{
		m_Connection?.peer?.Close();
		m_Queue = new ConcurrentQueue<Ev>();
		allClients.Remove(this);
		active = allClients.Count > 0;
	}
	public static void ShutdownAll() { foreach (var c in allClients.ToArray()) c.Shutdown(); ClientScene.Shutdown(); }
	internal void Post(short msgType, byte[] data) => m_Queue.Enqueue(new Ev { kind = 1, type = msgType, data = data });
	internal void Update()
	{
		while (allClients.Contains(this) && m_Connection != null && m_Queue.TryDequeue(out var e))
		{
			var conn = m_Connection;
			if (e.kind == 0) { isConnected = true; Dispatch(MsgType.Connect, null); }
			else if (e.kind == 1) Dispatch(e.type, e.data);
			else if (e.kind == 3) Dispatch(MsgType.Error, Net.ErrorBytes(e.error));
			else
			{
				isConnected = false;
				conn.lastError = (NetworkError)e.error;
				if (e.error != 0 && conn.lastError != NetworkError.Timeout) Dispatch(MsgType.Error, Net.ErrorBytes(e.error));
				ClientScene.HandleClientDisconnect(conn);
				Dispatch(MsgType.Disconnect, null);
			}
		}
	}
	void Dispatch(short msgType, byte[] data)
	{
		var msg = new NetworkMessage { msgType = msgType, conn = m_Connection, reader = new NetworkReader(data) };
		if (msgType <= MsgType.InternalHighest) Net.Guard(() => ClientScene.Handle(msg));
		else if (m_Handlers.TryGetValue(msgType, out var handler)) Net.Guard(() => handler(msg));
		else if (msgType > MsgType.Error) Debug.LogError("Unknown message ID " + msgType + " connId:" + msg.conn.connectionId);
	}
}
// The host's own client: no socket; what it sends reaches the server at once, what the server sends reaches it on the next frame.
internal sealed class LocalClient : NetworkClient
{
	internal LocalClient()
	{
		m_Connection = new NetworkConnection { connectionId = 0, address = "localServer" };
		var server = NetworkServer.AddLocalClient(this);
		m_Connection.local = (t, b) => NetworkServer.Dispatch(server, t, b);
		isConnected = true;
		m_Queue.Enqueue(new Ev { kind = 0 });
	}
	public override void Disconnect() { if (m_Connection != null) NetworkServer.RemoveLocalClient(); base.Disconnect(); }
}
public static class ClientScene
{
	static readonly List<PlayerController> s_LocalPlayers = new();
	static readonly Dictionary<string, GameObject> s_Prefabs = new();
	public static List<PlayerController> localPlayers => s_LocalPlayers;
	public static bool ready { get; private set; }
	public static NetworkConnection readyConnection { get; private set; }
	public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get; } = new();
	public static NetworkClient ConnectLocalServer() => new LocalClient();
	public static void RegisterPrefab(GameObject prefab) => s_Prefabs[Net.PrefabName(prefab.name)] = prefab;
	internal static NetworkIdentity Find(NetworkInstanceId netId) => Net.Live(objects, netId);
	internal static GameObject FindPrefab(string name)
	{
		name = Net.PrefabName(name);
		if (s_Prefabs.TryGetValue(name, out var prefab) && prefab != null) return prefab;
		var nm = NetworkManager.singleton;
		if (nm == null) return null;
		return new[] { nm.playerPrefab }.Concat(nm.spawnPrefabs ?? new List<GameObject>()).FirstOrDefault(p => p != null && p.name == name);
	}
	public static bool Ready(NetworkConnection conn)
	{
		if (ready) { Debug.LogError("A connection has already been set as ready. There can only be one."); return false; }
		if (conn == null) { Debug.LogError("Ready() called with invalid connection object: conn=null"); return false; }
		conn.Send(MsgType.Ready, new EmptyMessage());
		ready = conn.isReady = true;
		readyConnection = conn;
		return true;
	}
	internal static void SetNotReady() => ready = false;
	public static bool AddPlayer(short playerControllerId) => AddPlayer(null, playerControllerId, null);
	public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId) => AddPlayer(readyConn, playerControllerId, null);
	public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId, MessageBase extraMessage)
	{
		if (readyConn != null) { ready = true; readyConnection = readyConn; }
		if (!ready) { Debug.LogError("Must call AddPlayer() with a connection the first time to become ready."); return false; }
		if (playerControllerId < s_LocalPlayers.Count && s_LocalPlayers[playerControllerId].gameObject != null)
		{
			Debug.LogWarning("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
			return false;
		}
		var msg = new AddPlayerMessage { playerControllerId = playerControllerId };
		if (extraMessage != null) { msg.msgData = Net.Bytes(extraMessage.Serialize); msg.msgSize = msg.msgData.Length; }
		readyConnection.Send(MsgType.AddPlayer, msg);
		return true;
	}
	internal static void AddLocalPlayer(NetworkIdentity uv, short playerControllerId, NetworkConnection toServer)
	{
		while (playerControllerId >= s_LocalPlayers.Count) s_LocalPlayers.Add(new PlayerController());
		var pc = new PlayerController { gameObject = uv.gameObject, unetView = uv, playerControllerId = playerControllerId };
		s_LocalPlayers[playerControllerId] = pc;
		toServer?.SetPlayerController(pc);
		uv.connectionToServer = toServer;
		uv.playerControllerId = playerControllerId;
		uv.isLocalPlayer = uv.hasAuthority = true;
		uv.Each(b => b.OnStartAuthority());
		uv.Each(b => b.OnStartLocalPlayer());
	}
	public static void DestroyAllClientObjects() { foreach (var uv in objects.Values.ToArray()) if (uv != null) Object.Destroy(uv.gameObject); objects.Clear(); }
	internal static void HandleClientDisconnect(NetworkConnection conn)
	{
		if (readyConnection == conn && ready) { ready = false; readyConnection = null; }
	}
	internal static void Shutdown() { objects.Clear(); s_LocalPlayers.Clear(); s_Prefabs.Clear(); ready = false; readyConnection = null; }
	internal static void Handle(NetworkMessage msg)
	{
		var r = msg.reader;
		if (msg.msgType == MsgType.ObjectSpawn) OnSpawn(msg);
		else if (msg.msgType == MsgType.UpdateVars) Net.RunSyncVar(r, Find);
		else if (msg.msgType == MsgType.Rpc) Net.RunCall(r, Find);
		else if (msg.msgType == MsgType.Owner)
		{
			var uv = Find(r.ReadNetworkId());
			short id = r.ReadInt16();
			if (uv != null) AddLocalPlayer(uv, id, msg.conn);
		}
		else if (msg.msgType == MsgType.ObjectDestroy)
		{
			var uv = Find(r.ReadNetworkId());
			if (uv == null) return;
			objects.Remove(uv.netId);
			uv.Each(b => b.OnNetworkDestroy());
			Object.Destroy(uv.gameObject);
		}
	}
	static void OnSpawn(NetworkMessage msg)
	{
		var r = msg.reader;
		var netId = r.ReadNetworkId(); var name = r.ReadString(); var pos = r.ReadVector3(); var rot = r.ReadQuaternion();
		var uv = Find(netId);
		if (uv != null) { uv.transform.position = pos; Net.ReadState(r, uv); return; }
		var prefab = FindPrefab(name);
		if (prefab == null) { Debug.LogError("Failed to spawn server object " + name + ", did you forget to add it to the NetworkManager?"); return; }
		uv = Net.Identity((GameObject)Object.Instantiate(prefab, pos, rot));
		uv.netId = netId; uv.prefab = prefab; uv.isClient = true; uv.connectionToServer = msg.conn;
		objects[netId] = uv;
		Net.ReadState(r, uv);
		uv.Each(b => b.OnStartClient());
	}
}
