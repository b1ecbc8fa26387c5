/// <summary>
/// Steam P2P authentication packets between a joining client and the host.
/// </summary>
public enum ConnectionMessageType : byte
{
    MsgServerPassAuthentication
}
