using UnityEngine;

/// <summary>
/// The base class of list labels such as LobbyPlayerLabel.
/// </summary>
public class LabelWithCheckIcon : MonoBehaviour
{
}
