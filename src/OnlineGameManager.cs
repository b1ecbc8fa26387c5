using System;
using UnityEngine.Networking;

/// <summary>
/// The online level's shared state: the server's weather reaches every client through it.
/// </summary>
public class OnlineGameManager : NetworkBehaviour
{
    public static OnlineGameManager Instance { get; private set; }

    public static event Action<short> onWindDirChange;
    public static event Action<short> onWindStrChange;
    public static event Action<short> onSkyChange;

    /// <summary>Server side: the weather this manager hands out.</summary>
    public WeatherController weather;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        ((MyNetworkManager)NetworkManager.singleton).AddGameManager(this);
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    /// <summary>
    /// Asks the server for the current weather.
    /// </summary>
    public void CallCmd_GetServerWeather()
    {
        SendCommand("CmdGetServerWeather");
    }

    [Command]
    private void CmdGetServerWeather()
    {
        if (weather != null) weather.SendWeather();
    }

    /// <summary>
    /// Server: gives every client this weather.
    /// </summary>
    public void SetWeather(short windDirection, short windStrength, short sky)
    {
        SendRpc("RpcSetWeather", windDirection, windStrength, sky);
    }

    [ClientRpc]
    private void RpcSetWeather(short windDirection, short windStrength, short sky)
    {
        if (onWindDirChange != null) onWindDirChange(windDirection);
        if (onWindStrChange != null) onWindStrChange(windStrength);
        if (onSkyChange != null) onSkyChange(sky);
    }
}
