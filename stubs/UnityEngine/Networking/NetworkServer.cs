// Stand-in for UNET's NetworkServer (UnityEngine.Networking): loopback TCP listener, connections, handlers, spawning.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.Networking.NetworkSystem;
namespace UnityEngine.Networking;
public static class NetworkServer
{
	static readonly List<NetworkConnection> s_Connections = new();
	static readonly Dictionary<short, NetworkMessageDelegate> s_Handlers = new();
	static TcpListener s_Listener;
	static ConcurrentQueue<Ev> s_Queue;
	static int s_HostId = -1;
	static uint s_NextNetId = 1;
	static NetworkConnection s_Local;
	static NetworkClient s_LocalClient;
	internal static int s_MaxConnections = int.MaxValue;
	public static bool active { get; private set; }
	public static bool localClientActive { get; private set; }
	public static ReadOnlyCollection<NetworkConnection> connections { get; } = s_Connections.AsReadOnly();
	public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get; } = new();
	public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) => s_Handlers[msgType] = handler;
	public static bool Listen(int serverPort)
	{
		// Binds to loopback only, so only connections from this machine are accepted; UNET's
		// Listen accepts peers on any interface.
		try { s_Listener = new TcpListener(IPAddress.Loopback, serverPort); s_Listener.Start(); }
		catch (SocketException e) { Debug.LogError("NetworkServer.Listen on port " + serverPort + " failed: " + e.Message); s_Listener = null; return false; }
		var queue = s_Queue = new ConcurrentQueue<Ev>();
		var listener = s_Listener;
		new Thread(() =>
		{
			try { while (true) { var t = listener.AcceptTcpClient(); new Peer(queue, ((IPEndPoint)t.Client.RemoteEndPoint).Address.ToString()).Start(t, 0); } }
			catch (Exception) { }
		}) { IsBackground = true }.Start();
		s_HostId = Net.s_NextHostId++;
		if (s_Connections.Count == 0) s_Connections.Add(null);
		active = true;
		Net.Hook();
		return true;
	}
	internal static void Update()
	{
		while (active && s_Queue != null && s_Queue.TryDequeue(out var e))
		{
			var conn = e.peer.conn;
			if (e.kind == 0)
			{
				if (s_Connections.Count(c => c != null && !c.isLocal) >= s_MaxConnections) { e.peer.Close(); continue; }
				conn = e.peer.conn = new NetworkConnection { hostId = s_HostId, connectionId = s_Connections.Count, address = e.peer.address, peer = e.peer };
				s_Connections.Add(conn);
				Dispatch(conn, MsgType.Connect, null);
			}
			else if (conn == null) continue;
			else if (e.kind == 1) Dispatch(conn, e.type, e.data);
			else
			{
				s_Connections[conn.connectionId] = null;
				conn.lastError = (NetworkError)e.error;
				if (conn.lastError != NetworkError.Ok && conn.lastError != NetworkError.Timeout) Dispatch(conn, MsgType.Error, Net.ErrorBytes(e.error));
				conn.Disconnect();
				Dispatch(conn, MsgType.Disconnect, null);
			}
		}
	}
	internal static void Dispatch(NetworkConnection conn, short msgType, byte[] data)
	{
		var msg = new NetworkMessage { msgType = msgType, conn = conn, reader = new NetworkReader(data) };
		if (msgType == MsgType.Command) Net.Guard(() => Net.RunCall(msg.reader, Find));
		else if (s_Handlers.TryGetValue(msgType, out var handler)) Net.Guard(() => handler(msg));
	}
	internal static NetworkIdentity Find(NetworkInstanceId netId) => Net.Live(objects, netId);
	internal static NetworkConnection AddLocalClient(NetworkClient localClient)
	{
		s_LocalClient = localClient;
		s_Local = new NetworkConnection { connectionId = 0, address = "localClient", local = localClient.Post };
		if (s_Connections.Count == 0) s_Connections.Add(null);
		s_Connections[0] = s_Local;
		localClientActive = true;
		foreach (var uv in objects.Values.ToArray()) if (uv != null && !uv.isClient) StartOnLocalClient(uv);
		Dispatch(s_Local, MsgType.Connect, null);
		return s_Local;
	}
	internal static void RemoveLocalClient()
	{
		if (s_Local == null) return;
		s_Local.Disconnect();
		if (s_Connections.Count > 0 && s_Connections[0] == s_Local) s_Connections[0] = null;
		s_Local = null;
		localClientActive = false;
	}
	static void StartOnLocalClient(NetworkIdentity uv) { ClientScene.objects[uv.netId] = uv; uv.isClient = true; uv.Each(b => b.OnStartClient()); }
	internal static void Broadcast(short msgType, byte[] data, bool withLocal)
	{
		foreach (var c in s_Connections.ToArray()) if (c != null && c.isReady && (withLocal || !c.isLocal)) c.SendBytes(msgType, data);
	}
	/// <summary>
	/// There is no bounds or null check, so an unknown or empty id throws here, where UNET logs an
	/// error and sends nothing.
	/// </summary>
	public static void SendToClient(int connectionId, short msgType, MessageBase msg) => s_Connections[connectionId].Send(msgType, msg);
	public static bool SendToAll(short msgType, MessageBase msg)
	{
		var data = Net.Bytes(msg.Serialize);
		bool ok = true;
		foreach (var c in s_Connections.ToArray()) if (c != null) ok &= c.SendBytes(msgType, data);
		return ok;
	}
	public static void Spawn(GameObject obj)
	{
		var uv = Net.Identity(obj);
		if (uv.netId.IsEmpty()) uv.netId = new NetworkInstanceId(s_NextNetId++);
		if (uv.prefab == null) uv.prefab = ClientScene.FindPrefab(obj.name);
		uv.m_IsServer = true;
		objects[uv.netId] = uv;
		uv.Each(b => b.OnStartServer());
		if (localClientActive) StartOnLocalClient(uv);
		Broadcast(MsgType.ObjectSpawn, SpawnBytes(uv), false);
	}
	// A spawn names the source prefab; a client makes its copy from the prefab of that name.
	static byte[] SpawnBytes(NetworkIdentity uv) => Net.Bytes(w =>
	{
		w.Write(uv.netId); w.Write(Net.PrefabName(uv.prefab != null ? uv.prefab.name : uv.name));
		w.Write(uv.transform.position); w.Write(uv.transform.rotation);
		Net.WriteState(w, uv);
	});
	internal static void Unspawn(NetworkIdentity uv, bool destroyObject)
	{
		if (objects.Remove(uv.netId))
		{
			Broadcast(MsgType.ObjectDestroy, Net.Bytes(w => w.Write(uv.netId)), false);
			if (localClientActive) ClientScene.objects.Remove(uv.netId);
		}
		if (destroyObject) Object.Destroy(uv.gameObject);
	}
	public static void DestroyPlayersForConnection(NetworkConnection conn)
	{
		foreach (var uv in objects.Values.Where(o => o != null && o.connectionToClient == conn).ToArray()) Unspawn(uv, true);
		conn.playerControllers.Clear();
	}
	/// <summary>
	/// Always succeeds and replaces any player already held under that controller id; UNET returns
	/// false and logs an error when the id is in use.
	/// </summary>
	public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
	{
		var uv = Net.Identity(player);
		conn.SetPlayerController(new PlayerController { gameObject = player, playerControllerId = playerControllerId });
		uv.connectionToClient = conn;
		SetClientReady(conn);
		Spawn(player);
		if (conn.isLocal) ClientScene.AddLocalPlayer(uv, s_LocalClient.connection);
		else conn.SendBytes(MsgType.Owner, Net.Bytes(w => w.Write(uv.netId)));
		return true;
	}
	public static void SetClientReady(NetworkConnection conn)
	{
		if (conn.isReady) return;
		conn.isReady = true;
		if (!conn.isLocal) foreach (var uv in objects.Values.ToArray()) if (uv != null) conn.SendBytes(MsgType.ObjectSpawn, SpawnBytes(uv));
	}
	public static void SetClientNotReady(NetworkConnection conn) { if (!conn.isReady) return; conn.isReady = false; conn.Send(MsgType.NotReady, new EmptyMessage()); }
	public static void ClearLocalObjects() => objects.Clear();
	public static void DisconnectAll() { foreach (var c in s_Connections.ToArray()) if (c != null && !c.isLocal) c.Disconnect(); RemoveLocalClient(); }
	public static void Reset() => Shutdown();
	public static void Shutdown()
	{
		s_Listener?.Stop();
		s_Listener = null;
		DisconnectAll();
		s_Queue = null;
		s_Connections.Clear(); s_Handlers.Clear(); objects.Clear();
		active = false;
	}
}
