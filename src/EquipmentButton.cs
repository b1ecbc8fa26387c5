using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button of one item in an equipment panel: picture, name, owned consumables and the check mark
/// of equipped gear.
/// </summary>
public class EquipmentButton : MonoBehaviour
{
    /// <summary>
    /// Raised with the button whose item was selected, so the others update their check marks.
    /// </summary>
    public static Action<EquipmentButton> OnItemSelect;

    public Image itemPicture;
    /// <summary>Item type (ItemManager.TYPE_*).</summary>
    public int itemType;

    [SerializeField]
    protected GameObject checkImage;
    [SerializeField]
    private Text nameLabel;
    [SerializeField]
    private Text consumablesLabel;

    private int consumables;

    public string Key { get; private set; }

    public string ItemName { get; private set; }

    /// <summary>
    /// Owned amount of a consumable; setting it shows it.
    /// </summary>
    public int Consumables
    {
        get { return consumables; }
        set
        {
            consumables = value;
            if (consumablesLabel)
            {
                consumablesLabel.text = value > 0 ? value.ToString() : string.Empty;
            }
        }
    }

    public virtual void OnEnable()
    {
    }

    public virtual void OnDisable()
    {
    }

    public virtual void SetCheckedImage(bool active)
    {
        if (checkImage)
        {
            checkImage.SetActive(active);
        }
    }

    public virtual void Init(string key, string spriteName, Canvas parentCanvas)
    {
        Key = key;
        gameObject.name = key;
        ItemManager.Item item = ItemManager.Instance.GetItem(key);
        ItemName = IceEngine.Translate.String(item.name);
        if (nameLabel)
        {
            nameLabel.text = ItemName;
        }
        if (itemPicture)
        {
            itemPicture.sprite = Resources.Load("Sprites/Items/" + spriteName) as Sprite;
        }
        int owned;
        UserPlayerConfigure.Instance.UserInventory.Consumables.TryGetValue(key, out owned);
        Consumables = owned;
        SetCheckedImage(UserPlayerConfigure.Instance.UserInventory.IsEquipped(key));
    }
}
