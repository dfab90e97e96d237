/*
 * Sets up and plays a time-trial level for the Example harness. Build makes the camera and the
 * main object, and wires InitializeTimeTrialMode to the spawn and cone areas, two cone prefabs,
 * the HUD and game-over labels, and a speed-bump trigger. Play saves the mode's preferences, loads
 * the level and starts the fly-by. It then steps frames and sends trigger messages through Touch,
 * printing the HUD after each step. The next cone is looked up again on MAIN each time it is
 * needed, never held across steps.
 */
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The single-player time trial (cone hunt): a countdown that each cone picked up extends, and a
	/// speed bump. The Example plays the fly-by's state machine and the physics' trigger messages.
	/// </summary>
	public static class TimeTrialScene
	{
		public static void Register()
		{
			// The scene name is the same one Play passes to Application.LoadLevel.
			Scenes.Add("timetrial", "time trial: countdown, cones add time and count, time up saves the best count; a speed bump", Build, Play);
		}

		static void Build()
		{
			GameObject camera = PathScene.BuildCamera();
			GameObject main = PathScene.BuildMain(camera);
			// Nothing in this mode turns the controls on: the scene has them on from the start.
			main.GetComponent<RelayGUIInput>().enableControls = true;
			InitializeTimeTrialMode init = main.AddComponent<InitializeTimeTrialMode>();
			Obj("ScoreManager").AddComponent<ScoreManager>();
			init.camLookAt = camera.GetComponent<CamSmoothLookAtFromPos>();
			init.smLookAt = camera.GetComponent<LookAtTheTarget>();
			// This is an empty array, not null, so there are no laser look-at targets.
			init.laserLookAtTarget = new LookAtTarget[0];
			init.targetFSMObject = PathScene.Fsm("FlyBy", "CameraFlyBy", "storePlayerCar");
			init.spawnPosition = Obj("SpawnPoint").transform;
			init.coneSpawnPoint = Obj("ConeArea").transform;
			init.coneSpawnPoint.position = new Vector3(0, 0, 60);
			init.coneSpawnRadius = 40f;
			// Keep ConeEasy first: Play's Expert case expects the first entry to be used when a
			// difficulty has no cone of its own.
			init.conePrefab = new[] { Cone("ConeEasy", 5f), Cone("ConeHard", 2f) };

			GameObject hud = Obj("HUD");
			init.highScoreLabel = Label(hud, "highScore");
			init.timeLeftLabel = Label(hud, "timeLeft");
			init.countLabel = Label(hud, "count");
			GameObject window = Obj("GameOver");
			init.gameOverWindow = window;
			init.gameOverLabel = Label(window, "title");
			init.gameOverCountLabel = Label(window, "count");
			init.totalTimeLabel = Label(window, "totalTime");
			init.difficultyLabel = Label(window, "difficulty");
			init.continueButton = Add<UIImageButton>(window, "continue");

			GameObject bump = Obj("SpeedBump");
			bump.transform.position = new Vector3(0, 0, 20);
			// The bump must be a trigger so that cars pass through it and get only the enter and
			// exit messages.
			bump.AddComponent<Collider>().isTrigger = true;
			bump.AddComponent<SpeedBreaker>();
		}

		/// <summary>A cone prefab: a trigger the car drives through, worth `value` seconds.</summary>
		static GameObject Cone(string name, float value)
		{
			return Engine.Prefab(name, go =>
			{
				go.AddComponent<Collider>().isTrigger = true;
				go.AddComponent<pickableObject>().coneValue = value;
			});
		}

		/// <summary>What the physics engine sends when the car's body enters or leaves a trigger.</summary>
		public static void Touch(GameObject trigger, GameObject car, bool enter = true)
		{
			// The collider comes from the object's children, as the physics engine would report
			// it. The frame after the message lets the receiver react before anything is read.
			trigger.SendMessage(enter ? "OnTriggerEnter" : "OnTriggerExit", car.GetComponentInChildren<Collider>());
			Engine.Frame();
		}

		static string Cone()
		{
			GameObject cone = Find("MAIN").GetComponent<InitializeTimeTrialMode>().nextCone;
			// A Unity object converts to false when it is null or destroyed, so a missing cone
			// prints "none".
			return cone ? cone.name + " at " + cone.transform.position : "none";
		}

		static void Hud()
		{
			Say("  " + Text("HUD/timeLeft") + " | " + Text("HUD/count") + " | next cone: " + Cone());
		}

		static void Play()
		{
			Say("== cone hunt, difficulty Hard (as the time screen saves it), keyboard controls");
			// These keys are set before LoadLevel, so they are in place when the level starts.
			PlayerPrefsWrapper.SetString("ControlType", "Keyboard");
			PlayerPrefsWrapper.SetString("gameType", "time");
			PlayerPrefsWrapper.SetString("TimeTrialDifficult", "Hard");
			Application.LoadLevel("timetrial");
			Engine.Run(2);
			Say("  " + Text("HUD/highScore") + ", car at " + PathScene.PlayerCar().transform.position);
			PathScene.FlyBy("StartTimetrialMode");
			Hud();
			// The log calls 150 frames three seconds, which is 50 frames per second.
			Engine.Run(150);
			Say("  three seconds later:");
			Hud();

			Say("== a barrel (no car) rolls into the cone: nothing happens");
			GameObject barrel = Obj("barrel");
			barrel.AddComponent<Rigidbody>();
			barrel.AddComponent<Collider>();
			// The barrel has a Rigidbody and a Collider but nothing that makes it a car. It checks
			// that the cone ignores bodies that are not the car.
			Touch(Find("MAIN").GetComponent<InitializeTimeTrialMode>().nextCone, barrel);
			Hud();

			GameObject car = PathScene.PlayerCar();
			for (int i = 1; i <= 3; i++)
			{
				Say("== the car drives through cone " + i);
				GameObject cone = Find("MAIN").GetComponent<InitializeTimeTrialMode>().nextCone;
				car.transform.position = cone.transform.position;
				Touch(cone, car);
				Hud();
				Engine.Run(100);
			}

			Say("== the speed bump, with the throttle held");
			// The throttle is held so the readings before, on and past the bump show what
			// SpeedBreaker changes. The next frame lets the new axis value reach CarControl.
			Input.SetAxis("Vertical", 1f);
			Engine.Frame();
			CarControl control = car.GetComponent<CarControl>();
			Say("  before: throttle " + control.motorInput + ", brake " + control.brakeInput);
			// The barrel goes over the bump first, as a control case.
			Touch(Find("SpeedBump"), barrel);
			Engine.Run(5);
			Say("  the barrel on the bump: throttle " + control.motorInput + ", brake " + control.brakeInput);
			Touch(Find("SpeedBump"), car);
			Engine.Run(5);
			Say("  on the bump: throttle " + control.motorInput + ", brake " + control.brakeInput);
			// With enter set to false, Touch sends OnTriggerExit.
			Touch(Find("SpeedBump"), car, false);
			Engine.Run(5);
			Say("  past it: throttle " + control.motorInput + ", brake " + control.brakeInput);
			Input.SetAxis("Vertical", 0f);

			Say("== no more cones: the clock runs out");
			// The wait is capped at 10000 frames, so the run stops even if the game never ends.
			Engine.RunUntil(() => Find("MAIN").GetComponent<InitializeTimeTrialMode>().isGameOver, 10000);
			Say("  " + Text("GameOver/title") + " " + Text("GameOver/count") + " | " + Text("HUD/highScore") + " | " + Text("GameOver/totalTime") + " | " + Text("GameOver/difficulty"));
			ShowSettings("timetrial_time_Hard", "ConeHardCount");

			Say("== Continue plays again: the best count is shown before the start");
			// Sending ResetLevel does what the Continue button does, without reloading the level.
			Find("MAIN").SendMessage("ResetLevel");
			Engine.Run(2);
			Say("  " + Text("HUD/highScore"));

			Say("== a difficulty with no cone of its own (Expert): the first cone is used");
			// The new difficulty takes effect on the ResetLevel that follows.
			PlayerPrefsWrapper.SetString("TimeTrialDifficult", "Expert");
			Find("MAIN").SendMessage("ResetLevel");
			Engine.Run(2);
			PathScene.FlyBy("StartTimetrialMode");
			Hud();
		}
	}
}
