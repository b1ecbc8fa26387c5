// Stand-in for Unity's UnityEngine.VR (VRDevice, VRSettings, InputTracking): a headset only when UNITY_VR_DEVICE names one.
namespace UnityEngine.VR
{
    public static class VRDevice
    {
        internal static string Present { get { return System.Environment.GetEnvironmentVariable("UNITY_VR_DEVICE") ?? ""; } }
        public static bool isPresent { get { return Present != ""; } }
    }
    public static class VRSettings
    {
        static string loaded = VRDevice.Present;
        static bool on = VRDevice.isPresent;
        public static string loadedDeviceName { get { return loaded; } }
        public static bool enabled { get { return on; } set { on = value && loaded != ""; } }
        public static void LoadDeviceByName(string deviceName)
        {
            loaded = VRDevice.isPresent && string.Equals(deviceName, VRDevice.Present, System.StringComparison.OrdinalIgnoreCase) ? VRDevice.Present : "";
            on = loaded != "";
        }
    }
    public static class InputTracking
    {
        /// <summary>
        /// Does nothing; Unity resets the tracked origin to the headset's current pose.
        /// </summary>
        public static void Recenter() { }
    }
}
