// The start: the client boots through the splash screen to the main menu; the dedicated server hosts its first map.
using IceEngine;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class StartTests
{
    static string Top()
    {
        // Returns null before ScreenManager exists or while no scene is on top, so waits can poll
        // from the first frame.
        GameObject top = ScreenManager.Instance == null ? null : ScreenManager.Instance.PeekScene(false);
        return top == null ? null : top.name;
    }

    [Fact]
    public void FirstSceneBootsThroughSplashToMainMenu()
    {
        GameRun.Reset();
        // Saved before boot, so the volume read at start comes from PlayerPrefs. Both the playing
        // music source and Configure must end up with 0.75.
        PlayerPrefs.SetFloat("MusicVolume", 0.75f);
        PlayerPrefs.Save();
        GameRun.Boot();
        GameRun.Until(() => Top() == "SplashScreen", 1f);
        var manager = Assert.IsType<MyNetworkManager>(NetworkManager.singleton);
        Assert.NotNull(manager.playerPrefab.GetComponent<OnlinePlayerManager>());
        AudioSource music = SoundTable.Instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal("main_menu_theme", music.clip.name);
        Assert.Equal(0.75f, music.volume);
        Assert.Equal(0.75f, Configure.Instance.MusicVolume);
        // The splash lasts about five seconds: the time from first seeing it to reaching the menu
        // must fall between 4.5 and 5.5.
        float shown = Time.realtimeSinceStartup;
        GameRun.Until(() => Top() == "MainMenuScene", 6f);
        Assert.InRange(Time.realtimeSinceStartup - shown, 4.5f, 5.5f);
        Assert.Null(GameObject.Find("SplashScreen"));
    }

    [Fact]
    public void KeyOrClickLeavesSplashAtOnce()
    {
        foreach (bool key in new[] { true, false })
        {
            GameRun.Reset();
            GameRun.Boot();
            GameRun.Until(() => Top() == "SplashScreen", 1f);
            // Each round resets and reboots. Both inputs are released after two frames, so the
            // next round does not start with a key or button held.
            if (key) Input.SetKey(KeyCode.Space, true);
            else Input.SetMouseButton(0, true);
            GameRun.Frames(2);
            Input.SetKey(KeyCode.Space, false);
            Input.SetMouseButton(0, false);
            Assert.Equal("MainMenuScene", Top());
        }
    }

    [Fact]
    public void ClientProgramReachesMainMenuAndExits()
    {
        using (var host = new HostProcess(GameRun.NewDataPath()))
        {
            host.WaitFor("Game version 1.9.3");
            host.Type("key Space");
            host.Type("show");
            host.WaitFor("MainMenuScene/Canvas/Ticker:");
            host.WaitFor("MainMenuScene/Canvas/Exit: Exit");
            host.Type("click MainMenuScene/Canvas/Help");
            host.Type("show");
            host.WaitFor("PopupHelp/Content: Click the buttons");
            host.Type("click PopupHelp/OK");
            // Online opens no screen, and the host reports that it is not in this build. Exit asks
            // for confirmation, and after OK the process must end within 20.
            host.Type("click MainMenuScene/Canvas/Online");
            host.WaitFor("OnlineMenu: screen is not part of this build");
            host.Type("click MainMenuScene/Canvas/Exit");
            host.Type("show");
            host.WaitFor("PopupOkCancel/Content: Do you want to quit the game?");
            host.Type("click PopupOkCancel/OK");
            Assert.True(host.WaitForExit(20));
        }
    }

    [Fact]
    public void DedicatedServerHostsFirstMap()
    {
        // Batch mode with a port starts the dedicated server. Its printed connect line must carry
        // the same port, 17101, and its log must reach OnServerAddPlayer.
        using (var server = new HostProcess(GameRun.NewDataPath(), "-batchmode", "+port", "17101"))
        {
            server.WaitFor(" - Dedicated Server");
            server.WaitFor("Server Name: Lakeside Dedicated Server");
            server.WaitFor("Day Time: Morning");
            server.WaitFor("Level: FrozenLake");
            server.WaitFor("Season: Winter");
            server.WaitFor("Max Players: 8");
            server.WaitFor("+connect 127.0.0.1:17101");
            server.WaitFor("OnServerAddPlayer");
        }
    }
}
