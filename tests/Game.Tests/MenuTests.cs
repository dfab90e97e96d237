/*
 * Covers the main menu scene and the save store behind it. Loading the menu writes default money,
 * car and control type, but keeps values already set. Commands opened by buttons are undone newest
 * first by MenuScene.Back. Message and ok/cancel boxes route their answer to a target object.
 * Further tests cover grid selection alpha, radio groups, start-triggered commands, the DataChunk
 * text round trip, and settings that survive a quit and restart.
 */
using System.Collections.Generic;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MenuTests : GameTest
	{
		static bool Shown(string path)
		{
			// activeInHierarchy, so a child counts as hidden when any of its parents is inactive.
			return Host.Find(path).activeInHierarchy;
		}

		[Fact]
		public void MenuStartSavesDefaultsAndShowsSinglePlayer()
		{
			Load("menu");
			Assert.Equal(10000, PlayerPrefsWrapper.GetInt("Money"));
			Assert.Equal("LandCruiser", PlayerPrefsWrapper.GetString("car_body_model"));
			Assert.Equal("Joystick", PlayerPrefsWrapper.GetString("ControlType"));
			Assert.True(Shown("mainPanel/singlePlayer"));
			Assert.False(Shown("mainPanel/multiPlayer"));
			Assert.Equal("Single Player", Host.Text("mainPanel/singlePlayer/title"));
		}

		[Fact]
		public void MenuStartKeepsAChosenCarAndControl()
		{
			PlayerPrefsWrapper.SetString("car_body_model", "Hummer");
			PlayerPrefsWrapper.SetString("ControlType", "Steering");
			Load("menu");
			Assert.Equal("Hummer", PlayerPrefsWrapper.GetString("car_body_model"));
			// Keeping a chosen car also writes its locked status as "false".
			Assert.Equal("false", PlayerPrefsWrapper.GetString("Hummer_locked_status"));
			Assert.Equal("Steering", PlayerPrefsWrapper.GetString("ControlType"));
		}

		[Fact]
		public void CommandsSwitchPanelsAndBackRestoresThem()
		{
			Load("menu");
			Host.Click("Button(profiles)");
			Assert.True(Shown("profilesPanel/title"));
			Assert.False(Shown("mainPanel/Button(single)"));
			MenuScene.Back();
			Assert.False(Shown("profilesPanel/title"));
			Assert.True(Shown("mainPanel/Button(single)"));

			Host.Click("Button(options)");
			Assert.NotNull(GameObject.Find("options_menu"));
			MenuScene.Back();
			Assert.Null(GameObject.Find("options_menu"));

			// The stop button's command clears the pending loading entry and leaves no command to
			// undo.
			Manager.Instance.ShowLoading("Get Games", false);
			Host.Find("Button(stop)").GetComponent<SendMessageCommand>().Do();
			Assert.Empty(Manager.Instance.Loading);
			Assert.False(Manager.Instance.HasCommand());
		}

		[Fact]
		public void OkSendsTheMessageToTheSenderAndCancelDoesNot()
		{
			Load("menu");
			GuiManager gui = Object.FindObjectOfType<GuiManager>();
			gui.ShowMessage("Hello", 1, Color.red);
			Assert.Equal("Hello", Host.Text("messageBox/Message/Label"));
			// After 60 engine runs, the message shown with a duration of 1 has closed.
			Engine.Run(60);
			Assert.False(Shown("GUI/messageBox"));

			// The box keeps the target and message name; Cancel sends nothing, so the multiplayer
			// panel stays hidden.
			gui.ShowOk_Cancel(Host.Find("Button(multi)"), "Switch?", "Activate");
			Assert.Equal("Switch?", Host.Text("okCancelBox/Message/Label"));
			Host.Click("okCancelBox/Cancel");
			Assert.False(Shown("mainPanel/multiPlayer"));
			Assert.False(Shown("GUI/okCancelBox/OK"));

			gui.ShowOk_Cancel(Host.Find("Button(multi)"), "Switch?", "Activate");
			Host.Click("okCancelBox/OK");
			// OK sends "Activate" to the button, which shows the multiplayer panel.
			Assert.True(Shown("mainPanel/multiPlayer"));
		}

		[Fact]
		public void PrivacyPopupIsMadeAtStart()
		{
			Load("menu");
			Assert.Single(Object.FindObjectsOfType<PrivacyPolicyExampleUsage>());
			Assert.NotNull(GameObject.Find("PrivacyPolicyPopup(Clone)"));
		}

		[Fact]
		public void GridSelectionMovesTheSelectedAlpha()
		{
			Load("menu");
			UIGridSelected grid = Host.Find("levelsGrid").GetComponent<UIGridSelected>();
			Assert.Equal("Desert", grid.Selected.name);
			Host.Click("levelsGrid/Hill");
			Assert.Equal("Hill", grid.Selected.name);
			// The selected item gets full alpha, while the others get a 0.4 frame alpha and have
			// their alpha component disabled.
			Assert.Equal(1f, Host.Find("levelsGrid/Hill/name").GetComponent<UILabel>().color.a);
			Assert.Equal(0.4f, Host.Find("levelsGrid/Desert/frame").GetComponent<UISprite>().color.a);
			Assert.False(Host.Find("levelsGrid/Desert").GetComponent<UIGridChangeAlphaOnSelect>().enabled);
		}

		[Fact]
		public void BackUndoesTheLastCommandFirst()
		{
			Load("menu");
			Host.Click("Button(options)");
			Host.Click("Button(profiles)");
			// Options and then profiles were opened. The first Back closes profiles only, and the
			// second closes options and empties the stack.
			MenuScene.Back();
			Assert.False(Shown("profilesPanel/title"));
			Assert.NotNull(GameObject.Find("options_menu"));
			MenuScene.Back();
			Assert.Null(GameObject.Find("options_menu"));
			Assert.False(Manager.Instance.HasCommand());
		}

		[Fact]
		public void ACommandTriggeredOnStartIsDoneOnce()
		{
			Load("menu");
			ActivateCommand onStart = new GameObject("auto").AddComponent<ActivateCommand>();
			onStart.activateList = new List<ActivateCommand.Activate> { new ActivateCommand.Activate { objectName = "profilesPanel", activate = true } };
			onStart.trigger = Command.TriggerType.OnStart;
			Engine.Run(5);
			// Five frames after the trigger, commandsRoot holds a single ActivateCommand; this is
			// the test's check that the start command ran once.
			Assert.Single(Host.Find("commandsRoot").GetComponentsInChildren<ActivateCommand>());
		}

		[Fact]
		public void ActivatingARadioButtonDeactivatesTheOthersOfItsGroup()
		{
			Load("menu");
			UIRadioButton single = Host.Find("Button(single)").GetComponent<UIRadioButton>();
			UIRadioButton multi = Host.Find("Button(multi)").GetComponent<UIRadioButton>();
			Host.Click("Button(multi)");
			Assert.True(multi.isActive);
			Assert.False(single.isActive);
			// The inactive button's background turns white and the active one's turns yellow.
			Assert.Equal(Color.white, Host.Find("Button(single)/Background").GetComponent<UISlicedSprite>().color);
			Assert.Equal(Color.yellow, Host.Find("Button(multi)/Background").GetComponent<UISlicedSprite>().color);
		}

		[Fact]
		public void DataChunkTextRoundTripsEveryType()
		{
			DataChunk chunk = new DataChunk("Profile1", DataChunk.SaveType.SaveMemory);
			chunk.SetString("name", "Sam");
			chunk.SetInt("Money", 250);
			chunk.SetFloat("volume", 0.5f);
			DataChunk copy = new DataChunk("Profile1", DataChunk.SaveType.SaveMemory);
			// The Dump text is read back by Set on a second chunk, restoring the string, int and
			// float values.
			copy.Set(chunk.Dump());
			Assert.Equal("Sam", copy.GetString("name"));
			Assert.Equal(250, copy.GetInt("Money"));
			Assert.Equal(0.5f, copy.GetFloat("volume"));
			// A new locally saved chunk starts with no keys from the memory chunks above.
			Assert.False(new DataChunk("x", DataChunk.SaveType.SaveLocally).HasKey("name"));
		}

		[Fact]
		public void SettingsSurviveQuittingTheGame()
		{
			PlayerPrefsWrapper.SetInt("Money", 42);
			PlayerPrefsWrapper.SetString("saved", "no");
			// "no" is saved explicitly and "yes" is only set afterwards; reading "yes" after the
			// restart shows that Quit saves as well.
			PlayerPrefsWrapper.Save();
			PlayerPrefsWrapper.SetString("saved", "yes");
			Example.Program.Quit();
			Example.Program.Start();
			Assert.Equal(42, PlayerPrefsWrapper.GetInt("Money"));
			Assert.Equal("yes", PlayerPrefsWrapper.GetString("saved"));
			// A key that was never set reads back as an empty string.
			Assert.Equal(string.Empty, PlayerPrefsWrapper.GetString("missing"));
		}
	}
}
