using UnityEngine;

/// <summary>
/// Server side weather of an online competition: wind and clouds chosen for the season, drifting
/// every minute, handed to the game manager that shares them with the clients.
/// </summary>
public class WeatherController
{
    private const float CHANGE_INTERVAL = 60f;

    private OnlineGameManager manager;
    private Season season;
    private short windDirection;
    private short windStrength;
    private short sky;
    private float timer;

    /// <summary>
    /// Winter blows hardest and is the cloudiest, spring the calmest.
    /// </summary>
    public void InitializeCompetition(Season season)
    {
        this.season = season;
        windDirection = (short)Random.Range(0, 360);
        windStrength = (short)Random.Range(MinStrength, MaxStrength + 1);
        sky = (short)Random.Range(season == Season.Spring ? 0 : 1, 3);
        timer = CHANGE_INTERVAL;
        SendWeather();
    }

    public void InitializeManagerWeather(OnlineGameManager gameManager)
    {
        manager = gameManager;
        manager.weather = this;
        SendWeather();
    }

    public void Update()
    {
        timer -= Time.deltaTime;
        if (timer > 0) return;
        timer = CHANGE_INTERVAL;
        windDirection = (short)((windDirection + Random.Range(-30, 31) + 360) % 360);
        windStrength = (short)Mathf.Clamp(windStrength + Random.Range(-1, 2), MinStrength, MaxStrength);
        sky = (short)Mathf.Clamp(sky + Random.Range(-1, 2), 0, 2);
        SendWeather();
    }

    public void SendWeather()
    {
        if (manager != null) manager.SetWeather(windDirection, windStrength, sky);
    }

    private int MinStrength
    {
        get { return season == Season.Winter ? 2 : 1; }
    }

    private int MaxStrength
    {
        get { return season == Season.Winter ? 6 : season == Season.Autumn ? 4 : 3; }
    }
}
