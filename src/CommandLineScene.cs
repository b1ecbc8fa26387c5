/*
 * Reads the process command-line arguments at startup, logs them with the value after "+password"
 * masked, and turns the recognised flags into settings. Port flags take effect at once, but the
 * connect and password flags add handlers to MainMenuScene.onMainMenuLoaded, so their work runs
 * only once the main menu loads. "+vive" hands loading of the splash scene to a coroutine that
 * enables OpenVR. Otherwise the splash scene loads after parsing, or from the catch block if
 * parsing throws. Start hides the content downloader's object before InitGame runs.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.VR;
using UnityEngine.Networking.Match;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;
using IceEngine;

public class CommandLineScene : MonoBehaviour {
    public DownloadObbExample androidContentDownloader;

    public void Start() {

        // make sure we want to load the extension data;
        androidContentDownloader.gameObject.SetActive(false);

        InitGame();
    }

    public void InitGame() {

        try {
            string[] args = Environment.GetCommandLineArgs();
            var s = string.Empty;
            bool hideNext = false;
            foreach (var arg in args) {
                if (!string.IsNullOrEmpty(s)) {
                    s += " | ";
                }
                s += hideNext ? "***" : arg;
                // The flag is set after the current token is written, so only the token after
                // "+password" is masked; "game +password abc" logs "game | +password | ***".
                hideNext = arg.Trim() == "+password";
            }
            Debug.Log("CommandLineScene.InitGame(), args: " + s);


            bool shouldLoadMenu = true;

            // Each flag that takes a value checks i + 1 first, so a flag given as the last
            // argument is ignored. The value token is visited again later but matches no flag.
            for(int i = 0; i < args.Length; i++) {
                string arg = args[i].Trim();
                
                if(arg == "+connect" && i + 1 < args.Length) {
                    string connect = args[i + 1];
                    string[] commands = connect.Split(new char[] { ':' });
                    if(commands.Length >= 2) {
                        Connect(commands);
                    }
                }

                else if (arg == "+password" && i + 1 < args.Length) {
                    string password = args[i + 1];
                    // The password is captured by the closure and applied to the network manager
                    // when the main menu loads.
                    MainMenuScene.onMainMenuLoaded += delegate {
                        ((MyNetworkManager)MyNetworkManager.singleton).clientPassword = password;
                    };
                }

                else if(arg == "+vive") {
                    StartCoroutine(WaitForVR());
                    // The coroutine loads the splash scene itself after its VR attempts.
                    shouldLoadMenu = false;
                }

                else if(arg == "+port" && i + 1 < args.Length) {
                    int port = -1;
                    // If the value does not parse, the existing default port stays as it is.
                    if(int.TryParse(args[i + 1], out port)) {
                        LobbyManager.DEFAULT_PORT = port;
                    }
                }

                else if (arg == "+outport" && i + 1 < args.Length) {
                    int outport = -1;
                    if (int.TryParse(args[i + 1], out outport)) {
                        LobbyManager.OUT_PORT = outport;
                    }
                }
            }

            if (shouldLoadMenu) {
                SceneManager.LoadScene("SplashScreen");
            }

        } catch(Exception e) {
            Debug.Log("" + e.GetType() + " " + e.StackTrace);

            // Even after an exception the splash scene still loads, so startup goes on.
            SceneManager.LoadScene("SplashScreen");
        }
    }

    private IEnumerator WaitForVR () {
        int counter = -1;
        bool success = false;
        float waitTime = 0.25f;
        var wait = new WaitForSeconds(waitTime);
        // The counter starts at -1, so there are at most 21 attempts of 0.25 s each, about 5.25 s.
        // The splash scene loads whether or not VR stayed enabled.
        while(counter < 20 && !success) {
            counter++;
            VRSettings.enabled = true;
            VRSettings.LoadDeviceByName("OpenVR");
            Configure.Instance.VR = true;
            yield return wait;
            // VR is read after the wait; the loop stops once the flag is still true then.
            success = Configure.Instance.VR;
        }

        SceneManager.LoadScene("SplashScreen");
    }

    private void Connect(string[] commands) {
        foreach(string str in commands) {
            Debug.Log(" - CommandLineScene.Connect params: " + str);
        }

        string ip = commands[0];
        string portString = commands[1];

        string lanIP = ip;
        if (commands.Length > 2) {
            lanIP = commands[2];
        }
        // A port that does not parse, as in "host:abc", falls back to LobbyManager.DEFAULT_PORT.
        int port;
        if (!int.TryParse(portString, out port)) {
            port = LobbyManager.DEFAULT_PORT;
        }
        Debug.Log("CommandLineScene, parsed connect info: ip(" + ip + ") lanIP(" + lanIP + ") port(" + port + ")");

        // When the menu loads this marks the game online, sets the manager's port, opens the
        // connecting popup and creates a client for ip and port. lanIP is only logged.
        MainMenuScene.onMainMenuLoaded += delegate {
            Configure.Instance.IsOnline = true;
            MyNetworkManager manager = (MyNetworkManager)MyNetworkManager.singleton;
            
            HostData data = new HostData();
            data.ip = ip;
            data.port = port;

            manager.networkPort = port;

            LobbyManager.Instance.OpenConnectingPopup();
            manager.CreateClient(data);
        };
        SceneManager.LoadScene("SplashScreen");
    }
}
