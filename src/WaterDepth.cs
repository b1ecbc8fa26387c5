using UnityEngine;

/// <summary>
/// The lake's water surface. The water depth at a point is the surface height minus the lake bed
/// (terrain) height there; zero or less is dry land.
/// </summary>
public class WaterDepth : MonoBehaviour
{
    static WaterDepth instance;

    void OnEnable()
    {
        instance = this;
    }

    public static float GetWaterDepth(Vector3 point)
    {
        Terrain terrain = Terrain.activeTerrain;
        if (!instance || !terrain)
            return 0f;
        return instance.transform.position.y - terrain.transform.position.y - terrain.SampleHeight(point);
    }
}
