// Stand-in for the SteamVR plug-in's OpenVR types (Valve.VR): enums and controller state values.
namespace Valve.VR
{
    public enum ETrackingUniverseOrigin { TrackingUniverseSeated, TrackingUniverseStanding }
    public enum ETrackedDeviceClass { Controller }
    public enum EVRButtonId { k_EButton_Axis0 }
    public struct VRControllerAxis_t { public float y; }
    public struct VRControllerState_t { public VRControllerAxis_t rAxis0; }
}
