// The Unity player's scenes of this build. Engine scenes are not written, so the boot scenes that the
// game's first scene and its splash scene hold are built here and registered with the engine loop.
using System;
using IceEngine;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Scenes
{
    public static void Register(string[] args)
    {
        EngineLoop.RegisterScene("CommandLineScene", () =>
        {
            var scene = new GameObject("CommandLineScene").AddComponent<CommandLineScene>();
            var obb = new GameObject("DownloadObbExample");
            obb.transform.SetParent(scene.transform);
            scene.androidContentDownloader = obb.AddComponent<DownloadObbExample>();
        });
        EngineLoop.RegisterScene("SplashScreen", () =>
        {
            ScreenManagerObject();
            new GameObject("Game").AddComponent<Game>();
            new GameObject("SplashScreen").AddComponent<SplashScreenScene>();
        });
        EngineLoop.RegisterScene("DedicatedServer", () =>
        {
            ScreenManagerObject();
            new GameObject("Game").AddComponent<Game>();
            new GameObject("DedicatedServerScreen").AddComponent<DedicatedServerScreen>();
        });
        UnityPlayer.FirstScene = Array.IndexOf(args, "-batchmode") >= 0 ? "DedicatedServer" : "CommandLineScene";
    }

    static void ScreenManagerObject()
    {
        new GameObject("ScreenManager", typeof(EventSystem), typeof(StandaloneInputModule), typeof(AudioListener),
            typeof(IceEngine.SoundManager), typeof(ScreenManager));
    }
}
