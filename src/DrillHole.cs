using UnityEngine;

/// <summary>
/// A hole drilled in the ice. It freezes over when nobody fishes at it for a while, and shows its
/// highlighted child while the pointer is on it.
/// </summary>
public class DrillHole : MonoBehaviour
{
    [SerializeField] GameObject normalChild;
    [SerializeField] GameObject highlightChild;
    [SerializeField] float freezeTime = 300f;

    public bool isFrozen;

    float idleTime;

    public bool Occupied { get; set; }

    void Start()
    {
        if (FishingPosition.Instance)
            FishingPosition.Instance.AddHole(this);
    }

    void Update()
    {
        idleTime = Occupied ? 0f : idleTime + Time.deltaTime;
        if (idleTime >= freezeTime)
            isFrozen = true;
    }

    public void ChangeChild(bool highlighted)
    {
        normalChild.SetActive(!highlighted);
        highlightChild.SetActive(highlighted);
    }
}
