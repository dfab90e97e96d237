/*
 * Registers a scripted run of the about screen, builds its objects in code, then drives the screen
 * through several starts of the game. Play first clears the cached list and a scratch device
 * folder, loads the screen, and prints the rows, which Rows orders by height. Later steps switch
 * the platform, the language, the list's address and the data folder between restarts to reach the
 * cache and error paths. Open, Rows, Row, Lock and HoldLock are public so other scenes can drive
 * the same screen. The child names given in Build are the ones the lookups below use, so the two
 * must change together.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The About / More Games screen: UtilityManager fetches the list of games and their icons from
	/// the server into a UITable of rows (cached for the next start), each row's Install button goes
	/// through the parental lock to the game's link, and the tell-a-friend, support and review
	/// buttons open the composer or a link.
	/// </summary>
	public static class AboutScene
	{
		public static void Register()
		{
			Scenes.Add("about", "about / more games: the list from the server with icons, the parental lock, tell a friend and support; the cache when the server is down (server first)", Build, Play);
			// The lock prefab gets a collider so that Click and SendMessage can reach it. Its
			// label names the 3-second hold that HoldLock performs.
			Engine.RegisterResource("ParentalLock", Engine.Prefab("ParentalLock", go =>
			{
				go.AddComponent<ParentalLock>();
				go.AddComponent<Collider>();
				Label(go, "Label", "Ask a grown-up: hold here for 3 seconds");
			}));
		}

		static void Build()
		{
			GameObject manager = Obj("manager");
			manager.AddComponent<Manager>().loadingIndicator = Obj("loading", manager);
			GameObject about = Obj("about");
			UtilityManager utility = about.AddComponent<UtilityManager>();
			utility.Email = Obj("Email", about);
			utility.SMS = Obj("SMS", about);
			utility.ErrorLabel = Label(about, "ErrorLabel", "The games could not be loaded").gameObject;
			utility.CommingSoonLabel = Label(about, "CommingSoonLabel", "More games soon").gameObject;
			GameObject list = Obj("moreGames", about);
			Obj("View Camera", list).AddComponent<Camera>().gameObject.AddComponent<UIDraggableCamera>();
			utility.parentOffset = Add<UITable>(list, "parentOffset").gameObject;
			// Each row is built from this prefab. ShowGames and Icon find its children by the
			// names "image", "Label - Title", "Label - Value" and "Install", so renaming one here
			// breaks those lookups.
			utility.gameGUIPrefab = Engine.Prefab("gameRow", row =>
			{
				row.AddComponent<UIDragCamera>();
				Add<UITexture>(row, "image", t => t.material = new Material(Shader.Find("Unlit/Transparent Colored")));
				Label(row, "Label - Title");
				Label(row, "Label - Value");
				Add<UIButtonMessageParam>(row, "Install", b => b.functionName = "OnGameClicked");
			});
			// The collider goes on the prefab's Install child, so every row built from the prefab
			// has a button that Click can reach.
			foreach (GameObject button in new[] { utility.Email, utility.SMS, utility.gameGUIPrefab.transform.Find("Install").gameObject })
				button.AddComponent<Collider>();
		}

		static void Play()
		{
			string home = Application.persistentDataPath;
			// This folder is left empty and is used at the end as the data path of a device with
			// no cache.
			string newDevice = Path.Combine(home, "about-new-device");
			// A first start on this device: nothing cached from an earlier run.
			PlayerPrefs.DeleteKey("more_games_data");
			if (Directory.Exists(newDevice))
				Directory.Delete(newDevice, true);
			Say("== About / More Games, first start: the list from " + PlayerPrefsWrapper.GetString("MoreGamesUrl") + " (this game and an unreleased one are left out)");
			Open();
			ShowGames();
			// Everything after this indexes Row(0), which would throw on an empty table, so the
			// run stops when the list did not load.
			if (Rows().Length == 0)
			{
				Say("  no games came: start the server replacement first (see README)");
				return;
			}

			Say("== tell a friend, support and review on this desktop");
			UtilityManager.ComposeEmail();
			Say("  Email: opens " + Application.lastOpenedURL);
			UtilityManager.ComposeSupportEmail();
			Say("  Support: opens " + Application.lastOpenedURL);
			// The platform is set before AskForReview so the printed review link is the one chosen
			// for Windows. Android is set further down for the same reason.
			Application.platform = RuntimePlatform.WindowsPlayer;
			UtilityManager.AskForReview();
			Say("  Review (Windows): opens " + Application.lastOpenedURL);

			Say("== Install on the first row: the parental lock");
			Click(Row(0).transform.Find("Install").gameObject);
			Say("  lock shown: " + (Lock() != null) + "; colliders on: " + Colliders());
			Say("  a short tap: the lock closes, nothing opens");
			Click(Lock().gameObject);
			Say("  lock shown: " + (Lock() != null) + "; colliders on: " + Colliders() + "; last link opened: " + Application.lastOpenedURL);
			Click(Row(0).transform.Find("Install").gameObject);
			// The short tap closed the lock, so Install is clicked again to bring it back before
			// the hold.
			HoldLock();
			Say("  held for 3 s: opens " + Application.lastOpenedURL + "; colliders on: " + Colliders());

			Say("== on an Android phone: no SMS composer, so the SMS button is hidden");
			Application.platform = RuntimePlatform.Android;
			// Only log lines starting with "EtceteraAndroid" are echoed, so the Android calls
			// below show what they logged.
			Application.RegisterLogCallback((text, stack, type) => { if (text.StartsWith("EtceteraAndroid")) Say("  " + text); });
			Open();
			Say("  SMS button shown: " + Find("about").transform.Find("SMS").gameObject.activeSelf + "; Email button shown: " + Find("about").transform.Find("Email").gameObject.activeSelf);
			UtilityManager.ComposeEmail();
			UtilityManager.ComposeSupportEmail();
			UtilityManager.AskForReview();
			Say("  Review (Android): opens " + Application.lastOpenedURL);
			// The platform is put back before quitting so the later starts run as desktop again.
			Application.platform = RuntimePlatform.LinuxPlayer;
			Program.Quit();

			Say("== the next start in Arabic, the server down: the cached list, the icons saved on the device");
			Program.Start();
			// The list's address now points at a port where nothing listens, so the screen can
			// only show what the earlier start cached.
			PlayerPrefsWrapper.SetStringToProfile(PlayerPrefsWrapper.CommonProfile, "MoreGamesUrl", CrashScene.Unreachable());
			Language.SwitchLanguage(LanguageCode.AR);
			Open();
			ShowGames();
			// The language is switched back so the remaining steps read in English.
			Language.SwitchLanguage(LanguageCode.EN);

			Say("== a new device with the server down: nothing cached, so the error label");
			// The game's data now lives in the empty folder, so nothing cached is found. The
			// variable is restored after this step so later scenes use the usual folder.
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", newDevice);
			Program.Start();
			PlayerPrefsWrapper.SetStringToProfile(PlayerPrefsWrapper.CommonProfile, "MoreGamesUrl", CrashScene.Unreachable());
			Open();
			ShowGames();
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", home);
		}

		/// <summary>Loads the screen and waits for the list and each icon.</summary>
		public static void Open()
		{
			Application.LoadLevel("about");
			// Runs 30 frames so the list request and the icon loads can finish before anything is
			// read.
			Engine.Run(30);
		}

		/// <summary>The rows of the table, top to bottom.</summary>
		public static GameObject[] Rows()
		{
			// The table's children are ordered by local y, highest first. For rows laid out
			// downward, that gives top-to-bottom order. A table with no children yields an empty
			// array.
			return Find("moreGames/parentOffset").transform.Cast<Transform>().OrderByDescending(t => t.localPosition.y).Select(t => t.gameObject).ToArray();
		}

		public static GameObject Row(int i)
		{
			// Throws IndexOutOfRangeException when i is not below the row count.
			return Rows()[i];
		}

		public static ParentalLock Lock()
		{
			return UnityEngine.Object.FindObjectOfType<ParentalLock>();
		}

		/// <summary>A grown-up holds the lock for 3.1 s.</summary>
		public static void HoldLock()
		{
			GameObject lockObject = Lock().gameObject;
			// Press and release are sent with 155 frames between them. At 50 frames a second that
			// is the 3.1 s of the summary, just past the 3-second hold the label asks for.
			lockObject.SendMessage("OnPress", true);
			Engine.Run(155);
			lockObject.SendMessage("OnPress", false);
			// One more frame lets the release be handled before the caller reads the opened link.
			Engine.Frame();
		}

		static int Colliders()
		{
			// Only enabled colliders are counted, so the printed figure shows whether showing the
			// lock switched colliders off.
			return UnityEngine.Object.FindObjectsOfType<Collider>().Count(c => c.enabled);
		}

		public static string Icon(GameObject row)
		{
			Texture icon = row.transform.Find("image").GetComponent<UITexture>().material.mainTexture;
			// There are three outcomes. No texture gives "no icon". A named texture is reported as
			// a bundled MoreGamesIcon one. An unnamed texture is reported by its width and height.
			return icon == null ? "no icon" : icon.name != string.Empty ? "bundled icon MoreGamesIcon/" + icon.name + " (blank here)" : "icon " + icon.width + "x" + icon.height;
		}

		static void ShowGames()
		{
			Say("  error label: " + Find("about").transform.Find("ErrorLabel").gameObject.activeSelf + "; coming-soon label: " + Find("about").transform.Find("CommingSoonLabel").gameObject.activeSelf);
			foreach (GameObject row in Rows())
			{
				string title = row.transform.Find("Label - Title").GetComponent<UILabel>().text;
				// In Arabic the title is also passed through CharSetControl.getUnfixed and printed
				// beside the stored text.
				Say("  row " + row.name + " at " + row.transform.localPosition + ": " + title + (Language.CurrentLanguage() == LanguageCode.AR ? " (reads " + CharSetControl.getUnfixed(title) + ")" : "")
					+ " - " + row.transform.Find("Label - Value").GetComponent<UILabel>().text + " - " + Icon(row));
			}
		}
	}
}
