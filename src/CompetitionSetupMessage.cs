/*
 * Carries a competition's settings from the server to clients, both when it is set up and once it
 * has started.
 */
using UnityEngine.Networking;

/// <summary>
/// The competition the server has set up or started.
/// </summary>
public class CompetitionSetupMessage : MessageBase
{
    public string level;
    public TimeOfDay timeOfDay;
    public CompetitionType competitionType;
    public Season season;
    public int competitionTime;
    public bool hasStarted;
    public int maxPlayers;
    public bool fishFights;

    public override string ToString()
    {
        // The text prints as, for example, "Lake TotalWeight Winter Noon 10min started:False
        // max:8"; fishFights is left out.
        return string.Format("{0} {1} {2} {3} {4}min started:{5} max:{6}", level, competitionType, season, timeOfDay, competitionTime, hasStarted, maxPlayers);
    }
}
