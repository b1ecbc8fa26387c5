/*
 * Runs the view at the hole. Each time the object is enabled it hooks OnRodStateChanged to the
 * static rodStateChanged delegate and starts the drilling coroutine. That coroutine sets the local
 * player to Drilling, stores the water depth at the player's position in Configure, waits
 * drillTime seconds and then sets the player to Fishing. Disabling unhooks the handler, clears
 * both busy flags and returns the player to Idle. RemoveFish hands the landed fish back to
 * playerLogic and keeps IsBusy true for releaseTime seconds.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The view at the hole: the hole is drilled when it opens, then the user fishes with the rod,
/// the jig and the depth meter, and takes landed fish off the hook.
/// </summary>
public class FishingScene : MonoBehaviour
{
    public static Action<PlayerFishingLogic.RodState> rodStateChanged;

    public UserPlayerFishingLogic playerLogic;
    public DepthMeter depthMeter;
    public RodMovement rodMovement;
    [SerializeField] JigControls jigControls;
    [SerializeField] float drillTime = 3f;
    [SerializeField] float releaseTime = 1f;

    public JigControls JigControls
    {
        get { return jigControls; }
    }

    public bool InDrillAnimation { get; private set; }

    public bool IsBusy { get; private set; }

    public bool HasFishHanging
    {
        get { return playerLogic.LandedFish != null; }
    }

    void OnEnable()
    {
        // The handler is removed again in OnDisable, so opening the view several times does not
        // stack duplicate handlers.
        rodStateChanged += OnRodStateChanged;
        StartCoroutine(DrillHole());
    }

    void OnDisable()
    {
        rodStateChanged -= OnRodStateChanged;
        InDrillAnimation = false;
        IsBusy = false;
        // LocalPlayer is null when no level is current, so the state reset is skipped then.
        UserPlayer player = LocalPlayer;
        if (player) player.CurrentState = Player.PlayerState.Idle;
    }

    UserPlayer LocalPlayer
    {
        get
        {
            LevelScene level = Configure.Instance.CurrentLevel;
            return level ? level.LocalPlayer : null;
        }
    }

    IEnumerator DrillHole()
    {
        InDrillAnimation = true;
        UserPlayer player = LocalPlayer;
        if (player)
        {
            playerLogic.owner = player;
            player.CurrentState = Player.PlayerState.Drilling;
            // Configure.Instance.CurrentLevel is the same level the player came from, so it is not
            // null here.
            Configure.Instance.PlayerLocationDepth = Configure.Instance.CurrentLevel.GetWaterDepth(player.transform.position);
        }
        // With the default drillTime of 3, InDrillAnimation stays true for three seconds.
        yield return new WaitForSeconds(drillTime);
        InDrillAnimation = false;
        if (player) player.CurrentState = Player.PlayerState.Fishing;
    }

    void OnRodStateChanged(PlayerFishingLogic.RodState state)
    {
        // Any rod state other than Down resets the rod's depth to 0.
        if (state != PlayerFishingLogic.RodState.Down)
            rodMovement.SetDepth(0f);
    }

    public void MoveDepthIndicator(float delta)
    {
        depthMeter.MoveIndicator(delta);
    }

    /// <summary>
    /// Takes a landed fish off the hook; false when none hangs there.
    /// </summary>
    public bool RemoveFish()
    {
        if (!HasFishHanging)
            return false;
        // The fish is released first, and only the short pause after it is timed.
        playerLogic.ReleaseFish();
        StartCoroutine(Release());
        return true;
    }

    IEnumerator Release()
    {
        // With the default releaseTime of 1, IsBusy is true for one second after a successful
        // RemoveFish.
        IsBusy = true;
        yield return new WaitForSeconds(releaseTime);
        IsBusy = false;
    }
}
