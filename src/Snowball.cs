/*
 * A pooled projectile: Activate places it and launches it with physics, and any collision plays
 * its particles. Deactivate freezes the body and hides the mesh, while isActive tells the pool
 * whether the snowball is in flight.
 */
using UnityEngine;

public class Snowball : MonoBehaviour {

    [SerializeField]
    private ParticleSystem particles;
    [SerializeField]
    private GameObject mesh;
    [SerializeField]
    private Rigidbody body;

    public bool isActive { get; private set; }

    public void Activate(Vector3 startPosition, Vector3 throwDirection, float throwStr)
    {
        transform.position = startPosition;
        isActive = true;
        body.isKinematic = false;
        mesh.SetActive(true);
        body.velocity = throwDirection * throwStr;
    }

    public void Deactivate()
    {
        isActive = false;
        body.isKinematic = true;
        mesh.SetActive(false);
    }

    void OnCollisionEnter(Collision other)
    {
        particles.Play();
        Deactivate();
    }
}
