using UnityEngine;

/// <summary>
/// LAN discovery of the game: the host advertises its HostData tags while it runs.
/// </summary>
public abstract class NetworkDiscovery : MonoBehaviour
{
    public abstract bool Initialize();

    public abstract bool StartAsServer(string data);

    public abstract void ChangeBroadcastMessage(string data);

    public abstract void Stop();
}
