using System;
using System.Collections.Generic;
using IceEngine;
using UnityEngine;

/// <summary>
/// All shop items, grouped for the shop panels; read from the asset Resources/ItemManager.
/// </summary>
public class ItemManager : ScriptableObject
{
    public const int TYPE_JIG = 0;
    public const int TYPE_HOOK = 3;
    public const int TYPE_BAIT = 4;
    public const int TYPE_DRILL = 5;
    public const int TYPE_ROD = 6;
    public const int TYPE_GROUNDBAIT = 7;
    public const int TYPE_LURE = 8;

    /// <summary>
    /// One item: its id, name, picture, type (TYPE_*), shop group and index within its type,
    /// where index 1 is the starter item.
    /// </summary>
    [Serializable]
    public class Item : GearData.StoreItem
    {
        public string id;
        public string name;
        public string sprite;
        public int itemType;
        public int group;

        public int type
        {
            get { return itemType; }
        }
    }

    private static ItemManager instance;
    public static ItemManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load("ItemManager") as ItemManager;
            }
            return instance;
        }
    }

    [SerializeField]
    private string[] groupNames;
    public Item[] items;

    public List<Item> GetItemList(int group)
    {
        return new List<Item>(Array.FindAll(items, i => i.group == group));
    }

    public Item GetItem(string id)
    {
        return Array.Find(items, i => i.id == id);
    }

    public string GetItemID(int type, int index)
    {
        Item item = Array.Find(items, i => i.type == type && i.index == index);
        return item == null ? null : item.id;
    }

    public static string GetItemGroupName(int group)
    {
        return Translate.String(Instance.groupNames[group]);
    }

    public static bool IsConsumable(int type)
    {
        return type == TYPE_BAIT || type == TYPE_GROUNDBAIT;
    }
}
