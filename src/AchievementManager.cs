using UnityEngine;

/// <summary>
/// The player's lifetime counters, kept between runs by the subclass's store. Play time is counted
/// here and stored every ten seconds and on quit.
/// </summary>
public abstract class AchievementManager : MonoBehaviour
{
    public static AchievementManager Instance { get; private set; }

    private float unsavedPlayTime;

    protected virtual void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        unsavedPlayTime += Time.unscaledDeltaTime;
        if (unsavedPlayTime >= 10f)
        {
            SavePlayTime();
        }
    }

    void OnApplicationQuit()
    {
        SavePlayTime();
    }

    private void SavePlayTime()
    {
        SetFloat("TotalPlayTime", GetFloat("TotalPlayTime") + unsavedPlayTime);
        unsavedPlayTime = 0f;
    }

    public int MoneyEarned { get { return GetInt("MoneyEarned"); } set { SetInt("MoneyEarned", value); } }
    public int MoneyUsed { get { return GetInt("MoneyUsed"); } set { SetInt("MoneyUsed", value); } }
    public int CompetitionsCompleted { get { return GetInt("CompetitionsCompleted"); } }
    public int CompetitionsWon { get { return GetInt("CompetitionsWon"); } }
    public int HolesDrilled { get { return GetInt("HolesDrilled"); } }

    /// <summary>
    /// Meters walked.
    /// </summary>
    public float DistanceWalked { get { return GetFloat("DistanceWalked"); } }

    /// <summary>
    /// Seconds played.
    /// </summary>
    public float TotalPlayTime { get { return GetFloat("TotalPlayTime") + unsavedPlayTime; } }

    protected abstract int GetInt(string stat);
    protected abstract void SetInt(string stat, int value);
    protected abstract float GetFloat(string stat);
    protected abstract void SetFloat(string stat, float value);
}
