/*
 * Registers the academy scene, builds its track, HUD, level manager and two lesson prefabs, then
 * plays through the lessons. It calls the academy's static entry points in the order the lesson
 * triggers would. Drive is the only thing that moves the car: it advances the shared degrees angle
 * and places the car on the first lane each frame. Most steps run frames through Drive so timed
 * HUD counters and messages can catch up. Fine, Finish and Totals read the results back from the
 * HUD labels, the message manager and the saved settings. Build must run before Play, since Play
 * looks objects up by the names given there.
 */
using System.Collections.Generic;
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The drive academy ("academy"): two lessons (level prefabs built here), the level menu, the
	/// fines HUD and the light switches, on the race's circle track. The Example plays the lessons'
	/// triggers (their state machines call the academy's static methods: a fine, the level's message,
	/// the finish), the menu's buttons, and the physics (where the car is, the ground check).
	/// </summary>
	public static class AcademyScene
	{
		public static void Register()
		{
			Scenes.Add("academy", "drive academy: level menu with the game paused, lessons, fines and black points, lights and fog, scores and stars per level", Build, Play);
		}

		/// <summary>
		/// Builds a lesson prefab whose levelDA carries the message id. Only a positive fog value
		/// adds a localFog child, so Lesson 1 has none and Lesson 2 gets density 0.03.
		/// </summary>
		static levelDA Lesson(string name, int message, float fog)
		{
			return Engine.Prefab(name, go =>
			{
				levelDA level = go.AddComponent<levelDA>();
				level.messageID = new FinesMessagesDataBase.MessageIndecator { Id = message };
				if (fog > 0f)
					Add<localFog>(go, "fog").fogDensity = fog;
			}).GetComponent<levelDA>();
		}

		static void Build()
		{
			RaceScene.Grid0(1);
			// The main camera is kept so Level can report whether it is active.
			mainCamera = GameObject.Find("Main Camera");
			// degrees is static and survives earlier runs, so it is reset here to start the car at
			// angle 0.
			degrees = 0f;
			RaceScene.Lines();
			// The only checkpoint sits at angle 0 on the first lane, where the car starts.
			CheckPoint start = Add<CheckPoint>(Obj("checkpoints"), "CheckPoint 1");
			start.transform.position = RaceScene.At(0f, RaceScene.Lanes[0]);
			Obj("manager").AddComponent<Manager>();
			Obj("messages").AddComponent<GuiManager>();
			Obj("Object01").AddComponent<Collider>();
			Obj("driveTestResPanel");
			Add<Camera>(Obj("Instructions"), "Camera");

			RacingSystem system = Obj("racingSystem").AddComponent<RacingSystem>();
			// These are empty arrays rather than null, so the racing system has no objects to
			// forward counts to or to disable at the finish.
			system.forwardCountingTo = new GameObject[0];
			system.disableAtFinish = new GameObject[0];

			GameLevels levels = Obj("GameLevels").AddComponent<GameLevels>();
			// Both levels use the same thresholds: 40, 70 and 100 for one, two and three stars.
			levels.levels = new[]
			{
				new GameLevels.Level { levelIndex = 0, firstStar = 40, secondStart = 70, thirdStart = 100 },
				new GameLevels.Level { levelIndex = 1, firstStar = 40, secondStart = 70, thirdStart = 100 },
			};

			GameObject hud = Obj("academyHUD");
			driveAcademyInterface academy = hud.AddComponent<driveAcademyInterface>();
			// Hud reads label(Cash), label(BP) and label(Level) back by exact path, so these names
			// must stay as written, spacing included.
			Label(hud, "Label( DesiredSpeed)", "60");
			Label(hud, "Label( DesiredTime)", "90");
			academy.levelLabel = Label(hud, "label(Level)");
			foreach (string fine in new[] { "Cash", "BP" })
			{
				GameObject box = Obj(fine, hud);
				Label(box, "label(" + fine + ")", "0");
				Add<UISprite>(box, "Sprite (" + fine + ")").gameObject.AddComponent<Animation>();
			}
			Animation stars = Add<UIPanel>(hud, "Panel - Center Stars").gameObject.AddComponent<Animation>();
			// Only the clip names are added, with no clip data. Finish prints which of them is
			// playing.
			foreach (string clip in new[] { "threeStars", "twoStars", "oneStar", "noStars" })
				stars.AddClip(null, clip);
			foreach (string light in new[] { "Head Light", "Hazard Light" })
			{
				UIImageCheckBox box = Add<UIImageCheckBox>(hud, light);
				box.eventReceiver = hud;
				// Each switch sends its own message to the HUD object: doHeadLight for the head
				// light and doHazardLight for the hazard light.
				box.functionName = light == "Head Light" ? "doHeadLight" : "doHazardLight";
			}

			levelDAManager manager = Obj("levelManager").AddComponent<levelDAManager>();
			Inactive(Obj("levels_menuBack", manager.gameObject));
			manager.levels = new[] { Lesson("Lesson 1", 4, 0f), Lesson("Lesson 2", 3, 0.03f) };
			// The manager holds the levels menu prefab. Level reports the menu as open while
			// gmcInstance exists.
			manager.gmController = Engine.Prefab("levelsMenu", go => go.AddComponent<daLevelsMenu>()).GetComponent<daLevelsMenu>();
		}

		// ---------------- the host's part ----------------

		static float degrees;
		static GameObject mainCamera;

		/// <summary>The physics: the car drives `frames` frames round the circle at `step` degrees a frame (backwards when negative).</summary>
		public static void Drive(float step, int frames)
		{
			// The car is looked up on each call, so a car replaced by a level change is still the
			// one moved.
			GameObject car = Find("MAIN").GetComponent<CarMain>().getSelectedCar().gameObject;
			for (int i = 0; i < frames; i++)
			{
				// Angles add up across calls: 100 frames at 0.3 move the car 30 degrees, and a
				// negative step drives it back the same way.
				degrees += step;
				// Mathf.Abs keeps the last argument positive when the car drives backwards.
				RaceScene.Place(car, degrees, RaceScene.Lanes[0], Mathf.Abs(step));
				Engine.Frame();
			}
		}

		static void Hud()
		{
			// The counters run up to the totals step by step.
			Drive(0.3f, 100);
			driveAcademyInterface academy = driveAcademyInterface.currentDAInt;
			Say("  HUD: fines " + Text("academyHUD/Cash/label(Cash)") + ", black points " + Text("academyHUD/BP/label(BP)") + " (" + academy.finesCount + " fines this lesson; level label " + Text("academyHUD/label(Level)") + ")");
		}

		static void Level()
		{
			levelDAManager manager = levelDAManager.currentLevelMan;
			// Unity objects test false once destroyed, so a removed level or menu prints as none
			// or closed.
			Say("  level " + (manager.levelInstance ? manager.levelInstance.name : "none") + " (index " + manager.currentLevel + "), time scale " + Time.timeScale + ", sound paused " + AudioListener.pause
				+ ", menu " + (manager.gmcInstance ? "open" : "closed") + ", main camera " + (mainCamera.activeInHierarchy ? "on" : "off"));
		}

		/// <summary>The lesson's start trigger: its fines list is cleared.</summary>
		static void StartLesson()
		{
			driveAcademyInterface.resetFines();
			Engine.Frame();
		}

		/// <summary>A fine trigger of the lesson: the fine, and the lesson's message for it.</summary>
		static void Fine(string name, int cash, int blackPoints)
		{
			driveAcademyInterface.addNewFine(name, cash, blackPoints);
			// The start-type message is shown right after the fine. Then 60 frames are driven
			// before lastMessage is read.
			levelDAManager.showLevelMessage(FinesMessagesDataBase.eMessageType.start);
			Drive(0.3f, 60);
			Say("  fine \"" + name + "\" (" + cash + ", " + blackPoints + " BP), message \"" + Find("messages").GetComponent<GuiManager>().lastMessage + "\"");
		}

		/// <summary>The lesson's finish trigger: the score from the fines, saved, and the stars shown.</summary>
		static void Finish()
		{
			// The score is computed from the fines, saved for the current level, and then the
			// stars are shown. The printed settings are keyed by level index, so lesson 1 reads
			// DriveAcademy_LevelScore_Max_0.
			int score = driveAcademyInterface.getFinesScore();
			levelDAManager.setCurrentLevelScore(score);
			driveAcademyInterface.showScoreStars();
			int level = levelDAManager.currentLevelMan.currentLevel;
			Say("  finished: score " + score + ", stars " + Find("academyHUD/Panel - Center Stars").GetComponent<Animation>().playing);
			ShowSettings("DriveAcademy_LevelScore_Max_" + level, "DriveAcademy_finesCount" + level, "DriveAcademy_Percentage");
		}

		static void Totals()
		{
			// 2 is the number of lessons built. x is printed as the fines total and y as the black
			// points.
			Vector2 totals = driveAcademyInterface.GetLevelBPandCash("DriveAcademy", 2);
			Say("  saved over both lessons: fines " + totals.x + ", black points " + totals.y + "; all lessons passed: " + driveAcademyInterface.currentDAInt.allLevelsPassed());
		}

		static void Play()
		{
			Say("== the academy opens on its level menu, the game paused");
			Application.LoadLevel("academy");
			Engine.Run(10);
			Level();

			Say("== the menu's lesson 1 button: go to the level, close the menu");
			levelDAManager.gotoLevel(0);
			levelDAManager.hideGameMenu();
			Engine.Run(10);
			Level();
			StartLesson();
			// Waits at most 300 frames for the race to start before driving.
			Engine.RunUntil(() => Find("racingSystem").GetComponent<RacingSystem>().raceStarted, 300);
			Drive(0.3f, 30);
			Fine("speeding", 300, 1);
			Say("  the ground check finds the car off the road, then back on it");
			GameObject car = Find("MAIN").GetComponent<CarMain>().getSelectedCar().gameObject;
			// The off-road flag is set by hand in place of the ground check. It is cleared again
			// after ten frames.
			car.GetComponent<OutOfRoadChecking>().isOutOfRoad = true;
			Drive(0.3f, 10);
			Say("  fines this lesson " + driveAcademyInterface.currentDAInt.finesCount + ", message: \"" + Find("messages").GetComponent<GuiManager>().lastMessage + "\" (the road message plays at most once every 20 s)");
			car.GetComponent<OutOfRoadChecking>().isOutOfRoad = false;
			Say("  the car turns round and drives the wrong way");
			// Twenty frames at -0.3 take the car back 6 degrees, against the lap direction.
			Drive(-0.3f, 20);
			Say("  message: \"" + Find("messages").GetComponent<GuiManager>().lastMessage + "\"");
			Hud();
			Say("== the light switches");
			Click(Find("academyHUD/Head Light"));
			// Hazard is clicked here and once more below, so the printed states show both sides of
			// the toggle.
			Click(Find("academyHUD/Hazard Light"));
			Say("  fog light " + (car.transform.Find("volumeFogLight").gameObject.activeSelf ? "on" : "off") + ", hazard lights " + (car.transform.Find("HazardLight").gameObject.activeSelf ? "on" : "off"));
			Click(Find("academyHUD/Hazard Light"));
			Say("  hazard lights pressed again: " + (car.transform.Find("HazardLight").gameObject.activeSelf ? "on" : "off"));
			Finish();

			Say("== next lesson: the fines of lesson 1 are carried over; lesson 2 is foggy");
			// nextLevel moves to index 1, the foggy lesson.
			levelDAManager.nextLevel();
			Engine.Run(5);
			Level();
			Say("  fog " + RenderSettings.fog + ", density " + RenderSettings.fogDensity.ToString("0.000") + " (the head light is on)");
			StartLesson();
			Fine("redlight", 500, 2);
			Hud();
			Drive(0.3f, 40);
			Say("  two seconds later the fog density is " + RenderSettings.fogDensity.ToString("0.000"));
			Finish();
			Totals();

			Say("== back to lesson 1, replayed worse: the best score is kept");
			levelDAManager.prevLevel();
			Engine.Run(5);
			Level();
			Say("  fog after leaving lesson 2: " + RenderSettings.fog);
			StartLesson();
			// Five speeding fines give 1500 cash and 5 black points, against the single fine of
			// the first try.
			for (int i = 0; i < 5; i++)
				Fine("speeding", 300, 1);
			Finish();

			Say("== go to lesson 2, restart it; then a lesson that does not exist (the code checks the index)");
			levelDAManager.gotoLevel(1);
			Engine.Run(5);
			GameObject before = levelDAManager.currentLevelMan.levelInstance;
			levelDAManager.restartCurrentLevel();
			Engine.Run(5);
			Say("  restarted: a new instance " + (levelDAManager.currentLevelMan.levelInstance != before));
			string log = string.Empty;
			// The callback keeps only the last logged line. It is removed before Engine.Run so
			// later logs do not overwrite it.
			Application.RegisterLogCallback((text, stack, type) => log = text);
			// Index 7 is beyond the two lessons in manager.levels.
			levelDAManager.gotoLevel(7);
			Application.RegisterLogCallback(null);
			Engine.Run(5);
			Say("  gotoLevel(7) logs \"" + log + "\"");
			Level();

			Say("== the game menu, opened and closed");
			levelDAManager.showGameMenu();
			Engine.Run(5);
			Level();
			levelDAManager.hideGameMenu();
			Engine.Run(10);
			Level();

			Say("== lesson 2 is the last: next ends the academy");
			// From lesson 2, the last index, next ends the academy. The printed settings show what
			// was stored.
			levelDAManager.nextLevel();
			ShowSettings("DriveAcademyRoadTestDone", "DriveAcademy_Percentage", "LicenseInvalid", "LicenseValid");
		}
	}
}
