/*
 * Base for a VR hand controller. Awake attaches a controller model chosen by headset type and a
 * canvas as children, then hides the four tooltips. Start finds or adds a SteamVR tracked
 * controller and routes its menu button to screen navigation back. It also offers single and
 * repeated haptic pulses and a forward raycast to subclasses. The vibration coroutines read
 * trackedController, so they need Start to have run.
 */
using System.Collections.Generic;
using UnityEngine;
using IceEngine;
using System.Collections;
using UnityEngine.Serialization;

public class VRControllerBase : MonoBehaviour
{
    /// <summary>
    /// Pulse value sent at full strength; strength 0.5 sends 1999 after the cast truncates 1999.5.
    /// </summary>
    private const ushort MAX_VIBRATION_STR = 3999;
    /// <summary>
    /// Maximum distance of the ray cast by GetRaycastHit.
    /// </summary>
    private const float RAYCAST_LENGTH = 200F;

    public enum Tooltip
    {
        Trigger,
        PadDown,
        PadUp,
        Menu
    }

    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old field name for this Vive prefab field.
    /// </summary>
    [FormerlySerializedAs("UIObjectPrefab")]
    [SerializeField] protected GameObject UIObjectPrefab_vive;
    [SerializeField] protected GameObject UIObjectPrefab_touch;
    [SerializeField] protected GameObject UIObjectPrefab_microsoft;

    [SerializeField] protected VRTK.VRTK_ControllerActions controllerActions;
    protected SteamVR_TrackedController trackedController;


    /// <summary>
    /// Null until Start finds or adds the component.
    /// </summary>
    public SteamVR_TrackedController TrackedController
    {
        get
        {
            return this.trackedController;
        }
    }

    [SerializeField] [Header("Canvas object for controller")] GameObject canvasPrefab;
    /// <summary>
    /// Local placement of the canvas, applied in InitCanvasObject. A scale left at 0 shrinks the
    /// canvas to nothing.
    /// </summary>
    [SerializeField] protected Vector3 offset = new Vector3(0, 0.1F, 0);
    [SerializeField] protected Vector3 rotation = new Vector3(90, 0, 0);
    [SerializeField] protected float scale;
    protected GameObject canvas;

    /// <summary>
    /// Both stay null when no prefab is set for the headset type, and SetTooltip then does nothing.
    /// </summary>
    protected GameObject uiObject;
    protected ControllerUIObjects uiController;

    public GameObject Canvas
    {
        get
        {
            return canvas;
        }
    }

    public GameObject UI
    {
        get
        {
            return uiObject;
        }
    }

    void Awake()
    {
        GameObject uiPrefab = null;

        // Oculus is checked before Windows VR, so the Touch prefab wins if both flags are set;
        // Vive is the fallback.
        if (Configure.Instance.Oculus)
        {
            uiPrefab = UIObjectPrefab_touch;
        }
        else if (Configure.Instance.WindowsVR)
        {
            uiPrefab = UIObjectPrefab_microsoft;
        }
        else
        {
            uiPrefab = UIObjectPrefab_vive;
        }

        if (uiPrefab)
        {
            uiObject = Instantiate(uiPrefab);
            // Assigning parent keeps the world pose, so the local pose and scale are reset to put
            // the model exactly on the controller.
            uiObject.transform.parent = transform;
            uiObject.transform.localPosition = Vector3.zero;
            uiObject.transform.localRotation = Quaternion.identity;
            uiObject.transform.localScale = Vector3.one;
            uiController = uiObject.GetComponent<ControllerUIObjects>();
        }

        // Runs after uiController is set, so the hide calls reach the model's tooltips.
        InitTooltips();
        InitCanvasObject();
        
    }

    protected virtual void Start()
    {
        trackedController = GetComponent<SteamVR_TrackedController>();
        if (!trackedController)
        {
            // Adding the component when it is missing gives the menu subscription below a target.
            trackedController = gameObject.AddComponent<SteamVR_TrackedController>();
        }
        trackedController.MenuButtonClicked += OnMenuClicked;
    }


    protected virtual void OnMenuClicked(object sender, ClickedEventArgs e)
    {
        // On Oculus only the controller that SteamVR reports as farthest right may go back; on
        // other headsets either controller can. Back is skipped while a screen transition runs.
        if(!Configure.Instance.Oculus || e.controllerIndex == SteamVR_Controller.GetDeviceIndex(SteamVR_Controller.DeviceRelation.FarthestRight,Valve.VR.ETrackedDeviceClass.Controller,0))
        {
            if (!ScreenManager.Instance.Transition)
            {

                ScreenManager.Instance.Back();
            }
        }
    }

    void InitTooltips()
    {
        SetTooltip(Tooltip.Trigger, false);
        SetTooltip(Tooltip.Menu, false);
        SetTooltip(Tooltip.PadDown, false);
        SetTooltip(Tooltip.PadUp, false);
    }

    /// <summary>
    /// Does nothing when there is no controller model with UI objects, or when the chosen tooltip
    /// object is not assigned.
    /// </summary>
    public void SetTooltip(Tooltip tooltip, bool active)
    {
        if (!uiController)
            return;
        GameObject tooltipObject = null;
        switch (tooltip)
        {
            case Tooltip.Menu:
                tooltipObject = uiController.menuTooltip;
                break;
            case Tooltip.Trigger:
                tooltipObject = uiController.triggerTooltip;
                break;
            case Tooltip.PadDown:
                tooltipObject = uiController.padDownTooltip;
                break;
            case Tooltip.PadUp:
                tooltipObject = uiController.padUpTooltip;
                break;
        }

        if (!tooltipObject)
            return;
        tooltipObject.SetActive(active);
    }


    public virtual void TriggerPulse(float strength, float length)
    {
        // Each call starts its own coroutine, so overlapping calls send pulses in parallel.
        StartCoroutine(LongVibration(length, strength));

    }

    public virtual void TriggerPulse(int vibrationCount, float vibrationLength, float gapLength, float strength)
    {
        // Coroutines cannot start on an inactive object, so an inactive controller skips the
        // pattern.
        if(gameObject.activeInHierarchy)
            StartCoroutine(LongVibration(vibrationCount, vibrationLength, gapLength, strength));
    }

    IEnumerator LongVibration(float length, float strength)
    {
        strength = Mathf.Clamp01(strength);

        // Sends one pulse per frame until length seconds pass, so a longer length means more
        // frames rather than a stronger pulse.
        for (float i = 0; i < length; i += Time.deltaTime)
        {
            SteamVR_Controller.Input((int)trackedController.controllerIndex).TriggerHapticPulse((ushort)Mathf.Lerp(0, MAX_VIBRATION_STR, strength), Valve.VR.EVRButtonId.k_EButton_Axis0);
            // Also pulses through VRTK when its controller actions are assigned.
            if (controllerActions)
            {
                controllerActions.TriggerHapticPulse((ushort)Mathf.Lerp(0, MAX_VIBRATION_STR, strength));
            }
            yield return null;
        }

    }

    IEnumerator LongVibration(int vibrationCount, float vibrationLength, float gapLength, float strength)
    {
        strength = Mathf.Clamp01(strength);

        // One wait object serves every gap. For example, count 3, length 0.1 and gap 0.2 give
        // buzz, pause, buzz, pause, buzz, about 0.7 s in total.
        WaitForSeconds gapWait = new WaitForSeconds(gapLength);
        for (int i = 0; i < vibrationCount; i++)
        {
            if (i != 0)
            {
                yield return gapWait;
            }
            // Yielding the nested coroutine lets each buzz finish before the next gap starts.
            yield return StartCoroutine(LongVibration(vibrationLength, strength));
        }
    }

    public VRTK.VRTK_ControllerActions ControllerActions
    {
        get
        {
            return controllerActions;
        }
    }

    protected virtual void InitCanvasObject()
    {
        if (canvasPrefab == null)
            return;

        canvas = Instantiate(canvasPrefab);
        canvas.layer = LayerMask.NameToLayer("UI");
        // The world pose kept by SetParent is overridden right after by the local offset, rotation
        // and scale.
        canvas.transform.SetParent(transform, true);

        canvas.transform.localPosition = offset;

        canvas.transform.localRotation = Quaternion.Euler(rotation);
        canvas.gameObject.SetActive(true);

        canvas.transform.localScale = new Vector3(scale, scale, scale);
    }

    protected virtual void OnDestroy()
    {

    }

    protected virtual bool GetRaycastHit(out RaycastHit hit)
    {
        // Casts from the controller's position along its forward axis.
        Ray ray = new Ray(transform.position, transform.forward);
        return Physics.Raycast(ray, out hit, RAYCAST_LENGTH);
    }

}
