using UnityEngine;
using IceEngine;

/// <summary>
/// The message panel in front of the VR player: shows a translated text after a delay, for a time.
/// </summary>
public class VRTutorial : MonoBehaviour
{
    public static VRTutorial Instance;

    [SerializeField] GameObject panel;
    [SerializeField] TextMesh text;

    float showAt = -1f;
    float hideAt = -1f;

    void Awake()
    {
        Instance = this;
        panel.SetActive(false);
    }

    /// <summary>
    /// A duration of 0 keeps the message until SetHideTime or the next message.
    /// </summary>
    public void Show(string key, float delay, float duration)
    {
        text.text = Translate.String(key);
        showAt = Time.time + delay;
        hideAt = duration > 0f ? showAt + duration : -1f;
    }

    public void SetHideTime(float seconds)
    {
        hideAt = Time.time + seconds;
    }

    void Update()
    {
        if (showAt >= 0f && Time.time >= showAt)
        {
            panel.SetActive(true);
            showAt = -1f;
        }
        if (hideAt >= 0f && Time.time >= hideAt)
        {
            panel.SetActive(false);
            hideAt = -1f;
        }
    }
}
