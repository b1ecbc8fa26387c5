/*
 * Fills two labels once at startup from the current competition. The first shows tournament
 * progress, free fishing or single game. The second shows the translated competition type.
 */
using System;
using IceEngine;
using UnityEngine;
using UnityEngine.UI;

public class GameInfoDisplay : MonoBehaviour
{
    public Text info1;
    public Text info2;

    private void Start()
    {
        Competition c = Game.CurrentCompetition;
        if(c.isTournament)
        {
            // The index is zero-based, so the first of three competitions shows as "1/3".
            info1.text = String.Format( "{0} {1}/{2}", Translate.String("#TOURNAMENT_LOWER"), Game.CurrentTournament.CurrentCompetitionIndex + 1, Game.CurrentTournament.GetCompetitions().Length );
        }
        else if( c.competitionType == CompetitionType.Free )
        {
            info1.text = Translate.String("#FREE_FISHING");
        }
        else
        {
            info1.text = Translate.String("#SINGLE_GAME");
        }
		// The enum value indexes the translation array directly, so the array order must follow
		// CompetitionType.
		info2.text = CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[(int) c.competitionType];
    }
}
