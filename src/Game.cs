/*
 * Game is the Unity component that boots the application. Awake sets logging, VR, the cursor,
 * Steam services, the achievement manager, stored data, screen mode, the network manager and sound
 * objects in that order, then starts menu music. Start adjusts the UI input module, sets gravity
 * by VR mode, sends analytics and fetches the public IP as a coroutine. Each frame it forwards to
 * the key bindings, and destroying it shuts down the Steam API, while static properties hold the
 * current competition, tournament and tutorial.
 */
using System;
using System.Collections;
using UnityEngine;
using IceEngine;
using Steamworks;
using UnityEngine.Networking;
using UnityEngine.CrashLog;
using UnityEngine.EventSystems;
using UnityEngine.VR;

/// <summary>
/// Game instance
/// - HighScores / tournaments and so on
/// - time management
/// </summary>
public class Game : MonoBehaviour 
{
    public Game() : base()
    {
    }
    private void OnDestroy()
    {
        // Unity calls this when the component is destroyed, and the Steam API is shut down at that
        // point.
        SteamAPI.Shutdown();
    }

    public static int version_int
    {
        get
        {
            int v = 0;
            // The dots are removed and the rest is parsed, e.g. "1.9.3" becomes 193, while
            // "1.10.0" gives 1100; on a parse failure the error is logged and 0 is returned.
            if (!Int32.TryParse(Game.version.Replace(".", String.Empty), out v))
            {
                Debug.LogError("Failed to parse version:" + Game.version);
            }
            return v;
        }
    }

    /// <summary>
    /// public_version is only shown to the player; version is what Configure.Save writes and Load
    /// compares, so changing it makes the next Load call CheckVersionChanges with the old value.
    /// </summary>
    public const string public_version = "1.9.3";//what the user sees in the menu
    public const string version = "1.9.3";//internal value

    //========================================================
    // cursor texture
    //========================================================
    public Texture2D cursorTexture = null;

    //========================================================
    // key bindings
    //========================================================
    private KeyBindings keyBindings = null;
    
    //========================================================
    // manager
    //========================================================
    private AchievementManager achievementManager = null;
    
    //========================================================
    // awake game
    //========================================================
    void Awake()
    {
        // Plain logs and warnings are written without stack traces, while errors keep theirs.
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
        Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.None);
        
        Debug.Log("Game version " + Game.version + "(" + Game.version + ")");

        // Unity VR is switched on whenever a headset is present; Configure.VR can only become true
        // once this flag is set.
        if (VRDevice.isPresent)
        {
            VRSettings.enabled = true;
        }
        //set cursor sprite
        if (cursorTexture != null)
        {
            Cursor.SetCursor(cursorTexture, Vector2.zero, CursorMode.Auto);
        }
        else
        {
            // Falls back to the Sprites/cursor resource when no texture was assigned in the
            // inspector; if that resource is missing, the system cursor stays.
            this.cursorTexture = (Resources.Load("Sprites/cursor") as Texture2D);
            if (cursorTexture != null)
            {
                Cursor.SetCursor(cursorTexture, Vector2.zero, CursorMode.Auto);
            }
        }
        
        //Achievements / Steam SDK
        gameObject.AddComponent<SteamManager>();
        if (SteamManager.Initialized)
        {
            achievementManager = gameObject.AddComponent<SteamAchievementManager>();
            gameObject.AddComponent<SteamServerManager>();
            SteamLeaderboards.Initialize();
        }
        else
        {
            // Quit is only requested here, so the rest of Awake still runs and the null
            // achievement manager below is added.
            Application.Quit();
        }


        if (!Configure.Instance.Pirated)
        {
            // Crash reporting starts only when none of the listed files were found beside the game
            // folder.
            CrashReporting.Init("YOUR_CRASH_REPORTING_PROJECT_ID", Application.version, string.Empty);
        }
        if (achievementManager == null)
        {
            achievementManager = gameObject.AddComponent<NullAchievementManager>();
        }
        
        
        DataManager.Instance.Load();
        // Applies the resolution and fullscreen flag that Configure holds after the data load.
        Screen.SetResolution((int)Configure.Instance.ScreenResolution.x, (int)Configure.Instance.ScreenResolution.y, Configure.Instance.FullScreen);

        //Instantiate the Network Manager
        GameObject network_manager_obj = UnityEngine.Object.Instantiate(Resources.Load("MyNetworkManager")) as GameObject;
        MyNetworkManager managerScript = network_manager_obj.GetComponent<MyNetworkManager>();
        managerScript.transform.parent = this.transform;
        
        // The instantiated manager is parented to this object and assigned as the networking
        // singleton directly.
        NetworkManager.singleton = managerScript;
        
        keyBindings = KeyBindings.Instance;
        
        // The SoundManager and AudioListener on the screen manager are removed, and a new
        // SoundManager is created under this object so sound follows the Game object.
        UnityEngine.Object.Destroy(ScreenManager.Instance.GetComponent<IceEngine.SoundManager>());
        UnityEngine.Object.Destroy(ScreenManager.Instance.GetComponent<AudioListener>());

        GameObject sound_manager_obj = new GameObject("SoundManager");
        sound_manager_obj.transform.parent = transform;
        sound_manager_obj.AddComponent<IceEngine.SoundManager>();

        GameObject sfx = GameObject.Instantiate(Resources.Load("SoundEffects")) as GameObject;
        sfx.transform.SetParent(this.transform, false);
        
        // Menu music starts only after the new SoundManager and the sound effects object exist.
        SoundTable.Instance.PlayMusic(SoundTable.TYPE.MAIN_MENU_THEME_MUSIC);
        
    }
    
    //========================================================
    // on game start
    //========================================================
    /// <summary>
    /// Start this instance.
    /// </summary>
    IEnumerator Start()
    {
        try
        {
            // Forcing the module active keeps it processing UI input even when it would not
            // activate on its own; a failure is only logged.
            if (ScreenManager.Instance.GetComponent<StandaloneInputModule>())
            {
                ScreenManager.Instance.GetComponent<StandaloneInputModule>().forceModuleActive = true;
            }
        }
        catch
        {
            Debug.LogWarning("Failed to set ScreenManager EventSystem.");
        }
        
        if(Configure.Instance.VR){
            // VR uses three times the desktop gravity, 120 against 40, both pointing down.
            Physics.gravity = Vector3.up*-120;
            // Reading Oculus can recenter tracking as a side effect; a headset that is neither
            // Oculus nor Windows is reported as Vive.
            if (Configure.Instance.Oculus)
            {
                IceEngine.Analytics.Event("VR", "VR", "Oculus");
            }
            else if (Configure.Instance.WindowsVR)
            {
                IceEngine.Analytics.Event("VR", "VR", "WindowsVR");
            }
            else
            {
                IceEngine.Analytics.Event("VR", "VR", "Vive");
            }
        }else{
            Physics.gravity = Vector3.up*-40;
        }
        IceEngine.Analytics.Event("Steam_version", "Steam_version", "Steam_version");
        //workaround for steam - :)
        using (WWW www = new WWW("http://ip.gartania.example"))
        {
            // The coroutine waits for the request, and whatever text comes back is stored as
            // PublicIP without checks.
            yield return www;
            Configure.Instance.PublicIP = www.text;
        }
    }

    private static Competition currentCompetition;
    public static Competition CurrentCompetition
    {
        get
        {
            // Created on first access, so this getter never returns null; assigning null makes the
            // next read create a fresh Competition.
            if (currentCompetition == null)
            {
                currentCompetition = new Competition();
            }
            return currentCompetition;
        }
        set{ currentCompetition = value;}
    }

    void Update()
    {
        // keyBindings is assigned in Awake, which Unity runs before any Update.
        keyBindings.Update();
    }

    private static Tournament ongoingTournament;
    public static Tournament CurrentTournament
    {
        // Holds null until a tournament is assigned; unlike CurrentCompetition, nothing is created
        // on demand.
        get { return ongoingTournament; }
        set { ongoingTournament = value; }
    }

    public static ITutorial ActiveTutorial { get; set; }
}
