/*
 * Registers the lobby, host list, players' room and garage menu scenes, each built in code, and
 * drives them with a scripted Play over two device runs. The public helpers CreateServer,
 * JoinServer, EnterName, Chat and PeerJoins wrap the clicks and messages a player or peer would
 * send. Each runs engine frames after acting so the lobby can react before the next step. HostRows
 * fills the host grid from the lobby's hostList, and the connect path then clicks a row by host
 * name. Lobby is looked up on every read, so it follows whichever NetworkLobby the current scene
 * holds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The multiplayer lobby: the multiplayer menu ("lobby": the name, the server's settings, Create and
	/// Join), the host list ("multiplayer_hosts2") and the players' room ("multiplayer_players").
	/// This process is the one peer, so the host path runs in one start of the game and the join path
	/// in another; the other devices' part (their hosts, their joins and RPCs) is played through the
	/// network stand-in's host API (MasterServer.AddHost, Network.AddPeer, Network.Receive).
	/// </summary>
	public static class LobbyScene
	{
		/// <summary>
		/// The four scenes are registered by name. Only lobby has a description and a Play; the
		/// others are loaded by the buttons' menuScene names and by Play.
		/// </summary>
		public static void Register()
		{
			Scenes.Add("lobby", "multiplayer lobby: host (name, settings, create, chat, shout, end, start), then join hosts of other devices", BuildLobby, Play);
			Scenes.Add("multiplayer_hosts2", null, BuildHosts, null);
			Scenes.Add("multiplayer_players", null, BuildRoom, null);
			Scenes.Add("garage_menu", null, BuildGarageMenu, null);
		}

		/// <summary>
		/// Read fresh on each access, so after a level load or a Device restart it returns the new
		/// lobby, or null if none exists.
		/// </summary>
		public static NetworkLobby Lobby
		{
			get { return Object.FindObjectOfType<NetworkLobby>(); }
		}

		/// <summary>The multiplayer menu: the lobby itself, the name field, and the panel of the server's settings.</summary>
		static void BuildLobby()
		{
			Obj("manager").AddComponent<Manager>();
			GuiManager gui = Obj("GUI").AddComponent<GuiManager>();
			// The messageBox holds one Message element with a dynamic Label. Play reads the GUI's
			// lastMessage after a failed connect.
			gui.messageBox = Obj("messageBox", gui.gameObject);
			DynamicLabel(Add<message_button_element>(gui.messageBox, "Message", e => e.type = message_button_element.ElementType.Message).gameObject, "Label");

			GameObject lobbyObject = Obj("NetworkLobby");
			// The lobby object carries a NetworkView, which every RPC Play delivers through
			// Network.Receive targets via Lobby.networkView.
			lobbyObject.AddComponent<NetworkView>();
			NetworkLobby lobby = lobbyObject.AddComponent<NetworkLobby>();
			// The server name starts empty. The disconnect level is lobby, the same scene End
			// loads through its LoadLevelCommand.
			lobby.serverName = string.Empty;
			lobby.disconnectedLevel = "lobby";
			lobby.stopLobbyWhenServerStart = true;
			lobby.forwardOnDisconnect = new string[0];

			GameObject menu = Obj("multiplayerMenu");
			// The name label starts with the placeholder text; Play submits that same text once
			// and prints the lobby state afterwards.
			Label(Obj("namePanel", menu), "name", "type here your name");
			// Button(multi) is a radio triggered on click that carries ButtonMultiplayerInit. Its
			// onActivateEnable lists createPanel.
			UIRadioButton multi = Radio(Obj("Button(multi)", menu));
			multi.trigger = UIRadioButton.Trigger.OnClick;
			multi.gameObject.AddComponent<ButtonMultiplayerInit>();

			GameObject create = Obj("createPanel", menu);
			multi.onActivateEnable = new[] { create };
			// The level grid's listener is the multi button. Each child Level makes is named by
			// its title, which Click uses as NetworkLevelSelection/<title>.
			UIGridSelected levels = Obj("NetworkLevelSelection", create).AddComponent<UIGridSelected>();
			levels.listeners = new[] { multi.gameObject };
			// Worked example: Cone Hunt maps to scene mp-timetrial with 4 players and Track 1 to
			// track1 with 8. Play later waits for mp-timetrial to load after choosing Cone Hunt.
			Level(levels, "Cone Hunt", "mp-timetrial", 4);
			Level(levels, "Track 1", "track1", 8);
			Label(create, "NetWorkMaxPlayersLabel");
			// Each setting is a component on a child named mode, difficulty, laps or maxPlayers,
			// with a Label child. Only laps starts with text, 1.
			Setting<multiplayer_changeModeButton>(create, "mode", string.Empty);
			Setting<multiplayer_changeDifficultyButton>(create, "difficulty", string.Empty);
			Setting<multiplayer_changeLap>(create, "laps", "1");
			Setting<multiplayer_changeMaxPlayers>(create, "maxPlayers", string.Empty);
			UILabel serverName = Label(create, "serverName");
			// Create carries the server-creating button and a LoadMenuCommand naming
			// multiplayer_players, the root Play checks for after Create.
			GameObject createButton = Obj("Button(create)", create);
			createButton.AddComponent<ButtonMultiplayerCreate>().serverLabel = serverName;
			createButton.AddComponent<LoadMenuCommand>().menuScene = "multiplayer_players";
			// Join carries the prepare-connect and master-server test components plus a texture
			// child. Its radio group is 1, the same as Connect and the room's Garage button.
			GameObject join = Obj("Button(join)", create);
			join.AddComponent<ButtonMultiplayerPrepareConnect>();
			join.AddComponent<ButtonMultiplayerTestMasterServer>();
			Radio(join).myGroup = 1;
			Add<UITexture>(join, "texture");
		}

		static void Level(UIGridSelected grid, string title, string scene, int maxPlayers)
		{
			// The node name is the title the player sees; the data holds the scene to load and the
			// player limit.
			LevelInformation info = Obj(title, grid.gameObject).AddComponent<LevelInformation>();
			info.data.name = scene;
			info.data.maxPlayers = maxPlayers;
		}

		static void Setting<T>(GameObject parent, string name, string text) where T : Component
		{
			// Worked example: Setting<multiplayer_changeLap>(create, "laps", "1") gives
			// createPanel/laps with a Label reading 1, the label Play prints after clicking laps.
			Label(Add<T>(parent, name).gameObject, "Label", text);
		}

		/// <summary>The host list: the grid the rows of HostInformation go into, and Connect.</summary>
		static void BuildHosts()
		{
			GameObject root = Obj("multiplayer_hosts2");
			// Rows are not made here: HostRows adds them under hostsGrid later.
			Obj("hostsGrid", root).AddComponent<UIGridSelected>().startIndex = -1;
			GameObject connect = Obj("Button(connect)", root);
			connect.AddComponent<ButtonMultiplayerDoConnect>();
			// Connect gets a Collider alongside its connect component and a LoadMenuCommand naming
			// the room scene.
			connect.AddComponent<Collider>();
			connect.AddComponent<LoadMenuCommand>().menuScene = "multiplayer_players";
			Radio(connect).myGroup = 1;
			Add<UITexture>(connect, "texture");
		}

		/// <summary>The players' room: the start countdown, Start (Ready on a client), the garage, Shout and End.</summary>
		static void BuildRoom()
		{
			GameObject root = Obj("multiplayer_players");
			// The countdown label carries ServerCountStart, and Play reads its text after Start.
			Label(root, "countdown").gameObject.AddComponent<ServerCountStart>();
			GameObject start = Obj("Button(start)", root);
			start.AddComponent<ButtonMultiplayerStart>();
			// Start's Label carries UILocalize2 and UILabelDynamic; the client step at the end
			// prints it as the start button's text.
			GameObject startLabel = Label(start, "Label").gameObject;
			startLabel.AddComponent<UILocalize2>();
			startLabel.AddComponent<UILabelDynamic>();
			GameObject garage = Obj("garageButton", root);
			garage.AddComponent<ButtonMultiplayerGarage>();
			Radio(garage).myGroup = 1;
			Obj("Button(shout)", root).AddComponent<ButtonMultiplayerShout>();
			// End both runs its ending component and loads lobby through LoadLevelCommand.
			GameObject end = Obj("Button(end)", root);
			end.AddComponent<ButtonMultiplayerEnd>();
			end.AddComponent<LoadLevelCommand>().menuScene = "lobby";
		}

		/// <summary>The garage the room's Garage button loads over the room: the car picker under the root its Back destroys.</summary>
		static void BuildGarageMenu()
		{
			// The selector sits under garage_menu, so garage_menu/carSelector/loading is the label
			// the room step waits on, and GameObject.Find("garage_menu") tells whether the garage
			// is still open.
			CarSelector selector = Obj("carSelector", Obj("garage_menu")).AddComponent<CarSelector>();
			selector.loadingLabel = Label(selector.gameObject, "loading");
		}

		/// <summary>The list builder's part: a row of HostInformation in the grid for each host the lobby lists.</summary>
		public static HostInformation[] HostRows()
		{
			UIGridSelected grid = Find("hostsGrid").GetComponent<UIGridSelected>();
			// Children are copied to an array before DestroyImmediate, because destroying them
			// while enumerating the transform would change the collection being walked.
			foreach (Transform row in grid.transform.Cast<Transform>().ToArray())
				Object.DestroyImmediate(row.gameObject);
			// ToArray runs the lazy Select immediately, so rows exist even when the caller ignores
			// the result, as JoinServer does.
			return Lobby.hostList.Select(host =>
			{
				// Each row is named by its host's gameName, so Click("hostsGrid/" + gameName)
				// finds it.
				HostInformation row = Add<HostInformation>(grid.gameObject, host.gameName);
				row.grid = grid;
				row.hostData = host;
				return row;
			}).ToArray();
		}

		static void ShowHosts()
		{
			// Level, mode and difficulty come from the row's HostInformation fields, and the
			// player count from its host data as connected/limit.
			foreach (HostInformation row in HostRows())
				Say("  host " + row.name + ": level " + row.level + ", mode " + row.mode + ", difficulty " + row.difficulty + ", players " + row.hostData.connectedPlayers + "/" + row.hostData.playerLimit);
		}

		/// <summary>Opens the multiplayer menu, gives the name if asked, presses Join and connects to the host (another device's, listed by the master server).</summary>
		public static void JoinServer(string player, HostData host)
		{
			Application.LoadLevel("lobby");
			Engine.Run(2);
			// The host's gameType is set to the lobby's before the host is added, so it matches
			// the type the lobby asks the master server for.
			host.gameType = Lobby.gameType;
			MasterServer.AddHost(host);
			Click("Button(multi)");
			Engine.Run(30);
			// The name step runs only while the lobby waits for a name, so the helper works in
			// either state.
			if (Lobby.state == "EnterYourNameState")
				EnterName(player);
			Click("createPanel/Button(join)");
			Engine.Run(100);
			// The rows must exist before the host's row can be clicked.
			HostRows();
			Click("hostsGrid/" + host.gameName);
			Click("Button(connect)");
			Engine.Run(10);
		}

		/// <summary>The name field's submit, as NGUI's input sends it to the lobby.</summary>
		public static void EnterName(string name)
		{
			// The label is set before the message so the field shows what was submitted, as typing
			// would leave it.
			Find("namePanel/name").GetComponent<UILabel>().text = name;
			Lobby.SendMessage("DoEnterYourName", name);
			Engine.Run(30);
		}

		/// <summary>The chat window's Enter key.</summary>
		public static void Chat(string text)
		{
			// HitEnter receives the text directly, and one frame runs.
			Lobby.SendMessage("HitEnter", text);
			Engine.Frame();
		}

		/// <summary>Opens the multiplayer menu, gives the name if asked, chooses the level, clicks the setting buttons named and creates the server.</summary>
		public static void CreateServer(string player, string level, string server, params string[] settings)
		{
			Application.LoadLevel("lobby");
			Engine.Run(2);
			Click("Button(multi)");
			Engine.Run(30);
			if (Lobby.state == "EnterYourNameState")
				EnterName(player);
			// level is the title of a Level node, not the scene name.
			Click("NetworkLevelSelection/" + level);
			// Each named setting button is clicked once, in order; a name given twice is clicked
			// twice.
			foreach (string button in settings)
				Click("createPanel/" + button);
			// The server name goes into the label that ButtonMultiplayerCreate was given as
			// serverLabel.
			Find("createPanel/serverName").GetComponent<UILabel>().text = server;
			Click("createPanel/Button(create)");
			Engine.Run(5);
		}

		/// <summary>Another device joins this server: its connection, then, if the server kept it, the player it adds.</summary>
		public static NetworkPlayer PeerJoins(string name)
		{
			NetworkPlayer peer;
			// The peer is always returned, but addPlayer is sent only if the peer is among
			// Network.connections, so a connection the server does not keep adds no player.
			Network.AddPeer(out peer);
			if (Array.IndexOf(Network.connections, peer) >= 0)
				Network.Receive(peer, Lobby.networkView, "addPlayer", peer, name, false);
			return peer;
		}

		public static string Players()
		{
			// PlayerInfo.Null slots are skipped. A server player A with no state and a client B in
			// state S print as "A (host), B [S]".
			return string.Join(", ", Lobby.playerList.Where(p => p != NetworkLobby.PlayerInfo.Null)
				.Select(p => p.username + (p.isServer ? " (host)" : "") + (p.state != string.Empty ? " [" + p.state + "]" : "")));
		}

		static void ShowLobby()
		{
			NetworkLobby lobby = Lobby;
			Say("  lobby " + lobby.state + ": level " + lobby.LevelToLoad + ", mode " + lobby.Mode + ", difficulty " + lobby.Difficulty
				+ ", laps " + lobby.Lapes + ", max players " + lobby.MaxPlayers + "; players: " + Players());
		}

		static void ShowRegistered()
		{
			// The list is requested for the lobby's game type and polled at once. An empty array
			// prints a single no-host line.
			MasterServer.RequestHostList(Lobby.gameType);
			HostData[] hosts = MasterServer.PollHostList();
			foreach (HostData h in hosts)
				Say("  master server lists \"" + h.gameName + "\", comment \"" + h.comment + "\", players " + h.connectedPlayers + "/" + h.playerLimit);
			if (hosts.Length == 0)
				Say("  master server lists no host");
		}

		static void ShowChat()
		{
			// An entry with an empty name is printed as its text alone.
			foreach (NetworkLobby.ChatEntry e in Lobby.globalChatEntries)
				Say("  chat | " + (e.name == string.Empty ? e.text : e.name + ": " + e.text));
		}

		/// <summary>A device of its own: a settings folder (lobby-&lt;name&gt; in the data folder) that starts empty, and a fresh start of the game.</summary>
		public static void Device(string name)
		{
			// Worked example: if the data path already ends in lobby-host, root becomes its
			// parent, so Device("guest") makes lobby-guest beside that folder rather than inside
			// it.
			string root = Application.persistentDataPath;
			if (Path.GetFileName(root).StartsWith("lobby-"))
				root = Path.GetDirectoryName(root);
			string folder = Path.Combine(root, "lobby-" + name);
			// An existing folder is deleted with its contents, so each device starts with no saved
			// settings.
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			// The folder is passed through GAME_DATA_PATH before Program.Start, so it is in place
			// when the game starts again.
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
			Program.Start();
		}

		static void Play()
		{
			// The host run gets its own emptied settings folder and a fresh start.
			Device("host");
			Say("== host: the multiplayer menu, the Multiplayer button");
			Application.LoadLevel("lobby");
			Engine.Run(2);
			Click("Button(multi)");
			Engine.Run(60);
			Say("  lobby " + Lobby.state + "; master server " + Lobby.MasterServerIP + ":" + Lobby.MasterServerPort + ", facilitator " + Lobby.FacilitatorIP + ":" + Lobby.FacilitatorPort + ", send rate " + Lobby.SendRate + " (network_pref.txt)");
			Say("== the name left as the placeholder and submitted: ignored");
			// The placeholder text is submitted first, then a real name, with the state printed
			// after each.
			EnterName("type here your name");
			Say("  lobby " + Lobby.state);
			Say("== the name Alex");
			EnterName("Alex");
			Say("  lobby " + Lobby.state);
			ShowSettings("playerName");

			Say("== the server's settings: level Track 1 chosen, mode, difficulty twice, laps, max players");
			// Track 1 is chosen and difficulty is clicked twice; then the labels and saved
			// settings are printed.
			Click("NetworkLevelSelection/Track 1");
			foreach (string button in new[] { "mode", "difficulty", "difficulty", "laps", "maxPlayers" })
				Click("createPanel/" + button);
			Say("  labels: mode " + Text("createPanel/mode/Label") + ", difficulty " + Text("createPanel/difficulty/Label") + ", laps "
				+ Text("createPanel/laps/Label") + ", max players " + Text("createPanel/maxPlayers/Label") + " (level's " + Text("NetWorkMaxPlayersLabel") + ")");
			ShowSettings("selected_gameType", "difficulty", "multiplayerMaxPlayers");

			Say("== Create, with the server name \"Alex's race\"");
			// The server name is written into the label before Create reads it.
			Find("createPanel/serverName").GetComponent<UILabel>().text = "Alex's race";
			Click("createPanel/Button(create)");
			Engine.Run(150);
			// The room counts as open while a root object named multiplayer_players exists.
			Say("  server: " + Network.isServer + ", room open: " + (GameObject.Find("multiplayer_players") != null));
			ShowLobby();
			ShowRegistered();

			Say("== Sam (another device) joins; both chat");
			// The peer's join goes through PeerJoins. Its chat line arrives as an
			// ApplyGlobalChatText RPC from that peer, carrying a name and a text.
			NetworkPlayer sam = PeerJoins("Sam");
			Chat("hello, we start in a minute");
			Network.Receive(sam, Lobby.networkView, "ApplyGlobalChatText", "Sam", "ready when you are");
			ShowLobby();
			ShowChat();

			Say("== Alex's Garage button: the garage over the room, a click on the car, then Back");
			Click("garageButton");
			// Frames run until the garage menu's loading label reads loading done.
			Engine.RunUntil(() => Text("garage_menu/carSelector/loading") == "loading done", 20);
			Say("  garage: " + Text("garage_menu/carSelector/loading") + ", showing " + GarageScene.ShowCar() + "; players: " + Players());
			GarageScene.ClickCar();
			// After the car click and Back, the next line checks whether garage_menu still exists
			// and reads car_body_model.
			MenuScene.Back();
			Say("  garage open: " + (GameObject.Find("garage_menu") != null) + ", car_body_model = " + PlayerPrefsWrapper.GetString("car_body_model") + "; players: " + Players());

			Say("== Shout (after 1.1 s it posts to the backend), then the backend's list of shouts");
			Click("Button(shout)");
			Engine.Run(60);
			// After the frames, the shout list is fetched from ServerUrl + /shout, and an error
			// prints in place of the list.
			WWW shouts = new WWW(PlayerPrefsWrapper.GetString("ServerUrl") + "/shout");
			Engine.Frame();
			Say(shouts.error == null ? "  shouts: " + shouts.text.Trim().Replace("\n", " | ") : "  backend: " + shouts.error + " (start it first, see README)");

			Say("== Sam leaves; the host's next chat line still carries the host's name");
			// The peer's connection is closed before the host's next chat line.
			Network.CloseConnection(sam, true);
			Chat("Sam left, see you");
			ShowLobby();
			ShowChat();

			Say("== End: the server closes, leaves the master server, and the menu comes back");
			// End is clicked and frames run; then server state, room root, loaded level, lobby and
			// master server list are printed again.
			Click("Button(end)");
			Engine.Run(60);
			Say("  server: " + Network.isServer + ", room open: " + (GameObject.Find("multiplayer_players") != null) + ", menu: " + Application.loadedLevelName);
			ShowLobby();
			ShowRegistered();

			Say("== a new server on Cone Hunt; Sam joins; Start counts down until Sam is ready, then loads the level for both");
			// A second server through CreateServer, with no setting buttons clicked.
			CreateServer("Alex", "Cone Hunt", "Alex's cones");
			sam = PeerJoins("Sam");
			// Start is pressed while the peer has sent no ready RPC. Each player's readyToStart is
			// printed, then the peer's playerIsReadyToStart arrives.
			Click("Button(start)");
			Engine.Run(60);
			Say("  countdown " + Text("multiplayer_players/countdown") + "; ready: " + string.Join(", ", Lobby.playerList.Select(p => p.username + " " + p.readyToStart)));
			Network.Receive(sam, Lobby.networkView, "playerIsReadyToStart", sam);
			// Frames run until mp-timetrial, Cone Hunt's scene, is the loaded level.
			Engine.RunUntil(() => Application.loadedLevelName == "mp-timetrial", 200);
			Engine.Run(5);
			Say("  level loaded: " + Application.loadedLevelName + "; level loaded for " + string.Join(", ", Lobby.playerList.Where(p => p.levelIsLoaded).Select(p => p.username)));
			Say("== Lou's device joins after the start: the lobby drops it, and Sam stays");
			// A peer joining after the start goes through the same PeerJoins check, so it adds a
			// player only if its connection stays in Network.connections.
			PeerJoins("Lou");
			Say("  connected: " + string.Join(", ", Network.connections.Select(p => "player " + p + " at " + p.ipAddress)));
			// Disconnect and a few frames end the host run before Device switches folders.
			Network.Disconnect();
			Engine.Run(5);

			Device("guest");
			Say("== guest: another device's game; the master server lists three hosts of other devices");
			Application.LoadLevel("lobby");
			Engine.Run(2);
			string type = Lobby.gameType;
			// The hosts are added to the master server before Join, each with the lobby's game
			// type and its own port.
			MasterServer.AddHost(new HostData { gameType = type, gameName = "Sam's race", comment = "False mp-timetrial elimination hard", connectedPlayers = 1, playerLimit = 4, port = 25001 });
			MasterServer.AddHost(new HostData { gameType = type, gameName = "Kim's race", comment = "True track1 elimination hard", connectedPlayers = 3, playerLimit = 4, port = 25002 });
			HostData lee = new HostData { gameType = type, gameName = "Lee's race", comment = "False track1 checkpoint medium", connectedPlayers = 2, playerLimit = 8, port = 25003 };
			MasterServer.AddHost(lee);
			Click("Button(multi)");
			Engine.Run(30);
			EnterName("Robin");
			Say("== Join: the host list (Kim's has started, so the lobby leaves it out)");
			Click("createPanel/Button(join)");
			Engine.Run(100);
			ShowHosts();

			Say("== Lee's game closes just before Robin picks it and presses Connect");
			// The host is removed from the master server after the rows were built, so its row is
			// still there to click.
			MasterServer.RemoveHost(lee);
			Click("hostsGrid/Lee's race");
			Click("Button(connect)");
			Engine.Run(30);
			Say("  message: " + Object.FindObjectOfType<GuiManager>().lastMessage + "; client: " + Network.isClient + ", room open: "
				+ (GameObject.Find("multiplayer_players") != null) + ", host list open: " + (GameObject.Find("multiplayer_hosts2") != null) + ", lobby " + Lobby.state);

			Say("== Back to the menu, Join again: the list is read anew; Sam's race, Connect");
			// Back, then Join again, rebuilds the rows through HostRows from the list as it is
			// now.
			MenuScene.Back();
			Click("createPanel/Button(join)");
			Engine.Run(100);
			ShowHosts();
			Click("hostsGrid/Sam's race");
			Click("Button(connect)");
			Engine.Run(10);
			Say("  the host's buffered calls arrive: its player and settings");
			// NetworkPlayer(0) sends the server's side: its own addPlayer with true, then the
			// settings RPCs in the order listed.
			NetworkPlayer server = new NetworkPlayer(0);
			Network.Receive(server, Lobby.networkView, "addPlayer", server, "Sam", true);
			Network.Receive(server, Lobby.networkView, "setSettings", "Sam's race", 4);
			Network.Receive(server, Lobby.networkView, "SetLevelInfo", "mp-timetrial");
			Network.Receive(server, Lobby.networkView, "SetLevelMode", "elimination");
			Network.Receive(server, Lobby.networkView, "SetDifficulty", "hard");
			Network.Receive(server, Lobby.networkView, "SetLapes", 3);
			Network.Receive(server, Lobby.networkView, "SetMaxPlayers", 4);
			Engine.Run(10);
			Say("  client: " + Network.isClient + " as player " + Network.player + ", start button reads " + Text("Button(start)/Label"));
			ShowLobby();
			// The selected level node's name and the setting labels are printed as the menu shows
			// them.
			Say("  the menu shows the host's choices: level " + Find("NetworkLevelSelection").GetComponent<UIGridSelected>().Selected.name + ", mode "
				+ Text("createPanel/mode/Label") + ", difficulty " + Text("createPanel/difficulty/Label") + ", laps " + Text("createPanel/laps/Label")
				+ ", max players " + Text("createPanel/maxPlayers/Label"));
		}
	}
}
