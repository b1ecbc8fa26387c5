using UnityEngine;

/// <summary>
/// Marks where the user player is walking to.
/// </summary>
public class DestinationMarker : MonoBehaviour
{
    [SerializeField] Material moveMaterial;

    public void SetMoveMaterial()
    {
        GetComponent<Renderer>().sharedMaterial = moveMaterial;
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
