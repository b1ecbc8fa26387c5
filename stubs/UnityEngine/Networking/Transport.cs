// Stand-in for UNET's transport and connections (UnityEngine.Networking): framed messages over loopback TCP, handled on the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
namespace UnityEngine.Networking;
// kind: 0 connected, 1 data, 2 disconnected, 3 error only
internal struct Ev { public Peer peer; public int kind; public short type; public byte[] data; public byte error; }
internal sealed class Peer
{
	readonly ConcurrentQueue<Ev> m_Queue;
	volatile TcpClient m_Tcp;
	volatile bool m_Closed;
	public readonly string address;
	public NetworkConnection conn;
	public Peer(ConcurrentQueue<Ev> queue, string address) { m_Queue = queue; this.address = address; }
	void Post(int kind, short type = 0, byte[] data = null, NetworkError error = NetworkError.Ok) => m_Queue.Enqueue(new Ev { peer = this, kind = kind, type = type, data = data, error = (byte)error });
	public void Start(TcpClient accepted, int port) => new Thread(() =>
	{
		if ((m_Tcp = accepted) == null)
		{
			IPAddress ip;
			if (!IPAddress.TryParse(address, out ip))
				try { ip = Dns.GetHostAddresses(address).OrderBy(a => a.AddressFamily != AddressFamily.InterNetwork).FirstOrDefault(); } catch (SocketException) { }
			if (ip == null) { Post(3, error: NetworkError.DNSFailure); return; }
			try { m_Tcp = new TcpClient(ip.AddressFamily); m_Tcp.Connect(ip, port); }
			catch (Exception) { Post(2, error: m_Closed ? NetworkError.Ok : NetworkError.Timeout); return; }
		}
		m_Tcp.NoDelay = true;
		Post(0);
		Read();
	}) { IsBackground = true }.Start();
	void Read()
	{
		var error = NetworkError.Ok;
		try
		{
			var r = new BinaryReader(m_Tcp.GetStream());
			while (true)
			{
				int n = r.ReadInt32();
				if (n < 2 || n > 1 << 24) { error = NetworkError.BadMessage; break; }
				Post(1, r.ReadInt16(), r.ReadBytes(n - 2));
			}
		}
		catch (EndOfStreamException) { }
		catch (Exception) { if (!m_Closed) error = NetworkError.Timeout; }
		Close();
		Post(2, error: error);
	}
	public bool Send(short type, byte[] data)
	{
		try { lock (this) { var w = new BinaryWriter(m_Tcp.GetStream()); w.Write(data.Length + 2); w.Write(type); w.Write(data); } return true; }
		catch (Exception) { return false; }
	}
	public void Close() { m_Closed = true; try { m_Tcp?.Close(); } catch (Exception) { } }
}
internal static class Net
{
	internal static int s_NextHostId;
	const BindingFlags All = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	internal static void Hook() { EngineLoop.onFrame -= Pump; EngineLoop.onFrame += Pump; }
	static void Pump() { NetworkServer.Update(); foreach (var c in NetworkClient.allClients.ToArray()) c.Update(); }
	internal static void Guard(Action f) { try { f(); } catch (Exception e) { Debug.LogException(e); } }
	internal static byte[] Bytes(Action<NetworkWriter> body) { var w = new NetworkWriter(); body(w); return w.ToArray(); }
	internal static byte[] ErrorBytes(int code) => Bytes(new NetworkSystem.ErrorMessage { errorCode = code }.Serialize);
	internal static NetworkIdentity Identity(GameObject go) => go.GetComponent<NetworkIdentity>() ?? go.AddComponent<NetworkIdentity>();
	internal static NetworkIdentity Live(Dictionary<NetworkInstanceId, NetworkIdentity> map, NetworkInstanceId netId) { return map.TryGetValue(netId, out var uv) && uv != null ? uv : null; }
	internal static string PrefabName(string name) { while (name.EndsWith("(Clone)")) name = name.Substring(0, name.Length - 7).TrimEnd(); return name; }
	// Public fields of messages and plain values, or [SyncVar] fields of behaviours: base class first, in declaration order.
	internal static IEnumerable<FieldInfo> Fields(Type t, bool syncVars)
	{
		var chain = new List<Type>();
		for (var b = t; b != null; b = b.BaseType) chain.Insert(0, b);
		return chain.SelectMany(b => b.GetFields(All).OrderBy(f => f.MetadataToken))
			.Where(f => syncVars ? f.IsDefined(typeof(SyncVarAttribute), true) : f.IsPublic && !f.IsInitOnly);
	}
	static T Walk<T>(Type t, string name, Func<Type, T> find) where T : class
	{
		for (var b = t; b != null; b = b.BaseType) { var m = find(b); if (m != null) return m; }
		throw new MissingMemberException(t.Name, name);
	}
	internal static FieldInfo Field(Type t, string name) => Walk(t, name, b => b.GetField(name, All));
	internal static MethodInfo Method(Type t, string name, int argc) => Walk(t, name, b => b.GetMethods(All).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc));
	internal static void Call(object target, MethodInfo m, object[] args) => m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
	internal static void Write(NetworkWriter w, Type t, object v)
	{
		if (t.IsEnum) { t = typeof(long); v = Convert.ToInt64(v); }
		else if (t.IsPrimitive) v = Convert.ChangeType(v, t);
		if (t.IsArray)
		{
			var a = (Array)v;
			w.Write(a == null ? 0 : a.Length);
			if (a != null) foreach (var x in a) Write(w, t.GetElementType(), x);
			return;
		}
		var m = typeof(NetworkWriter).GetMethod("Write", new[] { t });
		if (m != null) { m.Invoke(w, new[] { v }); return; }
		v = v ?? Activator.CreateInstance(t);
		foreach (var f in Fields(t, false)) Write(w, f.FieldType, f.GetValue(v));
	}
	internal static object Read(NetworkReader r, Type t)
	{
		if (t.IsEnum) return Enum.ToObject(t, r.ReadInt64());
		if (t.IsArray)
		{
			var a = Array.CreateInstance(t.GetElementType(), r.ReadInt32());
			for (int i = 0; i < a.Length; i++) a.SetValue(Read(r, t.GetElementType()), i);
			return a;
		}
		var m = typeof(NetworkReader).GetMethod(t == typeof(NetworkInstanceId) ? "ReadNetworkId" : "Read" + t.Name, Type.EmptyTypes);
		if (m != null && !m.IsGenericMethod) return m.Invoke(r, null);
		var o = Activator.CreateInstance(t);
		if (o is MessageBase msg) msg.Deserialize(r);
		else foreach (var f in Fields(t, false)) f.SetValue(o, Read(r, f.FieldType));
		return o;
	}
	// Command/Rpc payload: target, behaviour index, method name, arguments written by the method's parameter types.
	internal static byte[] CallBytes(NetworkBehaviour b, string method, object[] args)
	{
		var ps = Method(b.GetType(), method, args.Length).GetParameters();
		return Bytes(w =>
		{
			w.Write(b.netId); w.Write(b.Index); w.Write(method); w.Write((byte)args.Length);
			for (int i = 0; i < ps.Length; i++) Write(w, ps[i].ParameterType, args[i]);
		});
	}
	internal static void RunCall(NetworkReader r, Func<NetworkInstanceId, NetworkIdentity> find)
	{
		var uv = find(r.ReadNetworkId()); int index = r.ReadInt32(); string name = r.ReadString(); int argc = r.ReadByte();
		if (uv == null) return;
		var b = uv.Behaviours[index];
		var m = Method(b.GetType(), name, argc);
		Call(b, m, m.GetParameters().Select(p => Read(r, p.ParameterType)).ToArray());
	}
	internal static void RunSyncVar(NetworkReader r, Func<NetworkInstanceId, NetworkIdentity> find)
	{
		var uv = find(r.ReadNetworkId()); int index = r.ReadInt32(); string name = r.ReadString();
		if (uv == null) return;
		var b = uv.Behaviours[index];
		var f = Field(b.GetType(), name);
		var v = Read(r, f.FieldType);
		var hook = f.GetCustomAttribute<SyncVarAttribute>()?.hook;
		if (!string.IsNullOrEmpty(hook)) Call(b, Method(b.GetType(), hook, 1), new[] { v });
		f.SetValue(b, v);
	}
	internal static void WriteState(NetworkWriter w, NetworkIdentity uv)
	{
		foreach (var b in uv.Behaviours) foreach (var f in Fields(b.GetType(), true)) Write(w, f.FieldType, f.GetValue(b));
	}
	internal static void ReadState(NetworkReader r, NetworkIdentity uv)
	{
		foreach (var b in uv.Behaviours) foreach (var f in Fields(b.GetType(), true)) f.SetValue(b, Read(r, f.FieldType));
	}
}
public static class NetworkTransport
{
	public static bool Disconnect(int hostId, int connectionId, out byte error)
	{
		var conn = NetworkClient.allClients.Select(c => c.connection).Concat(NetworkServer.connections)
			.FirstOrDefault(c => c != null && c.peer != null && c.hostId == hostId && c.connectionId == connectionId);
		error = (byte)(conn == null ? NetworkError.WrongConnection : NetworkError.Ok);
		conn?.peer.Close();
		return conn != null;
	}
}
public class NetworkConnection : IDisposable
{
	public int hostId = -1, connectionId = -1;
	public bool isReady;
	public string address;
	public NetworkError lastError;
	public List<PlayerController> playerControllers = new();
	internal Peer peer;
	internal Action<short, byte[]> local;
	internal bool isLocal => local != null;
	public bool Send(short msgType, MessageBase msg) => SendByChannel(msgType, msg, 0);
	/// <summary>
	/// channelId is ignored and every message goes over the one TCP stream, in order and reliably;
	/// UNET sends by the chosen channel's quality of service.
	/// </summary>
	public bool SendByChannel(short msgType, MessageBase msg, int channelId) => SendBytes(msgType, Net.Bytes(msg.Serialize));
	internal bool SendBytes(short msgType, byte[] data) { local?.Invoke(msgType, data); return local != null || peer != null && peer.Send(msgType, data); }
	public void Disconnect() { isReady = false; ClientScene.HandleClientDisconnect(this); peer?.Close(); }
	public void Dispose() { }
	internal void SetPlayerController(PlayerController pc)
	{
		while (pc.playerControllerId >= playerControllers.Count) playerControllers.Add(new PlayerController());
		playerControllers[pc.playerControllerId] = pc;
	}
	/// <summary>
	/// The format differs from UNET's, which also reports ready state and channel count.
	/// </summary>
	public override string ToString() => "connection " + connectionId + " (host id " + hostId + ")";
}
public class PlayerController
{
	public short playerControllerId = -1;
	public GameObject gameObject;
}
