/*
 * Shows or hides its object once at startup by the current competition's time of day, using one
 * inspector flag per period; objects already inactive are left as they are.
 */
using UnityEngine;

public class DayTimeToggle : MonoBehaviour {

	public bool morning = true;
	public bool noon = true;
	public bool evening = true;
	public bool night = true;

	void Start ()
	{
		if (!this.gameObject.activeInHierarchy) return;
		
		switch (Game.CurrentCompetition.timeOfDay) {
		case TimeOfDay.Morning:
			this.gameObject.SetActive (morning);
			break;
		case TimeOfDay.Noon:
			this.gameObject.SetActive (noon);
			break;
		case TimeOfDay.Evening:
			this.gameObject.SetActive (evening);
			break;
		case TimeOfDay.Night:
			this.gameObject.SetActive (night);
			break;
		// Any other time value leaves the object unchanged.
		default:
			break;
		}
	}
}
