using Steamworks;
using UnityEngine;

/// <summary>
/// Starts the Steam API, runs its callbacks every frame and shuts it down. Keeps its object across
/// scene loads.
/// </summary>
public class SteamManager : MonoBehaviour
{
    private static SteamManager instance;
    private bool initialized;

    public static bool Initialized
    {
        get { return instance != null && instance.initialized; }
    }

    void Awake()
    {
        if (instance != null)
        {
            Destroy(this);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        initialized = SteamAPI.Init();
        if (!initialized)
        {
            Debug.LogError("[Steamworks] SteamAPI.Init() failed. Is the Steam client running?");
        }
    }

    void Update()
    {
        if (initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    void OnDestroy()
    {
        if (instance != this)
        {
            return;
        }
        instance = null;
        if (initialized)
        {
            SteamAPI.Shutdown();
        }
    }
}
