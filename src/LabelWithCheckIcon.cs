using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list label with a check mark, e.g. a lobby player who is ready.
/// </summary>
public class LabelWithCheckIcon : MonoBehaviour
{
    public Text label;
    public GameObject checkIcon;

    public string Label
    {
        set { label.text = value; }
    }

    public bool Checked
    {
        set { checkIcon.SetActive(value); }
    }
}
