using System;
using System.Collections.Generic;

/// <summary>
/// A tournament: a row of competitions against the same AI opponents. Keeps the player's best rank
/// and, while it is played, the standings.
/// </summary>
[Serializable]
public class Tournament
{
    public string ID;
    public string Name;
    public Competition[] competitions;

    /// <summary>
    /// Best final rank the player has reached; zero when never finished.
    /// </summary>
    public int record { get; set; }

    public Dictionary<string, int> scores { get; set; }
    public Dictionary<string, float> aiDifficulties { get; set; }
    public string BiggestFishOwner { get; set; }
    public int biggestFishID;
    public float biggestFishSize;
    public bool hasTournamentEnded;

    public int CurrentCompetitionIndex { get; private set; }

    public Tournament()
    {
        scores = new Dictionary<string, int>();
        aiDifficulties = new Dictionary<string, float>();
        BiggestFishOwner = string.Empty;
    }

    /// <summary>
    /// Makes this the ongoing tournament at the given competition.
    /// </summary>
    public void SetOngoing(int competitionIndex)
    {
        CurrentCompetitionIndex = competitionIndex;
        hasTournamentEnded = false;
        Game.CurrentTournament = this;
    }

    public Competition[] GetCompetitions()
    {
        foreach (Competition c in competitions)
        {
            c.isTournament = true;
            c.mapInfo = CompetitionSetup.Instance.GetMap(c.mapInfo.mapId);
        }
        return competitions;
    }
}
