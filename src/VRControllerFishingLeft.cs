/*
 * Left controller for the fishing scene. The trigger lowers or pulls up the rod depending on rod
 * state, and the SteamVR pad or the Oculus stick moves the depth indicator. The Oculus A-button
 * event uses the right controller's lure. Each frame it records the last 60 per-frame height
 * changes and pulls the rod up when the controller has risen more than 20 units over them. It also
 * updates the trigger hint when the rod state changes and swaps between the rod and a plain hand
 * model.
 */
using System.Collections.Generic;
using UnityEngine;
using IceEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using VRTK;

public class VRControllerFishingLeft : VRControllerBase
{
    /// <summary>
    /// Window length of the height history in frames, about one second at 60 fps.
    /// </summary>
    const int ARRAY_SIZE = 60;

    /// <summary>
    /// Ring buffer of per-frame Y changes; currentHeightIndex is the next slot to overwrite.
    /// </summary>
    float[] heightChange = new float[ARRAY_SIZE];

    int currentHeightIndex;
    float prevHeight;
    float heightChangeTotal;

    [SerializeField] FishingScene scene;
    [SerializeField] LineControllerVR lineController;
    [SerializeField] GameObject model;
    [SerializeField] VRControllerFishingRight rightController;
    [SerializeField] GameObject debugCanvas;
    [SerializeField] Text teksti;

    UserPlayerFishingLogic player;  
    public float scrollSpeed = 0.1F;

    [SerializeField] GameObject handle;

    bool touchingPad;
    Coroutine movingDepthIndicator;
    float currentTouch;

    GameObject rod;

    protected override void Start()
    {
        base.Start();

        model.SetActive(false);
        debugCanvas.SetActive(false);

        player = scene.playerLogic;

        trackedController.TriggerClicked += OnTrigger;
        // Seeding with the current Y keeps the first change from counting the whole starting
        // height.
        prevHeight = transform.position.y;

        for (int i = 0; i < ARRAY_SIZE; i++)
        {
            heightChange[i] = 0f;
        }
        // Oculus input comes through VRTK events, adding the component when it is missing; other
        // headsets use SteamVR pad clicks.
        if (Configure.Instance.Oculus)
        {
            VRTK.VRTK_ControllerEvents oculusController = GetComponent<VRTK.VRTK_ControllerEvents>();
            if (!oculusController)
            {
                oculusController = gameObject.AddComponent<VRTK.VRTK_ControllerEvents>();
            }

            oculusController.TouchpadAxisChanged += TouchJoysticChanged;
            oculusController.ButtonAPressed += OculusTouchButtonX;
        }
        else
        {
            trackedController.PadClicked += TouchStart;
            trackedController.PadUnclicked += TouchEnd;
        }

        SetTooltip(Tooltip.Trigger, true);

        // Static event, removed again in OnDestroy.
        FishingScene.rodStateChanged += RodStateChanged;

        //Set the handler layer after 2 frames
        StartCoroutine(SetHandleLayer());
    }

    IEnumerator SetHandleLayer()
    {
        yield return null;
        yield return null;
        handle.layer = LayerMask.NameToLayer("VRDrillHandle");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Skipped when no tracked controller was ever set.
        if (trackedController)
        {
            trackedController.TriggerClicked -= OnTrigger;
            trackedController.PadClicked -= TouchStart;
            trackedController.PadUnclicked -= TouchEnd;
        }

        FishingScene.rodStateChanged -= RodStateChanged;
    }

    void TouchStart(object sender, ClickedEventArgs e)
    {
        if (!gameObject.activeInHierarchy)
            return;

        touchingPad = true;
        // The first pad press hides the pad hint that the first trigger press showed.
        if (uiController.padDownTooltip && uiController.padDownTooltip.activeSelf)
        {
            SetTooltip(Tooltip.PadDown, false);
        }

    }

    void TouchJoysticChanged(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        // The sign is flipped, as for the pad in Update, so both inputs move the indicator the
        // same way.
        currentTouch = -e.touchpadAxis.y; 
        // Only one movement coroutine runs; later stick events just update currentTouch, which it
        // reads each frame.
        if(movingDepthIndicator == null)
        {
            movingDepthIndicator = StartCoroutine(MovingTouchIndicator());
        }
    }

    void OnDisable()
    {
        // Deactivation stops the movement coroutine, so its handle is cleared for the next stick
        // push.
        movingDepthIndicator = null;
    }

    IEnumerator MovingTouchIndicator()
    {
        // Stops once the stick is back within 0.1 of centre. For example, touch 0.5, scrollSpeed
        // 0.1 at 60 fps moves about 0.00083 per frame.
        while (Mathf.Abs(currentTouch) >0.1f)
        {
            yield return null;
            scene.MoveDepthIndicator(currentTouch * Time.deltaTime * scrollSpeed);
        }  
        movingDepthIndicator = null;
    }

    void OculusTouchButtonX(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        rightController.OnUseLure();
    }

    void TouchEnd(object sender, ClickedEventArgs e)
    {
        touchingPad = false;
    }

    void Update()
    {
        heightChange[currentHeightIndex] = transform.position.y - prevHeight;
        currentHeightIndex++;
        prevHeight = transform.position.y;

        // The index wraps after the last slot, so the oldest change is overwritten next.
        if (currentHeightIndex >= ARRAY_SIZE)
            currentHeightIndex = 0;

        // The slots telescope, so the total equals the current Y minus the Y of 60 frames ago. For
        // example, rising from 0 to 21 in that window gives 21, which is over 20.
        heightChangeTotal = 0f;

        for (int i = 0; i < ARRAY_SIZE; i++)
        {
            heightChangeTotal += heightChange[i];
        }

        // The gesture pulls up only while the rod is down, the line is idle and the fish timer has
        // reached 1.75.
        if (heightChangeTotal > 20
            && player.MyRodState == PlayerFishingLogic.RodState.Down
            && !lineController.isBusy
            && player.FishTimer >= 1.75F)
        {
            player.PullUp();
            scene.depthMeter.PullUp();         
        }

        // Depth control based on trackpad
        if (touchingPad)
        {
            // Only the sign of the pad Y is used, so the pad moves at a fixed rate, while the
            // stick scales with deflection.
            float value = -trackedController.controllerState.rAxis0.y;
            scene.MoveDepthIndicator(Mathf.Sign(value) * Time.deltaTime * scrollSpeed);
        }
    }

    void OnTrigger(object sender, ClickedEventArgs e)
    {
        if (!gameObject.activeInHierarchy)
            return;

        // The trigger is ignored while the line is busy or the drill animation plays.
        if (lineController.isBusy || scene.InDrillAnimation)
            return;

        // The first trigger press swaps the trigger hint for the pad hint.
        if (uiController.triggerTooltip && uiController.triggerTooltip.activeSelf)
        {

            SetTooltip(Tooltip.Trigger, false);
            SetTooltip(Tooltip.PadDown, true);
        }

        switch (player.MyRodState)
        {
            case PlayerFishingLogic.RodState.Up:
                // With the rod up, RemoveFish is tried first. Only when it removes nothing and the
                // scene is idle does the trigger close a shop item window, close the equipment
                // panel or lower the rod, in that order.
                if (!scene.RemoveFish() && !scene.IsBusy)
                {
                    if (ScreenManager.Instance.PeekScene(false).transform.GetComponentFromChildrenRecursive<ShopItemDetailWindow>())
                    {
                        ScreenManager.Instance.Back();
                    }
                    else if (EquipmentPanel.PanelDisplaying)
                    {
                        EquipmentPanel.PanelOpen(null);
                    }
                    else
                    {
                        lineController.PutDown(player);
                        scene.JigControls.PutDown();
                        player.SetFishGotAwayTime(-1F);
                        // The depth returned here feeds both rod movement and the player logic, so
                        // it is computed before either is set.
                        float depth = scene.depthMeter.PutDown(scene.rodMovement.MetersPerSecond);
                        scene.rodMovement.SetDepth(depth);
                        player.PutDown(scene.rodMovement.MetersPerSecond, depth);
                    }

                }
                break;
            case PlayerFishingLogic.RodState.Down:
                {
                    // Does the same pull-up as the height gesture in Update.
                    player.PullUp();
                    scene.depthMeter.PullUp();
                    break;
                }
        }
    }

    void RodStateChanged(PlayerFishingLogic.RodState state)
    {
        switch (state)
        {
            case PlayerFishingLogic.RodState.Down:
                uiController.trigger.GetComponentInChildren<TextMesh>().text = Translate.String("#CONTROLLER_RAISE_JIG");
                uiController.trigger.SetActive(true);
                break;
            case PlayerFishingLogic.RodState.Up:
                {
                    string text = "#CONTROLLER_LOWER_JIG";
                    // When a fish hangs, the up-state hint offers release instead of lowering.
                    if (scene.HasFishHanging)
                        text = "#RELEASE_FISH";
                    uiController.trigger.GetComponentInChildren<TextMesh>().text = Translate.String(text);
                    uiController.trigger.SetActive(true);
                }
                
                break;
            // Any other state hides the trigger hint.
            default:
                uiController.trigger.SetActive(false);
                break;
        }
    }

    public void SetRod(GameObject rod)
    {
        // HideRod and ShowRod use the rod stored here, so this must be called first.
        this.rod = rod;
    }


    public void HideRod()
    {
        // Hides the controller UI and the rod and shows the plain model; ShowRod reverses this.
        UI.SetActive(false);
        rod.SetActive(false);
        model.SetActive(true);
    }

    public void ShowRod()
    {
        UI.SetActive(true);
        rod.SetActive(true);
        model.SetActive(false);
    }
}
