using System;
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The profiles screen: three slots (ProfileGui, ProfileButton), the info view of a slot
	/// (ProfileInfo) with its name field, select, delete, login and sync buttons, the dialogs, the
	/// register and new-password forms, and the ProfileManager beside the Manager. The account scene
	/// is the same screen.
	/// </summary>
	public static class ProfilesScene
	{
		public static void Register()
		{
			Scenes.Add("profiles", "profiles screen: create, select, rename, delete in three slots; level scores (server first)", Build, Play);
		}

		public static void Build()
		{
			GameObject manager = Obj("manager");
			manager.AddComponent<Manager>().loadingIndicator = Obj("loading", manager);
			manager.AddComponent<ProfileManager>();

			// The dialogs: messages (with two buttons for a choice), OK/Cancel, and the login.
			GameObject gui = Obj("GUI");
			GuiManager guiManager = gui.AddComponent<GuiManager>();
			guiManager.messageBox = Obj("messageBox", gui);
			foreach (message_button_element.ElementType type in new[] { message_button_element.ElementType.Message, message_button_element.ElementType.Button1, message_button_element.ElementType.Button2 })
				DynamicLabel(Add<message_button_element>(guiManager.messageBox, type.ToString(), e => e.type = type).gameObject, "Label");
			guiManager.okCancelBox = Obj("okCancelBox", gui);
			DynamicLabel(Add<ok_cancel_message_element>(guiManager.okCancelBox, "Message", e => e.type = ok_cancel_message_element.ElementType.Message).gameObject, "Label");
			Add<ok_cancel_message_element>(guiManager.okCancelBox, "OK", e => e.type = ok_cancel_message_element.ElementType.OkButton);
			Add<ok_cancel_message_element>(guiManager.okCancelBox, "Cancel", e => e.type = ok_cancel_message_element.ElementType.CancelButton);
			guiManager.logInBox = Obj("logInBox", gui);
			guiManager.logInName = DynamicLabel(guiManager.logInBox, "login");
			guiManager.logInPassword = DynamicLabel(guiManager.logInBox, "password");
			Add<message_button_element>(guiManager.logInBox, "OK", e => { e.type = message_button_element.ElementType.Button1; e.command = "LogIn"; });
			foreach (GameObject box in new[] { guiManager.okCancelBox, guiManager.logInBox })
				foreach (Transform child in box.transform)
					child.gameObject.SetActiveRecursively(false);

			// The info view of a slot; ProfileGui hides its children at start.
			GameObject info = Obj("ProfileInfo");
			ProfileInfo profileInfo = info.AddComponent<ProfileInfo>();
			profileInfo.moneyLabel = DynamicLabel(info, "money");
			profileInfo.xpLabel = DynamicLabel(info, "stars");
			profileInfo.loginState = DynamicLabel(info, "loginState");
			profileInfo.profileName = Label(info, "name").gameObject.AddComponent<SetUsername>();
			profileInfo.input = Obj("input", info);
			Button(profileInfo.input, "login", "manager", "CheckForLogInAndSync");
			Button(info, "select", "ProfileGui", "Load");
			Button(info, "delete", "ProfileGui", "ShowDeleteMessage");
			Button(info, "sync", "manager", "DoProfileSync");

			GameObject slots = Obj("ProfileGui");
			slots.AddComponent<ProfileGui>().messageGui = info;
			for (int i = 1; i <= 3; i++)
			{
				GameObject slot = Obj("Profile" + i, slots);
				ProfileButton button = slot.AddComponent<ProfileButton>();
				button.key = "Profile" + i;
				button.label = DynamicLabel(slot, "Label");
				Radio(slot);
			}

			// The account forms, each opened by an ActivateCommand, so a success (which pops the last
			// command) closes it.
			GameObject register = Obj("RegisterForm");
			RegisterButton registerButton = Obj("register", register).AddComponent<RegisterButton>();
			registerButton.name = DynamicLabel(register, "name");
			registerButton.password = DynamicLabel(register, "password");
			registerButton.email = DynamicLabel(register, "email");
			registerButton.error = DynamicLabel(register, "error");
			Radio(registerButton.gameObject);
			GameObject recover = Obj("PasswordForm");
			RequestPasswordButton send = Obj("send", recover).AddComponent<RequestPasswordButton>();
			send.email = DynamicLabel(recover, "email");
			Radio(send.gameObject);
			foreach (GameObject form in new[] { register, recover })
			{
				ActivateCommand open = Obj("Button(" + form.name + ")").AddComponent<ActivateCommand>();
				open.activateList = new System.Collections.Generic.List<ActivateCommand.Activate> { new ActivateCommand.Activate { obj = form, activate = true, recursively = true } };
				foreach (Transform child in form.transform)
					child.gameObject.SetActiveRecursively(false);
			}
		}

		static void Button(GameObject parent, string name, string target, string function)
		{
			Add<SendMessageCommand>(parent, name, c => { c.ObjectName = target; c.Function = function; });
		}

		static void Play()
		{
			Say("== the profiles screen (backend at " + PlayerPrefsWrapper.GetString("ServerUrl") + ")");
			Open("profiles");
			ShowSlots();

			Say("== Profile1: view the slot, type the name Alex, select it (an empty slot is created)");
			Create("Profile1", "Alex");
			ShowSlots();
			Say("== Profile2: create Sam, then play: money and stars go to the selected profile");
			Create("Profile2", "Sam");
			PlayerPrefsWrapper.SetInt("Money", 2500);
			PlayerPrefsWrapper.SetInt("Star", 7);
			PlayerPrefsWrapper.Save();
			View("Profile2");
			ShowInfo();
			View("Profile1");
			ShowInfo();
			Say("== rename Profile2 to Samira in its info view");
			View("Profile2");
			Rename("Samira");
			ShowInfo();

			Say("== level scores of Profile2 (after a sync made its sqlite profile): desert 50 then 80, city 60");
			Press("ProfileInfo/sync");
			WaitForServer();
			Say("  " + Message());
			PushScores(1);
			Say("  overall score " + PRMGR.Instance.GetProfileScore(1) + " (the average of each level's best)");

			Say("== Profile3: create Temp, then delete it (OK in the question)");
			Create("Profile3", "Temp");
			View("Profile3");
			Press("ProfileInfo/delete");
			Say("  question: " + Text("okCancelBox/Message/Label"));
			Click("okCancelBox/OK");
			MenuScene.Back();
			ShowSlots();

			Say("== harmless mistakes: a score for slot 5, the info view pointed at slot 3 (only 0 to 2 exist)");
			PRMGR.Instance.PushProfileScore(5, "desert", 99);
			UnityEngine.Object.FindObjectOfType<ProfileManager>().ProfileViewIndex = 3;
			Say("  slot 5 score " + PRMGR.Instance.GetProfileScore(5) + ", viewed slot still " + UnityEngine.Object.FindObjectOfType<ProfileManager>().ProfileViewIndex);

			Say("== restart the game: the slots, the values and the scores are read back");
			Program.Start();
			Open("profiles");
			ShowSlots();
			View("Profile2");
			ShowInfo();
			Say("  Profile2 overall score " + PRMGR.Instance.GetProfileScore(1) + ", file " + System.IO.Path.GetFileName(Application.persistentDataPath + "/profile_1.sqlite") + " " + System.IO.File.Exists(Application.persistentDataPath + "/profile_1.sqlite"));
			MenuScene.Back();
		}

		/// <summary>Loads the scene and lets the start-up sync of the selected profile finish.</summary>
		public static void Open(string scene)
		{
			Application.LoadLevel(scene);
			Engine.Run(10);
			WaitForServer();
		}

		/// <summary>Runs frames until nothing is loading (a request and its follow-ups are done).</summary>
		public static void WaitForServer()
		{
			Engine.RunUntil(() => Manager.Instance.Loading.Length == 0 && !SDNet.Instance.IsBusy, 600);
		}

		public static string Message()
		{
			return UnityEngine.Object.FindObjectOfType<GuiManager>().lastMessage.Replace("\n", " / ");
		}

		/// <summary>NGUI's button message: the button's SendMessageCommand is done.</summary>
		public static void Press(string button)
		{
			Find(button).GetComponent<SendMessageCommand>().Do();
			Engine.Frame();
		}

		/// <summary>A click on a slot opens its info view.</summary>
		public static void View(string slot)
		{
			if (!Find("ProfileGui/" + slot).activeInHierarchy)
				MenuScene.Back();
			Click("ProfileGui/" + slot);
		}

		/// <summary>The player types a name in the name field (NGUI's input submits it).</summary>
		public static void Rename(string name)
		{
			Find("ProfileInfo/name").SendMessage("OnSubmit", name);
		}

		/// <summary>The player types in an input field.</summary>
		public static void Type(string path, string text)
		{
			Find(path).GetComponent<UILabelDynamic>().TextKey = text;
		}

		/// <summary>Views the slot, names it and selects it; the list shows again.</summary>
		public static void Create(string slot, string name)
		{
			View(slot);
			Rename(name);
			Press("ProfileInfo/select");
			Engine.Run(15);
		}

		/// <summary>What RaceResults does after a race: the level's score for the slot.</summary>
		public static void PushScores(int slot)
		{
			PRMGR.Instance.PushProfileScore(slot, "desert", 50);
			PRMGR.Instance.PushProfileScore(slot, "desert", 80);
			PRMGR.Instance.PushProfileScore(slot, "city", 60);
		}

		public static void ShowSlots()
		{
			for (int i = 1; i <= 3; i++)
				Say("  slot Profile" + i + ": " + Text("ProfileGui/Profile" + i + "/Label").Replace("\\n", " "));
			Say("  selected: " + PlayerPrefsWrapper.GetCurrentProfile());
		}

		public static void ShowInfo()
		{
			Say("  info of " + Find("ProfileInfo/name").GetComponent<SetUsername>().profileKey + ": name " + Text("ProfileInfo/name") + ", money " + Text("ProfileInfo/money")
				+ ", stars " + Text("ProfileInfo/stars") + ", " + Text("ProfileInfo/loginState").Replace("\n", " "));
		}
	}
}
