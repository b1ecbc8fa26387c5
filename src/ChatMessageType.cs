/// <summary>
/// Kinds of chat line; the receiver formats each kind differently.
/// </summary>
public enum ChatMessageType
{
    Chat,
    Info_PlayerJoin,
    Info_PlayerLeft,
    GotFish,
    Announcement,
    Command
}
