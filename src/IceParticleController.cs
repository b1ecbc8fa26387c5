/*
 * Stretches a particle system over the whole active terrain and reshapes it when the online game
 * manager reports wind changes. It subscribes in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class IceParticleController : MonoBehaviour {

    Terrain terrain;
    ParticleSystem particles;

    void Start()
    {
        terrain = Terrain.activeTerrain;
        particles = GetComponent<ParticleSystem>();
        transform.position = new Vector3(terrain.terrainData.size.x / 2.0f, 2.0f, terrain.terrainData.size.z / 2.0f);
        transform.localScale = new Vector3(terrain.terrainData.size.x, 1.0f, terrain.terrainData.size.z);

        OnlineGameManager.onWindDirChange += WindDirChange;
        OnlineGameManager.onWindStrChange += WindStrChange;
    }
    void OnDestroy()
    {
        OnlineGameManager.onWindDirChange -= WindDirChange;
        OnlineGameManager.onWindStrChange -= WindStrChange;
    }


    void WindDirChange(short direction)
    {
        // Resetting the rotation first makes the yaw absolute, so the effect points opposite the
        // reported direction; for example, 90 gives 270 degrees.
        transform.rotation = Quaternion.identity;
        transform.Rotate(Vector3.up * (180.0f + direction));
    }
    void WindStrChange(short strength)
    {
        particles.startLifetime = strength;
        particles.startSpeed = strength * 1.5f;
        ParticleSystem.EmissionModule emission = particles.emission;
        // rate is a struct copy, so it must be assigned back. Strength 3 gives a lifetime of 3, a
        // speed of 4.5 and a fixed rate of 30.
        ParticleSystem.MinMaxCurve rate = emission.rate;
        rate.constantMax = 10 * strength;
        rate.constantMin = rate.constantMax;
        emission.rate = rate;
    }
}
