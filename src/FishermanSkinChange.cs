using UnityEngine;

/// <summary>
/// The angler preview model: body, cloth color and the rod in the chosen hand.
/// </summary>
public class FishermanSkinChange : MonoBehaviour
{
    [SerializeField]
    private SkinnedMeshRenderer body;
    [SerializeField]
    private GameObject rodLeft;
    [SerializeField]
    private GameObject rodRight;

    public void SetModel(FishermanSkin skin)
    {
        body.sharedMesh = skin.mesh;
        body.sharedMaterial = skin.material;
    }

    public void SetColor(Color color)
    {
        body.material.SetColor("_Color", color);
    }

    public void SetRodActive(bool leftHanded)
    {
        rodLeft.SetActive(leftHanded);
        rodRight.SetActive(!leftHanded);
    }
}
