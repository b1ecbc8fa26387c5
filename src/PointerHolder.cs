/*
 * Holds references to a pointer's root, body and tip objects.
 */
using UnityEngine.UI;
using UnityEngine;

public class PointerHolder:MonoBehaviour
{
    public GameObject pointerRoot;
    public GameObject pointer;
    public GameObject pointerTip;
}
