/*
 * Drives the race-setup screen by clicking cycling buttons, grids, arrows and presets, then checks
 * the preference keys written and the labels shown. Label reads a raceSetup button's label, and
 * Selected reads arenaGrid's current selection. The tests reload the scene with Load("select") to
 * check that the screen reads saved values back into its labels.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SelectTests : GameTest
	{
		static string Label(string button)
		{
			return Host.Text("raceSetup/" + button + "/Label");
		}

		static GameObject Selected
		{
			get { return Host.Find("arenaGrid").GetComponent<UIGridSelected>().Selected; }
		}

		[Fact]
		public void ChoicesAreSavedUnderTheKeysTheRaceReads()
		{
			Load("select");
			// One click on each button from the defaults gives medium, elimination, 2 laps, 600
			// seconds and 3 AI players.
			foreach (string button in new[] { "difficulty", "gameType", "laps", "roundTime", "aiPlayers" })
				Host.Click("raceSetup/" + button);
			Assert.Equal("medium", PlayerPrefsWrapper.GetString("difficulty"));
			Assert.Equal("elimination", PlayerPrefsWrapper.GetString("selected_gameType"));
			Assert.Equal(2, PlayerPrefsWrapper.GetInt("LapNumber"));
			Assert.Equal(600, PlayerPrefsWrapper.GetInt("gameTime"));
			Assert.Equal(3, PlayerPrefsWrapper.GetInt("gameAIPlayers"));
			Host.Click("raceSetup/carDebug");
			Assert.Equal("Hummer", PlayerPrefsWrapper.GetString("car_body_model"));

			Host.Click("Button(drift)");
			Assert.Equal("drift", PlayerPrefsWrapper.GetString("gameType"));
			Host.Click("arenaGrid/Hill");
			Assert.Equal("Hill", PlayerPrefsWrapper.GetString("DriveLevel"));
			Assert.Equal("Hill", PlayerPrefsWrapper.GetString("scene"));
			Assert.Equal("Hill", Host.Text("raceSetup/selectedArena"));
			Host.Click("trialGrid/Medium");
			Assert.Equal("Medium", PlayerPrefsWrapper.GetString("TimeTrialDifficult"));
			Host.Click("flagGrid/flag_jp");
			Assert.Equal("flag_jp", PlayerPrefsWrapper.GetString("driver_flag_texture"));
			// The chosen flag is scaled to 1.15 while the others stay at 1.
			Assert.Equal(1.15f, Host.Find("flagGrid/flag_jp").transform.localScale.x, 3);
			Assert.Equal(1f, Host.Find("flagGrid/flag_uae").transform.localScale.x);

			// Reloading shows the saved values. The round time is shown in minutes, so 600 seconds
			// reads "10", 300 reads "5" and 180 reads "3".
			Load("select");
			Assert.Equal("medium", Label("difficulty"));
			Assert.Equal("2", Label("laps"));
			Assert.Equal("10", Label("roundTime"));
			Assert.Equal("3", Label("aiPlayers"));
			Assert.Equal("Hummer", Label("carDebug"));

			// One preset click sets difficulty, laps, AI players and quickMoney together.
			Host.Click("presets/preset(hard)");
			Assert.Equal("hard", PlayerPrefsWrapper.GetString("difficulty"));
			Assert.Equal(3, PlayerPrefsWrapper.GetInt("LapNumber"));
			Assert.Equal(5, PlayerPrefsWrapper.GetInt("gameAIPlayers"));
			Assert.Equal(300, PlayerPrefsWrapper.GetInt("quickMoney"));
		}

		[Fact]
		public void CyclingButtonsWrapAroundAfterTheLastEntry()
		{
			Load("select");
			// Four lap clicks bring the label back to 1. Three round-time clicks return to 5
			// minutes, three AI clicks to 1, four game-type clicks to lap, and two car clicks to
			// LandCruiser.
			for (int i = 0; i < 4; i++)
				Host.Click("raceSetup/laps");
			Assert.Equal("1", Label("laps"));
			Assert.Equal(1, PlayerPrefsWrapper.GetInt("LapNumber"));
			for (int i = 0; i < 3; i++)
				Host.Click("raceSetup/roundTime");
			Assert.Equal("5", Label("roundTime"));
			Assert.Equal(300, PlayerPrefsWrapper.GetInt("gameTime"));
			for (int i = 0; i < 3; i++)
				Host.Click("raceSetup/aiPlayers");
			Assert.Equal(1, PlayerPrefsWrapper.GetInt("gameAIPlayers"));
			for (int i = 0; i < 4; i++)
				Host.Click("raceSetup/gameType");
			Assert.Equal("lap", PlayerPrefsWrapper.GetString("selected_gameType"));
			Host.Click("raceSetup/carDebug");
			Host.Click("raceSetup/carDebug");
			Assert.Equal("LandCruiser", Label("carDebug"));
		}

		[Fact]
		public void NothingSavedShowsTheDefaultsAndOutOfListValuesFallBackToTheFirst()
		{
			// With nothing saved, the labels show easy, 1 lap, 5 minutes and 1 AI player, and
			// Desert is stored as the arena.
			Load("select");
			Assert.Equal("easy", Label("difficulty"));
			Assert.Equal("1", Label("laps"));
			Assert.Equal("5", Label("roundTime"));
			Assert.Equal("1", Label("aiPlayers"));
			Assert.Equal("Desert", PlayerPrefsWrapper.GetString("DriveLevel"));

			// Values outside the lists fall back to the first entry: 1000 seconds becomes 180 and
			// shows "3", 7 AI becomes 1, and "insane" becomes easy. The first round-time entry is
			// therefore not the 5-minute default.
			PlayerPrefsWrapper.SetInt("gameTime", 1000);
			PlayerPrefsWrapper.SetInt("gameAIPlayers", 7);
			PlayerPrefsWrapper.SetString("difficulty", "insane");
			Load("select");
			Assert.Equal("3", Label("roundTime"));
			Assert.Equal(180, PlayerPrefsWrapper.GetInt("gameTime"));
			Assert.Equal(1, PlayerPrefsWrapper.GetInt("gameAIPlayers"));
			Assert.Equal("easy", PlayerPrefsWrapper.GetString("difficulty"));
		}

		[Fact]
		public void ArrowsMoveTheArenaAndShiftTheGridAtItsEnds()
		{
			Load("select");
			// Left at the first arena keeps Desert selected but moves the grid to x 100. Two
			// rights select Hill and save it, and two more reach Snow with the grid back at 0.
			Host.Click("arrowLeft");
			Assert.Equal("Desert", Selected.name);
			Assert.Equal(100f, Host.Find("arenaGrid").transform.position.x);
			Host.Click("arrowRight");
			Host.Click("arrowRight");
			Assert.Equal("Hill", Selected.name);
			Assert.Equal("Hill", PlayerPrefsWrapper.GetString("DriveLevel"));
			Host.Click("arrowRight");
			Host.Click("arrowRight");
			Assert.Equal("Snow", Selected.name);
			Assert.Equal(0f, Host.Find("arenaGrid").transform.position.x);
		}
	}
}
