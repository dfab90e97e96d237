/*
 * Exercises the multiplayer lobby through the test engine's Network and MasterServer, sharing the
 * backend collection. Hosts are created with LobbyScene helpers and peers join with PeerJoins.
 * Host lists are seeded with MasterServer.AddHost, and server calls reach a guest through
 * Network.Receive. Registered polls the master server for hosts of the lobby's game type. Shouts
 * reads the backend's shout list one line per entry. Later tests start the cone hunt mode and
 * check its scoring, timer and connection limits.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Example.LobbyScene;

namespace Game.Tests
{
	[Collection("backend")]
	public class LobbyTests : GameTest
	{
		/// <summary>
		/// The backend fixture is taken only so the class joins the collection; nothing is stored.
		/// </summary>
		public LobbyTests(Backend backend)
		{
		}

		static HostData[] Registered()
		{
			// The request is made before the poll, so the poll returns what is registered now.
			MasterServer.RequestHostList(Lobby.gameType);
			return MasterServer.PollHostList();
		}

		static HostData OtherHost(string name, string comment, int players, int limit)
		{
			return new HostData { gameType = Lobby.gameType, gameName = name, comment = comment, connectedPlayers = players, playerLimit = limit };
		}

		[Fact]
		public void HostCreatesRegistersChatsShoutsAndEnds()
		{
			CreateServer("Alex", "Track 1", "Alex's race", "mode", "difficulty", "maxPlayers");
			Engine.Run(150);
			Assert.True(Network.isServer);
			HostData host = Assert.Single(Registered());
			Assert.Equal("Alex's race", host.gameName);
			// The host comment packs the started flag, level, mode and difficulty, separated by
			// spaces; HostInformation reads the same layout back.
			Assert.Equal("False track1 elimination medium", host.comment);
			Assert.Equal(4, host.playerLimit);
			Assert.Equal(2, Lobby.Lapes);
			Assert.Equal("Alex", Assert.Single(Lobby.playerList).username);

			NetworkPlayer sam = PeerJoins("Sam");
			Assert.Equal("Alex (host) [server created], Sam", Players());
			// The joined peer is dropped before the chat line is sent, so only the host's line is
			// checked.
			Network.CloseConnection(sam, true);
			Chat("Sam left");
			NetworkLobby.ChatEntry line = Lobby.globalChatEntries.Last();
			Assert.Equal("Alex: Sam left", line.name + ": " + line.text);

			Host.Click("Button(shout)");
			Engine.Run(60);
			// A shout line holds tab-separated fields, and the host's line ends with the user name
			// and level fields.
			Assert.EndsWith("\tUser name\tThe Level", Shouts().Last());

			Host.Click("Button(end)");
			Engine.Run(60);
			Assert.False(Network.isServer);
			Assert.Empty(Registered());
			Assert.Equal("lobby", Application.loadedLevelName);
			Assert.Null(GameObject.Find("multiplayer_players"));
		}

		[Fact]
		public void GuestSeesTheHostsFailsOnAClosedOneAndJoinsAnother()
		{
			Load("lobby");
			HostData sam = OtherHost("Sam's race", "False track1 elimination hard", 1, 4);
			HostData lee = OtherHost("Lee's race", "False track1 checkpoint medium", 2, 8);
			MasterServer.AddHost(sam);
			MasterServer.AddHost(lee);
			Host.Click("Button(multi)");
			Engine.Run(30);
			EnterName("Robin");
			Host.Click("createPanel/Button(join)");
			Engine.Run(100);
			HostInformation[] rows = HostRows();
			Assert.Equal(new[] { "Sam's race track1 elimination 1/4", "Lee's race track1 checkpoint 2/8" },
				rows.Select(r => r.name + " " + r.level + " " + r.mode + " " + r.hostData.connectedPlayers + "/" + r.hostData.playerLimit));

			// The host is removed after the list was shown, so connecting to its row fails. The
			// guest then gets "server left the game" and stays on the host grid.
			MasterServer.RemoveHost(lee);
			Host.Click("hostsGrid/Lee's race");
			Host.Click("Button(connect)");
			Engine.Run(30);
			Assert.False(Network.isClient);
			Assert.Equal("server left the game", Object.FindObjectOfType<GuiManager>().lastMessage);
			Assert.Null(GameObject.Find("multiplayer_players"));
			Assert.NotNull(GameObject.Find("hostsGrid"));

			MenuScene.Back();
			JoinServer("Robin", sam);
			Assert.True(Network.isClient);
			// Player 0 stands for the server, and the Receive calls that follow deliver the
			// server's calls that fill in the guest's lobby.
			NetworkPlayer server = new NetworkPlayer(0);
			Network.Receive(server, Lobby.networkView, "addPlayer", server, "Sam", true);
			Network.Receive(server, Lobby.networkView, "SetLevelInfo", "track1");
			Network.Receive(server, Lobby.networkView, "SetLevelMode", "elimination");
			Network.Receive(server, Lobby.networkView, "SetMaxPlayers", 4);
			Engine.Run(5);
			Assert.Equal("Robin, Sam (host)", Players());
			Assert.Equal("Track 1", Host.Find("NetworkLevelSelection").GetComponent<UIGridSelected>().Selected.name);
			Assert.Equal("elimination", Host.Text("createPanel/mode/Label"));
			Assert.Equal("4", Host.Text("createPanel/maxPlayers/Label"));
			Assert.Equal("Ready", Host.Text("Button(start)/Label"));

			// A guest's shout button posts nothing, so the shout count stays the same.
			int shouts = Shouts().Length;
			Host.Click("Button(shout)");
			Engine.Run(60);
			Assert.Equal(shouts, Shouts().Length);
		}

		[Fact]
		public void AGameForTwoRefusesAThirdDeviceAndKeepsItsRacer()
		{
			NetworkPlayer sam = MpTimeTrialScene.StartGame("Alex", "Sam");
			NetworkPlayer lou;
			// A two-player game already holds its one peer, so a third device is refused with
			// TooManyConnectedPlayers and the racer stays connected.
			Assert.Equal(NetworkConnectionError.TooManyConnectedPlayers, Network.AddPeer(out lou));
			Assert.Equal(new[] { sam }, Network.connections);
		}

		[Fact]
		public void ALateDeviceOnARacersNetworkIsDroppedAlone()
		{
			CreateServer("Alex", "Cone Hunt", "Alex's cones", "maxPlayers");
			NetworkPlayer sam = PeerJoins("Sam");
			Host.Click("Button(start)");
			Network.Receive(sam, Lobby.networkView, "playerIsReadyToStart", sam);
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "mp-timetrial", 200));
			NetworkPlayer lou;
			// A device joining late on the racer's IP address is dropped, leaving only the racer
			// in the connection list.
			Network.AddPeer(out lou, sam.ipAddress);
			Assert.Equal(new[] { sam }, Network.connections);
		}

		static string[] Shouts()
		{
			WWW shouts = new WWW(PlayerPrefsWrapper.GetString("ServerUrl") + "/shout");
			// One frame lets the request finish before its text is read.
			Engine.Frame();
			// Empty entries are dropped, so a trailing newline does not count as a shout.
			return shouts.text.Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
		}

		[Fact]
		public void ConeHuntCountsEachPlayersConesAndTheLeaderWins()
		{
			PlayerPrefsWrapper.SetInt("gameTime", 5);
			NetworkPlayer sam = MpTimeTrialScene.StartGame("Alex", "Sam");
			// The host's own entry, first in playerList, is marked as loaded once the game starts.
			Assert.True(Lobby.playerList[0].levelIsLoaded);
			GameObject samCar = MpTimeTrialScene.PeerCar(sam);
			GameObject main = Host.Find("MAIN");
			InitializeMultiplayerTimeTrialMode mode = main.GetComponent<InitializeMultiplayerTimeTrialMode>();
			main.SendMessage("PreStartMultiplayerMode");
			main.SendMessage("StartMultiplayerMode");
			Engine.Run(10);
			GameObject first = mode.nextCone;
			Assert.NotNull(first);

			MpTimeTrialScene.PickUp();
			// Picking up a cone moves nextCone on to a different cone.
			Assert.NotEqual(first, mode.nextCone);
			Assert.Equal("Cones Collected: 1", Host.Text("HUD/count"));
			MpTimeTrialScene.PeerPicksUp(sam, 1);
			MpTimeTrialScene.PeerPicksUp(sam, 2);
			// The leaderboard is ordered by cones collected, most first.
			Assert.Equal("1. Sam 2, 2. Alex 1", MpTimeTrialScene.Leaderboard());
			Engine.Run(30);
			Assert.Equal("Time Left: 0:4:0", Host.Text("HUD/timeLeft"));

			Assert.True(Engine.RunUntil(() => mode.isGameOver, 500));
			Assert.Equal("Sam WINS!!!", Host.Text("GameOver/title"));
			// At game over the camera orbits the winner's car and controls are turned off. The
			// host's cone count of 1 is saved under the level name plus "_Score".
			Assert.Equal(samCar.transform, Object.FindObjectOfType<CamMouseOrbit>().target);
			Assert.False(main.GetComponent<RelayGUIInput>().enableControls);
			Assert.Equal(1, PlayerPrefsWrapper.GetInt(Application.loadedLevelName + "_Score"));
		}

		[Fact]
		public void AnUnsetRoundTimeIsTheMenusFiveMinutes()
		{
			MpTimeTrialScene.StartGame("Alex", "Sam");
			Assert.Equal("Time Left: 5:0:0", Host.Text("HUD/timeLeft"));
		}

		[Fact]
		public void LobbyStatesFollowTheNameCreateJoinAndEnd()
		{
			Load("lobby");
			Host.Click("Button(multi)");
			Engine.Run(30);
			Assert.Equal("EnterYourNameState", Lobby.state);
			// The placeholder text is refused as a name: the state stays the same and no
			// playerName is saved.
			EnterName("type here your name");
			Assert.Equal("EnterYourNameState", Lobby.state);
			Assert.False(PlayerPrefsWrapper.HasKey("playerName"));
			EnterName("Alex");
			Assert.Equal("InitState", Lobby.state);

			Host.Click("createPanel/Button(create)");
			Assert.Equal("CreateHostState", Lobby.state);
			Assert.True(Network.isServer);
			Assert.Single(Registered());
			// Asking for CreateHostState again while already hosting gives the
			// AlreadyConnectedToServer message and opens no message box.
			Lobby.NextState("CreateHostState");
			Engine.Run(200);
			Assert.Equal("AlreadyConnectedToServer", Object.FindObjectOfType<GuiManager>().lastMessage);
			Assert.Null(GameObject.Find("messageBox"));
			Lobby.NextState("EndState");
			Engine.Run(10);
			Assert.False(Network.isServer);
			Assert.Empty(Registered());
			Assert.Empty(Lobby.playerList);

			MasterServer.AddHost(OtherHost("Sam's race", "False track1 lap easy", 1, 4));
			MasterServer.AddHost(OtherHost("Kim's race", "True track1 lap easy", 1, 4));
			// While joining, only the host whose comment starts with False is listed. With
			// stopLobbyWhenServerStart off, the started host shows too, giving 2.
			Lobby.NextState("JointHostState");
			Engine.Run(100);
			Assert.Equal("Sam's race", Assert.Single(Lobby.hostList).gameName);
			Lobby.stopLobbyWhenServerStart = false;
			Engine.Run(100);
			Assert.Equal(2, Lobby.hostList.Count);
		}

		[Fact]
		public void HostCommentGivesStartedLevelModeAndDifficulty()
		{
			Load("lobby");
			HostInformation row = new GameObject("row").AddComponent<HostInformation>();
			row.hostData = OtherHost("Sam's race", "True track1 elimination hard", 4, 4);
			Assert.Equal(new object[] { true, "track1", "elimination", "hard" }, new object[] { row.started, row.level, row.mode, row.difficulty });
			Assert.Equal("127.0.0.1", row.ping.ip);
			// A shorter comment leaves the started, level and difficulty values from the earlier
			// comment in place.
			row.hostData = OtherHost("Sam's race", "False Desert", 1, 4);
			Assert.Equal(new object[] { true, "track1", "hard" }, new object[] { row.started, row.level, row.difficulty });
			row.hostData = OtherHost("Sam's race", "False Desert lap easy", 4, 4);
			// With this comment the row still reports elimination as its mode.
			Assert.Equal("elimination", row.mode);
			// Pressing this row, whose host shows 4 of 4 players, leaves currentHost null.
			row.SendMessage("OnPress", true);
			Assert.Null(Lobby.currentHost);
		}

		[Fact]
		public void OnSdDevicesTheSdLevelCountsAsTheHostsLevel()
		{
			// With the SD theme the lobby starts the mp-timetrialSD scene, which is registered
			// here so it can load.
			PlayerPrefs.SetString("gui_theme_reselution", "SD");
			Engine.RegisterScene("mp-timetrialSD", () => new GameObject("sd level"));
			CreateServer("Alex", "Cone Hunt", "Alex's cones");
			Host.Click("Button(start)");
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "mp-timetrialSD", 100));
			Engine.Run(2);
			// Reaching the SD scene still marks the host's entry as loaded.
			Assert.True(Lobby.playerList[0].levelIsLoaded);
		}
	}
}
