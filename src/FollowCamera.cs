using System;
using UnityEngine;

/// <summary>
/// Follows the local player on the world map; a jump too long to glide is a teleport.
/// </summary>
public class FollowCamera : MonoBehaviour
{
    public static event Action onTeleport;

    [SerializeField] Transform target;
    [SerializeField] Vector3 offset = new Vector3(0f, 10f, -8f);
    [SerializeField] float smoothing = 5f;
    [SerializeField] float teleportDistance = 20f;

    void LateUpdate()
    {
        if (!target)
        {
            LevelScene level = Configure.Instance.CurrentLevel;
            if (!level || !level.LocalPlayer) return;
            target = level.LocalPlayer.transform;
        }
        Vector3 goal = target.position + offset;
        if (Vector3.Distance(goal, transform.position) > teleportDistance)
        {
            transform.position = goal;
            if (onTeleport != null) onTeleport();
        }
        else
            transform.position = Vector3.Lerp(transform.position, goal, smoothing * Time.deltaTime);
    }
}
