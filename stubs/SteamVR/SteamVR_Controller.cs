// Stand-in for the SteamVR plug-in's controllers (SteamVR_TrackedController, SteamVR_Controller, ClickedEventArgs): events raised by callers, haptic pulses recorded.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VR;
using Valve.VR;

public struct ClickedEventArgs
{
    public uint controllerIndex;
}
public delegate void ClickedEventHandler(object sender, ClickedEventArgs e);
public class SteamVR_TrackedController : MonoBehaviour
{
    public uint controllerIndex;
    public VRControllerState_t controllerState;
    public event ClickedEventHandler MenuButtonClicked;
    public event ClickedEventHandler TriggerClicked;
    public event ClickedEventHandler PadClicked;
    public event ClickedEventHandler PadUnclicked;
    public virtual void OnMenuClicked(ClickedEventArgs e) { if (MenuButtonClicked != null) MenuButtonClicked(this, e); }
    public virtual void OnTriggerClicked(ClickedEventArgs e) { if (TriggerClicked != null) TriggerClicked(this, e); }
    public virtual void OnPadClicked(ClickedEventArgs e) { if (PadClicked != null) PadClicked(this, e); }
    public virtual void OnPadUnclicked(ClickedEventArgs e) { if (PadUnclicked != null) PadUnclicked(this, e); }
}
public class SteamVR_Controller
{
    public enum DeviceRelation { FarthestRight }
    public class Device
    {
        public readonly List<ushort> hapticPulses = new List<ushort>();
        public Device(uint i) { index = i; }
        public uint index { get; private set; }
        public void TriggerHapticPulse(ushort durationMicroSec, EVRButtonId buttonId) { hapticPulses.Add(durationMicroSec); }
    }
    static readonly Dictionary<int, Device> devices = new Dictionary<int, Device>();
    public static Device Input(int deviceIndex)
    {
        Device d;
        if (!devices.TryGetValue(deviceIndex, out d)) devices[deviceIndex] = d = new Device((uint)deviceIndex);
        return d;
    }
    // The farthest right of the tracked controllers, the only relation the game asks for.
    public static int GetDeviceIndex(DeviceRelation relation, ETrackedDeviceClass deviceClass, int relativeTo)
    {
        if (!VRDevice.isPresent) return -1;
        SteamVR_TrackedController best = null;
        foreach (var c in Object.FindObjectsOfType<SteamVR_TrackedController>())
            if (best == null || c.transform.position.x >= best.transform.position.x) best = c;
        return best == null ? -1 : (int)best.controllerIndex;
    }
}
