using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;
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

        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3} {4}", Level, GameMode, Season, DayTime, TimeLimit);
        }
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
        LevelScene.OnCompetitionEnd -= DedicatedServer.NextMap;
        LevelScene.OnCompetitionEnd += DedicatedServer.NextMap;
    }

    /// <summary>
    /// Index of the map to play now; the rotation moves on by one.
    /// </summary>
    public int GetNextMap()
    {
        int index = nextMap % Maps.Count;
        nextMap = index + 1;
        return index;
    }

    /// <summary>
    /// Puts the map next in the rotation. In the lobby it takes over at once, so /start plays it.
    /// </summary>
    public void SetNextMap(ServerMapConfig next, NetworkConnection sender)
    {
        nextMap %= Maps.Count;
        Maps.Insert(nextMap, next);
        bool running = LevelScene.HasStarted || Game.CurrentCompetition.hasStarted;
        NetworkServer.SendToClient(sender.connectionId, MessageIDs.SERVER_BROADCAST_CHAT, new ChatMessage()
        {
            message = "Next map: " + next,
            type = ChatMessageType.Announcement
        });
        if (running) return;
        ((MyNetworkManager)NetworkManager.singleton).ServerChangeScene(next.Level);
        DedicatedServer.NextMap();
    }
}
