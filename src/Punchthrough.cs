using System;

/// <summary>
/// Finds the address other players reach this machine at (LobbyManager.LocalIPAddress), known at once, so
/// onIPFound (for a late answer) is not raised.
/// </summary>
public class Punchthrough
{
    public event Action<string> onIPFound;

    public string IP { get; private set; }

    public Punchthrough()
    {
        IP = LobbyManager.LocalIPAddress();
    }
}
