using System;
using System.Collections.Generic;
using System.Net;
using IceEngine;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of the online service that hosts, lists and joins game servers (SteamServerManager).
/// </summary>
public abstract class LobbyManager : MonoBehaviour
{
    [Serializable]
    public class HostDataEvent : UnityEvent<HostData>
    {
    }

    public const string KEY_PRESENCE_CONNECT = "connect";
    public static int DEFAULT_PORT = 7777;
    public static int OUT_PORT = 27016;

    public static LobbyManager Instance { get; private set; }

    public HostData currentHost;
    public bool cancelJoin;
    public bool createOnlineServer;
    public PopupScreen connectingPopup;
    public HostDataEvent onHostDataReceived = new HostDataEvent();

    public abstract bool Initiated { get; protected set; }

    protected void Awake()
    {
        Instance = this;
    }

    public abstract void RefreshGameTags();
    public abstract void ClearRichPresence();
    public abstract void SetRichPresence(string key, string value);
    public abstract void CreateLobby(HostData hostData);
    public abstract void ShutDown();
    public abstract void FetchLobbies(Action<List<HostData>> hosts);
    public abstract void CancelConnecting();
    public abstract void JoinLobby(HostData host);

    /// <summary>
    /// Shows the connecting popup; its button cancels the join. Clears an earlier cancel.
    /// </summary>
    public void OpenConnectingPopup()
    {
        cancelJoin = false;
        connectingPopup = ScreenManager.Instance.PushPopup("PopupOk", "#POPUP_TITLE_CONNECTING", "#POPUP_CONNECTING", string.Empty);
        if (connectingPopup == null) return;
        connectingPopup.OnClose += delegate(bool cancel)
        {
            if (cancel) CancelConnecting();
        };
    }

    /// <summary>
    /// The address other players reach this machine at: the LAN_ADDRESS setting (environment), loopback by default.
    /// </summary>
    public static string LocalIPAddress()
    {
        string address = Environment.GetEnvironmentVariable("LAN_ADDRESS");
        return string.IsNullOrEmpty(address) ? IPAddress.Loopback.ToString() : address;
    }

    /// <summary>
    /// Packs the address bytes in network order, as new IPAddress(BitConverter.GetBytes(ip)) reads them back.
    /// </summary>
    protected static uint IPAddressStringToUint(string ip)
    {
        return BitConverter.ToUInt32(IPAddress.Parse(ip).GetAddressBytes(), 0);
    }

    /// <summary>
    /// Reads Steam's host-order address (first byte highest).
    /// </summary>
    protected static string IPAddressUintToString(uint ip)
    {
        return string.Format("{0}.{1}.{2}.{3}", ip >> 24, (ip >> 16) & 255, (ip >> 8) & 255, ip & 255);
    }
}
