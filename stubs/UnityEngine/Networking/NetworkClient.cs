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
	/// <summary>
	/// With no connection this throws NullReferenceException here, while UNET logs an error and
	/// returns false.
	/// </summary>
	public bool Send(short msgType, MessageBase msg) => m_Connection.Send(msgType, msg);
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
				if (conn.lastError != NetworkError.Ok && conn.lastError != NetworkError.Timeout) Dispatch(MsgType.Error, Net.ErrorBytes(e.error));
				ClientScene.HandleClientDisconnect(conn);
				Dispatch(MsgType.Disconnect, null);
			}
		}
	}
	void Dispatch(short msgType, byte[] data)
	{
		var msg = new NetworkMessage { msgType = msgType, conn = m_Connection, reader = new NetworkReader(data) };
		if (msgType <= MsgType.Rpc) Net.Guard(() => ClientScene.Handle(msg));
		else if (m_Handlers.TryGetValue(msgType, out var handler)) Net.Guard(() => handler(msg));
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
	static readonly Dictionary<string, GameObject> s_Prefabs = new();
	public static bool ready { get; private set; }
	public static NetworkConnection readyConnection { get; private set; }
	public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get; } = new();
	public static NetworkClient ConnectLocalServer() => new LocalClient();
	public static void RegisterPrefab(GameObject prefab) => s_Prefabs[Net.PrefabName(prefab.name)] = prefab;
	internal static NetworkIdentity Find(NetworkInstanceId netId) => Net.Live(objects, netId);
	/// <summary>
	/// Prefabs are matched by name here, not by UNET's asset id, with the manager's player prefab
	/// as the fallback.
	/// </summary>
	internal static GameObject FindPrefab(string name)
	{
		name = Net.PrefabName(name);
		if (s_Prefabs.TryGetValue(name, out var prefab) && prefab != null) return prefab;
		var nm = NetworkManager.singleton;
		return nm != null && nm.playerPrefab != null && nm.playerPrefab.name == name ? nm.playerPrefab : null;
	}
	/// <summary>
	/// Always sends and returns true here, while UNET logs an error and returns false when a
	/// connection is already ready.
	/// </summary>
	public static bool Ready(NetworkConnection conn)
	{
		conn.Send(MsgType.Ready, new EmptyMessage());
		ready = conn.isReady = true;
		readyConnection = conn;
		return true;
	}
	internal static void SetNotReady() => ready = false;
	public static bool AddPlayer(short playerControllerId) => AddPlayer(null, playerControllerId, null);
	public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId) => AddPlayer(readyConn, playerControllerId, null);
	/// <summary>
	/// Returns true without UNET's checks on the controller id and the ready state; with no ready
	/// connection, set now or earlier, the Send throws here.
	/// </summary>
	public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId, MessageBase extraMessage)
	{
		if (readyConn != null) { ready = true; readyConnection = readyConn; }
		var msg = new AddPlayerMessage { playerControllerId = playerControllerId };
		if (extraMessage != null) { msg.msgData = Net.Bytes(extraMessage.Serialize); msg.msgSize = msg.msgData.Length; }
		readyConnection.Send(MsgType.AddPlayer, msg);
		return true;
	}
	internal static void AddLocalPlayer(NetworkIdentity uv, NetworkConnection toServer)
	{
		uv.connectionToServer = toServer;
		uv.isLocalPlayer = true;
		uv.Each(b => b.OnStartLocalPlayer());
	}
	public static void DestroyAllClientObjects() { foreach (var uv in objects.Values.ToArray()) if (uv != null) Object.Destroy(uv.gameObject); objects.Clear(); }
	internal static void HandleClientDisconnect(NetworkConnection conn)
	{
		if (readyConnection == conn && ready) { ready = false; readyConnection = null; }
	}
	internal static void Shutdown() { objects.Clear(); s_Prefabs.Clear(); ready = false; readyConnection = null; }
	internal static void Handle(NetworkMessage msg)
	{
		var r = msg.reader;
		if (msg.msgType == MsgType.ObjectSpawn) OnSpawn(msg);
		else if (msg.msgType == MsgType.UpdateVars) Net.RunSyncVar(r, Find);
		else if (msg.msgType == MsgType.Rpc) Net.RunCall(r, Find);
		else if (msg.msgType == MsgType.Owner)
		{
			var uv = Find(r.ReadNetworkId());
			if (uv != null) AddLocalPlayer(uv, msg.conn);
		}
		else if (msg.msgType == MsgType.ObjectDestroy)
		{
			var uv = Find(r.ReadNetworkId());
			if (uv == null) return;
			objects.Remove(uv.netId);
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
		uv = Net.Identity((GameObject)Object.Instantiate(prefab, pos, rot));
		uv.netId = netId; uv.prefab = prefab; uv.isClient = true; uv.connectionToServer = msg.conn;
		objects[netId] = uv;
		Net.ReadState(r, uv);
		uv.Each(b => b.OnStartClient());
	}
}
