/*
 * Asset holding one day-and-month range with no year; the inspector limits days to 1–31 and months
 * to 1–12.
 */
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "Date",menuName = "TimePeriod")]
public class TimePeriod : ScriptableObject 
{
	[Serializable]
	public struct TimeStruct
	{
		[Header("Start")]
		[Range(1,31)]
		public int startDay;
		[Range(1,12)]
		public int startMonth;

		[Header("End")]
		[Range(1,31)]
		public int endDay;
		[Range(1,12)]
		public int endMonth;
	}
	public TimeStruct date;
}
