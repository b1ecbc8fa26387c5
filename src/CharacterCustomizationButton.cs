/*
 * Each button stands for one customization item. The InitAs methods pass in the scene's matching
 * preview method. Init stores the item, names the object after its id and shows its name or price
 * and its lock state. A click then previews the item, reports the selection to the scene and, if
 * the item is owned by then, wears it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button of one skin, hat, color or charm: a click previews it, selects it for buying and, when
/// owned, wears it.
/// </summary>
public class CharacterCustomizationButton : MonoBehaviour
{
    [SerializeField]
    private Text label;
    [SerializeField]
    private Image image;
    [SerializeField]
    private GameObject lockedGraphics;

    /// <summary>
    /// Set by Init; Refresh reads it, so Init must run before Refresh.
    /// </summary>
    private CustomizationObject item;

    public void InitAsSkin(CustomizationSkin skin, PlayerSettingsScene scene)
    {
        Init(skin, scene, scene.ShowSkin);
    }

    public void InitAsHat(CustomizationHat hat, PlayerSettingsScene scene)
    {
        Init(hat, scene, scene.ShowHat);
    }

    public void InitAsColor(CustomizationColor color, PlayerSettingsScene scene)
    {
        Init(color, scene, scene.ShowColor);
        // The image is optional; when present, it shows the color as a swatch.
        if (image)
        {
            image.color = color.color;
        }
    }

    public void InitAsCharm(CustomizationCharm charm, PlayerSettingsScene scene)
    {
        Init(charm, scene, scene.ShowCharm);
    }

    private void Init(CustomizationObject item, PlayerSettingsScene scene, System.Action<string> show)
    {
        this.item = item;
        // The object is named after the item id, so it can be found by that id, e.g. with
        // GameObject.Find.
        gameObject.name = item.id;
        Refresh();
        GetComponent<Button>().onClick.AddListener(delegate
        {
            show(item.id);
            scene.OnItemSelected(item);
            // Ownership is checked at click time, so an item bought after the button was set up is
            // worn on its next click.
            if (item.IsOwned())
            {
                CharacterSetup.Instance.SetCurrent(item);
            }
        });
    }

    /// <summary>
    /// Owned items show their name, others their price.
    /// </summary>
    private void Refresh()
    {
        bool owned = item.IsOwned();
        if (label)
        {
            // An item with price 0 or less counts as owned, so its label shows its id instead of a
            // price.
            label.text = owned ? item.id : item.price.ToString();
        }
        if (lockedGraphics)
        {
            lockedGraphics.SetActive(!owned);
        }
    }
}
