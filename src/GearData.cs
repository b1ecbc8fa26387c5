/// <summary>
/// Shop data of the items: price, features and index.
/// </summary>
public static class GearData
{
    /// <summary>
    /// Shop data of one item. Features are text lines, or for jigs and lures ten or more fish
    /// indices, best first.
    /// </summary>
    [System.Serializable]
    public class StoreItem
    {
        public int price;
        public string[] features = new string[0];
        public int index;
    }

    public static StoreItem GetItem(string id)
    {
        return ItemManager.Instance.GetItem(id);
    }
}
