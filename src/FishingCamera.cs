/*
 * Turns the camera by right-mouse dragging. The drag offsets a target direction, which is clamped,
 * and the camera eases its look point toward its position plus forward plus that offset. Releasing
 * the button returns to the rest direction. SetLookPos takes over the look point until
 * EnableLookaround. The drag scale is recomputed when settings are saved, and the handler is
 * removed in OnDestroy.
 */
using UnityEngine;

public class FishingCamera : MonoBehaviour {
    [SerializeField] private float cameraRotateSpeed;

    private Vector2 mouseStart, mousePos;
    private Vector3 startRotation, downTarget, upTarget, targetRotation, lookPos;
    private float screenWidthMultiplier;

    public bool overrideMovement = false;

    void Awake () {
        startRotation = transform.forward;
        downTarget = startRotation;
        // Raising the direction by 0.3 on y gives the upper rest direction used by LookAtMaxPoint.
        upTarget = downTarget + Vector3.up * 0.3f;

        targetRotation = startRotation;   
        lookPos = transform.position + transform.forward + targetRotation;

        SetScreenWidthMultiplier();

        SettingsBase.onSettingsSaved += SetScreenWidthMultiplier;
    }

    private void OnDestroy() {
        SettingsBase.onSettingsSaved -= SetScreenWidthMultiplier;
    }

    private void SetScreenWidthMultiplier() {
        // Scales the drag by screen width: a speed of 2 on a 1000-pixel screen gives 0.002 per
        // pixel.
        screenWidthMultiplier = cameraRotateSpeed / Screen.width;
    }

    public void EnableLookaround() {
        overrideMovement = false;
        targetRotation = startRotation;
        lookAtTarget = false;
    }

    private bool lookAtTarget = false;
    public void SetLookPos(Vector3 target) {
        lookAtTarget = true;
        // Each call moves only part of the way, so it must be called every frame to follow a
        // target.
        lookPos = Vector3.Lerp(lookPos, target, Time.deltaTime * 5f);
    }

    public void LookAtMaxPoint() {
        startRotation = upTarget;
        targetRotation = startRotation;
    }

    public void LookAtMinPoint() {
        startRotation = downTarget;
        targetRotation = startRotation;
    }

    void Update () {
        
		if(!overrideMovement) {
            if(Input.GetMouseButtonDown(1)) {
                mouseStart = Input.mousePosition;
                mousePos = mouseStart;
            }

            if(Input.GetMouseButton(1)) {
                mousePos = Input.mousePosition;

                targetRotation.x = startRotation.x + (mousePos.x - mouseStart.x) * screenWidthMultiplier * 0.5f;
                targetRotation.x = Mathf.Clamp(targetRotation.x, -0.7f, 0.7f);

                targetRotation.y = startRotation.y + (mousePos.y - mouseStart.y) * screenWidthMultiplier * 0.3f;
                // The vertical range shrinks as the horizontal offset grows: at x = 0.5 runningMax
                // is 0.35, which keeps y within downTarget.y ± 0.21.
                float runningMax = 0.6f - Mathf.Pow(Mathf.Abs(targetRotation.x), 2);
                targetRotation.y = Mathf.Clamp(targetRotation.y, downTarget.y - 0.6f * runningMax, downTarget.y + 0.6f * runningMax);
            }

            if(Input.GetMouseButtonUp(1)) {
                targetRotation = startRotation;
            }
        }

        if (!lookAtTarget) {
            // Eases toward the target at a rate of 8 per second, scaled by frame time, which
            // smooths the snap back on release.
            lookPos = Vector3.Lerp(lookPos, transform.position + transform.forward + targetRotation, Time.deltaTime * 8f);
        }
        
        transform.LookAt(lookPos);
    }
}
