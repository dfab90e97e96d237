using System;
using HutongGames.PlayMaker;
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// Path scoring: the path selection screen ("path") and the level "Desert" with three paths to
	/// drive. The Example plays the camera fly-by's state machine and drives the car frame by frame.
	/// </summary>
	public static class PathScene
	{
		/// <summary>The paths of the level, each a list of waypoints; the car starts 3 m before the first.</summary>
		public static readonly string[] PathNames = { "Curve", "Hill", "Loop" };
		public static readonly Vector3[][] Waypoints =
		{
			new[] { new Vector3(0, 0, 10), new Vector3(0, 0, 15), new Vector3(2, 0, 20), new Vector3(5, 0, 24), new Vector3(10, 0, 26) },
			new[] { new Vector3(40, 0, 10), new Vector3(40, 0, 16), new Vector3(38, 0, 22), new Vector3(40, 0, 28), new Vector3(42, 0, 34), new Vector3(42, 0, 40) },
			new[] { new Vector3(80, 0, 10), new Vector3(80, 0, 16), new Vector3(84, 0, 20), new Vector3(88, 0, 16), new Vector3(88, 0, 10) },
		};
		/// <summary>Target time of each path (wayPointsPath.pathDuration): a run that long scores its accuracy.</summary>
		static readonly float[] Durations = { 3f, 4f, 2.5f };
		public const float Speed = 6f;

		public static void Register()
		{
			Scenes.Add("path", "path scoring: choose a path, fly-by, drive it well and badly, score, unlock, continue", BuildSelect, Play);
			Scenes.Add("Desert", null, BuildDesert, null);
		}

		/// <summary>The path selection screen: a grid of paths with their locks, and the start button.</summary>
		static void BuildSelect()
		{
			GameObject root = Obj("pathSelect");
			UIGridSelected grid = Obj("pathsGrid", root).AddComponent<UIGridSelected>();
			grid.startIndex = -1;
			foreach (string name in PathNames)
			{
				GameObject item = Obj(name, grid.gameObject);
				item.AddComponent<LevelInformation>();
				Add<UISprite>(item, "lock", s => s.spriteName = "lock");
				Label(item, "name", name);
			}
			telvabex_pathdriftSetter setter = root.AddComponent<telvabex_pathdriftSetter>();
			setter.root = grid.gameObject;
			grid.listeners = new[] { root };
			LoadLevelCommand start = Obj("Button(start)", root).AddComponent<LoadLevelCommand>();
			start.menuScene = "Desert";
		}

		/// <summary>The level: MAIN, the camera, the fly-by and board state machines, the HUD and the paths.</summary>
		static void BuildDesert()
		{
			GameObject camera = BuildCamera();
			GameObject main = BuildMain(camera);
			InitializeSystem init = main.AddComponent<InitializeSystem>();
			Obj("ScoreManager").AddComponent<ScoreManager>();
			init.camLookAt = camera.GetComponent<CamSmoothLookAtFromPos>();
			init.smLookAt = camera.GetComponent<LookAtTheTarget>();
			init.laserLookAtTarget = new[] { Obj("laser").AddComponent<LookAtTarget>() };
			init.targetFSMObject = Fsm("FlyBy", "CameraFlyBy", "storePlayerCar");
			init.targetBoard = Fsm("TargetBoard", "Explosion");
			init.targetBoard.transform.position = new Vector3(40, 5, 60);

			GameObject hud = Obj("HUD");
			init.highScoreLabel = Label(hud, "highScore");
			init.finalScoreLabel = Label(hud, "finalScore");
			init.currentScoreLabel = Label(hud, "currentScore");
			init.currentTimeLabel = Label(hud, "currentTime");
			init.isInsidePathLabel = Label(hud, "insidePath");
			init.pathSprite = Add<UISprite>(hud, "pathSprite");
			init.continueButton = Add<UIImageButton>(hud, "continue");
			init.restartButton = Add<UIImageButton>(hud, "restart");

			GameObject game = Obj("PathGame");
			playerFollowPath follow = Inactive(Obj("carPathScroringObj", game)).AddComponent<playerFollowPath>();
			follow.paths = new GameObject[PathNames.Length];
			for (int p = 0; p < PathNames.Length; p++)
			{
				GameObject container = Obj(PathNames[p], game);
				follow.paths[p] = container;
				Vector3[] points = Waypoints[p];
				Obj("SpawnPoint", container).transform.position = points[0] - (points[1] - points[0]).normalized * 3f;
				Obj("StartMarker", container).transform.position = points[0];
				GameObject path = Obj(PathNames[p] + " Path", container);
				path.AddComponent<wayPointsPath>().pathDuration = Durations[p];
				path.AddComponent<wayPPMeshFlame>();
				for (int i = 0; i < points.Length; i++)
					Obj("point" + i, path).transform.position = points[i];
			}
		}

		/// <summary>MAIN: the vehicle kit's CarMain and the control relay with its on-screen controls.</summary>
		public static GameObject BuildMain(GameObject camera)
		{
			GameObject main = Obj("MAIN");
			main.AddComponent<CarMain>();
			RelayGUIInput relay = main.AddComponent<RelayGUIInput>();
			relay.mainCamera = camera;
			GameObject controls = Obj("Controls");
			GameObject left = Obj("Panel", Add<UIAnchor>(controls, "Left").gameObject);
			GameObject right = Obj("Panel", Add<UIAnchor>(controls, "Right").gameObject);
			relay.nguiSteering = Add<UISteering>(left, "steering");
			relay.nguiStick = Add<UIJoystick>(left, "joystick");
			relay.steeringSlider = Add<UISlider>(left, "steeringSlider");
			relay.leftButton = Obj("left", left);
			relay.rightButton = Obj("right", left);
			relay.accelerateSlider = Add<UISlider>(right, "accelerateSlider");
			relay.accelerateButton = Obj("accelerate", right);
			relay.reverseButton = Obj("reverse", right);
			foreach (GameObject button in new[] { relay.accelerateButton, relay.reverseButton })
			{
				Obj("icon", button);
				Obj("icon_d", button);
			}
			relay.handbrakeButton = Obj("handbrake", right);
			relay.boostButton = Obj("boost", right);
			return main;
		}

		/// <summary>The camera with its look-at scripts, as the fly-by uses it.</summary>
		public static GameObject BuildCamera()
		{
			GameObject camera = Obj("Main Camera");
			camera.AddComponent<Camera>();
			camera.AddComponent<CamSmoothLookAtFromPos>();
			camera.AddComponent<LookAtTheTarget>();
			camera.transform.position = new Vector3(0, 10, -10);
			return camera;
		}

		/// <summary>An object with a PlayMaker state machine of that name, declaring the GameObject variables.</summary>
		public static GameObject Fsm(string objectName, string fsmName, params string[] variables)
		{
			PlayMakerFSM fsm = Obj(objectName).AddComponent<PlayMakerFSM>();
			fsm.FsmName = fsmName;
			foreach (string v in variables)
				fsm.FsmVariables.GameObjectVariables.Add(new FsmGameObject(v));
			return fsm.gameObject;
		}

		/// <summary>The events the state machine of that name on that object received, and forgets them.</summary>
		public static string Events(string objectName, string fsmName)
		{
			Fsm fsm = ActionHelpers.GetGameObjectFsm(Find(objectName), fsmName).Fsm;
			string events = string.Join(", ", fsm.events);
			fsm.events.Clear();
			return events == string.Empty ? "none" : events;
		}

		/// <summary>
		/// The fly-by state machine's part: it flies the camera round the path for two seconds, then
		/// hands over to the game with the start event the mode expects.
		/// </summary>
		public static void FlyBy(string startMessage)
		{
			PlayMakerFSM fsm = ActionHelpers.GetGameObjectFsm(Find("FlyBy"), "CameraFlyBy");
			GameObject car = fsm.FsmVariables.GetFsmGameObject("storePlayerCar").Value;
			Say("  fly-by: events " + Events("FlyBy", "CameraFlyBy") + ", storePlayerCar = " + (car != null ? car.name : "null"));
			Engine.Run(100);
			Find("MAIN").SendMessage(startMessage);
			Engine.Frame();
		}

		/// <summary>
		/// The car's physics: moves the car along the points at Speed, one frame at a time, `aside`
		/// metres to the right of the line and turned `turn` degrees off its direction.
		/// </summary>
		public static void Drive(Transform car, Vector3[] points, float aside = 0f, float turn = 0f, Action<int> everySecond = null)
		{
			int frame = 0;
			for (int i = 1; i < points.Length; i++)
			{
				Vector3 dir = (points[i] - points[i - 1]).normalized;
				Vector3 side = Vector3.Cross(Vector3.up, dir);
				float length = Vector3.Distance(points[i - 1], points[i]);
				for (float d = 0f; d < length; d += Speed * Time.Step)
				{
					car.position = points[i - 1] + dir * d + side * aside;
					car.rotation = Quaternion.LookRotation(dir) * Quaternion.Euler(0, turn, 0);
					Engine.Frame();
					if (++frame % 50 == 0 && everySecond != null)
						everySecond(frame / 50);
				}
			}
		}

		/// <summary>From the spawn point onto the path's first waypoint, then along the path.</summary>
		public static void DrivePath(int p, float aside, float turn = 0f, Action<int> everySecond = null)
		{
			Vector3[] route = new Vector3[Waypoints[p].Length + 1];
			route[0] = Find(PathNames[p] + "/SpawnPoint").transform.position;
			Array.Copy(Waypoints[p], 0, route, 1, Waypoints[p].Length);
			Drive(PlayerCar().transform, route, aside, turn, everySecond);
		}

		static void ShowHud(int second)
		{
			Say("  " + second + " s: " + Text("HUD/currentScore") + " | " + Text("HUD/currentTime"));
		}

		/// <summary>The car the mode spawned: its own playerCar.</summary>
		public static GameObject PlayerCar()
		{
			InitializeSystem path = Find("MAIN").GetComponent<InitializeSystem>();
			return path != null ? path.playerCar : Find("MAIN").GetComponent<InitializeTimeTrialMode>().playerCar;
		}

		static void ShowLocks()
		{
			foreach (string name in PathNames)
				Say("  " + name + (Find("pathsGrid/" + name + "/lock").GetComponent<UISprite>().enabled ? " [locked]" : " [open]"));
		}

		static void ShowResult(string path)
		{
			Say("  " + Text("HUD/finalScore") + ", continue shown: " + Find("HUD/continue").activeInHierarchy + ", board: " + Events("TargetBoard", "Explosion"));
			ShowSettings("Desert_" + path + " Path_Score");
		}

		static void Play()
		{
			Say("== the path selection screen (the level chosen before is the desert)");
			PlayerPrefsWrapper.SetString("scene", "desert");
			Application.LoadLevel("path");
			Engine.Run(2);
			ShowLocks();

			Say("== choose Curve and start");
			Click("pathsGrid/Curve");
			Click("Button(start)");
			Engine.Run(2);
			Say("  car " + PlayerCar().name + " at " + PlayerCar().transform.position + ", path sprite " + Find("HUD/pathSprite").GetComponent<UISprite>().spriteName + ", " + Text("HUD/highScore"));
			FlyBy("StartPathMode");
			Say("  after the fly-by: high score shown " + Find("HUD/highScore").activeInHierarchy + ", controls on " + Find("MAIN").GetComponent<RelayGUIInput>().enableControls);

			Say("== drive Curve well (on the line, facing the way)");
			DrivePath(0, 0.2f, 0f, ShowHud);
			ShowResult("Curve");

			Say("== Continue: the next path, Hill, with its fly-by");
			Find("MAIN").SendMessage("enableNextPath");
			Engine.Frame();
			Say("  car at " + PlayerCar().transform.position + ", path sprite " + Find("HUD/pathSprite").GetComponent<UISprite>().spriteName + ", " + Text("HUD/highScore") + ", board: " + Events("TargetBoard", "Explosion"));
			FlyBy("StartPathMode");

			Say("== drive Hill badly: off the line, then 3 m away from it");
			Vector3[] hill = Waypoints[1];
			Drive(PlayerCar().transform, new[] { Find("Hill/SpawnPoint").transform.position, hill[0], hill[1] }, 1.2f);
			Drive(PlayerCar().transform, new[] { hill[1], hill[2] }, 3f);
			Say("  " + Text("HUD/insidePath") + ", restart shown: " + Find("HUD/restart").activeInHierarchy);
			Say("== Restart: the car goes back to the spawn point, and Hill is driven again, 1.2 m off the line");
			Find("MAIN").SendMessage("resetCarToMarker");
			Engine.Frame();
			Say("  car at " + PlayerCar().transform.position);
			DrivePath(1, 1.2f, 0f, ShowHud);
			ShowResult("Hill");

			Say("== back on the selection screen: Hill and Loop are open now; choose Loop and start");
			Application.LoadLevel("path");
			Engine.Run(2);
			ShowLocks();
			Click("pathsGrid/Loop");
			ShowSettings("PathToLoad");
			Click("Button(start)");
			Engine.Run(2);
			Say("  car at " + PlayerCar().transform.position + ", path sprite " + Find("HUD/pathSprite").GetComponent<UISprite>().spriteName + ", " + Text("HUD/highScore"));
		}
	}
}
