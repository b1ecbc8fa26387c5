using UnityEngine;

/// <summary>
/// A scene object that reacts to a click (Clicker).
/// </summary>
public abstract class Clickable : MonoBehaviour
{
    public abstract void Clicked(RaycastHit hit);
}
