using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine.Networking;

/// <summary>
/// Dedicated server settings and map rotation, read from serverconfig.xml beside the program.
/// </summary>
public class ServerConfig
{
    public class ServerMapConfig
    {
        public string Level;
        public CompetitionType GameMode;
        public Season Season;
        public TimeOfDay DayTime;
        /// <summary>Minutes.</summary>
        public int TimeLimit;
    }

    private static ServerConfig instance;
    public static ServerConfig Instance
    {
        get
        {
            if (instance == null) instance = new ServerConfig();
            return instance;
        }
    }

    public string Name;
    public int MaxPlayers;
    public string Password;
    /// <summary>Null when the file gives none, so no /admin password matches.</summary>
    public string AdminPassword;
    public List<ServerMapConfig> Maps = new List<ServerMapConfig>();

    private int nextMap;
    /// <summary>Set by /setnextmap: played once, outside the rotation.</summary>
    private ServerMapConfig playOnce;

    public void Load()
    {
        string path = Path.Combine(AppContext.BaseDirectory, "serverconfig.xml");
        XElement root = XDocument.Load(path).Root;
        Name = (string)root.Element("Name");
        MaxPlayers = (int)root.Element("MaxPlayers");
        Password = (string)root.Element("Password") ?? string.Empty;
        AdminPassword = (string)root.Element("AdminPassword");
        if (AdminPassword == string.Empty) AdminPassword = null;
        Maps.Clear();
        foreach (XElement map in root.Element("Maps").Elements("Map"))
        {
            Maps.Add(new ServerMapConfig()
            {
                Level = (string)map.Attribute("Level"),
                GameMode = (CompetitionType)Enum.Parse(typeof(CompetitionType), (string)map.Attribute("GameMode"), true),
                Season = (Season)Enum.Parse(typeof(Season), (string)map.Attribute("Season"), true),
                DayTime = (TimeOfDay)Enum.Parse(typeof(TimeOfDay), (string)map.Attribute("DayTime"), true),
                TimeLimit = (int)map.Attribute("TimeLimit")
            });
        }
        // The competition that ends on the dedicated server hands over to the next map.
        LevelScene.OnCompetitionEnd -= NextMap;
        LevelScene.OnCompetitionEnd += NextMap;
    }

    /// <summary>
    /// Index of the map to play now; the rotation moves on by one, unless a map is to be played once.
    /// </summary>
    public int GetNextMap()
    {
        if (playOnce != null)
        {
            Maps.Add(playOnce);
            return Maps.Count - 1;
        }
        int index = nextMap % Maps.Count;
        nextMap = index + 1;
        return index;
    }

    /// <summary>
    /// Loads the next map; a map to be played once leaves Maps again when it is loaded.
    /// </summary>
    private static void NextMap()
    {
        DedicatedServer.NextMap();
        Instance.Maps.Remove(Instance.playOnce);
        Instance.playOnce = null;
    }

    /// <summary>
    /// Sets the map to play next, once; the rotation then goes on. In the lobby it takes over at once, so /start plays it.
    /// </summary>
    public void SetNextMap(ServerMapConfig next, NetworkConnection sender)
    {
        playOnce = next;
        if (LevelScene.HasStarted || Game.CurrentCompetition.hasStarted) return;
        ((MyNetworkManager)NetworkManager.singleton).ServerChangeScene(next.Level);
        NextMap();
    }
}
