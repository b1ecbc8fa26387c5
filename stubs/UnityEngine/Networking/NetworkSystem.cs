// Stand-in for UNET's stock messages (UnityEngine.Networking.NetworkSystem).
namespace UnityEngine.Networking.NetworkSystem;
public class StringMessage : MessageBase { public string value; public StringMessage() { } public StringMessage(string v) { value = v; } }
public class IntegerMessage : MessageBase { public int value; public IntegerMessage() { } public IntegerMessage(int v) { value = v; } }
public class EmptyMessage : MessageBase { }
public class ErrorMessage : MessageBase { public int errorCode; }
public class AddPlayerMessage : MessageBase { public short playerControllerId; public int msgSize; public byte[] msgData; }
