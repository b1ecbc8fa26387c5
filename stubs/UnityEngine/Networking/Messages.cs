// Stand-in for UNET's messages (UnityEngine.Networking): MessageBase written from public fields, writer, reader, ids, errors.
using System;
using System.IO;
namespace UnityEngine.Networking;
public delegate void NetworkMessageDelegate(NetworkMessage netMsg);
public abstract class MessageBase
{
	/// <summary>
	/// UNET's base methods are empty and leave each message's code to its Weaver; here both read
	/// and write the fields through reflection, in the order Net.Fields gives, so that order sets
	/// the wire layout and must be the same on both ends.
	/// </summary>
	public virtual void Serialize(NetworkWriter writer) { foreach (var f in Net.Fields(GetType(), false)) Net.Write(writer, f.FieldType, f.GetValue(this)); }
	public virtual void Deserialize(NetworkReader reader) { foreach (var f in Net.Fields(GetType(), false)) f.SetValue(this, Net.Read(reader, f.FieldType)); }
}
public class NetworkMessage
{
	public short msgType;
	public NetworkConnection conn;
	public NetworkReader reader;
	public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() => reader.ReadMessage<TMsg>();
}
public class NetworkWriter
{
	readonly MemoryStream m_Stream = new MemoryStream();
	readonly BinaryWriter w;
	public NetworkWriter() { w = new BinaryWriter(m_Stream); }
	public byte[] ToArray() => m_Stream.ToArray();
	public void Write(byte value) => w.Write(value);
	public void Write(short value) => w.Write(value);
	public void Write(int value) => w.Write(value);
	public void Write(uint value) => w.Write(value);
	public void Write(long value) => w.Write(value);
	public void Write(ulong value) => w.Write(value);
	public void Write(float value) => w.Write(value);
	public void Write(bool value) => w.Write(value);
	public void Write(string value) => w.Write(value ?? "");
	public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
	public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
	public void Write(NetworkInstanceId value) => Write(value.Value);
}
public class NetworkReader
{
	readonly BinaryReader r;
	public NetworkReader(byte[] buffer) { r = new BinaryReader(new MemoryStream(buffer ?? new byte[0], false)); }
	public byte ReadByte() => r.ReadByte();
	public short ReadInt16() => r.ReadInt16();
	public int ReadInt32() => r.ReadInt32();
	public uint ReadUInt32() => r.ReadUInt32();
	public long ReadInt64() => r.ReadInt64();
	public ulong ReadUInt64() => r.ReadUInt64();
	public float ReadSingle() => r.ReadSingle();
	public bool ReadBoolean() => r.ReadBoolean();
	public string ReadString() => r.ReadString();
	public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
	public Quaternion ReadQuaternion() => new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
	public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadUInt32());
	public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() { var msg = new TMsg(); msg.Deserialize(this); return msg; }
}
[Serializable]
public struct NetworkInstanceId
{
	readonly uint m_Value;
	public NetworkInstanceId(uint value) { m_Value = value; }
	public uint Value => m_Value;
	public bool IsEmpty() => m_Value == 0;
	public override bool Equals(object obj) => obj is NetworkInstanceId o && o.m_Value == m_Value;
	public override int GetHashCode() => (int)m_Value;
	public override string ToString() => m_Value.ToString();
}
// The stand-in's own message ids, below the game's own (MessageIDs start at 201). ClientScene handles the ids up to Rpc.
public class MsgType
{
	internal const short ObjectSpawn = 1, ObjectDestroy = 2, Owner = 3, UpdateVars = 4, Rpc = 5, Command = 6,
		Disconnect = 8, Error = 9, Ready = 10, NotReady = 11, AddPlayer = 12, Scene = 13;
	public const short Connect = 7;
}
public enum NetworkError { Ok, WrongConnection, BadMessage, Timeout, DNSFailure }
