using UnityEngine;

/// <summary>
/// Shows the chosen fishing depth (a share of the water depth at the hole) and the jig going down.
/// </summary>
public class DepthMeter : MonoBehaviour
{
    [SerializeField] Transform indicator;
    [SerializeField] Transform jigMarker;
    [SerializeField] float height = 1f;

    float selected = 0.5f;
    float jigDepth;
    float jigTarget;
    float metersPerSecond;

    public float SelectedDepth
    {
        get { return selected * Configure.Instance.PlayerLocationDepth; }
    }

    public void MoveIndicator(float delta)
    {
        selected = Mathf.Clamp01(selected + delta);
        indicator.localPosition = Vector3.down * selected * height;
    }

    /// <summary>
    /// Sends the jig marker down to the chosen depth and returns that depth.
    /// </summary>
    public float PutDown(float metersPerSecond)
    {
        this.metersPerSecond = metersPerSecond;
        jigTarget = SelectedDepth;
        return jigTarget;
    }

    public void PullUp()
    {
        jigTarget = 0f;
    }

    void Update()
    {
        jigDepth = Mathf.MoveTowards(jigDepth, jigTarget, metersPerSecond * Time.deltaTime);
        float water = Configure.Instance.PlayerLocationDepth;
        jigMarker.localPosition = Vector3.down * (water > 0f ? jigDepth / water : 0f) * height;
    }
}
