using System;

/// <summary>
/// Settings and state of one competition: map, season, time of day, rules and the time limit.
/// </summary>
[Serializable]
public class Competition
{
    public MapInformation mapInfo;
    public Season season = Season.Winter;
    public TimeOfDay timeOfDay = TimeOfDay.Noon;
    public CompetitionType competitionType = CompetitionType.Free;
    /// <summary>Time limit in minutes.</summary>
    public int competitionTime = 10;
    public bool isTournament;
    public bool hasStarted;
    public bool interrupted;
    /// <summary>Seconds left in the competition.</summary>
    public float timeLeft;

    public Competition()
    {
        // A copy, so filling in a competition from data leaves the map list as it is.
        MapInformation first = CompetitionSetup.Instance.GetMaps()[0];
        mapInfo = new MapInformation { mapId = first.mapId, name = first.name };
        timeLeft = competitionTime * 60f;
    }

    public Competition(string level, TimeOfDay timeOfDay, CompetitionType competitionType, Season season, int competitionTime, bool isTournament)
    {
        mapInfo = CompetitionSetup.Instance.GetMap(level);
        this.timeOfDay = timeOfDay;
        this.competitionType = competitionType;
        this.season = season;
        this.competitionTime = competitionTime;
        this.isTournament = isTournament;
        timeLeft = competitionTime * 60f;
    }
}
