using UnityEngine;
using System.Collections.Generic;
using IceEngine;

/// <summary>
/// Lazily created singleton holding the player's name, inventory and handedness; saved under
/// "player_settings".
/// </summary>
public class UserPlayerConfigure
{
	UserPlayerConfigure ()
	{
		// userName is always null at construction, so this always sets the translated default.
		if (string.IsNullOrEmpty (userName))
			userName = Translate.String ("#PLAYER");
		UserInventory = new PlayerInventory ();
	}

	static UserPlayerConfigure instance = null;
	static bool initialized = false;
	public static UserPlayerConfigure Instance {
		get {
			if (!initialized) {
				initialized = true;
				instance = new UserPlayerConfigure ();
			}
			return instance;
		}
	}

	/// <summary>
	/// Saves user name and inventory to disk.
	/// </summary>
	/// <param name="storage">Already opened input stream.</param>
	public void Save (BinaryStorage storage)
	{
		storage.Seek ("player_settings", true);

		storage.Write (UserName);
		// Load reads this int back and ignores it; keep it so the field positions stay aligned.
		storage.Write (0); // reservation for future settings data

		// inventory

		// - bankroll
		storage.Write (UserInventory.Money);

		// - gear list
		string[] gear = UserInventory.Gear;
		storage.Write (gear.Length);
		for (int i = 0; i < gear.Length; i++) {
			storage.Write (gear [i]);
		}

		// - consumables list
		Dictionary<string, int> consumables = UserInventory.Consumables;
		storage.Write (consumables.Count);
		foreach (KeyValuePair<string, int> p in consumables) {
			storage.Write (p.Key);
			storage.Write (p.Value);
		}

		// - equipped items
		storage.Write (UserInventory.EquippedDrill);
		storage.Write (UserInventory.EquippedJig);
		storage.Write (UserInventory.EquippedRod);
		storage.Write (UserInventory.EquippedLure);
		storage.Write (UserInventory.EquippedHook);

		storage.Flush ();

		// save left handed setting
		PlayerPrefs.SetInt ("LeftHanded", LeftHanded ? 1 : 0);
	}

	/// <summary>
	/// Holds the user name behind the static UserName property.
	/// </summary>
	private string userName;

	public static string UserName {
		get {
			return Instance.userName;
		}
		set {
			Instance.userName = value;
		}
	}

	public PlayerInventory UserInventory{ get; private set; }

	public bool LeftHanded{ get; set; }

	/// <summary>
	/// Loads user setting and inventory from disk.
	/// </summary>
	/// <param name="storage">Already open storage.</param>
	public void Load (BinaryStorage storage)
	{
		storage.Seek ("player_settings");
		string uName = storage.ReadString ();

		// An empty saved name falls back to the Steam persona name; the call is wrapped because
		// Steam may not be available.
		if (string.IsNullOrEmpty (uName))
			try {
				uName = Steamworks.SteamFriends.GetPersonaName ();
			} catch {
				Debug.LogWarning ("Couldn't read username from steam");
			}
		
		// We need some default name
		if (string.IsNullOrEmpty (uName))
			uName = Translate.String ("#PLAYER");
		
		UserName = uName;

		// Any read failure resets to a starter inventory, though the name already set above is
		// kept.
		try {
			int settingsCount = storage.ReadInt ();

			// read bankroll
			UserInventory.Money = storage.ReadInt ();

			// read gear
			int count = storage.ReadInt ();
			for (int i = 0; i < count; i++) {
				UserInventory.AddGear (storage.ReadString ());
			}

			// read consumables
			int consumableCount = storage.ReadInt ();
			for (int i = 0; i < consumableCount; i++) {
				string itemID = storage.ReadString ();
				int itemCount = storage.ReadInt ();
				UserInventory.AddConsumable (itemID, itemCount);
			}

			// Zero gear means a new profile: the starter inventory is built and no equipped items
			// are read.
			if (count == 0) {
				// We need an inventory that has consumables and minimum gear
				UserInventory.InitInventory ();
			} else {
				// (previously played) It's time to read equipped items
				string itemID = storage.ReadString ();
				// An empty slot falls back to the level 1 item of that type.
				UserInventory.EquipItem (string.IsNullOrEmpty (itemID) ? ItemManager.Instance.GetItemID (ItemManager.TYPE_DRILL, 1) : itemID);

				itemID = storage.ReadString ();
				UserInventory.EquipItem (string.IsNullOrEmpty (itemID) ? ItemManager.Instance.GetItemID (ItemManager.TYPE_JIG, 1) : itemID);

				itemID = storage.ReadString ();
				UserInventory.EquipItem (string.IsNullOrEmpty (itemID) ? ItemManager.Instance.GetItemID (ItemManager.TYPE_ROD, 1) : itemID);

				itemID = storage.ReadString ();
				UserInventory.EquipItem (string.IsNullOrEmpty (itemID) ? ItemManager.Instance.GetItemID (ItemManager.TYPE_LURE, 1) : itemID);

				itemID = storage.ReadString ();
				UserInventory.EquipItem (string.IsNullOrEmpty (itemID) ? ItemManager.Instance.GetItemID (ItemManager.TYPE_HOOK, 1) : itemID);
			}
		} catch (System.Exception e) {
			Debug.LogError ("Failed to load inventory."+e.StackTrace);
			UserInventory.InitInventory ();
		}

		// load left/right handed setting
		LeftHanded = PlayerPrefs.GetInt ("LeftHanded", 0) == 1;
	}

	public void OpenEverything ()
	{
		UserInventory.OpenEverything ();
	}
}
