/*
 * Level screen and competition clock. Awake registers the screen as
 * Configure.Instance.CurrentLevel and binds OnCompetitionQuit to Quit, and OnDestroy undoes both.
 * Start sets the remaining time and the pre-start countdown. Update runs the countdown until the
 * start, then counts timeLeft down and ends a non-Free competition once. Players and LocalPlayer
 * search the scene on every read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IceEngine;

/// <summary>
/// The level's screen: runs the start countdown and the competition clock, and knows the players,
/// the terrain, the market and the water.
/// </summary>
public class LevelScene : GameScreen
{
    public static Action OnCompetitionStart;
    public static Action OnCompetitionEnd;
    public static Action OnCompetitionQuit;
    public static Action On60SecondsLeft;
    public static Action OnAIPlayersCreated;
    public static Action<Player> onPlayerJoined;
    public static Action<Player> onPlayerleft;

    public static bool HasStarted { get; set; }

    [SerializeField] Transform market;
    [SerializeField] float startDelay = 90f;

    public bool competitionInterrupted;

    float countdown;
    bool warned;
    bool ended;

    void Awake()
    {
        Configure.Instance.CurrentLevel = this;
        OnCompetitionQuit = Quit;
    }

    public override void Start()
    {
        base.Start();
        Competition c = Game.CurrentCompetition;
        // Zero or less means a fresh competition: a competitionTime of 20 minutes gives 1200
        // seconds. A positive value is kept.
        if (c.timeLeft <= 0f)
            c.timeLeft = c.competitionTime * 60f;
        // Free fishing has no start area and no clock; a joined running competition skips the wait.
        countdown = c.competitionType == CompetitionType.Free ? 0f : startDelay;
        if (HasStarted)
            c.hasStarted = true;
    }

    public override void Update()
    {
        Competition c = Game.CurrentCompetition;
        // Once the competition has ended, Update does nothing.
        if (ended)
            return;
        if (!HasStarted)
        {
            countdown -= Time.deltaTime;
            // With a startDelay of 90, the warning fires once, about 30 seconds in. For Free the
            // countdown starts at 0, so the start happens on the first Update.
            if (!warned && countdown <= 60f && c.competitionType != CompetitionType.Free)
            {
                warned = true;
                if (On60SecondsLeft != null) On60SecondsLeft();
            }
            if (countdown <= 0f)
            {
                // Both the static flag and the competition's own flag are set at the start.
                HasStarted = true;
                c.hasStarted = true;
                if (OnCompetitionStart != null) OnCompetitionStart();
            }
        }
        else if (c.competitionType != CompetitionType.Free)
        {
            // Free competitions have no clock, so they never end here.
            c.timeLeft -= Time.deltaTime;
            if (c.timeLeft <= 0f)
                EndCompetition();
        }
    }

    void EndCompetition()
    {
        ended = true;
        Game.CurrentCompetition.hasStarted = false;
        // The OR keeps an interruption the competition already had.
        Game.CurrentCompetition.interrupted |= competitionInterrupted;
        if (OnCompetitionEnd != null) OnCompetitionEnd();
    }

    void Quit()
    {
        // The flag is set before ending, so EndCompetition records the quit as an interruption.
        competitionInterrupted = true;
        if (!ended)
            EndCompetition();
    }

    void OnDestroy()
    {
        // The reference is cleared only if it still points here, so a newer level's registration
        // survives.
        if (Configure.Instance.CurrentLevel == this)
            Configure.Instance.CurrentLevel = null;
        OnCompetitionQuit = null;
    }

    /// <summary>
    /// Every player in the level, the local player first.
    /// </summary>
    public Player[] Players
    {
        get
        {
            // The scene is searched on each read. Apart from the local player, the order is
            // whatever the search returns.
            List<Player> players = new List<Player>(FindObjectsOfType<Player>());
            UserPlayer local = LocalPlayer;
            if (local)
            {
                // The local player is removed and then put in front, so it appears once, first.
                players.Remove(local);
                players.Insert(0, local);
            }
            return players.ToArray();
        }
    }

    public UserPlayer LocalPlayer
    {
        get
        {
            // Returns the first player found whose IsLocal is true, or null if there is none.
            foreach (UserPlayer p in FindObjectsOfType<UserPlayer>())
                if (p.IsLocal) return p;
            return null;
        }
    }

    public Vector3 TerrainSize
    {
        // Without an active terrain the size is zero.
        get { return Terrain.activeTerrain ? Terrain.activeTerrain.terrainData.size : Vector3.zero; }
    }

    public Vector3 MarketPosition
    {
        get { return market.position; }
    }

    public float GetWaterDepth(float x, float z)
    {
        // Only x and z are used, and y is fixed at 0.
        return WaterDepth.GetWaterDepth(new Vector3(x, 0f, z));
    }

    public float GetWaterDepth(Vector3 point)
    {
        return WaterDepth.GetWaterDepth(point);
    }
}
