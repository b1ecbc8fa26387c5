using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A ticker: a line of text that scrolls from right to left and starts over.
/// </summary>
public class TextScroller : MonoBehaviour
{
    [SerializeField]
    private Text text;
    [SerializeField]
    private float speed = 50f;
    [SerializeField]
    private float width = 1000f;

    public void Clear()
    {
        text.text = string.Empty;
        text.transform.localPosition = new Vector3(width, 0f, 0f);
    }

    public void AddToText(string line)
    {
        text.text += line;
    }

    private void Update()
    {
        Vector3 p = text.transform.localPosition;
        p.x -= speed * Time.deltaTime;
        // Starts over at the right edge once the line has left on the left.
        if (p.x < -width - text.text.Length * 10f)
        {
            p.x = width;
        }
        text.transform.localPosition = p;
    }
}
