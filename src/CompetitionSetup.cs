using System;
using IceEngine;
using UnityEngine;

/// <summary>
/// The maps and competition kinds the game offers; read from the asset Resources/CompetitionSetup.
/// </summary>
public class CompetitionSetup : ScriptableObject
{
    private static CompetitionSetup instance;
    public static CompetitionSetup Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load("CompetitionSetup") as CompetitionSetup;
            }
            return instance;
        }
    }

    [SerializeField]
    private MapInformation[] maps;

    public MapInformation[] GetMaps()
    {
        return maps;
    }

    /// <summary>
    /// The map with this level id; an unknown id still gets its own entry.
    /// </summary>
    public MapInformation GetMap(string mapId)
    {
        MapInformation map = Array.Find(maps, m => m.mapId == mapId);
        return map ?? new MapInformation { mapId = mapId, name = mapId };
    }

    /// <summary>
    /// Translated names of the competition types, indexed by CompetitionType.
    /// </summary>
    public string[] COMPETITION_TRANSLATIONS
    {
        get
        {
            return Array.ConvertAll(Enum.GetNames(typeof(CompetitionType)), n => Translate.String("#COMPETITION_" + n.ToUpper()));
        }
    }
}
