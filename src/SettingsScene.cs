using IceEngine;
using UnityEngine;

/// <summary>
/// The scene that manages the user preferences.
/// </summary>
public class SettingsScene : PopupScreen
{
	public GameObject firstOpenPanel;
	public GameObject pcOptions;
	public GameObject mobileOptions;

	/// <summary>
	/// The reference to the currently active panel.
	/// </summary>
	private GameObject activePanel;

	/// <summary>
	/// The reference to the language selection GameObject.
	/// </summary>
	[SerializeField]
	private GameObject languageSelection;

	/// <summary>
	/// The reference to the SettingsAudio component of this instance.
	/// </summary>
	private SettingsAudio audioSettings;

	/// <summary>
	/// The reference to the SettingsGraphics component of this instance.
	/// </summary>
	private SettingsGraphics graphicsSettings;

	/// <summary>
	/// The reference to the SettingsMisc component of this instance.
	/// </summary>
	private SettingsMisc miscSettings;

	/// <summary>
	/// The reference to the SettingsKeyBinding component of this instance.
	/// </summary>
	private SettingsKeyBinding keySettings;

	/// <summary>
	/// The reference to the save animation icon.
	/// </summary>
	[SerializeField]
	private GameObject saveAnimIcon;

	/// <summary>
	/// The action to be invoked when the user presses the reset button.
	/// </summary>
	private System.Action resetAction;

	/// <summary>
	/// Enables the VR raycaster only while this popup is the active screen, and OnDeactivate turns
	/// it back off.
	/// </summary>
	public override void OnActivate()
	{
		base.OnActivate();
		this.SetVRTKRaycaster(true);
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		this.SetVRTKRaycaster(false);
	}

	public override void OnDisable()
	{
		base.OnDisable();
		UISoundEffects.Instance.PlayOneShot("general_menu_change_1_end");
	}

	/// <summary>
	/// Initializes all sub components.
	/// </summary>
	private void Awake()
	{
        // All four settings components are fetched from this same GameObject, and later calls use
        // them without null checks, so each one must be attached.
        this.audioSettings = this.GetComponent<SettingsAudio>();
        this.graphicsSettings = this.GetComponent<SettingsGraphics>();
        this.miscSettings = this.GetComponent<SettingsMisc>();
        this.keySettings = this.GetComponent<SettingsKeyBinding>();

		// The PC option set is always shown here and the mobile one always hidden, whatever the
		// platform.
		mobileOptions.SetActive(false);
        pcOptions.SetActive(true);

		if(this.saveAnimIcon)
		{
			saveAnimIcon.SetActive(false);
		}
    }

	public override void Start()
	{
		base.Start();

		// Display the first panel on startup.
		if(this.firstOpenPanel)
		{
			// Runs before the Load calls below, so the first panel is shown and its reset action
			// is chosen before any stored values are read.
			DisplaySettingsTab(this.firstOpenPanel);
		}

        // Load all settings
        this.miscSettings.Load();
        this.audioSettings.Load();
        this.graphicsSettings.Load();
    }

	/// <summary>
	/// Shows the specified panel.
	/// </summary>
	/// <param name="panel">Panel.</param>
	public void DisplaySettingsTab(GameObject panel)
	{
        // Re-selecting the active tab, or passing null, does nothing, so the reset action stays as
        // it was.
        if (panel == this.activePanel || panel == null)
		{
			return;
		}

        // Deactivate the currently active panel if it exists.
        if(this.activePanel)
		{
            this.activePanel.SetActive(false);
        }

        // Set the active panel to the one we picked.
        this.activePanel = panel;
        this.activePanel.SetActive(true);
        
        // Set the reset action depending on the new active panel.
        if(panel == this.audioSettings.myPanel)
		{
            this.resetAction = OnResetAudio;
        }
		else if(panel == this.miscSettings.myPanel)
		{
            this.resetAction = OnResetMisc;
        }
		else if(panel == this.graphicsSettings.myPanel)
		{
            this.resetAction = OnResetGraphics;
        }
		else if(panel == this.keySettings.myPanel)
		{
            this.resetAction = OnResetKeys;
        }
		else
		{
            this.resetAction = null;
        }
    }

	/// <summary>
	/// Called when user presses reset button.
	/// </summary>
	public void OnReset()
	{
        // No panel has been shown yet, or the shown panel has no reset handler.
        if(this.resetAction != null)
		{
            this.resetAction();
        }
    }

	/// <summary>
	/// Resets only audio settings.
	/// </summary>
	private void OnResetAudio()
	{
        // Nothing is reset until the user confirms. Cancel leaves the settings untouched.
        PopupScreen popup = ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_RESET_AUDIO", "#POPUP_RESET_AUDIO");
        popup.OnClose += delegate (bool ok) {
            if(ok)
			{
                this.audioSettings.Reset();
            }
        };
    }

	/// <summary>
	/// Resets only graphic settings.
	/// </summary>
	private void OnResetGraphics()
	{
        PopupScreen popup = ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_RESET_GRAPHICS", "#POPUP_RESET_GRAPHICS");
        popup.OnClose += delegate (bool ok) {
            if(ok)
			{
            	this.graphicsSettings.Reset();
            }
        };
    }

	/// <summary>
	/// Resets only misc settings.
	/// </summary>
	private void OnResetMisc()
	{
        PopupScreen popup = ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_RESET_MISC", "#POPUP_RESET_MISC");
        popup.OnClose += delegate (bool ok) {
            if(ok)
			{
            	this.miscSettings.Reset();
            }
        };
    }

	/// <summary>
	/// Resets only key bind settings.
	/// </summary>
	private void OnResetKeys()
	{
        PopupScreen popup = ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_RESET_KEYS", "#POPUP_RESET_KEYS");
        popup.OnClose += delegate (bool ok) {
            if(ok)
			{
            	this.keySettings.Reset();
            }
        };
    }


    /// <summary>
    /// Resets statistics
    /// </summary>
    public void OnResetStatistics()
    {
        PopupScreen popup = ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_STATS_RESET", "#POPUP_STATS_RESET");
        popup.OnClose += delegate (bool ok) {
            if (ok)
            {
                // Clears every table in the statistics database, and only after the user confirms.
                DatabaseConnection db = DatabaseConnection.GetConnection("FishStatistics.db", true);
                db.ClearDB();
            }
        };
    }

	/// <summary>
	/// Checks whether the game should perform a full reset.
	/// </summary>
	/// <returns>Whether the game should perform a full reset.</returns>
	private bool CheckGameReset()
	{
        // Always returns false.
        return false;
    }
    
	/// <summary>
	/// Called when user presses save button.
	/// </summary>
	public void OnSave()
	{
        if (this.saveAnimIcon)
		{
			// Switching the icon off and on restarts its animation when Save is pressed
			// repeatedly.
			saveAnimIcon.SetActive(false);
			saveAnimIcon.SetActive(true);
		}

        // Save all settings.
        miscSettings.Save();
		this.audioSettings.Save();
		this.graphicsSettings.Save();
		this.keySettings.Save();
		// The component saves run first so DataManager persists their updated values.
		DataManager.Instance.Save();
	}

	/// <summary>
	/// Opens the main menu or play map if user wants to save before.
	/// </summary>
	public override void OnBackButton()
	{
		// Only asks to save when at least one settings group reports unsaved changes.
		if (this.miscSettings.HasChanged || audioSettings.HasChanged || this.graphicsSettings.HasChanged || this.keySettings.HasChanged)
		{
			ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_SAVE_SETTINGS", "#POPUP_SAVE_SETTINGS").OnClose += delegate (bool ok) {
	
	            if (ok)
				{
	                // Save settings
	                this.miscSettings.Save();
	                this.audioSettings.Save();
	                this.graphicsSettings.Save();
	                this.keySettings.Save();
	                DataManager.Instance.Save();
	                // Go back to the main menu.
	                if (string.IsNullOrEmpty(Configure.Instance.ActiveLevel))
					{
						GoToMainMenu();
					}
					else
					{
						this.ExitScene();
					}
	            }
				else
				{
					// Declining leaves the changes unsaved and still closes the screen.
					this.ExitScene();
				}
	        };
		}
		else
		{
			if (string.IsNullOrEmpty(Configure.Instance.ActiveLevel))
			{
				GoToMainMenu();
			}
			else
			{
				this.ExitScene();
			}
		}
    }

	/// <summary>
	/// Go back to the last scene.
	/// </summary>
	private void ExitScene()
	{
		base.OnBackButton();
	}

	/// <summary>
	/// Changes the scene to the MainMenuScene, needs to be put in seperate function
	/// due to callback.
	/// </summary>
	private void GoToMainMenu()
	{
		// After a language change the main menu is rebuilt with ReplaceScene so its text uses the
		// new language. Otherwise it simply pops back.
		bool languageChanged = this.miscSettings.LanguageChanged;
		
		if (languageChanged)
		{
			ScreenManager.Instance.ReplaceScene("MainMenuScene");
		}
		else
		{
			base.OnBackButton();
		}
	}
}
