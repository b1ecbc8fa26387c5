using UnityEngine;

/// <summary>
/// Shows a menu canvas in front of the VR camera; with useMenuBG the menu background is shown
/// behind it.
/// </summary>
public class ScreenToVR : MonoBehaviour
{
    public bool useMenuBG;
}
