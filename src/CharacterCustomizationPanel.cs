using UnityEngine;

/// <summary>
/// One tab of the player settings' customization (skins, hats, colors or charms).
/// </summary>
public class CharacterCustomizationPanel : MonoBehaviour
{
    /// <summary>Parent of the item buttons.</summary>
    public Transform content;

    public PlayerSettingsScene scene { get; set; }

    /// <summary>
    /// Shows this tab instead of the one shown before and drops the buy selection.
    /// </summary>
    public void SetActive()
    {
        if (scene.activePanel != null && scene.activePanel != this)
        {
            scene.activePanel.gameObject.SetActive(false);
        }
        scene.activePanel = this;
        gameObject.SetActive(true);
        scene.ClearBuySelection();
    }
}
