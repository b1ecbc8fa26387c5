using System;

/// <summary>
/// A look of the angler that can be bought: owned ones are kept in the player's inventory.
/// </summary>
[Serializable]
public class CustomizationObject
{
    public string id;
    public int price;

    public bool IsOwned()
    {
        return price <= 0 || UserPlayerConfigure.Instance.UserInventory.Contains(id);
    }

    /// <summary>
    /// Pays the price, owns the item and wears it.
    /// </summary>
    public void Buy()
    {
        PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
        inventory.RemoveMoney(price);
        inventory.AddGear(id);
        CharacterSetup.Instance.SetCurrent(this);
    }
}
