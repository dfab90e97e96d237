/*
 * Registers the account scene on the profiles screen's build and plays two devices against one
 * server account. Device points GAME_DATA_PATH at a subfolder of home and restarts the game, so
 * each device keeps its own profiles while talking to the same server. Play(int) changes the money
 * and presses sync. ShowSync compares the server's view of the profile with the device's md5 file,
 * so each step can be checked from both sides. Play must set home before Device is called.
 */
using System;
using System.IO;
using UnityEngine;
using static Example.Build;
using static Example.Host;
using static Example.ProfilesScene;

namespace Example
{
	/// <summary>
	/// The online account on the profiles screen: register, log in and out, a new password, and the
	/// sync of a profile between two devices (two data folders) that log in to the same account.
	/// </summary>
	public static class AccountScene
	{
		/// <summary>
		/// This folder under persistentDataPath holds both device folders for this run.
		/// </summary>
		static string home;

		public static void Register()
		{
			Scenes.Add("account", "online account: register, log in and out, new password; sync between two devices (server first)", ProfilesScene.Build, Play);
		}

		static void Play()
		{
			// A random number from 1000 to 9999 gives each run a fresh account name, so
			// registering does not meet an account left by an earlier run.
			string account = "driver" + new System.Random().Next(1000, 10000);
			string email = account + "@example.com";
			home = Path.Combine(Application.persistentDataPath, "account-" + account);
			Say("== device A (data in " + home + "), backend at " + PlayerPrefsWrapper.GetString("ServerUrl"));
			Device("device-a");
			Create("Profile1", "Alex");

			Say("== register the account " + account + " in the register form");
			Click("Button(RegisterForm)");
			Type("RegisterForm/name", account);
			Type("RegisterForm/password", "secret1");
			Type("RegisterForm/email", email);
			Click("RegisterForm/register");
			WaitForServer();
			Say("  " + Message() + "; form open: " + Find("RegisterForm/register").activeInHierarchy);
			Say("== register it again: refused with the server's message");
			Click("Button(RegisterForm)");
			// The form is opened again and submitted without typing anything new, which the
			// narration expects the server to refuse.
			Click("RegisterForm/register");
			WaitForServer();
			Say("  " + Message());
			MenuScene.Back();

			Say("== log Profile1 in: the login button of its info view opens the login dialog");
			View("Profile1");
			Press("ProfileInfo/input/login");
			Say("  login dialog open: " + Find("logInBox/OK").activeInHierarchy);
			Type("logInBox/login", account);
			Type("logInBox/password", "wrong");
			Click("logInBox/OK");
			WaitForServer();
			// The wrong password is tried first, then the right one is typed into the same dialog.
			Say("  wrong password: " + Message() + "; logged in: " + PRMGR.Instance.IsProfileLogged(0));
			Type("logInBox/password", "secret1");
			Click("logInBox/OK");
			WaitForServer();
			Say("  right password: " + Message() + "; " + PRMGR.Instance.GetProfileLoginStatus(0) + " uuid " + PRMGR.Instance.GetProfileUUID(0) + "; dialog open: " + Find("logInBox/OK").activeInHierarchy);
			View("Profile1");
			ShowInfo();

			Say("== sync: money changed here (3000) is uploaded");
			Play(3000);
			ShowSync();

			Say("== device B: Profile1 (Bo) logs in to the same account and takes its profile; both copies changed, so the player chooses");
			Device("device-b");
			Create("Profile1", "Bo");
			View("Profile1");
			Press("ProfileInfo/input/login");
			// Device B logs in with the e-mail address, where device A used the account name.
			Type("logInBox/login", email);
			Type("logInBox/password", "secret1");
			Click("logInBox/OK");
			WaitForServer();
			Say("  " + Message() + " [" + Text("messageBox/Button1/Label") + "] [" + Text("messageBox/Button2/Label") + "]");
			// Button2 is pressed here as the narration's Download choice; Button1 is pressed later
			// as Upload.
			Click("messageBox/Button2");
			WaitForServer();
			Say("  Download: " + Message() + "; money here " + PlayerPrefsWrapper.GetInt("Money") + ", uuid " + PRMGR.Instance.GetProfileUUID(0));
			Say("== device B: money 4000 is uploaded");
			Play(4000);
			ShowSync();

			Say("== device A starts again: only the server copy changed, so the start-up sync downloads it");
			Device("device-a");
			Say("  " + Message() + "; money here " + PlayerPrefsWrapper.GetInt("Money"));
			ShowSync();
			// The money is saved locally without pressing sync, so both this device's copy and the
			// server's have changed before A's next start.
			PlayerPrefsWrapper.SetInt("Money", 4500);
			PlayerPrefsWrapper.Save();
			Say("  device A plays: money 4500, not synced");

			Say("== device B starts again: up to date; it plays (4200) and uploads");
			Device("device-b");
			Say("  " + Message());
			Play(4200);

			Say("== device A starts again: both copies changed; Upload keeps this device's 4500");
			Device("device-a");
			Say("  " + Message());
			Click("messageBox/Button1");
			WaitForServer();
			Say("  Upload: " + Message() + "; money here " + PlayerPrefsWrapper.GetInt("Money"));
			ShowSync();

			Say("== log Profile1 out (unregister)");
			// The callback prints whether the server accepted the logout.
			PRMGR.Instance.UndoLoginProfile(0, ok => Say("  the server answered " + (ok ? "OK" : "an error")));
			WaitForServer();
			Say("  logged in: " + PRMGR.Instance.IsProfileLogged(0) + " (" + PRMGR.Instance.GetProfileLoginStatus(0) + ")");

			Say("== request a new password for " + email + ", then for nobody@example.com");
			foreach (string address in new[] { email, "nobody@example.com" })
			{
				Click("Button(PasswordForm)");
				Type("PasswordForm/email", address);
				Click("PasswordForm/send");
				WaitForServer();
				Say("  " + Message() + "; form open: " + Find("PasswordForm/send").activeInHierarchy);
			}
			MenuScene.Back();
		}

		/// <summary>The device's data folder, the game started afresh on it, and the account screen with its start-up sync.</summary>
		static void Device(string name)
		{
			// Each name gets its own folder under home, so two names act as two devices.
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(home, name));
			Program.Start();
			Open("account");
		}

		/// <summary>The selected profile plays (the money changes) and the player presses sync.</summary>
		static void Play(int money)
		{
			PlayerPrefsWrapper.SetInt("Money", money);
			PlayerPrefsWrapper.Save();
			Press("ProfileInfo/sync");
			WaitForServer();
			Say("  " + Message());
		}

		static void ShowSync()
		{
			// The profile database and its .md5 file sit side by side in persistentDataPath.
			string file = Application.persistentDataPath + "/profile_0.sqlite";
			WWW view = new WWW(PlayerPrefsWrapper.GetString("ServerUrl") + "/profiles/" + PRMGR.Instance.GetProfileUUID(0) + "/view");
			// One frame is run before the response text is read.
			Engine.Frame();
			Say("  server " + view.text + ", this device's md5 " + File.ReadAllText(file + ".md5"));
		}
	}
}
