/*
 * Holds the game's global settings in one lazily created instance, keeping each value under a
 * PlayerPrefs key while a binary storage entry records which game version last saved them. Load
 * reads every key with a default and runs a migration first when the stored version differs. It
 * then pushes graphics, resolution and language values into Unity and the translation table, so
 * those engine settings only match the stored ones after Load has run. Setting Language or
 * RTSCamera notifies listeners through onLanguageChanged and onRTSCameraEnable. VR, Oculus and
 * WindowsVR read headset state from Unity VR settings and SteamVR, and ManualDrilling only reads
 * true while VR is on.
 */
using System;
using System.IO;
using UnityEngine;
using Steamworks;
using Valve.VR;
using UnityEngine.CrashLog;
using UnityEngine.Analytics;
using SQLite4Unity3d;
using System.Linq;
using UnityEngine.VR;

/// <summary>
/// Configure
/// Manage
///     - game settings
///     - local user settings
///     - language
/// </summary>
public class Configure
{
    //========================================================
    // Character prefab path
    //========================================================
    public const string CHAR_PREFABS_PATH = "Prefabs/Characters/Fisherman";

    /// <summary>
    /// Raised when a setup option is switched.
    /// </summary>
    public delegate void SetupChangeEvent(bool enabled);

    /// <summary>
    /// public event for RTS camera
    /// </summary>
    public SetupChangeEvent onRTSCameraEnable;
    
    /// <summary>Language changed event.</summary>
    public Action onLanguageChanged = () => { };

    /// <summary>
    /// constructor...
    /// </summary>
	public Configure ()
    {
        // The Language setter already loads the translation table and fires onLanguageChanged,
        // whose field initializer has run before this body, so the handler is not null here; the
        // next line loads the same table once more.
        Language = "en";
        IceEngine.Translate.Load(Language);
        
        ActiveLevel = string.Empty;
        Dedicated = false;
        
        try
        {
            // The flag is cleared before the check so that if CheckPirated throws, it stays false
            // and the swallowed exception still leaves construction complete.
            Pirated = false;
            Pirated = CheckPirated();
            if (Pirated)
            {
                // Reached only when at least one of the listed files sits beside the game data
                // folder.
                Analytics.CustomEvent("pirated", null);
            }
        }
        catch (Exception)
        {
        }
    }
    
    /// <summary>
    /// singleton instance...
    /// </summary>
    private static Configure instance = null;
    /// <summary>
    /// The instance is created on first access; the constructor sets only language and the piracy
    /// flag, and no stored settings are read until Load is called.
    /// </summary>
    public static Configure Instance
    {
        get {
            if (instance == null)
            {
                instance = new Configure();
            }
            return instance;
        }
    }

    /// <summary>
    /// Save the settings to the binary storage...
    /// </summary>
    public void Save(BinaryStorage storage)
    {
        //audio settings
        PlayerPrefs.SetFloat("Volume", AudioVolume);
        PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
        // Booleans are stored as 1 or 0 ints, and Load turns them back with == 1, or > 0 for
        // ManualDrilling.
        PlayerPrefs.SetInt("AudioEnabled", AudioEnabled ? 1 : 0);
        
        PlayerPrefs.SetString("Language", Language);
        PlayerPrefs.SetInt("WeightInLBs", WeightInLBs ? 1 : 0);
        PlayerPrefs.SetInt("DistanceInFeet", DistanceInFeet ? 1 : 0);
        PlayerPrefs.SetInt("TemperatureInFahrenheit", TemperatureInFahrenheit ? 1 : 0);
        PlayerPrefs.SetInt("MusicIngame", MusicIngame ? 1 : 0);
        PlayerPrefs.SetInt("FishFights", FishFights ? 1 : 0);
        PlayerPrefs.SetInt("RodMoveToggle", RodMoveToggle ? 1 : 0);
        PlayerPrefs.SetInt("Tutorials", Tutorials ? 1 : 0);
        
        PlayerPrefs.SetInt("TimeFormatIndex", TimeFormatIndex);
        PlayerPrefs.SetInt("ChatTimeout", ChatTimeout);
        PlayerPrefs.SetInt("RotateMinimap", RotateMinimapSetting ? 1 : 0);
        
        PlayerPrefs.SetInt("FullScreen", FullScreen ? 1 : 0);
        PlayerPrefs.SetInt("VSync", VSync ? 1 : 0);
        PlayerPrefs.SetInt("AspectRatio", AspectIndex);
        PlayerPrefs.SetInt("ScreenResolution", ResolutionIndex);
        PlayerPrefs.SetInt("AntiAlias", AntiAlias);
        PlayerPrefs.SetInt("AmbientOcculsion", AmbientOcculsion ? 1 : 0);
        PlayerPrefs.SetInt("TiltShift", TiltShift ? 1 : 0);
        PlayerPrefs.SetInt("TextureQuality", TextureQuality);
        PlayerPrefs.SetInt("AnisoIndex", AnisoIndex);
        PlayerPrefs.SetInt("ShadowQuality", ShadowQuality);

        PlayerPrefs.SetFloat("ZoomSpeed", ZoomSpeed);
        PlayerPrefs.SetInt("RTSCamera", RTSCamera ? 1 : 0);
        PlayerPrefs.SetInt("MouseSecondary", MouseSecondary);
        PlayerPrefs.SetInt("RodTutorialSeen", RodTutorialSeen);
        // Writes the raw manualDrilling field, not the ManualDrilling property, so the player's
        // choice is kept even while the property reads false because VR is off.
        PlayerPrefs.SetInt("ManualDrilling", manualDrilling ? 1 : 0);
        
        //persist against the dataserialization
        PlayerPrefs.Save();
        // After PlayerPrefs are flushed, the current Game.version is written under the game_config
        // entry; Load compares against it to decide whether CheckVersionChanges runs.
        storage.Seek("game_config", true);
        storage.Write(Game.version);
        storage.Flush();
    }
    
    /// <summary>
    /// Load settings from binary storage...
    /// </summary>
    public void Load(BinaryStorage storage)
    {
        // The version is read before any PlayerPrefs key, so CheckVersionChanges sees the state
        // the older build left behind.
        storage.Seek("game_config", false);
        string save_version = storage.ReadString(String.Empty);
        if (save_version != Game.version)
        {
            CheckVersionChanges(save_version);
        }
        //audio
        AudioVolume = PlayerPrefs.GetFloat("Volume", 0.5f);
        MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.25f);
        AudioEnabled = PlayerPrefs.GetInt("AudioEnabled", 1) == 1;
        
        // The default applies only when no key exists; the assignment goes through the Language
        // setter, which loads translations and raises onLanguageChanged.
        Language = PlayerPrefs.GetString("Language", GetSystemLanguage());
        WeightInLBs = PlayerPrefs.GetInt("WeightInLBs", 0) == 1;
        DistanceInFeet = PlayerPrefs.GetInt("DistanceInFeet", 0) == 1;
        TemperatureInFahrenheit = PlayerPrefs.GetInt("TemperatureInFahrenheit", 0) == 1;
        MusicIngame = PlayerPrefs.GetInt("MusicIngame", 0) == 1;
        FishFights = PlayerPrefs.GetInt("FishFights", 1) == 1;
        RodMoveToggle = PlayerPrefs.GetInt("RodMoveToggle", 0) == 1;
        Tutorials = PlayerPrefs.GetInt("Tutorials", 1) == 1;
        
        TimeFormatIndex = PlayerPrefs.GetInt("TimeFormatIndex", 0);
        // Stored values below 5 are raised to 5, e.g. a stored 2 becomes 5; with no key the value
        // is 20.
        ChatTimeout = Mathf.Clamp(PlayerPrefs.GetInt("ChatTimeout", 20), 5, int.MaxValue);
        RotateMinimapSetting = PlayerPrefs.GetInt("RotateMinimap", 1) == 1;
        
        //video
        FullScreen = PlayerPrefs.GetInt("FullScreen", 1) == 1;
        // The default is Unity's current vSyncCount, but only 1 maps to true, so a count of 2
        // reads as false and is later applied and saved as 0.
        VSync = PlayerPrefs.GetInt("VSync", QualitySettings.vSyncCount) == 1;
        // Aspect is read before resolution because the resolution default and lookup are indices
        // within the chosen aspect ratio.
        AspectIndex = PlayerPrefs.GetInt("AspectRatio",SettingsGraphics.GetAspectRatioIndex(Screen.width, Screen.height));
        ResolutionIndex = PlayerPrefs.GetInt("ScreenResolution", SettingsGraphics.GetResolutionIndex(AspectIndex, Screen.width, Screen.height));
        // ScreenResolution is derived from the two indices and is not stored itself; Save writes
        // only the indices.
        ScreenResolution = SettingsGraphics.GetResolution(AspectIndex, ResolutionIndex);
        AntiAlias = PlayerPrefs.GetInt("AntiAlias", 3);
        AmbientOcculsion = PlayerPrefs.GetInt("AmbientOcculsion", 1) == 1;
        TiltShift = PlayerPrefs.GetInt("TiltShift", 1) == 1;
        TextureQuality = PlayerPrefs.GetInt("TextureQuality", 0);
        AnisoIndex = PlayerPrefs.GetInt("AnisoIndex", 4);
        ShadowQuality = PlayerPrefs.GetInt("ShadowQuality", 3);
        ZoomSpeed = PlayerPrefs.GetFloat("ZoomSpeed", 5);
        RTSCamera = PlayerPrefs.GetInt("RTSCamera", 1) == 1;
        MouseSecondary = PlayerPrefs.GetInt("MouseSecondary", 1);
        // These two are not stored: the frame rate target is set to 0 and Accelerometer is reset
        // to false on every load.
        Application.targetFrameRate = 0;
        Accelerometer = false;
        RodTutorialSeen =  PlayerPrefs.GetInt("RodTutorialSeen", 0);
        // Read with > 0 instead of == 1, so any positive stored value counts as on.
        ManualDrilling = PlayerPrefs.GetInt("ManualDrilling", 1) > 0;
        //apply settings
        QualitySettings.SetQualityLevel(ShadowQuality, true);
        
        // Vsync and antialiasing are applied after SetQualityLevel because a quality level carries
        // its own values for both, which would otherwise replace the player's choices.
        QualitySettings.vSyncCount = VSync ? 1 : 0;
        // AntiAlias and AnisoIndex are indices into SettingsGraphics tables, so stored values must
        // stay within those tables; the defaults are 3 and 4.
        QualitySettings.antiAliasing = SettingsGraphics.antiAliasTable[AntiAlias];
        Texture.SetGlobalAnisotropicFilteringLimits(1, SettingsGraphics.anisoLevels[AnisoIndex]);
        // Game.Awake applies the same resolution and fullscreen values again.
        Screen.SetResolution((int)ScreenResolution.x, (int)ScreenResolution.y, FullScreen);
        
        
        //apply translations...
        IceEngine.Translate.Load(Language);
    }

    /// <summary>
    /// Runs only when the saved version differs from Game.version. Saves from 1.5.3 get MoneyEarned
    /// rebuilt as money spent plus money currently held, e.g. 300 used and 200 held gives 500, and
    /// any other older version needs no change.
    /// </summary>
    private void CheckVersionChanges(string previousVersion)
    {
        if (previousVersion == "1.5.3")
        {
            AchievementManager.Instance.MoneyEarned = AchievementManager.Instance.MoneyUsed +
                                                      UserPlayerConfigure.Instance.UserInventory.Money;
        }
    }
    
    //========================================================
    // general game settings
    //========================================================
    public string ActiveLevel { get; set; }

    ///<summary>Player location/Depth.</summary>
    public float PlayerLocationDepth { get; set; }
    
    ///<summary>Current level scene.</summary>
    public LevelScene CurrentLevel { get; set; }

    /// <summary>
    /// Is it online session?
    /// </summary>
    /// <value><c>true</c> if this instance is online; otherwise, <c>false</c>.</value>
    public bool IsOnline { get; set; }
    
    //========================================================
    // audio
    //========================================================
    public bool AudioEnabled { get; set; }
    
    //========================================================
    // video
    //========================================================
    public bool FullScreen { get; set; }
    public bool VSync { get; set; }
    public bool AmbientOcculsion { get; set; }
    public bool TiltShift { get; set; }
    public bool Accelerometer { get; set; }
    
    //========================================================
    // game settings / options
    //========================================================
    public bool WeightInLBs { get; set; }
    public bool DistanceInFeet { get; set; }
    public bool TemperatureInFahrenheit { get; set; }
    public bool MusicIngame { get; set; }
    /// <summary>
    /// Every assignment, including the one in Load, calls onRTSCameraEnable with the new value when
    /// a listener is attached, even if the value did not change.
    /// </summary>
    public bool RTSCamera 
    {
        get { return rtsCamera; }
        set 
        { 
            rtsCamera = value;
            if (onRTSCameraEnable != null)
            {
                onRTSCameraEnable(rtsCamera);
            }
        } 
    }
    public bool FishFights { get; set; }
    public bool RodMoveToggle { get; set; }
    public bool Tutorials { get; set; }
    
    
    /// <summary>
    /// Rotates the minimap value.
    /// </summary>
    /// <value><c>true</c> if rotate minimap value; otherwise, <c>false</c>.</value>
    public bool RotateMinimapValue
    {
        // Minimap rotation is off while VR is active, whatever the stored setting says.
        get { return RotateMinimapSetting && !VR; }
    }

    /// <summary>
    /// Rotates the minimap setting.
    /// </summary>
    /// <value><c>true</c> if rotate minimap setting; otherwise, <c>false</c>.</value>
    public bool RotateMinimapSetting { get; set; }
    
    //========================================================
    // interactive settings
    //========================================================
    public float MusicVolume { get; set; }
    public float AudioVolume { get; set; }
    public float ZoomSpeed { get; set; }
    /// <summary>
    /// AspectIndex selects an aspect ratio in SettingsGraphics, and ResolutionIndex selects a
    /// resolution within that aspect.
    /// </summary>
    public int AspectIndex { get; set; }
    public int ResolutionIndex { get; set; }
    public int AntiAlias { get; set; }
    public int TextureQuality { get; set; }
    public int AnisoIndex { get; set; }
    public int ShadowQuality { get; set; }
    public int MobileQuality { get; set; }
    public int MouseSecondary { get; set; }
    public int TimeFormatIndex { get; set; }
    public int ChatTimeout { get; set; }
    public int RodTutorialSeen { get; set; }
    
    //========================================================
    // game localization
    //========================================================
    private string language;
    public string Language
    {
        get { return language; }
        set
        {
            // Null or empty falls back to the Steam UI language mapping, so this setter never
            // stores an empty language.
            if (String.IsNullOrEmpty(value))
            {
                language = GetSystemLanguage();
            }
            else
            {
                language = value;
            }

            //reload translate table
            IceEngine.Translate.Load(language);
            // Listeners run after the new table is loaded, so they can read the fresh
            // translations.
            onLanguageChanged();
        }
    }
    
    //========================================================
    // selected from menu
    //========================================================
    public Vector2 ScreenResolution { get; set; }
    
    //========================================================
    // Network settings
    //========================================================
    public bool Dedicated { get; set; }

    /// <summary>
    /// Filled by Game.Start with the text of a web response; it stays unset until that request
    /// completes.
    /// </summary>
    public string PublicIP { get; set; }
    
    //========================================================
    // pirated copy
    //========================================================
    public bool Pirated { get; set; }

    //========================================================
    // Check for pirated game
    //========================================================
    private bool CheckPirated()
    {
        // Files are looked for one level above Unity's data folder, which on standalone builds is
        // the folder holding the executable.
        string platform_folder = Application.dataPath + "/../";
        //check for the cpy
        string[] known_crack_files = new string[]{
            "SmartSteamEmu.dll",
            "SmartSteamEmu64.dll",
            "SmartSteamEmu.ini",
            "LAUNCHER.EXE"
        };
        foreach (string file in known_crack_files)
        {
            string path = Path.Combine(platform_folder, file);
            if (File.Exists(path))
            {
                // A single match is enough, and the remaining names are not checked.
                return true;
            }
        }
        return false;
    }

    private bool rtsCamera;
    private bool manualDrilling;
    /// <summary>
    /// VR
    /// </summary>
    public bool VR
    {
        get
        {
            // Reading the property also writes Unity's VR enabled flag from the stored value, so a
            // read can switch VR rendering on or off.
            VRSettings.enabled = vr;
            return vr;
        }
        set
        {
            // VR can only be turned on while Unity VR is already enabled; assigning true when it
            // is off stores false.
            vr = value && VRSettings.enabled;
            
        }
    }
    private bool vr;

    public bool ManualDrilling
    {
        // Reads the private vr field, so this getter does not trigger the VR getter's write to
        // Unity's VR flag.
        get {return manualDrilling && vr;}
        set {manualDrilling = value;}
    }

    public bool Oculus
    {
        get
        {
            try
            {
                if (!vr)
                {
                    return false;
                }
                // Any exception raised while asking SteamVR is caught below, logged and reported
                // as false.
                string track_system = SteamVR.instance.hmd_TrackingSystemName;
                if (track_system == "oculus")
                {
                    // Every read that detects an Oculus headset also switches tracking to standing
                    // and recenters, so repeated reads recenter repeatedly.
                    SteamVR_Render.instance.trackingSpace = ETrackingUniverseOrigin.TrackingUniverseStanding;
                    InputTracking.Recenter();
                }
                return track_system == "oculus";
            }
            catch (Exception ex)
            {
                Debug.Log(ex.StackTrace);
                return false;
            }
        }
    }

    public bool WindowsVR
    {
        get
        {
            try
            {
                if (!vr)
                {
                    return false;
                }
                string track_system = SteamVR.instance.hmd_TrackingSystemName;
                // Tracking system names beginning with "holographic" count as Windows headsets.
                return track_system.StartsWith("holographic");
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message + ex.StackTrace);
                return false;
            }
        }
    }

    /// <summary>
    /// Space switches tracking to seated and left Alt to standing, recentering in each case.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SteamVR_Render.instance.trackingSpace = ETrackingUniverseOrigin.TrackingUniverseSeated;
            InputTracking.Recenter();
        }
        if (Input.GetKeyDown(KeyCode.LeftAlt))
        {
            SteamVR_Render.instance.trackingSpace = ETrackingUniverseOrigin.TrackingUniverseStanding;
            InputTracking.Recenter();
        }
    }

    /// <summary>
    /// Gets the system language.
    /// </summary>
    /// <returns>The system language.</returns>
    private string GetSystemLanguage ()
    {
        // Steam UI language names are mapped to the codes passed to Translate.Load; both Chinese
        // variants share zh-cn, and any unlisted name falls back to en, e.g. "german" yields "en".
        string game_lang = SteamUtils.GetSteamUILanguage();

        Debug.Log("Steam game lang: " + game_lang);

        if (game_lang.Equals("english"))
        {
            return "en";
        }
        else if (game_lang.Equals("finnish"))
        {
            return "fi";
        }
        else if (game_lang.Equals("schinese"))
        {
            return "zh-cn";
        }
        else if (game_lang.Equals("tchinese"))
        {
            return "zh-cn";
        }
        else if (game_lang.Equals("japanese"))
        {
            return "jp";
        }
        else if (game_lang.Equals("koreana"))
        {
            return "kr";
        }
        else if (game_lang.Equals("russian"))
        {
            return "ru";
        }

        return "en";
    }
}
