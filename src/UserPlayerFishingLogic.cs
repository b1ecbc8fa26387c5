using UnityEngine;

/// <summary>
/// The user's rod: jigging draws fish, and every rod state change is announced to the controls.
/// </summary>
public class UserPlayerFishingLogic : PlayerFishingLogic
{
    [SerializeField] JigControls jig;

    protected override float BiteChance
    {
        get { return base.BiteChance * (1f + jig.Attraction); }
    }

    protected override void SetState(RodState state)
    {
        base.SetState(state);
        if (FishingScene.rodStateChanged != null)
            FishingScene.rodStateChanged(state);
    }
}
