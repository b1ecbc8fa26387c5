using UnityEngine;

/// <summary>
/// The player's backpack, taken off and set down while fishing.
/// </summary>
public class Backbag : MonoBehaviour
{
    [SerializeField] Animator animator;

    public void SkipToFishingState()
    {
        animator.Play("Fishing", 0, 1f);
    }
}
