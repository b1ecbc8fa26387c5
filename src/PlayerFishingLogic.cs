using System;
using UnityEngine;

/// <summary>
/// One fisher's rod: the jig sinks to the chosen depth, fish bite there, a bitten fish stays on
/// the hook for a while, and pulling up in time lands it.
/// </summary>
public class PlayerFishingLogic : MonoBehaviour
{
    public enum RodState
    {
        Up,
        Down,
        Reeling
    }

    /// <summary>
    /// Bites per second at depth, outside a school of fish (a school multiplies it).
    /// </summary>
    [SerializeField] protected float biteChance = 0.01f;
    [SerializeField] float hookTime = 2f;
    [SerializeField] float reelSpeed = 2f;
    /// <summary>
    /// Lightest and heaviest fish in grams.
    /// </summary>
    [SerializeField] Vector2 fishWeight = new Vector2(200f, 3000f);

    public Player owner;

    float metersPerSecond;
    float fishGotAwayTime = -1f;

    public RodState MyRodState { get; private set; }
    public float FishTimer { get; private set; }
    public float Depth { get; private set; }
    public float TargetDepth { get; private set; }
    public CaughtFish HookedFish { get; private set; }
    public CaughtFish LandedFish { get; private set; }

    Vector3 Spot
    {
        get { return owner ? owner.transform.position : transform.position; }
    }

    SchoolOfFish.School School
    {
        get { return SchoolOfFish.Instance ? SchoolOfFish.Instance.GetSchool(Spot) : null; }
    }

    protected virtual float BiteChance
    {
        get
        {
            SchoolOfFish.School school = School;
            return school != null ? biteChance * school.multiplier : biteChance;
        }
    }

    protected virtual void SetState(RodState state)
    {
        MyRodState = state;
    }

    public void PutDown(float metersPerSecond, float depth)
    {
        this.metersPerSecond = metersPerSecond;
        TargetDepth = depth;
        FishTimer = 0f;
        SetState(RodState.Down);
    }

    public void PullUp()
    {
        SetState(RodState.Reeling);
    }

    /// <summary>
    /// The FishTimer value at which a hooked fish gets away; below zero clears the hook.
    /// </summary>
    public void SetFishGotAwayTime(float time)
    {
        fishGotAwayTime = time;
        if (time < 0f)
            HookedFish = null;
    }

    /// <summary>
    /// Takes the landed fish off the hook.
    /// </summary>
    public void ReleaseFish()
    {
        LandedFish = null;
        SetState(RodState.Up);
    }

    protected virtual void Update()
    {
        if (MyRodState == RodState.Down)
        {
            FishTimer += Time.deltaTime;
            Depth = Mathf.MoveTowards(Depth, TargetDepth, metersPerSecond * Time.deltaTime);
            if (Depth < TargetDepth)
                return;
            if (HookedFish == null && UnityEngine.Random.value < BiteChance * Time.deltaTime)
                Bite();
            else if (HookedFish != null && FishTimer > fishGotAwayTime)
                SetFishGotAwayTime(-1f);
        }
        else if (MyRodState == RodState.Reeling)
        {
            Depth = Mathf.MoveTowards(Depth, 0f, reelSpeed * Time.deltaTime);
            if (Depth <= 0f)
                Land();
        }
    }

    void Bite()
    {
        SchoolOfFish.School school = School;
        Array types = Enum.GetValues(typeof(Fishes));
        Fishes type = school != null ? school.type : (Fishes)types.GetValue(UnityEngine.Random.Range(0, types.Length));
        Competition c = Game.CurrentCompetition;
        HookedFish = new CaughtFish(type, UnityEngine.Random.Range(fishWeight.x, fishWeight.y), c.competitionTime * 60f - c.timeLeft);
        fishGotAwayTime = FishTimer + hookTime;
    }

    void Land()
    {
        if (HookedFish != null)
        {
            LandedFish = HookedFish;
            HookedFish = null;
            SchoolOfFish.School school = School;
            if (school != null) school.GotFish();
            if (owner) owner.CatchFish(LandedFish);
        }
        SetState(RodState.Up);
    }
}
