using System;
using UnityEngine;

/// <summary>
/// On Awake, shows or hides objects by whether today falls in any configured date range.
/// </summary>
public class TimePeriodObject : MonoBehaviour
{
	[SerializeField]
	GameObject[] activateObjects;
	[SerializeField]
	GameObject[] disableObjects;

	[SerializeField]
	TimePeriod[] activeDates;

	[SerializeField]
	bool destroyObjects = true;

	void Awake ()
	{
		if (activeDates.Length == 0) {
			Debug.LogWarning ("Missing active dates for object " + gameObject, gameObject);
			return;
		}

		DateTime now = DateTime.Now;
		bool activate = false;

		for (int i = 0; i < activeDates.Length; i++) {

			if (activeDates [i] == null) {
				continue;
			}

			TimePeriod.TimeStruct date = activeDates [i].date;
			// Clamping handles e.g. day 31 in a 30-day month or 29 February in a non-leap year.
			int startDay = Mathf.Clamp (date.startDay, 1, DateTime.DaysInMonth (now.Year, date.startMonth));
			int endDay = Mathf.Clamp (date.endDay, 1, DateTime.DaysInMonth (now.Year, date.endMonth));
			DateTime start = new DateTime (now.Year, date.startMonth, startDay, 0, 0, 0, now.Kind);
			// End includes the whole last day up to 23:59:59.
			DateTime end = new DateTime (now.Year, date.endMonth, endDay, 23, 59, 59, now.Kind);

			// compare current time to start and end; a period that ends before it starts runs over
			// the new year
			if (start <= end ? (now >= start && now <= end) : (now >= start || now <= end)) {
				activate = true;
				break;
			}
		}
			
		// activate object if within period
		for (int i = 0; i < activateObjects.Length; i++) {
			if (activateObjects [i]) {
				activateObjects [i].SetActive (activate);
				// destroy if not within period
				if (!activate && destroyObjects) {
					// Out-of-period objects are destroyed when destroyObjects is set, else just hidden.
					Destroy (activateObjects [i]);
				}
			}
		}

		// disable object if within period
		for (int i = 0; i < disableObjects.Length; i++) {
			if (disableObjects [i]) {
				disableObjects [i].SetActive (!activate);
			}
		}

		if (destroyObjects) {
			// Unloads assets no longer referenced and forces a GC when destroyObjects is set.
			Resources.UnloadUnusedAssets ();
			GC.Collect ();
		}
	}
}
