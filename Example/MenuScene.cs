/*
 * Registers the main menu and a bare options scene, builds the menu's objects and plays a scripted
 * walk through them. BuildMenu wires the loading manager, the two dialogs, the panels with their
 * radio buttons and commands, the level grid and the privacy popup. Play drives that menu by
 * clicking objects found by the paths BuildMenu gives them, so a renamed object must be renamed in
 * both places. Each step of Play starts from the state the previous step left, so steps cannot be
 * reordered freely.
 */
using System.Collections.Generic;
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The main menu: the start script, the single / multiplayer radio buttons, panels switched by
	/// commands, the dialogs, the privacy popup and a grid of levels.
	/// </summary>
	public static class MenuScene
	{
		/// <summary>
		/// Must run before the menu is built: BuildMenu loads the popup through Resources.Load by
		/// the name registered here.
		/// </summary>
		public static void Register()
		{
			Scenes.Add("menu", "main menu: start, navigation by commands, dialogs, privacy popup, level grid", BuildMenu, Play);
			// With no description and no play action, options_menu is only built, when the options
			// command loads it.
			Scenes.Add("options_menu", null, BuildOptionsMenu, null);
			// This name is shared by the Resources.Load call in BuildMenu and by the
			// "PrivacyPolicyPopup(Clone)/Label" path Play reads.
			Engine.RegisterResource("PrivacyPolicyPopup", Engine.Prefab("PrivacyPolicyPopup", go =>
				Label(go, "Label", "Privacy policy: we keep your settings on this device.")));
		}

		static void BuildMenu()
		{
			GameObject manager = Obj("manager");
			// The indicator is a child of manager, which is why Play can read its state at
			// "manager/loading".
			manager.AddComponent<Manager>().loadingIndicator = Obj("loading", manager);

			// The dialogs GuiManager opens.
			GameObject gui = Obj("GUI");
			GuiManager guiManager = gui.AddComponent<GuiManager>();
			guiManager.messageBox = Obj("messageBox", gui);
			// Each element's type field gives its role in the box; the Message element also gets a
			// label child, read by Play at "messageBox/Message/Label".
			Add<message_button_element>(guiManager.messageBox, "Message", e => e.type = message_button_element.ElementType.Message);
			// Looked up by the path of the element just added, so the element's name and this path
			// must agree.
			DynamicLabel(Find("messageBox/Message"), "Label");
			Add<message_button_element>(guiManager.messageBox, "Button1", e => e.type = message_button_element.ElementType.Button1);
			guiManager.okCancelBox = Obj("okCancelBox", gui);
			GameObject question = Add<ok_cancel_message_element>(guiManager.okCancelBox, "Message", e => e.type = ok_cancel_message_element.ElementType.Message).gameObject;
			DynamicLabel(question, "Label");
			Add<ok_cancel_message_element>(guiManager.okCancelBox, "OK", e => e.type = ok_cancel_message_element.ElementType.OkButton);
			Add<ok_cancel_message_element>(guiManager.okCancelBox, "Cancel", e => e.type = ok_cancel_message_element.ElementType.CancelButton);
			// Every child of the question box starts hidden; Play tells whether the question is
			// open from the OK child's activeInHierarchy.
			foreach (Transform child in guiManager.okCancelBox.transform)
				child.gameObject.SetActiveRecursively(false);

			// The panels: the main buttons, and the profiles panel a command switches to.
			GameObject mainPanel = Obj("mainPanel");
			GameObject profilesPanel = Obj("profilesPanel");
			// Starts hidden; the profiles command activates the panel recursively, which brings
			// this title up with it.
			Inactive(Label(profilesPanel, "title", "Profiles").gameObject);
			GameObject single = Obj("singlePlayer", mainPanel);
			// The title text comes from the localization key, which Play prints together with the
			// current language.
			Label(single, "title").gameObject.AddComponent<UILocalize2>().key = "Single Player";
			GameObject multi = Obj("multiPlayer", mainPanel);
			Label(multi, "title").gameObject.AddComponent<UILocalize2>().key = "Multiplayer";

			UIRadioButton singleButton = Obj("Button(single)", mainPanel).AddComponent<UIRadioButton>();
			Add<UISlicedSprite>(singleButton.gameObject, "Background");
			UIRadioButton multiButton = Obj("Button(multi)", mainPanel).AddComponent<UIRadioButton>();
			Add<UISlicedSprite>(multiButton.gameObject, "Background");
			// Each radio button shows its own panel and hides the other: clicking multi enables
			// multiPlayer and disables singlePlayer.
			foreach (UIRadioButton b in new[] { singleButton, multiButton })
			{
				b.activeColor = Color.yellow;
				b.orginalColor = Color.white;
				b.onActivateEnable = new[] { b == singleButton ? single : multi };
				b.onActivateDisable = new[] { b == singleButton ? multi : single };
				// Every array field is assigned, the unused ones as empty arrays.
				b.onDeActivateEnable = new GameObject[0];
				b.onDeActivateDisable = new GameObject[0];
				b.forwardActivate = new GameObject[0];
				b.forwardActivateByName = new string[0];
				b.forwardDeActivate = new GameObject[0];
			}

			// The first entry points at profilesPanel by reference, the second at mainPanel by
			// name; both act recursively.
			ActivateCommand toProfiles = Obj("Button(profiles)", mainPanel).AddComponent<ActivateCommand>();
			toProfiles.activateList = new List<ActivateCommand.Activate>
			{
				new ActivateCommand.Activate { obj = profilesPanel, activate = true, recursively = true },
				new ActivateCommand.Activate { objectName = "mainPanel", activate = false, recursively = true },
			};
			LoadMenuCommand toOptions = Obj("Button(options)", mainPanel).AddComponent<LoadMenuCommand>();
			toOptions.menuScene = "options_menu";
			// The command names its target and method as strings, so "manager" and "HideLoading"
			// must match the object name and the Manager method.
			SendMessageCommand hideLoading = Obj("Button(stop)", mainPanel).AddComponent<SendMessageCommand>();
			hideLoading.ObjectName = "manager";
			hideLoading.Function = "HideLoading";
			hideLoading.data = "Get Games";

			// The level grid.
			UIGridSelected grid = Obj("levelsGrid").AddComponent<UIGridSelected>();
			// Each level item has a frame, a name label and an alpha rule: 1 when selected, 0.4
			// otherwise, which ShowGrid reads from the label's colour.
			foreach (string level in new[] { "Desert", "City", "Hill" })
			{
				GameObject item = Obj(level, grid.gameObject);
				Add<UISprite>(item, "frame");
				Label(item, "name", level);
				UIGridChangeAlphaOnSelect alpha = item.AddComponent<UIGridChangeAlphaOnSelect>();
				alpha.selectedAlpha = 1f;
				alpha.unselectedAlpha = 0.4f;
				item.AddComponent<leaderBoardOnSelect>();
			}

			// The cast holds because Register stored a GameObject prefab under this name.
			Obj("privacy").AddComponent<PrivacyPolicyExampleUsage>().PrivacyPolicyPrefab = (GameObject)Resources.Load("PrivacyPolicyPopup");
			Obj("mainMenu").AddComponent<telvabex_mainMenu_init>();
		}

		static void BuildOptionsMenu()
		{
			GameObject root = Obj("options_menu");
			Label(root, "title", "Options");
		}

		static void Play()
		{
			Say("== main menu");
			Application.LoadLevel("menu");
			// Two frames let the new scene's components start before anything is read.
			Engine.Run(2);
			ShowSettings("Money", "car_body_model", "LandCruiser_locked_status", "ControlType");
			Say("  language: " + Language.CurrentLanguage() + ", single player title: " + Text("mainPanel/singlePlayer/title"));
			ShowScreen();

			Say("== the multiplayer radio button, then single player again");
			Click("Button(multi)");
			ShowScreen();
			Click("Button(single)");
			ShowScreen();

			Say("== Profiles (an ActivateCommand), then Back");
			Click("Button(profiles)");
			ShowScreen();
			Back();
			ShowScreen();
			Say("  (Back shows every child of the panel again; the single player button picks its panel)");
			Click("Button(single)");

			Say("== Options (a LoadMenuCommand loads options_menu over the menu), then Back");
			Click("Button(options)");
			ShowScreen();
			Back();
			ShowScreen();

			Say("== a SendMessageCommand hands its data (\"Get Games\") to the manager's HideLoading");
			// Puts "Get Games" into the manager's loading list so the command's Do, which sends
			// that same string, has an entry to act on.
			Manager.Instance.ShowLoading("Get Games", false);
			Say("  loading: " + string.Join(", ", Manager.Instance.Loading));
			Find("Button(stop)").GetComponent<SendMessageCommand>().Do();
			Say("  loading: " + string.Join(", ", Manager.Instance.Loading) + " (indicator shown: " + Find("manager/loading").activeInHierarchy + ")");

			Say("== a message, then an OK/Cancel question whose OK activates multiplayer");
			GuiManager gui = Object.FindObjectOfType<GuiManager>();
			gui.ShowMessage("Welcome back!", 2, Color.green);
			Say("  message: " + Text("messageBox/Message/Label"));
			// 150 frames make 3 s at the 50 frames a second used throughout, longer than the 2 s
			// passed to ShowMessage.
			Engine.Run(150);
			Say("  after 3 s the message box is " + (Find("GUI/messageBox").activeInHierarchy ? "open" : "closed"));
			gui.ShowOk_Cancel(Find("Button(multi)"), "Switch to multiplayer?", "Activate");
			Say("  question: " + Text("okCancelBox/Message/Label"));
			Click("okCancelBox/Cancel");
			Say("  Cancel: multiplayer shown " + Find("mainPanel/multiPlayer").activeInHierarchy + ", question open " + Find("GUI/okCancelBox/OK").activeInHierarchy);
			// The question is opened a second time so the OK click has a box to act on.
			gui.ShowOk_Cancel(Find("Button(multi)"), "Switch to multiplayer?", "Activate");
			Click("okCancelBox/OK");
			Say("  OK: multiplayer shown " + Find("mainPanel/multiPlayer").activeInHierarchy);

			Say("== the privacy popup made at start");
			Say("  " + Text("PrivacyPolicyPopup(Clone)/Label"));

			Say("== the level grid: City, then Hill");
			Click("levelsGrid/City");
			ShowGrid();
			Click("levelsGrid/Hill");
			ShowGrid();
		}

		/// <summary>The back key: Manager undoes the last command.</summary>
		public static void Back()
		{
			// The key is held for one frame and released on the next, so each call is a single
			// press and Escape is up again for the following step.
			Input.SetKey(KeyCode.Escape, true);
			Engine.Frame();
			Input.SetKey(KeyCode.Escape, false);
			Engine.Frame();
		}

		static void ShowGrid()
		{
			UIGridSelected grid = Find("levelsGrid").GetComponent<UIGridSelected>();
			// Prints each item's name, marks the one the grid holds as Selected, and shows the
			// alpha of its name label.
			foreach (Transform item in grid.transform)
				Say("  " + item.gameObject.name + (item.gameObject == grid.Selected ? " (selected)" : "") + " alpha " + item.Find("name").GetComponent<UILabel>().color.a);
		}
	}
}
