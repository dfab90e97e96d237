/*
 * Builds a circular race scene and its results screen, then drives them from outside the engine.
 * Build lays out the grid (Grid0), the three racing lines (Lines), four trigger checkpoints, the
 * managers, the commentary events and the RacingSystem with its HUD. BuildResults wires the
 * labels, rows, crowd and fireworks that Results later reads back. A play-through saves the race
 * choices and loads the scene (Start), waits for the countdown (Countdown0), and reads each car's
 * starting angle from its position (Drivers). It then steps the cars frame by frame (DriveFrame,
 * Driver.Move, Place), and each move that crosses a quarter lap sends that checkpoint's
 * OnTriggerEnter (Touch). Start and Countdown0 share loadedAt, so Start must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The race against AI cars ("race") and its results screen ("RaceResult", loaded over the race by
	/// the HUD's command). The track is a circle: three racing lines (50 m round, 46 m on the left, 54 m
	/// on the right) and four checkpoints a quarter lap apart. The Example plays the physics: it drives
	/// each car round its line frame by frame and sends the checkpoint triggers and a crash.
	/// </summary>
	public static class RaceScene
	{
		/// <summary>The radius of RacingLine, RacingLine2 (left) and RacingLine3 (right).</summary>
		public static readonly float[] Lanes = { 50f, 46f, 54f };
		/// <summary>The grid: the player's spot, then the rivals' (their line, and the quick race's driver and car).</summary>
		static readonly OtherCarSpawner.LineType[] Grid = { OtherCarSpawner.LineType.Center, OtherCarSpawner.LineType.Left, OtherCarSpawner.LineType.Right, OtherCarSpawner.LineType.Center };
		/// <summary>
		/// Index 0 belongs to the player's grid spot, so its name is empty; entries 1 to 3 give the
		/// rivals on spots 1 to 3.
		/// </summary>
		static readonly string[] Names = { "", "Hamad", "Majid", "Sultan" };
		static readonly string[] Models = { "", "HummerAI", "LandCruiserAI", "HummerAI" };
		/// <summary>
		/// Grid0(Places) indexes Grid, Names and Models, so this count must not exceed their length
		/// of 4. It also sizes the results rows.
		/// </summary>
		public const int Places = 4;

		/// <summary>The countdown on the HUD (art and animation in the game): the race sends it Count(3..0) and ShowFinalLap.</summary>
		public class Countdown : MonoBehaviour
		{
			/// <summary>
			/// Count(3) shows "3"; Count(0), or anything not above zero, shows "GO!". Countdown0
			/// collects these texts from the label.
			/// </summary>
			void Count(int n)
			{
				GetComponent<UILabel>().text = n > 0 ? n.ToString() : "GO!";
			}

			void ShowFinalLap(float seconds)
			{
				GetComponent<UILabel>().text = "FINAL LAP";
			}
		}

		public static void Register()
		{
			// The AI prefabs are built with ai set to true, so they also carry SetupAICar; their
			// names match the Models entries the spawners use.
			Engine.RegisterResource("LandCruiserAI", Prefabs.Car("LandCruiserAI", true));
			Engine.RegisterResource("HummerAI", Prefabs.Car("HummerAI", true));
			Engine.RegisterResource("sparksParticles", Engine.Prefab("sparksParticles", null));
			Scenes.Add("race", "race against AI cars: countdown, checkpoints, laps, places, HUD, results; elimination, practice, a career event", Build, Play);
			// This scene is registered with only a build step. The HUD's LoadMenuCommand loads it
			// by this name, and DriveToResults waits for its "RaceResult" root object.
			Scenes.Add("RaceResult", null, BuildResults, null);
		}

		/// <summary>The racing lines round the circle, each of 36 nodes, starting at the top.</summary>
		public static void Lines()
		{
			// The order must match Lanes: RacingLine gets radius 50, RacingLine2 gets 46 and
			// RacingLine3 gets 54.
			string[] names = { "RacingLine", "RacingLine2", "RacingLine3" };
			for (int l = 0; l < names.Length; l++)
			{
				GameObject line = Obj(names[l]);
				line.AddComponent<RacingLine>();
				// The 36 nodes are 10 degrees apart, so they close the circle. node0 is at (0, 0,
				// r), the top, and node9 is at (r, 0, 0).
				for (int i = 0; i < 36; i++)
					Add<RacingLineNode>(line, "node" + i).transform.position = At(i * 10f, Lanes[l]);
			}
		}

		public static Vector3 At(float degrees, float radius)
		{
			// Angles run from +z toward +x. At(90, 50) gives (50, 0, 0) and At(180, 50) gives (0,
			// 0, -50); Drivers inverts this with Atan2(x, z).
			float a = degrees * Mathf.Deg2Rad;
			return new Vector3(radius * Mathf.Sin(a), 0f, radius * Mathf.Cos(a));
		}

		/// <summary>MAIN, the "cars" parent, the grid of spawn points with the player's car spawner.</summary>
		public static SelectedCar2 Grid0(int spots)
		{
			GameObject main = PathScene.BuildMain(PathScene.BuildCamera());
			// Relayed input is switched off; the cars move only when Driver.Move places them.
			main.GetComponent<RelayGUIInput>().enableControls = false;
			Obj("cars");
			GameObject points = Obj("spawnPoints");
			for (int i = 0; i < spots; i++)
			{
				OtherCarSpawner spawner = Add<OtherCarSpawner>(points, i.ToString());
				spawner.spawnAtLine = Grid[i];
				spawner.opponent.name = Names[i];
				spawner.opponent.model = Models[i];
				// Each spot sits 1.5 degrees further behind the start line: spot 0 at -1.5, spot 3
				// at -6. The lane follows the line's integer value: 1 uses the 50 m lane, 0 the 46
				// m lane, any other value the 54 m lane.
				spawner.transform.position = At(-1.5f * (i + 1), Lanes[(int)Grid[i] == 1 ? 0 : (int)Grid[i] == 0 ? 1 : 2]);
				// At 0 degrees the direction of travel that Place computes is +x, so the cars
				// start facing along the track.
				spawner.transform.rotation = Quaternion.LookRotation(Vector3.right);
			}
			Obj("CheckpointMode").AddComponent<CheckpointMode>();
			return Obj("playerCar").AddComponent<SelectedCar2>();
		}

		static void Build()
		{
			Grid0(Places);
			Lines();
			for (int i = 0; i < 4; i++)
			{
				CheckPoint cp = Add<CheckPoint>(Obj("checkpoints"), "CheckPoint " + (i + 1));
				// The checkpoints are a quarter lap apart: 0, 0.25, 0.5 and 0.75, at 0, 90, 180
				// and 270 degrees on the 50 m lane. Their names "CheckPoint 1" to "CheckPoint 4"
				// are what Driver.Move looks up.
				cp.trackPercentage = i * 0.25f;
				cp.transform.position = At(i * 90f, Lanes[0]);
				// Because this is a trigger, the checkpoint is reached through OnTriggerEnter,
				// which Touch sends.
				cp.gameObject.AddComponent<Collider>().isTrigger = true;
				// Lit reports a checkpoint as lit when the enabled state of this arrow's renderer
				// is on.
				Add<MeshRenderer>(cp.gameObject, "arrow");
			}

			GameObject manager = Obj("manager");
			manager.AddComponent<Manager>();
			manager.AddComponent<ProfileManager>();
			Obj("messages").AddComponent<GuiManager>();

			GameObject commentary = Obj("CommentaryManager");
			commentary.AddComponent<AudioSource>();
			CommentaryManager talk = commentary.AddComponent<CommentaryManager>();
			talk.events = ScriptableObject.CreateInstance<AudioEventsData>();
			talk.events.items = new List<AudioEvent>();
			// Each event's key and file name under "commentary\\" come from AudioEvent.GetString
			// for its type.
			foreach (AudioEvent.AudioEventType type in new[] { AudioEvent.AudioEventType.Distance25, AudioEvent.AudioEventType.Distance50, AudioEvent.AudioEventType.Distance75, AudioEvent.AudioEventType.Lap, AudioEvent.AudioEventType.Timer, AudioEvent.AudioEventType.AfterCrossing })
				talk.events.items.Add(new AudioEvent { key = AudioEvent.GetString(type), filename = "commentary\\" + AudioEvent.GetString(type), type = type });

			GameObject gameObject = Obj("racingSystem");
			RacingSystem system = gameObject.AddComponent<RacingSystem>();
			// The elimination run in Play prints the eliminated label each time it changes, which
			// follows this 5 s interval.
			system.eliminationTime = 5f;
			system.eliminationLabel = DynamicLabel(gameObject, "eliminated");
			system.timeLeftLabel = DynamicLabel(gameObject, "timeLeft");
			system.disableAtFinish = new GameObject[0];
			system.exitLevelName = "menu";
			GameObject hud = Obj("racingHUD", gameObject);
			RacingHUD racingHud = hud.AddComponent<RacingHUD>();
			// This command names the results scene, so finishing the race brings up "RaceResult"
			// over the race.
			hud.AddComponent<LoadMenuCommand>().menuScene = "RaceResult";
			racingHud.racingSystem = system;
			racingHud.shakingObjects = new GameObject[0];
			racingHud.speedoMaxAngle = 270;
			racingHud.speedoMaxSpeed = 200;
			GameObject ui = Obj("UI Root (3D)", hud);
			racingHud.speedoNeedle = Obj("needle", ui);
			racingHud.speedLabel = DynamicLabel(ui, "speed");
			racingHud.lapCounter = DynamicLabel(ui, "lap");
			racingHud.order = DynamicLabel(ui, "position");
			racingHud.time = DynamicLabel(ui, "time");
			// The countdown label gets the Countdown component, so the Count and ShowFinalLap
			// messages change its text; Countdown0 reads that text back.
			system.forwardCountingTo = new[] { Label(ui, "countdown").gameObject };
			system.forwardCountingTo[0].AddComponent<Countdown>();

			SpeedoMeter speedo = Add<SpeedoMeter>(Obj("gauges"), "speedometer");
			speedo.axis = SpeedoMeter.Axis.Z;
			speedo.maxAngle = 270;
			speedo.maxSpeed = 200;
			// The "gauges" object made for the speedometer is found again here, so both pointers
			// share one parent.
			RpmPointer rpm = Add<RpmPointer>(Find("gauges"), "rpm");
			rpm.rotationAxis = ConstraintAxis.AxisZ;
			rpm.maxAngle = 240f;
			Add<MiniMap>(Obj("miniMap"), "Camera");
		}

		/// <summary>The results screen: the player's place, the leaderboard rows, the crowd and the fireworks.</summary>
		static void BuildResults()
		{
			GameObject root = Obj("RaceResult");
			root.AddComponent<AudioSource>();
			RaceResults results = root.AddComponent<RaceResults>();
			Obj("fbtwButton", root);
			results.multiplerValue = 1;
			results.labelPosition = DynamicLabel(root, "place");
			results.labelPositionTextA = DynamicLabel(root, "placeSuffix");
			results.textureXP = Texture(root, "xp", "XPIcon");
			results.labelFineWrongWay = DynamicLabel(root, "wrongWay");
			results.labelFineOutOfTrack = DynamicLabel(root, "outOfTrack");
			results.labelFineCrash = DynamicLabel(root, "crashes");
			results.labelBlackPoints = DynamicLabel(root, "blackPoints");
			results.textureBlackPoints = Texture(root, "blackPointsIcon", "BlackPointsIcon");
			results.nolicenseImage = Texture(root, "licence", "LicenseIcon");
			Texture(root, "licenceIcon", "LicenseIcon").gameObject.AddComponent<LicenseIconCheck>();
			// There is one array slot per grid place, filled row by row below. Results prints a
			// row only while its pos label is active.
			results.labelLeaderboardPos = new UILabelDynamic[Places];
			results.labelLeaderboardDriver = new UILabelDynamic[Places];
			results.labelLeaderboardStars = new UILabelDynamic[Places];
			results.labelLeaderboardMoney = new UILabelDynamic[Places];
			results.licenseImages = new UITextureDynamic[Places];
			results.multiImages = new GameObject[Places];
			for (int i = 0; i < Places; i++)
			{
				GameObject row = Obj("row" + i, root);
				results.labelLeaderboardPos[i] = DynamicLabel(row, "pos");
				results.labelLeaderboardDriver[i] = DynamicLabel(row, "driver");
				results.labelLeaderboardMoney[i] = DynamicLabel(row, "money");
				results.labelLeaderboardStars[i] = DynamicLabel(row, "stars");
				results.licenseImages[i] = Texture(row, "licence", "LicenseIcon");
				results.multiImages[i] = Obj("multiplier", row);
			}
			results.quickracePanel = Obj("quickracePanel", root).transform;
			results.careerPanel = Obj("careerPanel", root).transform;
			results.serverPanel = Obj("serverPanel", root).transform;
			results.clientPanel = Obj("clientPanel", root).transform;
			results.championButton = Obj("championButton", root);

			// The stands: the crowd's reactions by level, and the fireworks with their sounds.
			reactionManager crowd = Obj("crowd", root).AddComponent<reactionManager>();
			// The crowd has three levels, at thresholds 0, 40 and 80. Play later sets the control
			// value to 100 - place*40: 100 for first place, 60 for second, 20 for third and -20
			// for fourth.
			crowd.rectionObjects = new reactionManager.goLevel[3];
			string[] cheers = { "sitting", "clapping", "standing" };
			for (int i = 0; i < cheers.Length; i++)
				crowd.rectionObjects[i] = new reactionManager.goLevel { level = i * 40, objects = new[] { Add<AnimatedTextureUV>(crowd.gameObject, cheers[i]).gameObject } };
			soundFirworksControl show = Obj("fireworks", root).AddComponent<soundFirworksControl>();
			// The fireworks get no level objects. Play sets their control value to 1 only for
			// first place, otherwise 0.
			show.rectionObjects = new soundFirworksControl.goLevel[0];
			show.fireworks = new[] { Add<AnimatedTextureUV>(show.gameObject, "rocket") };
			show.sounds = new[] { Add<AudioSource>(show.gameObject, "bang").gameObject };
			show.lowScoreObject = new[] { Add<AnimatedTextureUV>(show.gameObject, "sigh").gameObject };
			show.hiScoreObject = new[] { Add<AnimatedTextureUV>(show.gameObject, "banner").gameObject };
		}

		/// <summary>
		/// This creates a dynamic texture child and sets its File name; Results prints File back
		/// for the licence images.
		/// </summary>
		static UITextureDynamic Texture(GameObject parent, string name, string file)
		{
			UITextureDynamic texture = Add<UITextureDynamic>(parent, name);
			texture.File = file;
			return texture;
		}

		// ---------------- the host's part: driving ----------------

		/// <summary>
		/// The physics' part for one car: where it is on its line (degrees round the circle from the
		/// start line) and how fast it goes; crossing a checkpoint sends its trigger.
		/// </summary>
		public class Driver
		{
			public GameObject car;
			/// <summary>
			/// This can go below 0 (the grid starts at -1.5 to -6) and above 360 after the first
			/// lap; it is never wrapped.
			/// </summary>
			public float degrees;
			public float lane;
			/// <summary>
			/// The step is in degrees per frame, added on each DriveFrame while the car is still
			/// racing.
			/// </summary>
			public float step;

			public void Move(float by)
			{
				float before = degrees;
				degrees += by;
				Place(car, degrees, lane, by);
				// crossed counts whole quarter laps. From -0.3 to 0.3 it goes from -1 to 0, which
				// touches CheckPoint 1; at 450 degrees it is 5, which gives CheckPoint 2. The
				// double modulo maps -1 to CheckPoint 4.
				int crossed = Mathf.FloorToInt(degrees / 90f);
				// A single move fires at most one trigger, so a step over 90 degrees would skip
				// checkpoints; the steps used in Play are under 1 degree.
				if (crossed > Mathf.FloorToInt(before / 90f))
					Touch(Find("CheckPoint " + ((crossed % 4 + 4) % 4 + 1)), car);
			}
		}

		/// <summary>Puts the car on the circle, facing along it, with the speed of `degreesPerFrame` and the engine's RPM for it.</summary>
		public static void Place(GameObject car, float degrees, float radius, float degreesPerFrame)
		{
			float a = degrees * Mathf.Deg2Rad;
			// This is the tangent of At's circle, (cos a, 0, -sin a): at 0 degrees it is +x, at 90
			// degrees it is -z.
			Vector3 forward = new Vector3(Mathf.Cos(a), 0f, -Mathf.Sin(a));
			car.transform.position = At(degrees, radius);
			car.transform.rotation = Quaternion.LookRotation(forward);
			// The arc length per frame, radius times the step in radians, is divided by the frame
			// step. With radius 50 and 0.6 degrees a frame, that is about 0.524 m per frame.
			float speed = radius * degreesPerFrame * Mathf.Deg2Rad / Time.Step;
			car.rigidbody.velocity = forward * speed;
			// The engine's RPM rises linearly from 800 by 150 per unit of speed; the rev counter
			// and the engine sound read it.
			car.GetComponent<CarSound>().engineRPM = 800f + speed * 150f;
		}

		/// <summary>What the physics engine sends when the car's body enters a trigger.</summary>
		public static void Touch(GameObject trigger, GameObject car)
		{
			// The collider is searched for on the car and its children, which finds the body
			// collider the car prefab adds.
			trigger.SendMessage("OnTriggerEnter", car.GetComponentInChildren<Collider>());
		}

		public static RacingSystem System()
		{
			return Find("racingSystem").GetComponent<RacingSystem>();
		}

		/// <summary>The cars of the race with their drivers: the player first (at `player` degrees a frame), then the rivals.</summary>
		public static List<Driver> Drivers(float player, params float[] rivals)
		{
			RacingSystem system = System();
			List<Driver> list = new List<Driver>();
			// The player always drives the 50 m centre lane, whatever lane its spawn point used.
			list.Add(new Driver { car = system.carObject, lane = Lanes[0], step = player });
			for (int i = 0; i < system.aiCars.Count; i++)
			{
				GameObject car = system.aiCars[i];
				// The AI's current racing line indexes Lanes, so it must be 0, 1 or 2.
				int line = car.GetComponent<AI4EdyVehiclePhysics>().proRacingAI.currentRacingLine;
				// Rival speeds cycle over the given list: with three AI cars and speeds (0.6,
				// 0.55), the third gets 0.6 again. The list must not be empty while there are AI
				// cars.
				list.Add(new Driver { car = car, lane = Lanes[line], step = rivals[i % rivals.Length] });
			}
			foreach (Driver d in list)
			{
				Vector3 p = d.car.transform.position;
				// This recovers the starting angle in (-180, 180], so a grid spot at -1.5 degrees
				// starts at -1.5 and first crosses CheckPoint 1.
				d.degrees = Mathf.Atan2(p.x, p.z) * Mathf.Rad2Deg;
			}
			return list;
		}

		/// <summary>One frame of driving: each car still racing moves on by its step.</summary>
		public static void DriveFrame(List<Driver> drivers)
		{
			foreach (Driver d in drivers)
				if ((d.car.GetComponent<CheckPointChecker>().enabled && System().aiCars.Contains(d.car)) || (d.car == System().carObject && !System().raceFinished))
					d.Move(d.step);
			Engine.Frame();
		}

		public static string Hud()
		{
			string ui = "racingSystem/racingHUD/UI Root (3D)/";
			return "position " + Text(ui + "position") + ", lap " + Text(ui + "lap") + ", time " + Text(ui + "time") + ", speed " + Text(ui + "speed") + " km/h";
		}

		/// <summary>The countdown until "go", each step as the HUD shows it.</summary>
		static float loadedAt;

		static void Countdown0()
		{
			string shown = null;
			List<string> steps = new List<string>();
			Engine.RunUntil(() =>
			{
				// Each new, non-empty text is recorded once, for example "3, 2, 1, GO!". Waiting
				// stops when raceStarted is set or after 400 frames.
				string now = Text("racingSystem/racingHUD/UI Root (3D)/countdown");
				if (now != shown && now != string.Empty)
					steps.Add(shown = now);
				return System().raceStarted;
			}, 400);
			Say("  countdown: " + string.Join(", ", steps) + " (the race starts " + (Time.time - loadedAt).ToString("0.0") + " s after the scene)");
		}

		public static string Lit()
		{
			List<string> lit = new List<string>();
			foreach (CheckPoint cp in UnityEngine.Object.FindObjectsOfType<CheckPoint>())
				if (cp.GetComponentInChildren<MeshRenderer>().enabled)
					lit.Add(cp.name);
			return string.Join(", ", lit);
		}

		/// <summary>Drives until the results screen is up, printing the HUD every `every` frames.</summary>
		public static void DriveToResults(List<Driver> drivers, int every)
		{
			// The loop stops when the results root appears, or after 20000 frames. Counting from 1
			// makes the first HUD line print at frame `every`.
			for (int frame = 1; GameObject.Find("RaceResult") == null && frame < 20000; frame++)
			{
				DriveFrame(drivers);
				// The HUD is printed only while the race is still running.
				if (frame % every == 0 && !System().raceFinished)
					Say("  " + Hud());
			}
			// The player's licence is checked 1.5 s after the rows are shown.
			Engine.Run(80);
		}

		/// <summary>The active children of the object.</summary>
		public static string Active(string path)
		{
			List<string> names = new List<string>();
			foreach (Transform child in Find(path).transform)
				if (child.gameObject.activeInHierarchy)
					names.Add(child.name);
			// An object with no active children reads "none" instead of an empty string.
			return names.Count == 0 ? "none" : string.Join(", ", names);
		}

		public static void Results()
		{
			Say("  results: place " + Text("RaceResult/place") + Text("RaceResult/placeSuffix") + ", licence " + Find("RaceResult/licence").GetComponent<UITextureDynamic>().File + " (icon " + Find("RaceResult/licenceIcon").GetComponent<UITextureDynamic>().File + ")");
			for (int i = 0; i < Places; i++)
				if (Find("RaceResult/row" + i + "/pos").activeInHierarchy)
					Say("    " + Text("RaceResult/row" + i + "/pos") + ". " + Text("RaceResult/row" + i + "/driver") + "  money " + Text("RaceResult/row" + i + "/money") + "  stars " + Text("RaceResult/row" + i + "/stars"));
			ShowSettings("Money", "Star", "TotalXP", "XP", "WinCount", "LostCount", "FinalRaceScore", "RacePosition", "RaceTime");
		}

		/// <summary>The choices the pre-race screens save (see the select scene) and a fresh load of the race.</summary>
		public static void Start(string gameType, int laps, int rivals, string gameMode = "quickrace")
		{
			// These choices are written before LoadLevel, so the race scene finds them when it
			// starts.
			PlayerPrefsWrapper.SetString("selected_gameMode", gameMode);
			PlayerPrefsWrapper.SetString("playerName", "Nadia");
			PlayerPrefsWrapper.SetString("selected_gameType", gameType);
			PlayerPrefsWrapper.SetInt("LapNumber", laps);
			PlayerPrefsWrapper.SetInt("gameAIPlayers", rivals);
			PlayerPrefsWrapper.SetInt("quickMoney", 600);
			PlayerPrefsWrapper.SetInt("quickXP", 250);
			PlayerPrefsWrapper.SetInt("quickStar", 9);
			// Countdown0 measures the time to the start from this moment.
			loadedAt = Time.time;
			Application.LoadLevel("race");
			// The three frames let the spawners put the cars under "cars" before they are listed.
			Engine.Run(3);
			List<string> cars = new List<string>();
			foreach (Transform car in Find("cars").transform)
				cars.Add(car.name + " (" + CheckPointChecker.CheckPlayerName(car.gameObject, car.gameObject == System().carObject) + ")");
			Say("  on the grid: " + string.Join(", ", cars) + "; mode " + System().mode + ", " + System().LapNumber + " lap(s)");
		}

		static void Play()
		{
			Say("== quick race: 2 laps against 3 AI cars");
			Start("lap", 2, 3);
			Countdown0();
			RacingSystem system = System();
			// The player moves 0.6 degrees a frame. After 60 frames it has gone from -1.5 to 34.5
			// degrees, past CheckPoint 1 at 0.
			List<Driver> drivers = Drivers(0.6f, 0.62f, 0.55f, 0.5f);
			for (int i = 0; i < 60; i++)
				DriveFrame(drivers);
			Say("  " + Hud() + "; next checkpoint lit: " + Lit());
			Say("  the player's car cuts across into CheckPoint 3 first: it does not count");
			// CheckPoint 3 is touched out of order; comparing Lit before and after shows whether
			// this trigger changed anything.
			Touch(Find("CheckPoint 3"), system.carObject);
			Engine.Frame();
			Say("  next checkpoint lit: " + Lit());
			Say("  speedometer needle at " + Find("gauges/speedometer").transform.localEulerAngles.z.ToString("0") + " degrees, rev counter at " + Find("gauges/rpm").transform.localEulerAngles.z.ToString("0") + " (" + system.carObject.GetComponent<CarSound>().engineRPM.ToString("0") + " rpm)");
			Say("  a wall hit at 8 m/s: sparks fly");
			// relativeVelocity is 8 m/s straight back against the car's heading, with the contact
			// at the car's own position.
			Collision hit = new Collision { gameObject = Obj("wall"), relativeVelocity = system.carObject.transform.forward * -8f };
			hit.contacts = new[] { new ContactPoint { point = system.carObject.transform.position, normal = system.carObject.transform.forward } };
			system.carObject.SendMessage("OnCollisionEnter", hit);
			Say("  crashes " + system.carObject.GetComponent<CheckPointChecker>().crashCount + ", spark shown: " + (GameObject.Find("spark") != null));
			DriveToResults(drivers, 300);
			Results();
			Say("== the crowd and the fireworks follow the score (the results screen's animation sets their level)");
			// finalOrder counts from 0, so it is printed plus one.
			int place = system.finalOrder;
			Find("RaceResult/crowd").GetComponent<reactionManager>().controlValue = 100 - place * 40;
			Find("RaceResult/fireworks").GetComponent<soundFirworksControl>().controlValue = place == 0 ? 1 : 0;
			Engine.Frame();
			Say("  place " + (place + 1) + ": crowd " + Active("RaceResult/crowd") + "; fireworks " + Active("RaceResult/fireworks") + ", bangs " + (Find("RaceResult/fireworks/bang").GetComponent<AudioSource>().enabled ? "on" : "off"));

			Say("== elimination: every 5 s the last car goes out");
			Start("elimination", 3, 3);
			Countdown0();
			// These speeds are much slower than in the quick race, so the eliminations are watched
			// over a long race capped at 5000 frames.
			drivers = Drivers(0.1f, 0.12f, 0.09f, 0.08f);
			string last = string.Empty;
			for (int frame = 0; GameObject.Find("RaceResult") == null && frame < 5000; frame++)
			{
				DriveFrame(drivers);
				string now = Text("racingSystem/eliminated");
				if (now != last)
					Say("  at " + Text("racingSystem/racingHUD/UI Root (3D)/time") + ": " + (last = now) + " (" + Text("racingSystem/timeLeft") + ")");
			}
			Engine.Run(80);
			Results();

			Say("== practice: no rivals and no prize (the XP is achievement A52, three podiums in a row)");
			Start("practice", 1, 3);
			Countdown0();
			// Only the player's speed is given, so this run needs no AI cars on the grid.
			DriveToResults(Drivers(0.6f), 400);
			Results();

			Say("== career: Event 0 from eventsList (as the career menu saves it: the event, its type and laps)");
			PlayerPrefsWrapper.SetString("EventID", "Event 0");
			// The first entry of the eventsList resource supplies the event's game type and laps;
			// no AI rivals are requested.
			GameInfo career = ((GameInfoData)Resources.Load("eventsList", typeof(GameInfoData))).gameList[0];
			Start(career.gameType, career.laps, 0, "career");
			Countdown0();
			// The two rival speeds cycle over whatever AI cars the event itself places.
			DriveToResults(Drivers(0.7f, 0.6f, 0.55f), 600);
			Results();
			ShowSettings("Event 0_Status", "Event 0_Rating", "Brave_Points", "Rashid_Event 0_Rating", "Rashid_Points", "Saeed_Points");
		}
	}
}
