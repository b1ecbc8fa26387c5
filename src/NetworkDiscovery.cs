using UnityEngine;

/// <summary>
/// LAN discovery of the game: the host advertises its HostData tags while it runs.
/// </summary>
public class NetworkDiscovery : MonoBehaviour
{
    public string broadcastData = string.Empty;
    public bool running;
    public bool isServer;

    public virtual bool Initialize()
    {
        return true;
    }

    public virtual bool StartAsServer(string data)
    {
        broadcastData = data;
        isServer = running = true;
        return true;
    }

    public virtual void ChangeBroadcastMessage(string data)
    {
        broadcastData = data;
    }

    public virtual void Stop()
    {
        isServer = running = false;
    }
}
