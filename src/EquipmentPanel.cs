using System;
using System.Collections;
using IceEngine;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.UI;

/// <summary>
/// Base of the equipment panels (shop tabs and the gear box in a level): one panel is shown at a
/// time, and its item buttons are built again when the inventory has changed.
/// </summary>
public class EquipmentPanel : MonoBehaviour
{
    private static EquipmentPanel shown;

    public static bool PanelDisplaying { get; set; }

    public event Action onWindowClose;

    [SerializeField]
    protected EquipmentType myType;
    [SerializeField]
    protected Button clickBlocker;
    [SerializeField]
    protected GameObject subcategoryPrefab;
    [SerializeField]
    protected GameObject buttonPrefab;
    [SerializeField]
    protected Transform content;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Canvas parentCanvas;

    /// <summary>True while the buttons must be built (again).</summary>
    protected bool isDirty = true;
    protected bool panelInTransition;
    protected float doubleClickTime;
    private Coroutine loading;

    /// <summary>
    /// Shows the panel in place of the one shown, or with null closes the shown one.
    /// </summary>
    public static void PanelOpen(EquipmentPanel panel)
    {
        if (panel == null)
        {
            if (shown)
            {
                shown.CloseWindow();
            }
            return;
        }
        panel.Display(0f);
    }

    protected virtual void Start()
    {
    }

    /// <summary>
    /// Shows the panel and builds its buttons if needed.
    /// </summary>
    public void Display(float time)
    {
        if (shown && shown != this)
        {
            shown.gameObject.SetActive(false);
        }
        shown = this;
        gameObject.SetActive(true);
        PanelDisplaying = true;
        if (isDirty)
        {
            Clear();
        }
    }

    protected void CloseWindow()
    {
        gameObject.SetActive(false);
        PanelDisplaying = false;
        if (clickBlocker)
        {
            clickBlocker.gameObject.SetActive(false);
        }
        if (onWindowClose != null)
        {
            onWindowClose();
        }
    }

    protected virtual IEnumerator WaitForInit()
    {
        yield break;
    }

    /// <summary>
    /// Removes the item buttons and marks the panel to be built.
    /// </summary>
    protected virtual void Clear()
    {
        for (int i = content.childCount - 1; i >= 0; i--)
        {
            Destroy(content.GetChild(i).gameObject);
        }
        isDirty = true;
    }

    /// <summary>
    /// Builds the buttons (WaitForInit), replacing a build still running.
    /// </summary>
    protected void Initialize()
    {
        if (loading != null)
        {
            StopCoroutine(loading);
        }
        loading = StartCoroutine(WaitForInit());
    }

    protected void SetDirty()
    {
        isDirty = true;
    }

    protected void SetTitleText(string key)
    {
        if (title)
        {
            title.text = Translate.String(key);
        }
    }

    protected virtual void InitButton(EquipmentButton btn, string key, string spriteName)
    {
        btn.Init(key, spriteName, parentCanvas);
        btn.itemType = ItemManager.Instance.GetItem(key).type;
    }

    /// <summary>
    /// Equips owned gear; online the server equips it on the player too.
    /// </summary>
    protected void OnGearEquip(int type, int index, EquipmentButton btn)
    {
        string id = ItemManager.Instance.GetItemID(type, index);
        UserPlayerConfigure.Instance.UserInventory.EquipItem(id);
        NetworkManager manager = NetworkManager.singleton;
        if (Configure.Instance.IsOnline && manager && manager.client != null && manager.IsClientConnected())
        {
            manager.client.Send(MessageIDs.CLIENT_REQUEST_ITEM, new StringMessage(id));
        }
    }
}
