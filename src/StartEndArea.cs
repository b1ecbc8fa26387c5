using UnityEngine;

/// <summary>
/// Where the competition starts and ends; sits on the level object and places the start area marker.
/// </summary>
public class StartEndArea : MonoBehaviour
{
    public Vector3 position;
    public float radius = 10f;

    [SerializeField] StartAreaGenerator marker;

    void Start()
    {
        if (marker)
        {
            marker.transform.position = position;
            marker.Generate(radius);
        }
    }
}
