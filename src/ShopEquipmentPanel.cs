using System.Collections;
using System.Collections.Generic;
using IceEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop equipment panel.
/// </summary>
public class ShopEquipmentPanel : EquipmentPanel
{
    /// <summary>
    /// Constant value for determining amount of consumables per pack.
    /// </summary>
    public const int CONSUMABLE_STACK_SIZE = 10;

    /// <summary>
    /// Loads items after a short delay to wait for initialization.
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator WaitForInit()
    {
        // Loading runs only once per dirty mark, so repeated calls do not add the item groups
        // twice.
        if (!this.isDirty)
        {
            yield break;
        }
        this.isDirty = false;

        // Waits a frame so the base panel and the item data have time to initialize before buttons
        // are built.
        yield return new WaitForEndOfFrame();
        if (clickBlocker != null)
        {
            // Clicking outside the window closes it, once however often the panel is rebuilt. The
            // blocker starts hidden.
            clickBlocker.onClick.RemoveListener(CloseWindow);
            clickBlocker.onClick.AddListener(CloseWindow);
            clickBlocker.gameObject.SetActive(false);
        }

        // Load items from database.
        switch(myType)
        {
            // Each equipment type maps to fixed item group numbers. Jig also includes groups 8 and
            // 9, which are lures.
            case EquipmentType.Jig:
                SetTitleText("#GEAR_JIG");
                FetchItemGroup(0);
                FetchItemGroup(1);
                FetchItemGroup(2);
                // Lures.
                FetchItemGroup(8);
                FetchItemGroup(9);
                break;
            // Bait and Lure share one listing, and so do Drill, Rod and Equipment.
            case EquipmentType.Bait:
            case EquipmentType.Lure:
                SetTitleText("#GEAR_BAIT");
                FetchItemGroup(3);
                FetchItemGroup(4);
                FetchItemGroup(7);
                break;
            case EquipmentType.Drill:
            case EquipmentType.Rod:
            case EquipmentType.Equipment:
                SetTitleText("#GEAR_EQUIPMENT");
                FetchItemGroup(5);
                FetchItemGroup(6);
                break;
        }

        // In the shop, it is possible to buy new items when consumables are bought; each rebuild
        // subscribes once.
        UserPlayerConfigure.Instance.UserInventory.onConsumableGain -= SetDirty;
        UserPlayerConfigure.Instance.UserInventory.onConsumableGain += SetDirty;
    }

    /// <summary>
    /// Clears the shop panels children and init flag.
    /// </summary>
    protected override void Clear()
    {
        // Clear resets the panel and reinitializes it, which prepares the next rebuild.
        base.Clear();

        Initialize();
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    private void OnDestroy()
    {
        // Unsubscribes from both inventory events so the destroyed panel is not called back.
        UserPlayerConfigure.Instance.UserInventory.onItemGain -= SetDirty;
        UserPlayerConfigure.Instance.UserInventory.onConsumableGain -= SetDirty;
    }

    /// <summary>
    /// Init this instance.
    /// </summary>
    protected override void Start() 
    {
        // Setup basic panel values.
        panelInTransition = false;
        PanelDisplaying = false;
        // A zero double-click time leaves no time window for treating two clicks as one.
        doubleClickTime = 0f; 
    }

    /// <summary>
    /// Fetchs the items of type groupType and displays them on the shop panel.
    /// </summary>
    /// <param name="groupType">Fetchs all items in groups(type)</param>
    protected void FetchItemGroup(int groupType)
    {
        PlayerInventory inv = UserPlayerConfigure.Instance.UserInventory; 
        ItemManager itemManager = ItemManager.Instance;

        List<ItemManager.Item> itemList = itemManager.GetItemList(groupType);
        // Groups with no items create no subcategory header.
        if (itemList == null || itemList.Count == 0)
        {
            return;
        }

        // Setup subcategory panel for scrolling.
        GameObject subcategory = GameObject.Instantiate(subcategoryPrefab);
        SubcategoryPanel subPanel = subcategory.GetComponent<SubcategoryPanel>();
        subPanel.text.text = ItemManager.GetItemGroupName(groupType);

        // Instantiate item buttons
        for(int i = 0; i < itemList.Count; i++)
        {
            ItemManager.Item item = itemList[i];
            GameObject button = GameObject.Instantiate(buttonPrefab);
			// The button prefab must carry a ShopItemButton, or this cast throws.
			ShopItemButton btnScript = (ShopItemButton)button.GetComponent<EquipmentButton>();

			// InitButton also sets the price, read from GearData using the item id.
			InitButton(btnScript, item.id, item.sprite);

            //Selecting a consumable button
            bool isConsumable = ItemManager.IsConsumable(item.type);

            button.transform.SetParent(subPanel.contentHolder.transform, false);
            button.transform.localScale = Vector3.one;

            // Indicates gained amount of consumables
            if (isConsumable)
            {
                if (inv.Contains(item.id))
                {
                    btnScript.ConsumableOwned();
                }
				// Consumables stay buyable even when owned, so they always get the buy handler
				// below, never the equip handler.
				btnScript.IsConsumable(true);
			}
            // Selecting a owned button
            if (!isConsumable && inv.Contains(item.id))
            {
                int itemType = item.type;
                int itemIndex = item.index;

				btnScript.ItemOwned();
                button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate
                {
					OnGearEquip(itemType, itemIndex, btnScript);
                });

                // While a level is active, a drill is also equipped on the local player right away.
                if(itemType == ItemManager.TYPE_DRILL && !string.IsNullOrEmpty(Configure.Instance.ActiveLevel))
				{
                    button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate
                    {
                        Configure.Instance.CurrentLevel.LocalPlayer.drill.EquipDrill(itemIndex);
                    });
                }
			}
            // Selecting an unowned button
			else
            {
                // The type and index are copied into locals so each click handler keeps its own
                // item's values.
                int itemType = item.type;
                int itemIndex = item.index;
                if (isConsumable)
                {
                    button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate
                    {
                        OnConsumableSelected(itemIndex, btnScript);
                    });
                }
                else
                {
                    button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate
                    {
                        OnGearSelected(itemType, itemIndex, btnScript);
                    });
                }

            }
        }

        // The subcategory is parented after its buttons are added, with worldPositionStays false
        // so it takes the layout's scale.
        subcategory.transform.SetParent(content.transform, false);
        subcategory.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Initializes the equipment button.
    /// </summary>
    /// <param name="btn">The equipment button.</param>
    /// <param name="key">Key for the item data.</param>
    /// <param name="spriteName">Name of the sprite that you see on the button.</param>
    protected override void InitButton(EquipmentButton btn, string key, string spriteName)
	{
		// The base setup runs before the price is set, and the button must be a ShopItemButton.
		base.InitButton(btn, key, spriteName);
		((ShopItemButton)btn).Price = GearData.GetItem(key).price;
    }

    /// <summary>
    /// Called when gear is selected, opens popup.
    /// </summary>
    /// <param name="type">Gear type index.</param>
    /// <param name="index">Gear index.</param>
    /// <param name="btn">The equipment button.</param>
    protected void OnGearSelected(int type, int index, EquipmentButton btn) 
    {
        // Check whether the player can afford the item.
        if (UserPlayerConfigure.Instance.UserInventory.Money >= ((ShopItemButton)btn).Price)
        {
            // Open popup and initialize it.
            PopupScreen popup = ScreenManager.Instance.PushPopup("PopupBuy",
                                                                "#POPUP_TITLE_BUY_CONFIRM",
                                                                "#POPUP_BUY_CONFIRM");

			popup.GetComponent<ShopItemDetailWindow>().DisplayItem(btn);
			popup.GetComponent<ShopItemDetailWindow>().Price = ((ShopItemButton)btn).Price;

            // Apply listener.
            popup.OnClose += delegate(bool ok) 
            {
                // Buy the gear
                if (ok)
                {
                    // The purchase happens only on OK, so cancelling costs nothing.
                    BuyGear(type, index, btn);
                }
            };
        }
        else
        {
            // Open insufficient popup
            ScreenManager.Instance.PushPopup("PopupNotEnoughMoney",
                                            "#POPUP_TITLE_INSUFFICUENT_FUNDS",
                                            "#INSUFFICIENT_FUNDS");
        }
    }
    /// <summary>
    /// Called when consumable is selected, opens popup.
    /// </summary>
    /// <param name="index">Gear index.</param>
    /// <param name="btn">The equipment button.</param>
    protected void OnConsumableSelected(int index, EquipmentButton btn)
    {
        // Check whether the player can afford the item.
        if (UserPlayerConfigure.Instance.UserInventory.Money >= ((ShopItemButton)btn).Price)
        {
            // Open popup and initialize it.
            PopupScreen popup = ScreenManager.Instance.PushPopup("PopupBuy",
                                                                "#POPUP_TITLE_BUY_CONFIRM",
                                                                "#POPUP_BUY_CONFIRM");

			popup.GetComponent<ShopItemDetailWindow>().DisplayItem(btn);
			popup.GetComponent<ShopItemDetailWindow>().Price = ((ShopItemButton)btn).Price;

            // Apply listener.
            popup.OnClose += delegate (bool ok)
            {
                // Buy the gear
                if (ok)
                {
                    // Uses the item type stored on the button rather than a captured type.
                    BuyConsumable(btn.itemType, index, btn);
                }
            };
        }
        else
        {
            // Open insufficient popup
            ScreenManager.Instance.PushPopup("PopupNotEnoughMoney",
                                            "#POPUP_TITLE_INSUFFICUENT_FUNDS",
                                            "#INSUFFICIENT_FUNDS");
        }
    }

    /// <summary>
    /// Buys the gear and equips it
    /// </summary>
    /// <param name="type">Equipment type.</param>
    /// <param name="index">Gear index number.</param>
    /// <param name="btn">Button.</param>
    public void BuyGear(int type, int index, EquipmentButton btn)
    {
        // Obtain item
        string id = ItemManager.Instance.GetItemID(type, index);
        
        GearData.StoreItem item = GearData.GetItem(id);

        // Add the item and add or remove money accordingly
        PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
        // Money is re-checked at purchase time. If it is short, nothing happens and no message is
        // shown.
        if (item.price <= inventory.Money)
        {
            // No longer needed to select when owned
            ((ShopItemButton)btn).GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();

            inventory.AddGear(id);
            ((ShopItemButton)btn).ItemOwned();

            // Use the item
            inventory.RemoveMoney(item.price);

            // While a level is active, a click on a newly bought drill also equips it in the running
            // level.
            if(type == ItemManager.TYPE_DRILL && !string.IsNullOrEmpty(Configure.Instance.ActiveLevel))
			{
                ((ShopItemButton)btn).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate
				{
                    Configure.Instance.CurrentLevel.LocalPlayer.drill.EquipDrill(index);
                });
            }

            UISoundEffects.Instance.PlayOneShot("store_buy");
        }
    }

    /// <summary>
    /// Buys the consumables and equips them.
    /// </summary>
    /// <param name="type">Equipment type.</param>
    /// <param name="index">Index of consumable.</param>
    /// <param name="btn">Button that was pressed.</param>
	public void BuyConsumable(int type, int index, EquipmentButton btn)
    {
        // Obtain item.
        string id = ItemManager.Instance.GetItemID(type, index);

        GearData.StoreItem item = GearData.GetItem(id);

        // Add the item and add or remove money accordingly.
        PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
        // One purchase adds a pack of CONSUMABLE_STACK_SIZE units at the full item price. For
        // example, a price of 50 gives 10 units for 50 money.
        if (item.price <= inventory.Money)
        {
            // The inventory is updated before the button, so the button count matches the
            // inventory.
            inventory.AddConsumable(id, CONSUMABLE_STACK_SIZE);
            inventory.RemoveMoney(item.price);

            // Must add the same value that was purchased for animation to work properly.
            ((ShopItemButton)btn).Consumables += CONSUMABLE_STACK_SIZE;

            // Update the button's UI. Called after OnItemGained() event is triggered.
            ((ShopItemButton)btn).ConsumableOwned();

            UISoundEffects.Instance.PlayOneShot("store_buy");
        }
    }
}
