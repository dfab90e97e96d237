/*
 * Plays time trial mode in the timetrial scene and checks the HUD, the saved player prefs and the
 * game over state. StartTrial writes the game type and difficulty before Load, flies the path to
 * StartTimetrialMode and returns the InitializeTimeTrialMode on MAIN. Collect puts the player car
 * on trial.nextCone and touches it, so each call picks up whichever cone is current. The engine is
 * then run forward to move the clock.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TimeTrialTests : GameTest
	{
		static InitializeTimeTrialMode StartTrial(string difficulty)
		{
			PlayerPrefsWrapper.SetString("gameType", "time");
			PlayerPrefsWrapper.SetString("TimeTrialDifficult", difficulty);
			Load("timetrial");
			PathScene.FlyBy("StartTimetrialMode");
			return Host.Find("MAIN").GetComponent<InitializeTimeTrialMode>();
		}

		static void Collect(InitializeTimeTrialMode trial)
		{
			// The car is moved onto the cone before the touch, so the pickup happens where the
			// cone is.
			GameObject car = PathScene.PlayerCar();
			car.transform.position = trial.nextCone.transform.position;
			TimeTrialScene.Touch(trial.nextCone, car);
		}

		[Fact]
		public void ConesCountUntilTimeUpThenTheBestCountIsSavedAndShownNextTime()
		{
			InitializeTimeTrialMode trial = StartTrial("Hard");
			Assert.Equal("ConeHard(Clone)", trial.nextCone.name);
			Collect(trial);
			Collect(trial);
			// After two pickups on Hard, the HUD reads 1 while ConeHardCount holds 2.
			Assert.Equal("Cones: 1", Host.Text("HUD/count"));
			Assert.Equal(2, PlayerPrefsWrapper.GetInt("ConeHardCount"));
			Assert.True(Engine.RunUntil(() => trial.isGameOver, 3000));
			Assert.Equal("Cones: 1", Host.Text("GameOver/count"));
			Assert.Equal("Highest Score: 1", Host.Text("HUD/highScore"));
			// At time up the best count, 1, is saved under timetrial_time_Hard and shown as the
			// highest score.
			Assert.Equal(1, PlayerPrefsWrapper.GetInt("timetrial_time_Hard"));
			Assert.Empty(Object.FindObjectsOfType<pickableObject>());

			// ResetLevel puts timeScale back to 1 and keeps the saved high score on the HUD.
			Host.Find("MAIN").SendMessage("ResetLevel");
			Engine.Run(2);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal("Highest Score: 1", Host.Text("HUD/highScore"));
		}

		[Fact]
		public void ACarOnTheSpeedBumpHasItsThrottleCutAndBrakeApplied()
		{
			StartTrial("Easy");
			GameObject car = PathScene.PlayerCar();
			CarControl control = car.GetComponent<CarControl>();
			// A plain collider touching the bump must leave the car alone; only the car's own
			// touch changes its inputs.
			GameObject barrel = new GameObject("barrel");
			barrel.AddComponent<Collider>();
			Input.SetAxis("Vertical", 1f);
			TimeTrialScene.Touch(Host.Find("SpeedBump"), barrel);
			TimeTrialScene.Touch(Host.Find("SpeedBump"), car);
			Engine.Run(3);
			Assert.Equal(0f, control.motorInput);
			Assert.Equal(1f, control.brakeInput);
			// Passing false ends the contact, and with Vertical still at 1 the motor input returns
			// to 1.
			TimeTrialScene.Touch(Host.Find("SpeedBump"), car, false);
			Engine.Run(3);
			Assert.Equal(1f, control.motorInput);
		}

		[Fact]
		public void TheClockLosesASecondPerFullSecondAndEachConeAddsItsValuePlusOne()
		{
			InitializeTimeTrialMode trial = StartTrial("Expert");
			// Expert spawns ConeEasy clones.
			Assert.Equal("ConeEasy(Clone)", trial.nextCone.name);
			Assert.Equal("Time Left: 30", Host.Text("HUD/timeLeft"));
			// 51 runs bring the clock from 30 down to 29.
			Engine.Run(51);
			Assert.Equal("Time Left: 29", Host.Text("HUD/timeLeft"));
			Collect(trial);
			// A cone of value 0 still adds one second, since each cone adds its value plus one.
			trial.nextCone.GetComponent<pickableObject>().coneValue = 0f;
			Collect(trial);
			Assert.Equal(1, PlayerPrefsWrapper.GetInt("ConeExpertCount"));
			Engine.Run(60);
			Assert.Equal("Time Left: 35", Host.Text("HUD/timeLeft"));
			Assert.True(Engine.RunUntil(() => trial.isGameOver, 3000));
			// A collection after game over leaves the game over count at 1.
			trial.coneCollected(5f);
			Assert.Equal("Cones: 1", Host.Text("GameOver/count"));
		}
	}
}
