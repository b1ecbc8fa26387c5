// Stand-in for UNET's NetworkIdentity, NetworkBehaviour and attributes (UnityEngine.Networking): net ids, roles, SyncVars, Commands, Rpcs.
using System;
using System.Reflection;
namespace UnityEngine.Networking;
public sealed class NetworkIdentity : MonoBehaviour
{
	[NonSerialized] internal bool m_IsServer;
	[NonSerialized] internal GameObject prefab;
	[field: NonSerialized] public NetworkInstanceId netId { get; internal set; }
	public bool isServer => m_IsServer && NetworkServer.active;
	[field: NonSerialized] public bool isClient { get; internal set; }
	[field: NonSerialized] public bool isLocalPlayer { get; internal set; }
	[field: NonSerialized] public NetworkConnection connectionToClient { get; internal set; }
	[field: NonSerialized] public NetworkConnection connectionToServer { get; internal set; }
	internal NetworkBehaviour[] Behaviours => GetComponents<NetworkBehaviour>();
	internal void Each(Action<NetworkBehaviour> f) { foreach (var b in Behaviours) Net.Guard(() => f(b)); }
	void Awake() { prefab = ClientScene.FindPrefab(name); }
	void OnDestroy() { if (m_IsServer && ReferenceEquals(NetworkServer.Find(netId), this)) NetworkServer.Unspawn(this, false); }
}
[RequireComponent(typeof(NetworkIdentity))]
public class NetworkBehaviour : MonoBehaviour
{
	NetworkIdentity Identity => Net.Identity(gameObject);
	internal int Index => Array.IndexOf(Identity.Behaviours, this);
	protected bool syncVarHookGuard { get; set; }
	public bool isServer => Identity.isServer;
	public bool isClient => Identity.isClient;
	public bool isLocalPlayer => Identity.isLocalPlayer;
	public NetworkInstanceId netId => Identity.netId;
	public NetworkConnection connectionToClient => Identity.connectionToClient;
	public NetworkConnection connectionToServer => Identity.connectionToServer;
	public virtual void OnStartServer() { }
	public virtual void OnStartClient() { }
	public virtual void OnStartLocalPlayer() { }
	// As the weaver's SyncVar setter: on a host the hook runs once; the field is set here, and a change made on the server reaches every client's copy.
	protected void SetSyncVar<T>(string fieldName, T value)
	{
		var f = Net.Field(GetType(), fieldName);
		var hook = f.GetCustomAttribute<SyncVarAttribute>()?.hook;
		if (!string.IsNullOrEmpty(hook) && NetworkServer.localClientActive && !syncVarHookGuard)
		{
			syncVarHookGuard = true;
			try { Net.Call(this, Net.Method(GetType(), hook, 1), new object[] { value }); } finally { syncVarHookGuard = false; }
		}
		bool changed = !Equals(f.GetValue(this), value);
		f.SetValue(this, value);
		var uv = Identity;
		// A server-side change is broadcast at once as a one-field message, whereas UNET sets a
		// dirty bit and sends changed SyncVars in a later update.
		if (changed && uv.isServer && !uv.netId.IsEmpty())
			NetworkServer.Broadcast(MsgType.UpdateVars, Net.Bytes(w => { w.Write(uv.netId); w.Write(Index); w.Write(fieldName); Net.Write(w, f.FieldType, value); }), false);
	}
	/// <summary>
	/// There is no authority check here, so any object sends the command, unlike UNET, which
	/// refuses commands from objects the client has no authority over.
	/// </summary>
	protected void SendCommand(string methodName, params object[] args)
	{
		if (isServer) { Net.Call(this, Net.Method(GetType(), methodName, args.Length), args); return; }
		(ClientScene.readyConnection ?? connectionToServer).SendBytes(MsgType.Command, Net.CallBytes(this, methodName, args));
	}
	protected void SendRpc(string methodName, params object[] args)
	{
		NetworkServer.Broadcast(MsgType.Rpc, Net.CallBytes(this, methodName, args), true);
	}
}
public class SyncVarAttribute : Attribute { public string hook; }
public class CommandAttribute : Attribute { }
public class ClientRpcAttribute : Attribute { }
