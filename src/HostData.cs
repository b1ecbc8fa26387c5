/*
 * Lobby record of one game server. ToString writes only the public tags as comma-separated
 * key:value pairs. FromString parses those tags into a new struct and leaves every other field at
 * its default.
 */
using System;

/// <summary>
/// One game server as the lobby lists it. ToString gives the public game tags (no password);
/// FromString reads them back.
/// </summary>
[Serializable]
public struct HostData
{
    public string name;
    public string ip;
    public int port;
    public ulong id;
    public int version;
    public string map;
    public int players;
    public int maxPlayers;
    public int ping;
    public string password;
    public int gameMode;
    public string time;
    public string dayTime;
    public string season;

    public override string ToString()
    {
        return string.Format("mode:{0},time:{1},daytime:{2},season:{3},players:{4}", gameMode, time, dayTime, season, players);
    }

    public static HostData FromString(string tags)
    {
        HostData data = new HostData();
        foreach (string tag in tags.Split(','))
        {
            // The split limit of 2 keeps later colons in the value, so "time:12:30" gives the key
            // "time" and the value "12:30".
            string[] pair = tag.Split(new char[] { ':' }, 2);
            // A tag without a colon is skipped, and the switch ignores unknown keys.
            if (pair.Length < 2) continue;
            switch (pair[0])
            {
                // When the number does not parse, TryParse writes 0 into the field.
                case "mode": int.TryParse(pair[1], out data.gameMode); break;
                case "time": data.time = pair[1]; break;
                case "daytime": data.dayTime = pair[1]; break;
                case "season": data.season = pair[1]; break;
                case "players": int.TryParse(pair[1], out data.players); break;
            }
        }
        return data;
    }

    public string ToStringExtended()
    {
        // The password is shown only as yes or no, and the last placeholder appends the ToString
        // tags.
        return string.Format("{0} {1}:{2} id:{3} version:{4} map:{5} players:{6}/{7} ping:{8} password:{9} [{10}]",
            name, ip, port, id, version, map, players, maxPlayers, ping, string.IsNullOrEmpty(password) ? "no" : "yes", this);
    }
}
