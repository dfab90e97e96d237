/*
 * Builds the pre-race "select" scene and a scripted walk through it that prints labels and saved
 * settings. Register hands BuildSelect and Play to Scenes.Add. BuildSelect puts list buttons,
 * preset and mode radio buttons, and arena, trial and flag grids in place through the helpers
 * Cycle, Mode, Preset and Grid. Play loads the scene, runs frames, clicks objects by path and
 * reports through ShowChoices, ShowArena and ShowSettings, so its paths must match the names the
 * builders give.
 */
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The pre-race screens: buttons that cycle difficulty, game type, laps, round time, AI count
	/// and a car; difficulty presets; path-mode radio buttons; grids of arenas (with arrows), time-trial difficulties and
	/// flags whose choice is saved and shown.
	/// </summary>
	public static class SelectScene
	{
		public static void Register()
		{
			// Because a play action is passed, Scenes.Add stores this description, and
			// Scenes.About returns it for "select".
			Scenes.Add("select", "pre-race choices: cycling buttons, mode buttons, arena / time-trial / flag grids, arena arrows", BuildSelect, Play);
		}

		static void BuildSelect()
		{
			// The list buttons, mode buttons, arrows and selected-arena label hang under
			// raceSetup, which is why Play and ShowChoices read them as raceSetup/<name>.
			GameObject panel = Obj("raceSetup");
			// The keys the race and the lobby read: difficulty (RaceResults, lobby), selected_gameType (race).
			Cycle(panel, "difficulty", "difficulty", "easy", "medium", "hard");
			Cycle(panel, "gameType", "selected_gameType", "lap", "elimination", "checkpoint", "practice");
			// Difficulty presets (radio buttons): each writes its laps, rivals and rewards.
			GameObject presets = Obj("presets", panel);
			// For hard (laps 3, rivals 5, money 300), Preset derives xpValue 30 and starValue 15;
			// easy gives 10 and 5.
			Preset(presets, "easy", 1, 1, 100);
			Preset(presets, "medium", 2, 3, 200);
			Preset(presets, "hard", 3, 5, 300);
			// Each button gets a child named Label, which ShowChoices reads; the lap list 1, 2, 3,
			// 5 is the sequence Play's extra clicks print.
			Add<telvabex_changeLapButton>(panel, "laps", b => { b.times = new[] { 1, 2, 3, 5 }; b.timeLabel = Label(b.gameObject, "Label"); });
			// Play later saves gameTime 1000, a value outside 3, 5, 10, and reopens the screen to
			// print what this button shows.
			Add<telvabex_changeTimeButton>(panel, "roundTime", b => { b.times = new[] { 3, 5, 10 }; b.timeLabel = Label(b.gameObject, "Label"); });
			Add<telvabex_changeAIPlayerButton>(panel, "aiPlayers", b => { b.aiPlayers = new[] { 1, 3, 5 }; b.aiLabel = Label(b.gameObject, "Label"); });
			// Its key car_body_model is not among those ShowChoices prints, so only the label
			// shows the car choice.
			Add<telvabex_selectCarDebug>(panel, "carDebug", b => { b.list = new[] { "LandCruiser", "Hummer" }; b.label = Label(b.gameObject, "Label"); b.prefKey = "car_body_model"; });

			// Path-mode buttons: the game type the path and time-trial modes read.
			UILabelDynamic modeLabel = DynamicLabel(panel, "modeLabel");
			Mode(panel, "Button(time)", "time", modeLabel);
			Mode(panel, "Button(drift)", "drift", modeLabel);

			UILabel selectedLabel = Label(panel, "selectedArena");
			selectedLabel.gameObject.AddComponent<UILocalize2>();
			// Grid makes root objects, not children of raceSetup, so Play finds arenaGrid by its
			// own name; Snow is the last of the four items.
			UIGridSelected arenas = Grid("arenaGrid", "Desert", "City", "Hill", "Snow");
			arenas.gameObject.AddComponent<telvabex_DriveSetter>();
			arenas.gameObject.AddComponent<telvabex_showSelected>().selectedLabel = selectedLabel;
			// Both arrows use a shift of 100; ShowArena prints the grid's x position so that any
			// movement shows.
			Add<telvabex_arena_nextButton>(panel, "arrowLeft", a => { a.type = telvabex_arena_nextButton.NextType.Left; a.boarderShift = 100f; });
			Add<telvabex_arena_nextButton>(panel, "arrowRight", a => { a.type = telvabex_arena_nextButton.NextType.Right; a.boarderShift = 100f; });

			Grid("trialGrid", "Easy", "Medium", "Hard").gameObject.AddComponent<telvabex_TimeSetter>();

			// The flag grid is built by hand rather than through Grid, because its items need
			// flagInformation and a texture child instead of LevelInformation.
			UIGridSelected flags = Obj("flagGrid").AddComponent<UIGridSelected>();
			flags.gameObject.AddComponent<telvabex_flagSetter>();
			foreach (string flag in new[] { "flag_uae", "flag_uk", "flag_jp" })
			{
				GameObject item = Obj(flag, flags.gameObject);
				// The item's fileName and its texture's File are both the flag's name; Play later
				// reads each texture's tint.
				item.AddComponent<flagInformation>().fileName = flag;
				Add<UITextureDynamic>(item, "texture").File = flag;
			}
		}

		static void Cycle(GameObject parent, string name, string key, params string[] values)
		{
			// The params array from Cycle becomes the button's list, and the label is made after
			// the key is set.
			Add<telvabex_selectFromList>(parent, name, b => { b.list = values; b.prefKey = key; b.label = Label(b.gameObject, "Label"); });
		}

		static void Mode(GameObject parent, string name, string type, UILabelDynamic label)
		{
			UIRadioButton button = Obj(name, parent).AddComponent<UIRadioButton>();
			button.myGroup = 2;
			// Every target array is empty, so the button is given no objects to enable, disable or
			// forward; group 2 keeps it apart from the presets' group 3.
			button.onActivateEnable = button.onActivateDisable = new GameObject[0];
			button.onDeActivateEnable = button.onDeActivateDisable = new GameObject[0];
			button.forwardActivate = button.forwardDeActivate = new GameObject[0];
			button.forwardActivateByName = new string[0];
			gameTypeInfo info = button.gameObject.AddComponent<gameTypeInfo>();
			info.name = type;
			info.gameTypeLabel = label;
		}

		static void Preset(GameObject parent, string difficulty, int laps, int rivals, int money)
		{
			UIRadioButton button = Build.Radio(Obj("preset(" + difficulty + ")", parent));
			button.trigger = UIRadioButton.Trigger.OnClick;
			button.myGroup = 3;
			difficultyInfo info = button.gameObject.AddComponent<difficultyInfo>();
			info.clearPrefsOnStart = false;
			info.diffValue = difficulty;
			info.lapValue = laps;
			info.oppValue = rivals;
			info.moneyValue = money;
			// Integer division: money 100 gives 10 XP, 200 gives 20, 300 gives 30.
			info.xpValue = money / 10;
			info.starValue = laps * 5;
		}

		static UIGridSelected Grid(string name, params string[] items)
		{
			// Each item gets a LevelInformation; the grid is returned so the caller can add its
			// setter component.
			UIGridSelected grid = Obj(name).AddComponent<UIGridSelected>();
			foreach (string item in items)
				Obj(item, grid.gameObject).AddComponent<LevelInformation>();
			return grid;
		}

		static void Play()
		{
			Say("== the race setup, first visit (nothing saved)");
			Application.LoadLevel("select");
			// Two frames run after each load before anything is read.
			Engine.Run(2);
			ShowChoices();

			Say("== each button clicked once");
			foreach (string button in new[] { "difficulty", "gameType", "laps", "roundTime", "aiPlayers", "carDebug" })
				Click("raceSetup/" + button);
			ShowChoices();

			Say("== the hard difficulty preset: its laps, rivals and rewards");
			Click("presets/preset(hard)");
			ShowSettings("difficulty", "LapNumber", "gameAIPlayers", "quickMoney", "quickXP", "quickStar");

			Say("== laps clicked three more times: 3, 5, then back to 1");
			for (int i = 0; i < 3; i++)
			{
				Click("raceSetup/laps");
				Say("  laps " + Text("raceSetup/laps/Label") + ", LapNumber = " + PlayerPrefsWrapper.GetInt("LapNumber"));
			}

			Say("== a round time saved outside the list (1000 s) is replaced by the first entry when the screen opens");
			// Saved before the reload, so the screen opens with this value already stored.
			PlayerPrefsWrapper.SetInt("gameTime", 1000);
			Application.LoadLevel("select");
			Engine.Run(2);
			ShowChoices();

			Say("== path mode: the drift button");
			Click("Button(drift)");
			ShowSettings("gameType");
			Say("  mode label: " + Text("raceSetup/modeLabel"));

			Say("== arenas: the first is selected on opening; the right arrow");
			ShowArena();
			Click("arrowRight");
			ShowArena();
			Say("-- Snow, the last, chosen in the grid; the right arrow at the end of the grid: the selection stays and the grid shifts left");
			// Snow is clicked directly before the right arrow, so the arrow acts from the last
			// item.
			Click("arenaGrid/Snow");
			Click("arrowRight");
			ShowArena();
			Say("-- the left arrow");
			Click("arrowLeft");
			ShowArena();

			Say("== time-trial difficulty and flag");
			Click("trialGrid/Hard");
			Click("flagGrid/flag_uk");
			ShowSettings("TimeTrialDifficult", "driver_flag_texture");
			// Every flag is listed with its scale and tint, not only the chosen one.
			foreach (Transform flag in Find("flagGrid").transform)
				Say("  " + flag.name + " scale " + flag.localScale.x + ", tint " + flag.Find("texture").GetComponent<UITextureDynamic>().TextureColor);
		}

		static void ShowChoices()
		{
			Say("  labels: difficulty " + Text("raceSetup/difficulty/Label") + ", game type " + Text("raceSetup/gameType/Label")
				+ ", laps " + Text("raceSetup/laps/Label") + ", minutes " + Text("raceSetup/roundTime/Label")
				+ ", AI cars " + Text("raceSetup/aiPlayers/Label") + ", car " + Text("raceSetup/carDebug/Label"));
			// Only these five keys are printed; the car key is not.
			ShowSettings("difficulty", "selected_gameType", "LapNumber", "gameTime", "gameAIPlayers");
		}

		static void ShowArena()
		{
			GameObject grid = Find("arenaGrid");
			// Selected must be set when this runs; the first call comes after the scene has
			// opened.
			Say("  selected " + grid.GetComponent<UIGridSelected>().Selected.name + ", label " + Text("raceSetup/selectedArena")
				+ ", grid x " + grid.transform.position.x);
			ShowSettings("DriveLevel", "scene");
		}
	}
}
