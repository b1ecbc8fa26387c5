using UnityEngine.Networking;

/// <summary>
/// A chat line, notice or command. GotFish carries "fish id:weight"; Announcement carries
/// ';'-separated translation keys.
/// </summary>
public class ChatMessage : MessageBase
{
    public string message;
    public string sender;
    public ChatMessageType type;
}
