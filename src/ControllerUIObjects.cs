using UnityEngine;

/// <summary>
/// The tooltips and labels of one controller model.
/// </summary>
public class ControllerUIObjects : MonoBehaviour
{
    public GameObject menuTooltip;
    public GameObject triggerTooltip;
    public GameObject padDownTooltip;
    public GameObject padUpTooltip;
    public GameObject trigger;
}
