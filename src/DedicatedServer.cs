using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

/// <summary>
/// Dedicated server.
/// </summary>
public class DedicatedServer : MonoBehaviour
{
	//Static reference to the network manager
	private static MyNetworkManager networkManager;

	/// <summary>
	/// Server console 
	/// </summary>
	private ServerConsole serverConsole;


	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		//Embed a UI-free textfield interface
		this.serverConsole = this.gameObject.AddComponent<ServerConsole>();
		this.serverConsole.OnInputText += Input_OnInputText;

		//Check commandline args to configure before loading
		try
		{
			string[] args = System.Environment.GetCommandLineArgs();
			for (int i = 0; i < args.Length; ++i)
			{
				string arg = args[i];

				// The port value must directly follow its flag. Values that do not parse leave the
				// default unchanged.
				if (arg == "+port" && i + 1 < args.Length)
				{
					int port = -1;
					bool success = int.TryParse(args[i + 1], out port);
					if (success)
					{
						LobbyManager.DEFAULT_PORT = port;
					}
				}

				if (arg == "+outport" && i + 1 < args.Length)
				{
					int port = -1;
					bool success = int.TryParse(args[i + 1], out port);
					if (success)
					{
						LobbyManager.OUT_PORT = port;
					}
				}
			}
		}
		catch (System.Exception)
		{
			//If that fails, we go with the serverconfig.xml configuration
		}
	}

    /// <summary>
    /// Start this instance.
    /// </summary>
	public void Start()
	{
		//Test whether the server is running in batch mode, if not, stop here
		try
		{
			string[] args = System.Environment.GetCommandLineArgs();
			// Without -batchmode the server stops here, before the config is loaded or hosting
			// starts.
			if (System.Array.IndexOf(args, "-batchmode") < 0)
			{
				System.Console.WriteLine("Launch the server with command line argument -batchmode");
				return;
			}
		}
		// ignore the security exception on iOS, for now
		catch (System.Exception)
		{
			// Do nothing
		}
		
		//Just to be save
        Configure.Instance.Dedicated = true;
        // Both flags are set before the config is loaded and hosting begins.
        Configure.Instance.IsOnline = true;

        //Load the config
        ServerConfig.Instance.Load();


        //Bootstrap with a greeting and open the selected map
        System.Console.WriteLine("Ice Lakes - Dedicated Server");
		System.Console.WriteLine("Version: " + Game.version);
		System.Console.WriteLine("-----------------------------");
		
		//Hook sending and receiving chat into the server console
		MyNetworkManager.onChatReceive += ChatReceived;

		//Just to be sure
		networkManager = (MyNetworkManager)MyNetworkManager.singleton;

		//Spin coroutine that will wait for the network manager to be loaded
		StartCoroutine(InitNetworkManager());
	}

	/// <summary>
	/// Input the on input text.
	/// </summary>
	/// <param name="text">Text.</param>
	private void Input_OnInputText(string text)
	{
        //Validate message
        if (string.IsNullOrEmpty(text))
		{
			return;
		}

		//Send to the networkmanager
		((MyNetworkManager)NetworkManager.singleton).SendChatMessage(text, ChatMessageType.Chat);
	}

	/// <summary>
	/// Chat messange has been received.
	/// </summary>
	/// <param name="msg"></param>
	void ChatReceived(ChatMessage msg)
	{
		string cont = string.Empty;
		switch (msg.type)
		{
			case ChatMessageType.Chat:
				cont = string.Format("{0}: {1}", msg.sender, msg.message);
				break;
			case ChatMessageType.Info_PlayerJoin:
			case ChatMessageType.Info_PlayerLeft:
				cont =  string.Format("{0}", msg.message);
				break;
			default:
				cont = string.Format("{0}", msg.message);
				break;
		}

		System.Console.WriteLine(cont);
	}


	/// <summary>
	/// Wait for the network manager to be initialized.
	/// </summary>
	/// <returns></returns>
	IEnumerator InitNetworkManager()
	{
		//Wait for the network manager
		while (NetworkManager.singleton == null)
		{
			yield return null;
		}

		//Just to be sure
		networkManager = (MyNetworkManager)MyNetworkManager.singleton;

		//Check discovery and initialize
		networkManager.discovery.Initialize();

		//Start hosting and start the map
		StartHosting();
	}

	/// <summary>
	/// Start hosting.
	/// </summary>
	private void StartHosting()
	{
		System.Console.WriteLine("Server Name: " + ServerConfig.Instance.Name);
		System.Console.WriteLine("-----------------------------");

		NextMap();
	}

	/// <summary>
	/// Selects and loads the next map in the list.
	/// </summary>
	public static void NextMap()
	{
		//Network manager should always be set here
		if(!networkManager)
		{
			return;
		}

		//Initialize hostdata
		HostData mapConfiguration = new HostData();
		mapConfiguration.name = ServerConfig.Instance.Name;
		mapConfiguration.maxPlayers = ServerConfig.Instance.MaxPlayers;
		mapConfiguration.password = ServerConfig.Instance.Password;

		//Pop a map from the list
		int index = ServerConfig.Instance.GetNextMap();

		//Load hostdata for selected map
		mapConfiguration.dayTime = ServerConfig.Instance.Maps[index].DayTime.ToString();
		mapConfiguration.gameMode = (int)ServerConfig.Instance.Maps[index].GameMode;
		mapConfiguration.map = ServerConfig.Instance.Maps[index].Level;
		mapConfiguration.season = ServerConfig.Instance.Maps[index].Season.ToString();
		mapConfiguration.time = ServerConfig.Instance.Maps[index].TimeLimit.ToString();

        //Host The network with the settings just configured
        LobbyManager.Instance.createOnlineServer = true;

        //Set up the competition for the selected map
        Game.CurrentCompetition = new Competition(
			mapConfiguration.map,
			ServerConfig.Instance.Maps[index].DayTime,
			ServerConfig.Instance.Maps[index].GameMode,
			ServerConfig.Instance.Maps[index].Season,
			ServerConfig.Instance.Maps[index].TimeLimit,
			false);

        Configure.Instance.ActiveLevel = ServerConfig.Instance.Maps[index].Level;

        // TimeLimit is in minutes and timeLeft in seconds. For example, 15 becomes 900.
        Game.CurrentCompetition.timeLeft = ServerConfig.Instance.Maps[index].TimeLimit * 60;

        //Output the map settings to the console
        System.Console.WriteLine("Day Time: " + mapConfiguration.dayTime);
        System.Console.WriteLine("Gamemode: " + mapConfiguration.gameMode);
        System.Console.WriteLine("Level: " + mapConfiguration.map);
        System.Console.WriteLine("Season: " + mapConfiguration.season);
        System.Console.WriteLine("Max Players: " + mapConfiguration.maxPlayers);

        // The first map creates the host. Later maps only change the competition settings on the
        // running server.
        if (!NetworkServer.active)
		{
			networkManager.CreateHost(mapConfiguration);
		}
		else
		{
			networkManager.ChangeCompetitionSettings(mapConfiguration);
		}
	}
}
