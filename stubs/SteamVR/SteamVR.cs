// Stand-in for the SteamVR plug-in's SteamVR, SteamVR_Render and SteamVR_Camera: present only when Unity VR runs the OpenVR device.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VR;
using Valve.VR;

public class SteamVR
{
    static SteamVR current;
    public static SteamVR instance
    {
        get
        {
            if (!VRSettings.enabled || !string.Equals(VRSettings.loadedDeviceName, "OpenVR", System.StringComparison.OrdinalIgnoreCase)) return null;
            return current ?? (current = new SteamVR());
        }
    }
    public string hmd_TrackingSystemName { get { return System.Environment.GetEnvironmentVariable("STEAMVR_TRACKING_SYSTEM") ?? ""; } }
}
public class SteamVR_Render : MonoBehaviour
{
    static SteamVR_Render current;
    static readonly List<SteamVR_Camera> cameras = new List<SteamVR_Camera>();
    public ETrackingUniverseOrigin trackingSpace = ETrackingUniverseOrigin.TrackingUniverseStanding;
    public static SteamVR_Render instance
    {
        get
        {
            if (current == null) current = FindObjectOfType<SteamVR_Render>();
            if (current == null) current = new GameObject("[SteamVR]").AddComponent<SteamVR_Render>();
            return current;
        }
    }
    internal static void Add(SteamVR_Camera vrcam) { cameras.Add(vrcam); }
    internal static void Remove(SteamVR_Camera vrcam) { cameras.Remove(vrcam); }
    public static SteamVR_Camera Top() { return cameras.Count > 0 ? cameras[cameras.Count - 1] : null; }
}
public class SteamVR_Camera : MonoBehaviour
{
    public Transform offset { get { return transform.parent; } }
    void OnEnable() { SteamVR_Render.Add(this); }
    void OnDisable() { SteamVR_Render.Remove(this); }
}
