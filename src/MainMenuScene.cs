/*
 * Runs the main menu screen. Start queues a coroutine that fetches the daily and then the monthly
 * global leaderboard and adds up to three entries from each to a scrolling ticker. Start also
 * shows the standalone-only objects, hides the mobile-only ones, clears the level and online
 * flags, and shuts down any networking left from an earlier session. If a one-shot
 * onMainMenuLoaded callback is set, it is fired one frame later. Button handlers push other scenes
 * or popups through ScreenManager, and the exit handler ends the process after the player
 * confirms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using IceEngine;
using UnityEngine.Networking;
using System;

public class MainMenuScene : GameScreen {

    /// <summary>
    /// Start queues this callback and MenuLoadedInvoke calls it and then sets it to null, so an
    /// assigned callback fires on one menu load only unless it is assigned again.
    /// </summary>
    public static Action onMainMenuLoaded;
    [SerializeField]
    private Canvas mainMenuCanvas;
    [SerializeField]
    private GameObject[] activeOnMobile;
    [SerializeField]
    private GameObject[] activeOnStandAlone;
    [SerializeField]
    private GameObject exitButton;
    public TextScroller dailyTop3Scroller;

    public void Awake() {
        DataManager.Instance.Init();
    }

    public override void OnActivate() {
        base.OnActivate();
        this.SetVRTKRaycaster(true);
    }

    public override void OnDeactivate() {
        base.OnDeactivate();
        this.SetVRTKRaycaster(false);
    }

    /// <summary>
    /// The requests are staggered: wait 0.5 s, clear the ticker, request the daily board, wait
    /// another 0.5 s, then request the monthly board.
    /// </summary>
    IEnumerator GetDailyTop3() {
        yield return new WaitForSeconds(0.5f);
        dailyTop3Scroller.Clear();
        LeaderboardManager.Instance.DownloadLeaderboard("Daily", Top3LeaderboardDownloaded, LeaderboardType.GLOBAL, 0);
        yield return new WaitForSeconds(0.5f);
        LeaderboardManager.Instance.DownloadLeaderboard("Monthly", TopMonthLeaderboardDownloaded, LeaderboardType.GLOBAL, 0);
    }

    public void Top3LeaderboardDownloaded(LeaderboardEntry[] entries, int listMaximum) {
        Debug.Log("Daily leaderboard received: entries:" + entries.Length + ", listMaximum:" + listMaximum);
        AddToScroller(entries, Translate.String("#BEST_OF_TODAY"));
    }

    public void TopMonthLeaderboardDownloaded(LeaderboardEntry[] entries, int listMaximum) {
        Debug.Log("Monthly leaderboard received: entries:" + entries.Length + ", listMaximum:" + listMaximum);
        // The leading spaces separate the monthly title from the daily text already in the same
        // scroller.
        AddToScroller(entries, "          " + Translate.String("#BEST_OF_MONTH"));
    }

    /// <summary>
    /// Builds one ticker line: the title, then at most the first three entries joined by ", ", each
    /// as rank, user, fish name and weight. For two entries the result is title + "      1:  user -
    /// fish (w)" + ", " + "      2:  …". A null or empty array returns early, so the ticker is left
    /// unchanged.
    /// </summary>
    public void AddToScroller(LeaderboardEntry[] entries, string title) {
        if (entries == null || entries.Length == 0)
            return;
        string contents = title;
        for (int i = 0; i < entries.Length && i < 3; i++) {
            if (i > 0)
                contents += ", ";
            contents += string.Format("      {0}:  {1} - {2} ({3})", 
                i + 1, entries[i].user, FishStats.GetFishName((Fishes)entries[i].fishID), entries[i].score.FishWeight());
        }

        dailyTop3Scroller.AddToText(contents);
    }

    public override void Start() {
        base.Start();
        StartCoroutine(GetDailyTop3());
        // mobile is fixed to false, so the mobile objects are always deactivated and the
        // standalone objects activated.
        bool mobile = false;
        for (var i = 0; i < activeOnMobile.Length; i++)
            activeOnMobile[i].SetActive(mobile);
        for (var i = 0; i < activeOnStandAlone.Length; i++)
            activeOnStandAlone[i].SetActive(!mobile);

        Configure.Instance.ActiveLevel = string.Empty;
        Configure.Instance.IsOnline = false;
        LevelScene.HasStarted = false;
        // The transport-level disconnect runs only when a singleton exists, it has a client, and
        // the client's hostId is non-negative. The resulting error byte is only logged.
        byte disconnectionError;
        if (NetworkManager.singleton && NetworkManager.singleton.client != null && NetworkManager.singleton.client.connection.hostId >= 0)
	    {

            NetworkTransport.Disconnect(NetworkManager.singleton.client.connection.hostId, 
                NetworkManager.singleton.client.connection.connectionId, out disconnectionError);

            Debug.Log("Disconnect error " + disconnectionError);
	    }

        // Teardown order is host and client stop, then lobby shutdown, then server cleanup (only
        // while active), then shutdown of all clients (only while connected).
        NetworkManager.singleton.StopHost();
        NetworkManager.singleton.StopClient();

        if (LobbyManager.Instance) {
            LobbyManager.Instance.ShutDown();
        }

        if (NetworkServer.active) {
            NetworkServer.ClearLocalObjects();
            NetworkServer.Reset();
            NetworkServer.Shutdown();
        }

        if (NetworkManager.singleton.IsClientConnected()) {
            NetworkClient.ShutdownAll();
        }

        // The exception is caught and logged, so a failure here does not stop Start before the
        // callback is queued below.
        try {
            ClientScene.DestroyAllClientObjects();
        } catch {
            Debug.Log("Failed to destroy client objects");
        }

        Configure.Instance.ActiveLevel = string.Empty;
        if (onMainMenuLoaded != null) {
            StartCoroutine(MenuLoadedInvoke());
        }
    }

    /// <summary>
    /// Yielding null once runs the callback in a later frame, after the Start calls of the frame in
    /// which the menu loaded.
    /// </summary>
    IEnumerator MenuLoadedInvoke() {
        yield return null;
        onMainMenuLoaded.Invoke();
        onMainMenuLoaded = null;
    }

    public void OnHelp() {
        var popup = ScreenManager.Instance.PushPopup("PopupHelp", string.Empty, string.Empty, string.Empty);
        DisableCanvasOnVR(popup);
    }
    
    public void OnPlayerSettings() {
        ScreenManager.Instance.PushScene("PlayerSettings", false, false);
    }
	
    public void OnSettings() {
        var popup = ScreenManager.Instance.PushPopup("PopupSettings", string.Empty, string.Empty, string.Empty);
        DisableCanvasOnVR(popup);
    }
    
    /// <summary>
    /// Outside VR this does nothing. In VR it asks the popup's ScreenToVR for the menu background,
    /// plays Hide, and deactivates the menu canvas once the animation ends. It also registers close
    /// handlers that reactivate the canvas and play Show.
    /// </summary>
    private void DisableCanvasOnVR(PopupScreen popup) {
        if (!Configure.Instance.VR)
            return;
        popup.OnClose += (bool ok) => {
            mainMenuCanvas.gameObject.SetActive(true);
        };
        popup.OnClose += (bool ok) => {
            transitionAnimator.Play("Show");
        };
        var scr = popup.transform.root.GetComponentFromChildrenRecursive<ScreenToVR>();
        if (scr) {
            scr.useMenuBG = true;
        }
        transitionAnimator.Play("Hide");
        StartCoroutine(ReenableCanvas());
    }

    /// <summary>
    /// Polls every frame until layer 0's current state reaches normalizedTime 1, then deactivates
    /// the menu canvas.
    /// </summary>
    private IEnumerator ReenableCanvas()
    {
        while (transitionAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            yield return null;
        mainMenuCanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the tournament list when none is in progress; otherwise opens the scene for the
    /// current tournament.
    /// </summary>
    public void OnTournaments() {
        Configure.Instance.IsOnline = false;
        if (Game.CurrentTournament == null)
            ScreenManager.Instance.PushScene("Tournaments", false, false);
        else
            ScreenManager.Instance.PushScene("CurrentTournament", false, false);
    }

    public void OnSingleGame() {
        Configure.Instance.IsOnline = false;
        ScreenManager.Instance.PushScene("SingleGameSettings", false, false);
    }

    public void OnOnline() {
        ScreenManager.Instance.PushScene("OnlineMenu", false, false);
    }

    public void OnStore() {
        ScreenManager.Instance.PushScene("ShopScene", false, false);
    }

    public void OnLeaderboards() {
        ScreenManager.Instance.PushScene("Leaderboard", false, false);
    }

    public void OnStatistics() {
        ScreenManager.Instance.PushScene("StatisticsScene", false, false);
    }

    public override void OnBackButton() {
        OnExit();
    }

    /// <summary>
    /// Shows a quit confirmation, as a VR dialog when in VR. On OK outside VR, the camera mode is
    /// sent as an analytics event before the current process is killed.
    /// </summary>
    public void OnExit() {
        PopupScreen popup = ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_QUIT_GAME", "#POPUP_QUIT_GAME", string.Empty);
        if (Configure.Instance.VR) {
            this.SetVRPopupAsDialog(popup);
        }
        popup.OnClose += (ok) => {
            if (ok)
            {
                if (!Configure.Instance.VR)
                    Analytics.Event("CameraMode", "Camera", Configure.Instance.RTSCamera ? "RTS camera" : "Third person camera");
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        };
    }

    public void OpenDemoScene() {
    }
}
