using UnityEngine;

/// <summary>
/// Shop button for bonus money from watching an ad; there are no ads on this platform.
/// </summary>
public class AdBonusButton : MonoBehaviour
{
}
