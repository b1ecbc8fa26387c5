using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tournaments the game offers; read from the asset Resources/TournamentSetup.
/// </summary>
public class TournamentSetup : ScriptableObject
{
    private static TournamentSetup instance;
    public static TournamentSetup Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load("TournamentSetup") as TournamentSetup;
            }
            return instance;
        }
    }

    public List<Tournament> tournaments;

    public Tournament[] GetTournaments()
    {
        return tournaments.ToArray();
    }
}
