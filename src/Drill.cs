using UnityEngine;

/// <summary>
/// The player's ice drill: shows the equipped drill model and runs its drilling animation.
/// </summary>
public class Drill : MonoBehaviour
{
    [SerializeField] GameObject[] models;
    [SerializeField] Animator animator;

    public void EquipDrill(int index)
    {
        for (int i = 0; i < models.Length; i++)
            models[i].SetActive(i == index);
    }

    public void SkipToFishingState()
    {
        animator.Play("Fishing", 0, 1f);
    }
}
