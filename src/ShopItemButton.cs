using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop item button.
/// </summary>
public class ShopItemButton : EquipmentButton 
{
    #region private variables.

    /// <summary>
    /// The object for owned state.
    /// </summary>
	[SerializeField]
    private GameObject ownedGraphics;

    /// <summary>
    /// The object that we show on hover.
    /// </summary>
	[SerializeField]
    private GameObject hilightGraphics;

    /// <summary>
    /// Price label.
    /// </summary>
	[SerializeField]
	private Text priceLabel;

    /// <summary>
    /// Consumable quantity label.
    /// </summary>
	[SerializeField]
	private Text quantityLabel;

    /// <summary>
    /// Price Container.
    /// </summary>
	[SerializeField]
	private GameObject priceContainer;

    /// <summary>
	/// The quantity object.
	/// </summary>
	[SerializeField]
	private GameObject quantityObject;

    /// <summary>
	/// The green owned sprite.
	/// </summary>
	[SerializeField]
	private Sprite ownedSprite;

    /// <summary>
	/// The yellow not owned sprite.
	/// </summary>
	[SerializeField]
	private Sprite notOwnedSprite;

    /// <summary>
    /// Item price.
    /// </summary>
    private int price;
    #endregion
    #region init.
    /// <summary>
    /// Called when [enable].
    /// </summary>
	public override void OnEnable()
    {
        StartCoroutine(WaitForButtonInit());
    }

    /// <summary>
    /// Waits for items to initialize, it needs PlayerInteraction first etc.
    /// </summary>
    IEnumerator WaitForButtonInit()
	{
		yield return null;

        // The subscription waits one frame so other items finish initializing before selection
        // events reach this button.
        EquipmentButton.OnItemSelect += ItemSelected;
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
	public override void OnDisable()
    {
        // Unsubscribes the static event so disabled or destroyed buttons are not called.
        EquipmentButton.OnItemSelect -= ItemSelected;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {

        PlayerInventory inv = UserPlayerConfigure.Instance.UserInventory;
        // Buttons for owned items start with the green sprite.
        if (inv.Contains(Key))
        {
            SetOwnedHilight(true);
        }
    }

    /// <summary>
    /// Item has been selected, other items should unselect.
    /// </summary>
    private void ItemSelected(EquipmentButton btn)
    {
        /* 
         * We made all shopitem buttons call here, and sets checking for all of them.
         * This is a more generic approach in case you want to add multi-selecting buttons.
         */
        SetCheckedImage(UserPlayerConfigure.Instance.UserInventory.IsEquipped(Key));

        // Only the selected button plays the sound, once per selection.
        if (btn == this)
        {
            UISoundEffects.Instance.PlayOneShot("store_equip");
        }
    }
    #endregion

    #region owned.
    /// <summary>
    /// Consumable is owned, sets graphics on consumable button.
    /// </summary>
	public void ConsumableOwned()
	{
        /* 
         * Updates the consumable button.
         */
        Consumables = Consumables;

        ownedGraphics.SetActive(false);
        SetOwnedHilight(true);
	}

    /// <summary>
    /// Item is owned, sets graphics on button.
    /// </summary>
	public void ItemOwned()
    {
        /* 
         * Switching from shop to equip event.
         */
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate
            {
                EquipItem();
            }
        );

        /* 
         * When we press ourslefs again, indicate selected.
         */
        if(UserPlayerConfigure.Instance.UserInventory.IsEquipped(Key))
        {
            SetCheckedImage(true);

            // Announces the equipped item so the other shop buttons drop their check marks.
            if(OnItemSelect != null)
            {
                OnItemSelect(this);
            }
        }

        /*
         * Switches price label with preview mode. 
         */ 
        RemovePriceLabel();

        /*
         * Switches owned graphics to preview mode.
         */
        ownedGraphics.SetActive(false);
        SetOwnedHilight(true);
    }

    /// <summary>
    /// Sets the owned sprite.
    /// </summary>
    /// <param name="owned">True for green othwerwise it will be yellow.</param>
    public void SetOwnedHilight(bool owned)
    {       
        if(owned)
        {
            GetComponent<Image>().sprite = ownedSprite;
        }
        else 
        {
            GetComponent<Image>().sprite = notOwnedSprite;
        }
    }

    /// <summary>
    /// Equips the item, called when we select it in the shop.
    /// </summary>
    private void EquipItem()
    {
        UserPlayerConfigure.Instance.UserInventory.EquipItem(Key);
        SetCheckedImage(true);

        if(OnItemSelect != null)
        {
            OnItemSelect(this);
        }
    }

    /// <summary>
    /// Mark this shop item as a consumable, indicates multiple doses of the same item.
    /// </summary>
    /// <param name="consumable">True if its consumable.</param>
	public void IsConsumable(bool consumable)
    {
        quantityObject.SetActive(consumable);
		if (consumable)
		{
			// The label shows the pack size, such as "x 10", not the amount owned.
			quantityLabel.text = "x " + ShopEquipmentPanel.CONSUMABLE_STACK_SIZE;

			//Destroy this gameobject because we don't need to check
			Destroy(checkImage);
		}
    }

    /// <summary>
    /// Sets the item check image.
    /// </summary>
    /// <param name="active">If set to <c>true</c> is active.</param>
	public override void SetCheckedImage(bool active)
    {
        /*
         * Owning a consumable means we can't select the item.
         * For this reason were using Consumables > 0 as check for cancelling.
         */
        if (this.Consumables > 0)
        {
            base.SetCheckedImage(false);
        }
        else
        {
            base.SetCheckedImage(active);
        }
    }

    /// <summary>
    /// Removes the price label.
    /// </summary>
    public void RemovePriceLabel()
    {
        this.priceContainer.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Inits the equipment button.
    /// </summary>
    /// <param name="key">Item key.</param>
    /// <param name="spriteName">Sprite name.</param>
    /// <param name="parentCanvas">Parent canvas.</param>
    public override void Init(string key, string spriteName, Canvas parentCanvas)
    {
        base.Init(key, spriteName, parentCanvas);
    }

    #region properties
    /// <summary>
    /// Gets or sets item price.
    /// </summary>
    /// <value>The price of the item.</value>
    public int Price
    {
        get 
        {
            return this.price;
        }
        set 
        {
            this.price = value;
            // Setting the price always updates the label, so priceLabel must be assigned.
            this.priceLabel.text = this.price.ToString();
        }
    }
    #endregion
}
