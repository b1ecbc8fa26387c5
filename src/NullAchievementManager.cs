/*
 * Stores each counter as a PlayerPrefs entry named "Stat" plus the stat, so stat "X" lives under
 * "StatX"; a counter never written reads as zero.
 */
using UnityEngine;

/// <summary>
/// Keeps the counters in PlayerPrefs when Steam is not running.
/// </summary>
public class NullAchievementManager : AchievementManager
{
    protected override int GetInt(string stat)
    {
        return PlayerPrefs.GetInt("Stat" + stat, 0);
    }

    protected override void SetInt(string stat, int value)
    {
        PlayerPrefs.SetInt("Stat" + stat, value);
        // Each write is saved to disk at once.
        PlayerPrefs.Save();
    }

    protected override float GetFloat(string stat)
    {
        return PlayerPrefs.GetFloat("Stat" + stat, 0f);
    }

    protected override void SetFloat(string stat, float value)
    {
        PlayerPrefs.SetFloat("Stat" + stat, value);
        PlayerPrefs.Save();
    }
}
