/*
 * Holds the player's money, owned gear ids, consumable counts and one equipped id per gear slot,
 * and raises an event when money is set or items are added so listeners can refresh. Gear has no
 * duplicates, and a consumable counts as owned only while its count is above zero. EquipItem picks
 * the slot from the item type in ItemManager. InitInventory clears everything and rebuilds the
 * starter set through the same add, equip and money calls, so their events fire too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's money, owned gear and customizations, consumables and equipped items.
/// </summary>
public class PlayerInventory
{
    public const int STARTING_MONEY = 500;
    public const int STARTING_BAIT = 20;

    public event Action<int> onMoneyAmountChange;
    public event Action onItemGain;
    public event Action onConsumableGain;

    private int money;
    private List<string> gear = new List<string>();

    public int Money
    {
        get { return money; }
        // Every assignment raises onMoneyAmountChange with the new total, even when the value
        // stays the same.
        set
        {
            money = value;
            if (onMoneyAmountChange != null)
            {
                onMoneyAmountChange(money);
            }
        }
    }

    public string[] Gear
    {
        // ToArray hands out a new array, so callers cannot add or remove owned gear through it.
        get { return gear.ToArray(); }
    }

    public Dictionary<string, int> Consumables { get; private set; }

    public string EquippedDrill { get; private set; }
    public string EquippedJig { get; private set; }
    public string EquippedRod { get; private set; }
    public string EquippedLure { get; private set; }
    public string EquippedHook { get; private set; }

    public PlayerInventory()
    {
        Consumables = new Dictionary<string, int>();
    }

    public void AddGear(string id)
    {
        // A repeated id is not added twice, but onItemGain is still raised.
        if (!gear.Contains(id))
        {
            gear.Add(id);
        }
        if (onItemGain != null)
        {
            onItemGain();
        }
    }

    public void AddConsumable(string id, int count)
    {
        int owned;
        // When the id is absent, TryGetValue leaves owned at 0. A first add of 20 stores 20, and a
        // later add of 5 makes 25.
        Consumables.TryGetValue(id, out owned);
        Consumables[id] = owned + count;
        if (onConsumableGain != null)
        {
            onConsumableGain();
        }
    }

    /// <summary>
    /// Money spent counts in the player's records.
    /// </summary>
    public void RemoveMoney(int amount)
    {
        // This goes through the Money setter so the change event fires. The AchievementManager
        // total only grows when an instance exists.
        Money -= amount;
        if (AchievementManager.Instance)
        {
            AchievementManager.Instance.MoneyUsed += amount;
        }
    }

    public bool Contains(string id)
    {
        int count;
        // A consumable whose count has dropped to 0 is not contained, even though its key stays in
        // the dictionary.
        return gear.Contains(id) || (Consumables.TryGetValue(id, out count) && count > 0);
    }

    /// <summary>
    /// Puts the item in the slot of its type; consumables and unknown ids have no slot.
    /// </summary>
    public void EquipItem(string id)
    {
        ItemManager.Item item = ItemManager.Instance.GetItem(id);
        if (item == null)
        {
            Debug.LogWarning("Unknown item " + id);
            return;
        }
        // Types with no case here leave every slot as it was.
        switch (item.type)
        {
            case ItemManager.TYPE_DRILL: EquippedDrill = id; break;
            case ItemManager.TYPE_JIG: EquippedJig = id; break;
            case ItemManager.TYPE_ROD: EquippedRod = id; break;
            case ItemManager.TYPE_LURE: EquippedLure = id; break;
            case ItemManager.TYPE_HOOK: EquippedHook = id; break;
        }
    }

    public bool IsEquipped(string id)
    {
        // A null id also matches any slot that is still empty.
        return id == EquippedDrill || id == EquippedJig || id == EquippedRod || id == EquippedLure || id == EquippedHook;
    }

    /// <summary>
    /// Replaces everything with the starter inventory: starting money, the first item of each
    /// gear type, equipped, and a stack of the first bait.
    /// </summary>
    public void InitInventory()
    {
        // Clearing the slots as well keeps earlier gear and counts out of the starter set.
        // AddGear, EquipItem, AddConsumable and the Money setter then raise their usual events.
        gear.Clear();
        Consumables.Clear();
        EquippedDrill = EquippedJig = EquippedRod = EquippedLure = EquippedHook = null;
        ItemManager items = ItemManager.Instance;
        foreach (int type in new[] { ItemManager.TYPE_DRILL, ItemManager.TYPE_JIG, ItemManager.TYPE_ROD, ItemManager.TYPE_LURE, ItemManager.TYPE_HOOK })
        {
            string id = items.GetItemID(type, 1);
            AddGear(id);
            EquipItem(id);
        }
        AddConsumable(items.GetItemID(ItemManager.TYPE_BAIT, 1), STARTING_BAIT);
        Money = STARTING_MONEY;
    }

    /// <summary>
    /// Owns every gear item and customization.
    /// </summary>
    public void OpenEverything()
    {
        foreach (ItemManager.Item item in ItemManager.Instance.items)
        {
            if (!ItemManager.IsConsumable(item.type))
            {
                AddGear(item.id);
            }
        }
        foreach (CustomizationObject c in CharacterSetup.Instance.All)
        {
            AddGear(c.id);
        }
    }
}
