using UnityEngine;

/// <summary>
/// Jigging the lure: a jig draws fish for a while, and the pull fades.
/// </summary>
public class JigControls : MonoBehaviour
{
    [SerializeField] float fadeTime = 3f;

    public float Attraction { get; private set; }

    public void PutDown()
    {
        Attraction = 0f;
    }

    public void Jig()
    {
        Attraction = 1f;
    }

    void Update()
    {
        Attraction = Mathf.MoveTowards(Attraction, 0f, Time.deltaTime / fadeTime);
    }
}
