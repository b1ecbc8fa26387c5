using UnityEngine;

/// <summary>
/// Right hand: holds the rod; a pad click (or the left Oculus X button) jigs the lure.
/// </summary>
public class VRControllerFishingRight : VRControllerBase
{
    [SerializeField] FishingScene scene;

    protected override void Start()
    {
        base.Start();
        trackedController.PadClicked += OnPadClicked;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (trackedController)
            trackedController.PadClicked -= OnPadClicked;
    }

    void OnPadClicked(object sender, ClickedEventArgs e)
    {
        OnUseLure();
    }

    public void OnUseLure()
    {
        if (gameObject.activeInHierarchy)
            scene.JigControls.Jig();
    }
}
