using UnityEngine;

/// <summary>
/// The user's rod: jigging draws fish; every rod state change but Reeling is announced to the controls.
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
        // Reeling is not announced: the VR trigger label hidden for it could not be found to show again.
        if (FishingScene.rodStateChanged != null && state != RodState.Reeling)
            FishingScene.rodStateChanged(state);
    }
}
