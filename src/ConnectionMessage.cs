/*
 * Packs a connection answer into a byte array with BinaryWriter and unpacks it with BinaryReader.
 * The two methods must keep the same field order and widths.
 */
using System.IO;

/// <summary>
/// The host's answer to a Steam auth ticket: its Steam id and the address to connect to.
/// </summary>
public class ConnectionMessage
{
    public ConnectionMessageType msgType;
    public ulong id;
    public uint ip;
    public ushort port;
    public string text;

    public ConnectionMessage(ConnectionMessageType msgType, ulong id, uint ip, ushort port, string text)
    {
        this.msgType = msgType;
        this.id = id;
        this.ip = ip;
        this.port = port;
        this.text = text;
    }

    public static byte[] ToBytes(ConnectionMessage message)
    {
        using (var stream = new MemoryStream())
        using (var writer = new BinaryWriter(stream))
        {
            // Byte order: message type as one byte, id as 8 bytes, ip as 4, port as 2, then the
            // text with a length prefix.
            writer.Write((byte)message.msgType);
            writer.Write(message.id);
            writer.Write(message.ip);
            writer.Write(message.port);
            // A null text is sent as an empty string.
            writer.Write(message.text ?? string.Empty);
            writer.Flush();
            return stream.ToArray();
        }
    }

    public static ConnectionMessage FromBytes(byte[] bytes)
    {
        using (var reader = new BinaryReader(new MemoryStream(bytes)))
        {
            // C# evaluates arguments left to right, so the reads happen in the same order the
            // fields were written.
            return new ConnectionMessage((ConnectionMessageType)reader.ReadByte(), reader.ReadUInt64(), reader.ReadUInt32(), reader.ReadUInt16(), reader.ReadString());
        }
    }
}
