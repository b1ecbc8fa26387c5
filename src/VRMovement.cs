using UnityEngine;
using UnityEngine.VR;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using IceEngine;

/**
*   Handles the Regular Navigation movement on the World Map
**/
public class VRMovement : UserMovement {

    private UserPlayer player;
    public Vector3 hitPoint;

    public Ray rayy;

    public VRMovement(UserPlayer player) {
        this.player = player;
    }


    public void Update(NavMeshAgent navigation) {
        // if this is the first update after being teleported
        // or has a path
        if (player.CurrentState == Player.PlayerState.Unknown ||
            navigation.hasPath) {
            // Runs before the early returns below, so arrival is still checked while movement is
            // disabled or the player is busy.
            player.CheckDestination();
        }

        // return if we dont want to move
        if(!player.MovementEnabled || !navigation.enabled) {
            return;
        }

        // if we are in some other action
        if(player.CurrentState == Player.PlayerState.Fishing ||
            player.CurrentState == Player.PlayerState.Drilling || player.CurrentState == Player.PlayerState.Disabled) {
            return;
        }
        
        // if we are in a hut, we wont move
        if(player.IsInHut) {
            return;
        }

        // Vector3.zero means no pending target, so a point exactly at the origin is never shown;
        // the marker is moved once per new hit and then cleared.
        if (hitPoint != Vector3.zero) {
            player.DestinationMarker.SetMoveMaterial();
            player.DestinationMarker.SetPosition(hitPoint);
            hitPoint = Vector3.zero;
        }

        // set navMesh speed
        if(navigation.isActiveAndEnabled) {
            // Speed is twice the remaining distance, clamped: 4 units left gives 8, capped at
            // MaxSpeed; 0.5 left gives 1.5, the floor.
            navigation.speed = Mathf.Clamp(navigation.remainingDistance * 2f, 1.5f, player.MaxSpeed);
        }
    }

    /*
    *   Cast ray from camera to the clicked/touched position
    *   
    *   @screenPos screen position to cast through
    *   @return  RaycastHit
    */
    protected virtual RaycastHit RayToWorld(Vector3 screenPos) {

        // get player's camera
        Camera camera = Camera.main;

        // ray from the camera through the screen position
        Ray ray = camera.ScreenPointToRay(screenPos);

        // If the ray meets nothing within 200 units, the returned hit is left at its default
        // values.
        RaycastHit hit;

        // From the camera, collide with everything
        Physics.Raycast(ray, out hit, 200);

        // return the hit surface
        return hit;
    }

}
