// Stand-in for the SteamVR plug-in's OpenVR types (Valve.VR): enums and controller state values.
namespace Valve.VR
{
    public enum ETrackingUniverseOrigin { TrackingUniverseSeated, TrackingUniverseStanding, TrackingUniverseRawAndUncalibrated }
    public enum ETrackedDeviceClass { Invalid, HMD, Controller, GenericTracker, TrackingReference }
    public enum EVRButtonId { k_EButton_System = 0, k_EButton_ApplicationMenu = 1, k_EButton_Grip = 2, k_EButton_Axis0 = 32, k_EButton_Axis1 = 33, k_EButton_SteamVR_Touchpad = 32, k_EButton_SteamVR_Trigger = 33 }
    public struct VRControllerAxis_t { public float x, y; }
    public struct VRControllerState_t { public uint unPacketNum; public ulong ulButtonPressed, ulButtonTouched; public VRControllerAxis_t rAxis0; }
}
