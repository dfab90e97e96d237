/*
 * Drive the academy scene through the Engine frame loop and check its lessons, fines, HUD, saved
 * scores and licence state. Open loads the scene, runs 8 frames, picks a lesson, hides the menu
 * and runs 10 more frames before clearing fines. Tests then add fines through
 * driveAcademyInterface's static calls and read the results from the HUD labels, the
 * driveAcademyInterface instance and PlayerPrefsWrapper keys. Finish stands for ending a lesson:
 * it stores the current fines score as the level's score and reports the star animation that
 * plays. After nextLevel, prevLevel or gotoLevel the tests run one frame before reading the lesson
 * name.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AcademyTests : GameTest
	{
		/// <summary>The academy, with the menu's button for that lesson pressed.</summary>
		static levelDAManager Open(int level)
		{
			Load("academy");
			Engine.Run(8);
			// gotoLevel picks the lesson while the menu is up, and hideGameMenu then closes the
			// menu so the game runs again.
			levelDAManager.gotoLevel(level);
			levelDAManager.hideGameMenu();
			Engine.Run(10);
			driveAcademyInterface.resetFines();
			return levelDAManager.currentLevelMan;
		}

		/// <summary>
		/// The name of the level object now loaded, e.g. "Lesson 1" for index 0 and "Lesson 2" for
		/// index 1.
		/// </summary>
		static string Lesson()
		{
			return levelDAManager.currentLevelMan.levelInstance.name;
		}

		/// <summary>
		/// Stores getFinesScore as the current level's score, shows the stars and returns the name
		/// of the animation the center stars panel plays, such as "twoStars" or "noStars".
		/// </summary>
		static string Finish()
		{
			levelDAManager.setCurrentLevelScore(driveAcademyInterface.getFinesScore());
			driveAcademyInterface.showScoreStars();
			return Host.Find("academyHUD/Panel - Center Stars").GetComponent<Animation>().playing;
		}

		[Fact]
		public void TheMenuPausesTheGameAndTheLevelCommandsLoadTheRightLesson()
		{
			Load("academy");
			Engine.Run(8);
			levelDAManager manager = levelDAManager.currentLevelMan;
			Assert.NotNull(manager.gmcInstance);
			Assert.Null(manager.levelInstance);
			// Right after loading, the menu is open with no lesson yet, time stopped and audio
			// paused. hideGameMenu undoes both.
			Assert.Equal(0f, Time.timeScale);
			Assert.True(AudioListener.pause);

			levelDAManager.gotoLevel(0);
			levelDAManager.hideGameMenu();
			Engine.Run(10);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(AudioListener.pause);
			Assert.Equal("Lesson 1", Lesson());
			levelDAManager.nextLevel();
			Engine.Frame();
			Assert.Equal("Lesson 2", Lesson());
			levelDAManager.prevLevel();
			Engine.Frame();
			Assert.Equal("Lesson 1", Lesson());
			levelDAManager.gotoLevel(1);
			Engine.Frame();
			GameObject first = manager.levelInstance;
			// The restart swaps in a new level object without waiting for a frame, yet keeps the
			// same lesson.
			levelDAManager.restartCurrentLevel();
			Assert.NotEqual(first, manager.levelInstance);
			Assert.Equal("Lesson 2", Lesson());
			// An index of 7 changes nothing: the level index stays 1 and the lesson stays "Lesson
			// 2".
			levelDAManager.gotoLevel(7);
			Engine.Frame();
			Assert.Equal(1, manager.currentLevel);
			Assert.Equal("Lesson 2", Lesson());
		}

		[Fact]
		public void FinesRaiseTheTotalsOnTheHudWithTheLessonsMessageAndTheLightsSwitch()
		{
			Open(0);
			driveAcademyInterface.addNewFine("speeding", 300, 1);
			driveAcademyInterface.addNewFine("redlight", 500, 2);
			levelDAManager.showLevelMessage(FinesMessagesDataBase.eMessageType.start);
			Assert.Equal("Too fast for this road", Host.Find("messages").GetComponent<GuiManager>().lastMessage);
			// After 100 frames the HUD shows the totals: cash 300 + 500 as "- 800" and black
			// points 1 + 2 = 3.
			Engine.Run(100);
			Assert.Equal("- 800", Host.Text("academyHUD/Cash/label(Cash)"));
			Assert.Equal("3", Host.Text("academyHUD/BP/label(BP)"));

			Assert.True(Engine.RunUntil(() => Host.Find("racingSystem").GetComponent<RacingSystem>().raceStarted, 300));
			AcademyScene.Drive(0.3f, 10);
			// Between them the two drives add one fine: the totals go from 2 fines, 800 and 3
			// points to 3 fines, 1200 and 7, so that fine is 400 with 4 points, and the last
			// message is the wrong-way one.
			AcademyScene.Drive(-0.3f, 10);
			driveAcademyInterface academy = driveAcademyInterface.currentDAInt;
			Assert.Equal(3, academy.finesCount);
			Assert.Equal(1200, academy.finesMoney);
			Assert.Equal(7, academy.blackPoints);
			Assert.Equal("You are driving the wrong way", Host.Find("messages").GetComponent<GuiManager>().lastMessage);

			GameObject car = Host.Find("MAIN").GetComponent<CarMain>().getSelectedCar().gameObject;
			// Head Light switches on the car's volumeFogLight child. Hazard Light toggles the
			// HazardLight child on each click.
			Host.Click(Host.Find("academyHUD/Head Light"));
			Host.Click(Host.Find("academyHUD/Hazard Light"));
			Assert.True(car.transform.Find("volumeFogLight").gameObject.activeSelf);
			Assert.True(car.transform.Find("HazardLight").gameObject.activeSelf);
			Host.Click(Host.Find("academyHUD/Hazard Light"));
			Assert.False(car.transform.Find("HazardLight").gameObject.activeSelf);
		}

		[Fact]
		public void FinishingSavesEachLessonsScoreAndStarsAndTheTotalsAreReadBack()
		{
			Open(0);
			driveAcademyInterface.addNewFine("speeding", 300, 1);
			driveAcademyInterface.addNewFine("redlight", 500, 2);
			// Two fines (300/1 and 500/2) give a score of 70, which shows two stars and is saved
			// as lesson 0's best.
			Assert.Equal("twoStars", Finish());
			Assert.Equal(70, PlayerPrefsWrapper.GetInt("DriveAcademy_LevelScore_Max_0"));
			Assert.False(driveAcademyInterface.currentDAInt.allLevelsPassed());

			levelDAManager.nextLevel();
			Engine.Frame();
			driveAcademyInterface.resetFines();
			// Even after resetFines on the second lesson, finesMoney still reads the first
			// lesson's 800, while this lesson's score comes out at 100.
			Assert.Equal(800, driveAcademyInterface.currentDAInt.finesMoney);
			Assert.Equal("threeStars", Finish());
			Assert.Equal(100, PlayerPrefsWrapper.GetInt("DriveAcademy_LevelScore_Max_1"));
			Assert.True(driveAcademyInterface.currentDAInt.allLevelsPassed());
			// Levels 2 and 1 both read back the same totals, with cash 800 in x and black points 3
			// in y.
			Assert.Equal(new Vector2(800, 3), driveAcademyInterface.GetLevelBPandCash("DriveAcademy", 2));
			Assert.Equal(new Vector2(800, 3), driveAcademyInterface.GetLevelBPandCash("DriveAcademy", 1));
		}

		[Fact]
		public void AWorseReplayKeepsTheBestScoreAndAPoorLessonStillCountsAsPassed()
		{
			Open(0);
			driveAcademyInterface.addNewFine("speeding", 300, 1);
			Finish();
			levelDAManager.restartCurrentLevel();
			driveAcademyInterface.resetFines();
			for (int i = 0; i < 7; i++)
				driveAcademyInterface.addNewFine("speeding", 300, 1);
			// Seven 300/1 fines score 10, which shows no stars.
			Assert.Equal(10, driveAcademyInterface.getFinesScore());
			Assert.Equal("noStars", Finish());
			// The best score, 85 from the one-fine run, is kept, but the fines count key holds the
			// later run's 7.
			Assert.Equal(85, PlayerPrefsWrapper.GetInt("DriveAcademy_LevelScore_Max_0"));
			Assert.Equal(7, PlayerPrefsWrapper.GetInt("DriveAcademy_finesCount0"));

			levelDAManager.nextLevel();
			Engine.Frame();
			driveAcademyInterface.resetFines();
			for (int i = 0; i < 7; i++)
				driveAcademyInterface.addNewFine("redlight", 500, 2);
			Finish();
			// Seven 500/2 fines on lesson index 1 store 40, unlike the 10 that seven 300/1 fines
			// gave on lesson 0.
			Assert.Equal(40, PlayerPrefsWrapper.GetInt("DriveAcademy_LevelScore_Max_1"));
		}

		[Fact]
		public void BlackPointsReachingTheLimitRevokeTheLicenceAndTheAcademyGivesItBack()
		{
			PlayerPrefsWrapper.SetInt("LicenseValid", 1);
			PlayerPrefsWrapper.SetInt("BlackPoints", 23);
			RaceScene.Start("practice", 1, 0);
			Assert.True(Engine.RunUntil(() => RaceScene.System().raceStarted, 300));
			GameObject car = RaceScene.System().carObject;
			// A wall hit at 8 units along forward with a forward contact normal, sent to the car
			// four times as collisions.
			Collision hit = new Collision { gameObject = new GameObject("wall"), relativeVelocity = Vector3.forward * 8f };
			hit.contacts = new[] { new ContactPoint { normal = Vector3.forward } };
			for (int i = 0; i < 4; i++)
				car.SendMessage("OnCollisionEnter", hit);
			var drivers = RaceScene.Drivers(0.6f);
			// Drives with the 0.6 drivers until a RaceResult object exists, giving up after 3000
			// frames, then runs 100 frames so the result settles.
			for (int i = 0; i < 3000 && GameObject.Find("RaceResult") == null; i++)
				RaceScene.DriveFrame(drivers);
			Engine.Run(100);
			// 4 violations over (24 / 5 = 4) make one black point: 24, the limit.
			Assert.Equal(1, PlayerPrefsWrapper.GetInt("LicenseInvalid"));
			Assert.Equal(0, PlayerPrefsWrapper.GetInt("LicenseValid"));
			Assert.Equal(0, PlayerPrefsWrapper.GetInt("BlackPoints"));
			Assert.Equal("LicenseIconLocked", Host.Find("RaceResult/licenceIcon").GetComponent<UITextureDynamic>().File);

			// Finishing a lesson, here index 1 with its fines just cleared by Open, clears
			// LicenseInvalid and sets LicenseValid again.
			Open(1);
			Finish();
			Assert.Equal(0, PlayerPrefsWrapper.GetInt("LicenseInvalid"));
			Assert.Equal(1, PlayerPrefsWrapper.GetInt("LicenseValid"));
		}
	}
}
