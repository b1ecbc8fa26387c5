using System.IO;
using UnityEngine;

/// <summary>
/// Loads and saves the game's one save file in the persistent data folder: the sections of
/// Configure, UserPlayerConfigure and TournamentDataManager.
/// </summary>
public class DataManager
{
    public const string SAVE_FILE = "savegame.dat";

    private static DataManager instance;
    public static DataManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new DataManager();
            }
            return instance;
        }
    }

    private bool loaded;

    private BinaryStorage Open()
    {
        return new BinaryStorage(Path.Combine(Application.persistentDataPath, SAVE_FILE));
    }

    /// <summary>
    /// Loads the save unless it is loaded already.
    /// </summary>
    public void Init()
    {
        if (!loaded)
        {
            Load();
        }
    }

    public void Load()
    {
        BinaryStorage storage = Open();
        // The player's money is loaded first: Configure's version check rebuilds records from it.
        UserPlayerConfigure.Instance.Load(storage);
        Configure.Instance.Load(storage);
        SettingsAudio.ApplyVolumes();
        TournamentDataManager.Instance.Load(storage);
        loaded = true;
    }

    public void Save()
    {
        BinaryStorage storage = Open();
        // The player's hand goes into PlayerPrefs, which Configure.Save writes to disk.
        UserPlayerConfigure.Instance.Save(storage);
        Configure.Instance.Save(storage);
        TournamentDataManager.Instance.Save(storage);
    }
}
