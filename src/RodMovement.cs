using UnityEngine;

/// <summary>
/// The jig on the rod's line: sinks to the set depth at the rod's speed and comes back up.
/// </summary>
public class RodMovement : MonoBehaviour
{
    [SerializeField] float metersPerSecond = 1f;

    float depth;

    public float MetersPerSecond
    {
        get { return metersPerSecond; }
    }

    public void SetDepth(float depth)
    {
        this.depth = depth;
    }

    void Update()
    {
        Vector3 p = transform.localPosition;
        p.y = Mathf.MoveTowards(p.y, -depth, metersPerSecond * Time.deltaTime);
        transform.localPosition = p;
    }
}
