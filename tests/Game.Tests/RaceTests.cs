/*
 * Runs whole races through RaceScene and checks the HUD, the results screen and the rewards saved
 * in preferences. Go starts a race and steps until raceStarted is set. Drivers builds one driver
 * per car from a list of speed values, where the entries after the first drive the rivals, and
 * DriveFrame advances them all by one frame. DriveUntilResults drives until a RaceResult object
 * exists. Tests then run a few more frames so the result rows and saved values are in place before
 * being read.
 */
using System.Collections.Generic;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RaceTests : GameTest
	{
		/// <summary>
		/// HUD label paths are relative to this root, and their text wraps the current value in
		/// [FFA31D] colour tags before a white "/total".
		/// </summary>
		const string Ui = "racingSystem/racingHUD/UI Root (3D)/";

		/// <summary>
		/// The assertion fails the test if raceStarted is still false after 300 frames.
		/// </summary>
		static RacingSystem Go(string gameType, int laps, int rivals, string gameMode = "quickrace")
		{
			RaceScene.Start(gameType, laps, rivals, gameMode);
			RacingSystem system = RaceScene.System();
			Assert.True(Engine.RunUntil(() => system.raceStarted, 300));
			return system;
		}

		static string Row(int i, string label)
		{
			return Host.Text("RaceResult/row" + i + "/" + label);
		}

		/// <summary>
		/// Capped at 5000 frames; the loop does not report which limit stopped it, so a race that
		/// never ends shows up as later assertion failures.
		/// </summary>
		static void DriveUntilResults(List<RaceScene.Driver> drivers)
		{
			for (int i = 0; i < 5000 && GameObject.Find("RaceResult") == null; i++)
				RaceScene.DriveFrame(drivers);
		}

		[Fact]
		public void ALapRaceCountsDownRanksTheCarsAndPaysThePlayerByPlace()
		{
			// With speeds 0.6, 0.62, 0.55 and 0.5, after 120 frames the player is expected 2nd of
			// 4, on lap 1 of 2, at 94.
			RacingSystem system = Go("lap", 2, 3);
			Assert.Equal("GO!", Host.Text(Ui + "countdown"));
			Assert.Equal(3, system.aiCars.Count);
			List<RaceScene.Driver> drivers = RaceScene.Drivers(0.6f, 0.62f, 0.55f, 0.5f);
			for (int i = 0; i < 120; i++)
				RaceScene.DriveFrame(drivers);
			Assert.Equal("[FFA31D]2[FFFFFF]/4", Host.Text(Ui + "position"));
			Assert.Equal("[FFA31D]1[FFFFFF]/2", Host.Text(Ui + "lap"));
			Assert.Equal("94", Host.Text(Ui + "speed"));
			DriveUntilResults(drivers);
			Engine.Run(80);

			// Rows pay 600, 300, 200 and 0 money and 9, 6, 3 and 0 stars by place. Second place
			// therefore earns 300 and 6, counts as a win, and is saved as RacePosition "1".
			Assert.Equal("2nd", Host.Text("RaceResult/place") + Host.Text("RaceResult/placeSuffix"));
			string[] drivers4 = { "Hamad", "Nadia", "Majid", "Sultan" };
			string[] money = { "600", "300", "200", "0" };
			string[] stars = { "9", "6", "3", "0" };
			for (int i = 0; i < 4; i++)
				Assert.Equal((i + 1) + " " + drivers4[i] + " " + money[i] + " " + stars[i], Row(i, "pos") + " " + Row(i, "driver") + " " + Row(i, "money") + " " + Row(i, "stars"));
			Assert.Equal(300, PlayerPrefsWrapper.GetInt("Money"));
			Assert.Equal(6, PlayerPrefsWrapper.GetInt("Star"));
			// 250 XP / 1.25 for second place, and 100 for achievement A1 (a podium).
			Assert.Equal(300, PlayerPrefsWrapper.GetInt("TotalXP"));
			Assert.Equal(1, PlayerPrefsWrapper.GetInt("WinCount"));
			Assert.Equal("1", PlayerPrefsWrapper.GetString("RacePosition"));
		}

		[Fact]
		public void EliminationPutsTheLastCarOutEachIntervalAndPracticeHasNoRivalsNorReward()
		{
			// Records the eliminated label each time it changes. The expected sequence is empty,
			// then Sultan, then Majid, then the player, after which finalOrder is 1 and no rivals
			// are left.
			RacingSystem system = Go("elimination", 3, 3);
			List<RaceScene.Driver> drivers = RaceScene.Drivers(0.1f, 0.12f, 0.09f, 0.08f);
			List<string> labels = new List<string>();
			for (int i = 0; i < 2000 && GameObject.Find("RaceResult") == null; i++)
			{
				RaceScene.DriveFrame(drivers);
				string label = Host.Text("racingSystem/eliminated");
				if (labels.Count == 0 || labels[labels.Count - 1] != label)
					labels.Add(label);
			}
			Engine.Run(5);
			Assert.Equal(new[] { "", "Sultan was eliminated", "Majid was eliminated", "You were eliminated" }, labels);
			Assert.Equal(1, system.finalOrder);
			Assert.Empty(system.aiCars);

			// Practice starts with no rivals even when 3 are asked for. First place there pays 0,
			// so Money stays at the 300 earned in the elimination race.
			system = Go("practice", 1, 3);
			Assert.Empty(system.aiCars);
			DriveUntilResults(RaceScene.Drivers(0.6f));
			Engine.Run(5);
			Assert.Equal("1st", Host.Text("RaceResult/place") + Host.Text("RaceResult/placeSuffix"));
			Assert.Equal("0", Row(0, "money"));
			Assert.Equal(300, PlayerPrefsWrapper.GetInt("Money"));
		}

		[Fact]
		public void ACarWithASeatButNoRacerPrefabIsStillThePlayersCar()
		{
			// A RacerSeatPosition object is parented to the LandCruiser resource, which has no
			// racer prefab; carObject must still be the car MAIN has selected.
			Engine.Prefab("RacerSeatPosition", null).transform.parent = ((GameObject)Resources.Load("LandCruiser")).transform;
			RacingSystem system = Go("lap", 1, 0);
			Assert.Same(Host.Find("MAIN").GetComponent<CarMain>().getSelectedCar().gameObject, system.carObject);
		}

		[Fact]
		public void ACareerEventBringsItsOpponentsAndRewardsAndWinningCompletesIt()
		{
			// "Event 1" is read from entry 1 of eventsList. Winning it sets the event's status to
			// 1 and rating to 3, pays 1500 money and 12 stars, and leaves Event 0 untouched.
			PlayerPrefsWrapper.SetString("EventID", "Event 1");
			GameInfo ev = ((GameInfoData)Resources.Load("eventsList", typeof(GameInfoData))).gameList[1];
			RacingSystem system = Go(ev.gameType, ev.laps, 0, "career");
			Assert.Equal(RacingSystem.GameMode.Elimination, system.mode);
			Assert.Equal(new[] { "Rashid", "Saeed", "Khalid" }, system.aiCars.ConvertAll(c => c.name).ToArray());
			DriveUntilResults(RaceScene.Drivers(0.2f, 0.15f, 0.12f, 0.1f));
			Assert.Equal("You WON", Host.Text("racingSystem/eliminated"));
			Engine.Run(5);
			Assert.Equal(1, PlayerPrefsWrapper.GetInt("Event 1_Status"));
			Assert.Equal(3, PlayerPrefsWrapper.GetInt("Event 1_Rating"));
			Assert.Equal(1500, PlayerPrefsWrapper.GetInt("Money"));
			Assert.Equal(12, PlayerPrefsWrapper.GetInt("Star"));
			Assert.Equal(600, PlayerPrefsWrapper.GetInt("TotalXP"));
			Assert.Equal(3, PlayerPrefsWrapper.GetInt("XP"));
			Assert.Equal(2, PlayerPrefsWrapper.GetInt("Rashid_Event 1_Rating"));
			Assert.Equal(0, PlayerPrefsWrapper.GetInt("Event 0_Status"));

			// An event missing from the list: no rivals nor prize, but the results are still shown and counted.
			PlayerPrefsWrapper.SetString("EventID", "Event 9");
			// The career mode is kept, but with an unlisted event no rivals are added.
			Go("lap", 1, 0, "career");
			DriveUntilResults(RaceScene.Drivers(0.6f));
			Engine.Run(5);
			Assert.Equal("1 Nadia 0", Row(0, "pos") + " " + Row(0, "driver") + " " + Row(0, "stars"));
			// The prize stays at the earlier 1500, while S1 still counts this race.
			Assert.Equal(2, PlayerPrefsWrapper.GetInt("S1"));
			Assert.Equal(1500, PlayerPrefsWrapper.GetInt("Money"));
		}

		[Fact]
		public void TheCamelRivalSpawnsOnItsLineAndTheCamelAnimatesBySpeedAndBoost()
		{
			Load("camel");
			Engine.Frame();
			GameObject camel = Host.Find("MAIN").GetComponent<CarMain>().getSelectedCar().gameObject;
			Host.Find("spawnPoints/0").SendMessage("SpawnAICar");
			Transform cars = Host.Find("cars").transform;
			GameObject rival = cars.GetChild(cars.childCount - 1).gameObject;
			Assert.NotEqual(camel, rival);
			Assert.Equal(1, rival.GetComponent<AI4EdyVehiclePhysics>().proRacingAI.currentRacingLine);
			Assert.Equal(camel.GetComponent<CheckPointChecker>(), rival.GetComponent<KeepCarAroundMainPlayer>().playerCheckeer);

			// Clip names are trimmed of trailing digits 0 to 5, so numbered variants compare as
			// Idle, Walk, Run and BoostUp. Speeds 0, 5 and 20 pick the first three, boost picks
			// the fourth, and 60 frames later the camel runs again.
			Animation model = camel.transform.Find("Camel").GetComponent<Animation>();
			string[] seen = new string[4];
			float[] speeds = { 0f, 5f, 20f };
			for (int s = 0; s < speeds.Length; s++)
			{
				camel.rigidbody.velocity = camel.transform.forward * speeds[s];
				Engine.Run(2);
				seen[s] = model.playing;
			}
			Host.Find("MAIN").GetComponent<RelayGUIInput>().doBoost(true);
			Engine.Frame();
			seen[3] = model.playing;
			Assert.Equal(new[] { "Idle", "Walk", "Run", "BoostUp" }, System.Array.ConvertAll(seen, n => n.TrimEnd('0', '1', '2', '3', '4', '5')));
			Engine.Run(60);
			Assert.StartsWith("Run", model.playing);
		}

		[Fact]
		public void GaugesFollowTheCarAndCrashesFootstepsAndTheScoreTriggerTheirEffects()
		{
			RacingSystem system = Go("practice", 1, 0);
			List<RaceScene.Driver> drivers = RaceScene.Drivers(0.6f);
			for (int i = 0; i < 10; i++)
				RaceScene.DriveFrame(drivers);
			// 26 m/s is 94 km/h: 94/200 of 270 degrees; 4727 rpm is 4727/8000 of 240.
			Assert.Equal(127f, Host.Find("gauges/speedometer").transform.localEulerAngles.z, 0);
			// By the comment above, 94/200 of 270 is 126.9 and 4727/8000 of 240 is 141.8;
			// precision 0 rounds them to 127 and 142.
			Assert.Equal(142f, Host.Find("gauges/rpm").transform.localEulerAngles.z, 0);

			GameObject car = system.carObject;
			// The first hit comes head-on at 8, the second sideways at 8.
			Collision hit = new Collision { gameObject = new GameObject("wall"), relativeVelocity = car.transform.forward * -8f };
			hit.contacts = new[] { new ContactPoint { point = car.transform.position, normal = car.transform.forward } };
			car.SendMessage("OnCollisionEnter", hit);
			hit.relativeVelocity = car.transform.right * 8f;
			car.SendMessage("OnCollisionEnter", hit);
			// Only one crash is counted from the two hits. The spark it makes is gone after 60
			// frames.
			Assert.Equal(1, car.GetComponent<CheckPointChecker>().crashCount);
			Assert.NotNull(GameObject.Find("spark"));
			Engine.Run(60);
			Assert.Null(GameObject.Find("spark"));

			DriveUntilResults(drivers);
			Engine.Frame();
			reactionManager crowd = Host.Find("RaceResult/crowd").GetComponent<reactionManager>();
			soundFirworksControl fireworks = Host.Find("RaceResult/fireworks").GetComponent<soundFirworksControl>();
			// A crowd control value of 60 makes the crowd sit and clap, and fireworks value 1
			// shows rocket, bang and banner.
			crowd.controlValue = 60;
			fireworks.controlValue = 1;
			Engine.Frame();
			Assert.Equal("sitting, clapping", RaceScene.Active("RaceResult/crowd"));
			Assert.Equal("rocket, bang, banner", RaceScene.Active("RaceResult/fireworks"));
			fireworks.controlValue = 0;
			// Setting fireworks back to 0 changes the active parts without a frame and disables
			// the bang's audio.
			Assert.Equal("bang, sigh", RaceScene.Active("RaceResult/fireworks"));
			Assert.False(Host.Find("RaceResult/fireworks/bang").GetComponent<AudioSource>().enabled);

			Load("camel");
			AudioSource foot = Host.Find("MAIN").GetComponent<CarMain>().getSelectedCar().transform.Find("foot").GetComponent<AudioSource>();
			// Stepping on rock leaves the foot clip unset. Water sets the "splash" clip at volume
			// 0.5 and spawns a splash clone.
			foot.gameObject.SendMessage("OnTriggerEnter", Host.Find("rock").GetComponent<Collider>());
			Assert.Null(foot.clip);
			foot.gameObject.SendMessage("OnTriggerEnter", Host.Find("water").GetComponent<Collider>());
			Assert.Equal("splash", foot.clip.name);
			Assert.Equal(0.5f, foot.volume);
			Assert.NotNull(GameObject.Find("splash(Clone)"));
		}

		[Fact]
		public void ACarALapAheadRanksFirstWhateverItsPlaceOnTheLap()
		{
			// The rival moves 5 per frame for the first 80 frames, then the player for the
			// remaining 66.
			RacingSystem system = Go("lap", 2, 1);
			List<RaceScene.Driver> drivers = RaceScene.Drivers(0f, 0f);
			for (int i = 0; i < 146; i++)
			{
				drivers[i < 80 ? 1 : 0].Move(5f);
				Engine.Frame();
			}
			Engine.Run(6);
			CheckPointChecker rival = drivers[1].car.GetComponent<CheckPointChecker>();
			CheckPointChecker player = system.checkPointChecker;
			// The rival trails on track percentage but is on lap 1, so it ranks first and the HUD
			// shows the player 2nd of 2.
			Assert.True(rival.TrackPercentage < player.TrackPercentage);
			Assert.Equal(1, rival.lap);
			Assert.Equal(0, rival.order);
			Assert.Equal(1, system.order);
			Assert.Equal("[FFA31D]2[FFFFFF]/2", Host.Text(Ui + "position"));
		}

		[Fact]
		public void CarsFinishingBeforeThePlayerKeepTheirPlacesAndTheRestAreRankedByProgress()
		{
			RacingSystem system = Go("lap", 1, 3);
			// Sultan, last on the grid, is fastest; Majid passes Hamad before the player finishes.
			DriveUntilResults(RaceScene.Drivers(0.6f, 0.3f, 0.35f, 0.7f));
			// Sultan finished first; Majid passed Hamad, so Majid ranks third and Hamad last.
			Engine.Run(5);
			Assert.Equal(new[] { "Sultan", "Nadia", "Majid", "Hamad" }, new[] { Row(0, "driver"), Row(1, "driver"), Row(2, "driver"), Row(3, "driver") });
			Assert.Equal(1, system.finalOrder);
		}

		[Fact]
		public void FourthPlaceEarnsNothingEvenWithAValidLicenceAndAMultiplier()
		{
			// LicenseValid is set before the race, and the multiplier of 2 once the results object
			// exists but before its frames run.
			PlayerPrefsWrapper.SetInt("LicenseValid", 1);
			Go("lap", 1, 3);
			DriveUntilResults(RaceScene.Drivers(0.4f, 0.62f, 0.55f, 0.5f));
			// Fourth place still shows and pays 0 money, counts as a loss and gives no XP.
			Host.Find("RaceResult").GetComponent<RaceResults>().multiplerValue = 2;
			Engine.Run(100);
			Assert.Equal("4th", Host.Text("RaceResult/place") + Host.Text("RaceResult/placeSuffix"));
			Assert.Equal("0", Row(3, "money"));
			Assert.Equal(0, PlayerPrefsWrapper.GetInt("Money"));
			Assert.Equal(1, PlayerPrefsWrapper.GetInt("LostCount"));
			Assert.Equal(0, PlayerPrefsWrapper.GetInt("TotalXP"));
		}

		[Fact]
		public void OnlyTheNextCheckpointCountsAndEachOneAfterTheFirstAddsItsTimeBonus()
		{
			// At the start all four checkpoints are lit. Touching CheckPoint 3 out of turn changes
			// nothing, while touching CheckPoint 1 leaves only CheckPoint 2 lit.
			RacingSystem system = Go("lap", 2, 0);
			GameObject car = system.carObject;
			CheckPointChecker checker = system.checkPointChecker;
			string[] lit = new string[4];
			RaceScene.Touch(Host.Find("CheckPoint 3"), car);
			lit[0] = RaceScene.Lit();
			RaceScene.Touch(Host.Find("CheckPoint 1"), car);
			lit[1] = RaceScene.Lit();
			// The timer is read after CheckPoint 1; only the next touch of CheckPoint 2 counts,
			// adding 6. Its repeat touch adds nothing, and CheckPoint 3 becomes lit.
			float time = checker.timeLeftToReachNextCheckpoint;
			RaceScene.Touch(Host.Find("CheckPoint 3"), car);
			lit[2] = RaceScene.Lit();
			RaceScene.Touch(Host.Find("CheckPoint 2"), car);
			RaceScene.Touch(Host.Find("CheckPoint 2"), car);
			lit[3] = RaceScene.Lit();
			Assert.Equal(new[] { "CheckPoint 1, CheckPoint 2, CheckPoint 3, CheckPoint 4", "CheckPoint 2", "CheckPoint 2", "CheckPoint 3" }, lit);
			Assert.Equal(time + 6f, checker.timeLeftToReachNextCheckpoint);
		}
	}
}
