/*
 * Registers and plays a multiplayer cone hunt. Build reuses PathScene's camera and MAIN, adds the
 * multiplayer mode with spawn points, a cone area, a networked cone prefab, the HUD, the rank
 * table and the game-over window. StartGame, PeerCar and PeerPicksUp bring the other player's
 * actions in through Network.Receive and Network.InstantiateFrom, while PickUp drives this
 * player's car through the current cone. Play first runs the game as Alex, the host, then switches
 * to Robin's device as a client of Sam's game, so later steps depend on the earlier device switch.
 */
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The multiplayer time trial (cone hunt for several players), reached from the lobby: the host
	/// spawns the cones, every pickup counts for its player, the host's clock runs for all, and the
	/// leader wins. The Example plays the fly-by's state machine, the physics' triggers and the other
	/// device (its car, its pickups and its scores arrive through the network stand-in).
	/// </summary>
	public static class MpTimeTrialScene
	{
		public static void Register()
		{
			Scenes.Add("mp-timetrial", "multiplayer time trial: from the lobby, the host spawns cones, each pickup counts for its player, leaderboard, winner", Build, Play);
		}

		/// <summary>
		/// The camera is renamed and given an orbit script, which Play checks after the game ends
		/// to see which car it follows.
		/// </summary>
		static void Build()
		{
			GameObject camera = PathScene.BuildCamera();
			camera.name = "MainCamera";
			camera.AddComponent<CamMouseOrbit>();
			GameObject main = PathScene.BuildMain(camera);
			// MAIN's NetworkView is the target of the coneHit, updateTimer and other calls
			// delivered through Find("MAIN").networkView.
			main.AddComponent<NetworkView>();
			main.GetComponent<RelayGUIInput>().enableControls = true;
			InitializeMultiplayerTimeTrialMode init = main.AddComponent<InitializeMultiplayerTimeTrialMode>();
			init.camLookAt = camera.GetComponent<CamSmoothLookAtFromPos>();
			init.laserLookAtTarget = new LookAtTarget[0];
			init.targetFSMObject = PathScene.Fsm("FlyBy", "CameraFlyBy", "storePlayerCar");
			init.spawnPosition = Obj("spawnPosition").transform;
			// Four spawn points 5 m apart along x: spawn0 at (0,0,0) up to spawn3 at (15,0,0);
			// PeerCar picks one by the player's string form, so it must name 0 to 3.
			for (int i = 0; i < 4; i++)
				Obj("spawn" + i, init.spawnPosition.gameObject).transform.position = new Vector3(i * 5, 0, 0);
			init.coneSpawnPoint = Obj("ConeArea").transform;
			init.coneSpawnPoint.position = new Vector3(0, 0, 60);
			// Cones are placed around (0,0,60) within 40 m.
			init.coneSpawnRadius = 40f;
			// A one-element array; Play always instantiates element 0. The trigger collider is
			// what TimeTrialScene.Touch acts on.
			init.conePrefab = new[] { Engine.Prefab("ConeMulti", go =>
			{
				go.AddComponent<Collider>().isTrigger = true;
				go.AddComponent<NetworkView>();
				go.AddComponent<pickableObject>();
			}) };

			GameObject hud = Obj("HUD");
			init.highScoreLabel = Label(hud, "highScore");
			init.timeLeftLabel = Label(hud, "timeLeft");
			init.countLabel = Label(hud, "count");
			init.startMultButton = Add<UIImageButton>(hud, "startMult");
			// Outside the game-over window, which opens for every player: the host alone gets Restart.
			init.restartButton = Add<UIImageButton>(hud, "restart");
			// The rank anchor holds a Panel with three column labels, which Leaderboard reads row
			// by row.
			init.rankObject = Add<UIAnchor>(hud, "rank");
			GameObject panel = Obj("Panel", init.rankObject.gameObject);
			foreach (string column in new[] { "rank", "name", "count" })
				Label(panel, column);
			GameObject window = Obj("GameOver");
			init.gameOverWindow = window;
			init.gameOverLabel = Label(window, "title");
			init.totalTimeLabel = Label(window, "totalTime");
			init.difficultyLabel = Label(window, "difficulty");
			init.continueButton = Add<UIImageButton>(window, "continue");
		}

		/// <summary>
		/// Looked up on every use, because each level load builds a new MAIN.
		/// </summary>
		static InitializeMultiplayerTimeTrialMode Mode
		{
			get { return Find("MAIN").GetComponent<InitializeMultiplayerTimeTrialMode>(); }
		}

		/// <summary>From the lobby: the host creates the game on Cone Hunt, a second player joins, both are ready and the level loads.</summary>
		public static NetworkPlayer StartGame(string host, string guest)
		{
			// The host creates the game, the guest joins, the host presses start and the guest's
			// readiness arrives as a call on the lobby; then up to 200 frames are allowed for the
			// level to load, plus two for its components to start.
			LobbyScene.CreateServer(host, "Cone Hunt", host + "'s cones");
			NetworkPlayer peer = LobbyScene.PeerJoins(guest);
			Click("Button(start)");
			Network.Receive(peer, LobbyScene.Lobby.networkView, "playerIsReadyToStart", peer);
			Engine.RunUntil(() => Application.loadedLevelName == "mp-timetrial", 200);
			Engine.Run(2);
			return peer;
		}

		/// <summary>The other device's car: its Network.Instantiate at its own spawn point reaches this game.</summary>
		public static GameObject PeerCar(NetworkPlayer peer)
		{
			Transform spawn = Find("spawnPosition/spawn" + peer).transform;
			return (GameObject)Network.InstantiateFrom(peer, Resources.Load("LandCruiser"), spawn.position, spawn.rotation);
		}

		/// <summary>The other device picks up a cone: its coneHit reaches the host, and its new count the lobby.</summary>
		public static void PeerPicksUp(NetworkPlayer peer, int count)
		{
			// coneHit reaches the host's mode and updateScore the lobby; count is the peer's new
			// total, so successive calls pass 1, 2, 3 and so on.
			Network.Receive(peer, Find("MAIN").networkView, "coneHit", string.Empty);
			Network.Receive(peer, LobbyScene.Lobby.networkView, "updateScore", peer, count);
			Engine.Frame();
		}

		/// <summary>This player's car drives through the current cone.</summary>
		public static void PickUp()
		{
			// The car is placed on the cone before the touch, and ten frames let the mode react
			// and place the next cone.
			GameObject cone = Mode.nextCone;
			Mode.playerCar.transform.position = cone.transform.position;
			TimeTrialScene.Touch(cone, Mode.playerCar);
			Engine.Run(10);
		}

		public static string Leaderboard()
		{
			// Each column is one label with one row per line; the range starts at 1 and skips row
			// 0. With rank rows [x, 1, 2], names [x, Sam, Alex] and counts [x, 4, 3] the result is
			// "1. Sam 4, 2. Alex 3".
			string[] ranks = Text("rank/Panel/rank").Split('\n'), names = Text("rank/Panel/name").Split('\n'), counts = Text("rank/Panel/count").Split('\n');
			return string.Join(", ", Enumerable.Range(1, ranks.Length - 1).Select(i => ranks[i] + ". " + names[i] + " " + counts[i]));
		}

		static void Hud()
		{
			GameObject cone = Mode.nextCone;
			// The cone test uses Unity's bool conversion, so a destroyed or missing cone prints
			// "none".
			Say("  " + Text("HUD/timeLeft") + " | " + Text("HUD/count") + " | leaderboard: " + Leaderboard() + " | cone: " + (cone ? cone.name + " at " + cone.transform.position : "none"));
		}

		static void Play()
		{
			Say("== Alex hosts Cone Hunt, Sam joins, both ready: the level loads (round time 3 minutes, as the time screen saves it)");
			LobbyScene.Device("alex");
			PlayerPrefsWrapper.SetString("ControlType", "Keyboard");
			// The round time is saved before StartGame, so the loaded mode can read 180 s.
			PlayerPrefsWrapper.SetInt("gameTime", 180);
			NetworkPlayer sam = StartGame("Alex", "Sam");
			GameObject samCar = PeerCar(sam);
			Say("  level " + Application.loadedLevelName + "; cars: " + string.Join(", ", Object.FindObjectsOfType<NetworkRigidbody>().Select(c => c.name + " of player " + c.owner + " at " + c.transform.position)));

			Say("== Alex presses Start after the fly-by: the camera stops and the clock goes to every player");
			// PreStartMultiplayerMode gets one frame before the fly-by's events are read;
			// StartMultiplayerMode follows only after that.
			Find("MAIN").SendMessage("PreStartMultiplayerMode");
			Engine.Frame();
			Say("  fly-by: events " + PathScene.Events("FlyBy", "CameraFlyBy"));
			Find("MAIN").SendMessage("StartMultiplayerMode");
			Engine.Run(10);
			Hud();

			Say("== Alex drives through the cone; the host places the next one");
			PickUp();
			Hud();
			Say("== Sam picks up two cones on Sam's device");
			PeerPicksUp(sam, 1);
			PeerPicksUp(sam, 2);
			Hud();
			// 500 frames make 10 s at 50 frames a second.
			Engine.Run(500);
			Say("  ten seconds later:");
			Hud();
			Say("== Alex picks up two more");
			PickUp();
			PickUp();
			Hud();
			Say("== Sam picks up two more and leads");
			PeerPicksUp(sam, 3);
			PeerPicksUp(sam, 4);
			Hud();

			Say("== the clock runs out");
			// The 10000-frame limit, 200 s, leaves room for the 180 s round.
			Engine.RunUntil(() => Mode.isGameOver, 10000);
			Say("  " + Text("GameOver/title") + " | " + Text("HUD/count") + " | leaderboard: " + Leaderboard());
			Say("  camera orbits " + Object.FindObjectOfType<CamMouseOrbit>().target.name + (Object.FindObjectOfType<CamMouseOrbit>().target == samCar.transform ? " (Sam's car)" : "")
				+ ", Alex's controls on: " + Find("MAIN").GetComponent<RelayGUIInput>().enableControls + ", restart shown: " + Find("HUD/restart").activeInHierarchy + ", time scale " + Time.timeScale);

			Say("== a cone touched after the time is up counts for nobody");
			// The late cone gets one frame to start its components before it is touched.
			GameObject late = (GameObject)Object.Instantiate(Mode.conePrefab[0], Mode.playerCar.transform.position, Quaternion.identity);
			Engine.Frame();
			TimeTrialScene.Touch(late, Mode.playerCar);
			Say("  " + Text("HUD/count") + " | leaderboard: " + Leaderboard());

			Say("== Alex restarts the round for all");
			Find("MAIN").SendMessage("sendRestartGameRPC");
			Engine.Run(3);
			Say("  level " + Application.loadedLevelName + ", time scale " + Time.timeScale + ", over: " + Mode.isGameOver);

			Say("== another device: Robin joins Sam's game; Sam's start, clock and cones reach Robin's game");
			// From here the game runs on Robin's device as a client, so the mode and HUD read
			// below are Robin's.
			LobbyScene.Device("robin");
			LobbyScene.JoinServer("Robin", new HostData { gameName = "Sam's cones", comment = "False mp-timetrial lap easy", connectedPlayers = 1, playerLimit = 4 });
			// Player 0 is the server, Sam; these calls on the lobby add Sam and load the level as
			// the host would.
			NetworkPlayer host = new NetworkPlayer(0);
			Network.Receive(host, LobbyScene.Lobby.networkView, "addPlayer", host, "Sam", true);
			Network.Receive(host, LobbyScene.Lobby.networkView, "LoadLevel", "mp-timetrial", 1, 0f);
			Engine.RunUntil(() => Application.loadedLevelName == "mp-timetrial", 50);
			Engine.Run(2);
			NetworkView view = Find("MAIN").networkView;
			Say("  level " + Application.loadedLevelName + ", Robin (player " + Network.player + ") at " + Mode.playerCar.transform.position + "; clock before the host's: " + Text("HUD/timeLeft"));
			// The host's start and its first clock arrive before the local StartMultiplayerMode.
			Network.Receive(host, view, "fixCameraAndStart");
			Network.Receive(host, view, "updateTimer", 180);
			Find("MAIN").SendMessage("StartMultiplayerMode");
			GameObject cone = (GameObject)Network.InstantiateFrom(host, Mode.conePrefab[0], new Vector3(10, 0, 70), Quaternion.identity);
			// The cone comes from the host, and lookAtCurrentCone names it so the mode's nextCone
			// is set before PickUp reads it.
			Network.Receive(host, view, "lookAtCurrentCone", cone.name);
			Engine.Run(10);
			Hud();
			Say("== Robin drives through Sam's cone; a second later Sam's clock arrives");
			PickUp();
			// The host's clock, one second lower, arrives after the pickup.
			Network.Receive(host, view, "updateTimer", 179);
			Hud();
			Say("== Sam's clock runs out: the game-over window on Robin's side");
			Network.Receive(host, view, "showMultiGameOver");
			Say("  " + Text("GameOver/title") + ", restart shown: " + Find("HUD/restart").activeInHierarchy);
			Say("== Sam's game closes: Robin goes back to the multiplayer menu");
			// Two frames after the disconnect let the client leave the level before it is printed.
			Network.Disconnect();
			Engine.Run(2);
			Say("  level " + Application.loadedLevelName + ", client: " + Network.isClient);
		}
	}
}
