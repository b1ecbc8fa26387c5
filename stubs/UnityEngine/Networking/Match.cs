// Stand-in for UNET's matchmaking namespaces (UnityEngine.Networking.Match, .Types): no matchmaking service here.
namespace UnityEngine.Networking.Match { public class NetworkMatch : MonoBehaviour { } }
// Kept only so that CommandLineScene's `using UnityEngine.Networking.Types;` names a namespace that exists.
namespace UnityEngine.Networking.Types { public enum NetworkID { } }
