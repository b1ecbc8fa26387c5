using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using IceEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using VRTK;

/// <summary>
/// Extension methods shared by the game's scripts.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// SHA-256 of the text as lowercase hex: the same on every machine; null stays null.
    /// </summary>
    public static string ToHash(this string text)
    {
        if (text == null) return null;
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    /// <summary>
    /// Translation key of an enum value, e.g. "#SEASON_Autumn".
    /// </summary>
    public static string ToHashtag(this Enum value)
    {
        return "#" + value.GetType().Name.ToUpperInvariant() + "_" + value;
    }

    public static bool TryParseEnum<T>(string text, out T value) where T : struct
    {
        return Enum.TryParse(text, true, out value) && Enum.IsDefined(typeof(T), value);
    }

    /// <summary>
    /// "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        hex = hex.TrimStart('#');
        Func<int, float> part = i => i + 2 <= hex.Length ? byte.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f : 1f;
        return new Color(part(0), part(2), part(4), part(6));
    }

    public static T GetComponentFromChildrenRecursive<T>(this Transform transform) where T : Component
    {
        T found = transform.GetComponent<T>();
        for (int i = 0; found == null && i < transform.childCount; i++)
        {
            found = transform.GetChild(i).GetComponentFromChildrenRecursive<T>();
        }
        return found;
    }

    /// <summary>
    /// In VR the screen's canvas takes the VR pointer's rays while the screen is active.
    /// </summary>
    public static void SetVRTKRaycaster(this GameScreen screen, bool enabled)
    {
        if (!Configure.Instance.VR) return;
        Canvas canvas = screen.transform.GetComponentFromChildrenRecursive<Canvas>();
        if (canvas == null) return;
        VRTK_UIGraphicRaycaster raycaster = canvas.GetComponent<VRTK_UIGraphicRaycaster>();
        if (raycaster == null) raycaster = canvas.gameObject.AddComponent<VRTK_UIGraphicRaycaster>();
        raycaster.enabled = enabled;
    }

    /// <summary>
    /// In VR a popup opens on the screen that asked for it, as its dialog.
    /// </summary>
    public static void SetVRPopupAsDialog(this GameScreen screen, PopupScreen popup)
    {
        if (popup == null) return;
        popup.transform.SetParent(screen.transform, false);
        popup.SetVRTKRaycaster(true);
    }

    public static void AddEvent(this EventTrigger trigger, EventTriggerType type, UnityAction<BaseEventData> callback)
    {
        var entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddListener(callback);
        trigger.triggers.Add(entry);
    }
}
