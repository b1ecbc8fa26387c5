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
        Configure.Instance.Load(storage);
        SettingsAudio.ApplyVolumes();
        UserPlayerConfigure.Instance.Load(storage);
        TournamentDataManager.Instance.Load(storage);
        loaded = true;
    }

    public void Save()
    {
        BinaryStorage storage = Open();
        Configure.Instance.Save(storage);
        UserPlayerConfigure.Instance.Save(storage);
        TournamentDataManager.Instance.Save(storage);
    }
}
