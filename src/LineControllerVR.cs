using System.Collections;
using UnityEngine;

/// <summary>
/// The VR fishing line: as long as the jig is deep, and busy while the jig sinks.
/// </summary>
public class LineControllerVR : MonoBehaviour
{
    public bool isBusy;

    [SerializeField] LineRenderer line;

    PlayerFishingLogic logic;

    public void PutDown(PlayerFishingLogic player)
    {
        logic = player;
        StartCoroutine(Sinking());
    }

    IEnumerator Sinking()
    {
        isBusy = true;
        // The rod goes down after this call, so the first check waits a frame.
        yield return null;
        while (logic.MyRodState == PlayerFishingLogic.RodState.Down && logic.Depth < logic.TargetDepth)
            yield return null;
        isBusy = false;
    }

    void Update()
    {
        if (logic)
            line.SetPosition(1, Vector3.down * logic.Depth);
    }
}
