using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A record line: title and value.
/// </summary>
public class LabelWithDetails : MonoBehaviour
{
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text label;

    public string Title
    {
        set { title.text = value; }
    }

    public string Label
    {
        set { label.text = value; }
    }
}
