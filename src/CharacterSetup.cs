using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The angler's skins, hats, colors and charms (asset Resources/CharacterSetup) and the ones the
/// player wears, kept in PlayerPrefs.
/// </summary>
public class CharacterSetup : ScriptableObject
{
    private static CharacterSetup instance;
    public static CharacterSetup Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load("CharacterSetup") as CharacterSetup;
            }
            return instance;
        }
    }

    public static Vector3 HatPosition
    {
        get { return new Vector3(0f, 0.12f, 0f); }
    }

    public static Quaternion HatRotation
    {
        get { return Quaternion.identity; }
    }

    public CustomizationSkin[] skins;
    public CustomizationHat[] hats;
    public CustomizationColor[] colors;
    public CustomizationCharm[] charms;

    public IEnumerable<CustomizationObject> All
    {
        get
        {
            var all = new List<CustomizationObject>(skins);
            all.AddRange(hats);
            all.AddRange(colors);
            all.AddRange(charms);
            return all;
        }
    }

    public FishermanSkin GetSkin(string id)
    {
        return Get(skins, id).skin;
    }

    public FishermanSkin GetSkin(int index)
    {
        return skins[index].skin;
    }

    public CustomizationHat GetHat(string id)
    {
        return Get(hats, id);
    }

    public CustomizationColor GetColor(string id)
    {
        return Get(colors, id);
    }

    public CustomizationCharm GetCharm(string id)
    {
        return Get(charms, id);
    }

    public CustomizationSkin GetCurrentSkin()
    {
        return Current(skins);
    }

    public CustomizationHat GetCurrentHat()
    {
        return Current(hats);
    }

    public CustomizationColor GetCurrentColor()
    {
        return Current(colors);
    }

    public CustomizationCharm GetCurrentCharm()
    {
        return Current(charms);
    }

    /// <summary>
    /// Wears the item from now on.
    /// </summary>
    public void SetCurrent(CustomizationObject item)
    {
        PlayerPrefs.SetString(item.GetType().Name, item.id);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The item with this id, or the first one.
    /// </summary>
    private static T Get<T>(T[] list, string id) where T : CustomizationObject
    {
        return Array.Find(list, c => c.id == id) ?? list[0];
    }

    /// <summary>
    /// The worn item; one no longer owned gives way to the first one.
    /// </summary>
    private static T Current<T>(T[] list) where T : CustomizationObject
    {
        T item = Get(list, PlayerPrefs.GetString(typeof(T).Name, list[0].id));
        return item.IsOwned() ? item : list[0];
    }
}
