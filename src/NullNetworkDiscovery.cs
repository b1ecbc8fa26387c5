/// <summary>
/// Discovery that does nothing: servers are found through the Steam server lists instead.
/// </summary>
public class NullNetworkDiscovery : NetworkDiscovery
{
    public override bool Initialize()
    {
        return false;
    }

    public override bool StartAsServer(string data)
    {
        return false;
    }

    public override void ChangeBroadcastMessage(string data)
    {
    }

    public override void Stop()
    {
    }
}
