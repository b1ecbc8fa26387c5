// Stand-in for UNET's matchmaking namespaces (UnityEngine.Networking.Match, .Types): no matchmaking service here.
namespace UnityEngine.Networking.Match { public class NetworkMatch : MonoBehaviour { } }
namespace UnityEngine.Networking.Types { public enum NetworkID : ulong { Invalid = ulong.MaxValue } }
