/*
 * Stretches a child line along local forward to the laser's Z scale each frame, and resizes its
 * width to the rig's scale on start and after each teleport.
 */
using UnityEngine;

public class LaserPointer : MonoBehaviour
{
    LineRenderer line;

    [SerializeField] Transform laser;
    [SerializeField] float startWidth;
    
    void Start ()
    {
        line = transform.GetComponentFromChildrenRecursive<LineRenderer>();

        FollowCamera.onTeleport += Resize;
        Resize();
    }

    void OnDestroy()
    {
        FollowCamera.onTeleport -= Resize;
    }
    
    void Update ()
    {
        line.SetPosition(1, Vector3.forward * (laser.localScale.z));
    }

    void Resize()
    {
        // Width follows the rig offset's world Y scale. For example, startWidth 0.01 at scale 2
        // gives 0.02.
        float currentLaserWidth =  startWidth * SteamVR_Render.Top().offset.lossyScale.y;
        line.SetWidth(currentLaserWidth, currentLaserWidth);
    }
}
