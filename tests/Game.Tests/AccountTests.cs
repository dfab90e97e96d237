/*
 * Test accounts and profile sync against the in-process backend shared through the "backend" xunit
 * collection, driving the account scene with the ProfilesScene helpers and calling PRMGR directly.
 * Device starts the game again on its own folder under dataPath, so two starts act as two devices
 * that share one server account. ChangeServerCopy puts a copy on the server that differs from the
 * local one. SyncWhileTheServerGoesDown lets a sync's first request through and then redirects the
 * server URL. Together these set up sync conflicts and failed syncs. After a server round trip the
 * tests call WaitForServer, or run a frame, before reading results.
 */
using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;
using static Example.ProfilesScene;

namespace Game.Tests
{
	[Collection("backend")]
	public class AccountTests : GameTest
	{
		/// <summary>
		/// Receives the collection's shared Backend; nothing from it is kept, and the game reaches
		/// the server through its server URL setting.
		/// </summary>
		public AccountTests(Backend backend)
		{
		}

		static void Register(string name, string email)
		{
			Host.Click("Button(RegisterForm)");
			Type("RegisterForm/name", name);
			// Every account gets the password "secret1", which the login calls in these tests rely
			// on.
			Type("RegisterForm/password", "secret1");
			Type("RegisterForm/email", email);
			Host.Click("RegisterForm/register");
			WaitForServer();
		}

		/// <summary>The login button of the slot's info view, then the login dialog.</summary>
		static void LogIn(string slot, string login, string password)
		{
			View(slot);
			Press("ProfileInfo/input/login");
			Type("logInBox/login", login);
			Type("logInBox/password", password);
			Host.Click("logInBox/OK");
			WaitForServer();
		}

		/// <summary>Another start of the game on this device's data folder, with its start-up sync.</summary>
		void Device(string name)
		{
			// Set before Start, so this start reads and writes under dataPath/name; "a" and "b"
			// then behave as two devices.
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(dataPath, name));
			Example.Program.Start();
			Open("account");
		}

		static void PlayAndSync(int money)
		{
			PlayerPrefsWrapper.SetInt("Money", money);
			// Saved before the sync, so the synced profile holds the new money; the other device
			// reads it back later.
			PlayerPrefsWrapper.Save();
			Press("ProfileInfo/sync");
			WaitForServer();
		}

		/// <summary>Another device uploads its own copy of slot 0 to the server; the bytes it uploaded.</summary>
		static byte[] ChangeServerCopy(string dataPath)
		{
			WWWForm other = new WWWForm();
			byte[] bytes = File.ReadAllBytes(Path.Combine(dataPath, "profile_0.sqlite"));
			// Flipping the lowest bit of the last byte makes the server copy differ from the local
			// file, and its md5 is sent with it.
			bytes[bytes.Length - 1] ^= 1;
			other.AddField("md5", SDUtil.Md5Sum(bytes));
			other.AddBinaryData("sqlite", bytes);
			WWW upload = new WWW(PlayerPrefsWrapper.GetString("ServerUrl") + "/profiles/" + PRMGR.Instance.GetProfileUUID(0) + "/update", other);
			// One frame is enough, because the frame loop waits for requests in flight.
			Engine.Frame();
			Assert.Null(upload.error);
			return bytes;
		}

		/// <summary>The server answers the sync's first request, then its address stops answering until the sync ends.</summary>
		static void SyncWhileTheServerGoesDown(Action sync)
		{
			string url = PlayerPrefsWrapper.GetString("ServerUrl");
			sync();
			// Changed only after sync() has sent its first request, so later requests of the same
			// sync go to the /down address.
			PlayerPrefsWrapper.SetString("ServerUrl", url + "/down");
			WaitForServer();
			// Removed afterwards, not set back to url.
			PlayerPrefsWrapper.DeleteKey("ServerUrl");
		}

		[Fact]
		public void AccountRegistersLogsInRefusesAWrongPasswordAndLogsOut()
		{
			Open("account");
			Create("Profile1", "Alex");
			Create("Profile2", "Sam");
			Register("sam", "sam@example.com");
			Assert.Equal("Register succeed", Message());
			// A successful registration hides the register button.
			Assert.False(Host.Find("RegisterForm/register").activeInHierarchy);
			Register("sam", "other@example.com");
			Assert.Contains("an account with this name or e-mail exists", Message());
			MenuScene.Back();

			LogIn("Profile2", "sam", "wrong");
			Assert.Contains("wrong password", Message());
			Assert.False(PRMGR.Instance.IsProfileLogged(1));
			// The slot's UUID before login. The account keeps this UUID, and logging slot 0 in by
			// e-mail later takes it over as well.
			string localUuid = PRMGR.Instance.GetProfileUUID(1);
			Type("logInBox/password", "secret1");
			Host.Click("logInBox/OK");
			WaitForServer();
			Assert.Equal("sam", PRMGR.Instance.GetProfileLoginStatus(1));
			Assert.Equal(localUuid, PRMGR.Instance.GetProfileUUID(1));
			Assert.False(Host.Find("logInBox/OK").activeInHierarchy);
			Assert.False(PRMGR.Instance.IsProfileLogged(0));

			LogIn("Profile1", "sam@example.com", "secret1");
			Assert.Equal(localUuid, PRMGR.Instance.GetProfileUUID(0));

			bool undone = false;
			// The callback gets true once the server has undone the login.
			PRMGR.Instance.UndoLoginProfile(1, ok => undone = ok);
			WaitForServer();
			Assert.True(undone);
			Assert.False(PRMGR.Instance.IsProfileLogged(1));

			MenuScene.Back();
			foreach (string email in new[] { "sam@example.com", "nobody@example.com" })
			{
				Host.Click("Button(PasswordForm)");
				Type("PasswordForm/email", email);
				Host.Click("PasswordForm/send");
				WaitForServer();
			}
			// The last request was for an unknown address; after that failure the send button
			// stays active.
			Assert.Contains("no account has this e-mail", Message());
			Assert.True(Host.Find("PasswordForm/send").activeInHierarchy);
			LogIn("Profile2", "sam", "secret1");
			Assert.Contains("wrong password", Message());
		}

		[Fact]
		public void SyncUploadsALocalChangeDownloadsAServerChangeAndAsksWhenBothChanged()
		{
			Device("a");
			Create("Profile1", "Alex");
			Register("kim", "kim@example.com");
			LogIn("Profile1", "kim", "secret1");
			PlayAndSync(3000);
			string uuid = PRMGR.Instance.GetProfileUUID(0);

			Device("b");
			Create("Profile1", "Bo");
			LogIn("Profile1", "kim", "secret1");
			Assert.Equal(uuid, PRMGR.Instance.GetProfileUUID(0));
			// Device b's own profile and the server copy both exist, so logging in raises a
			// conflict that shows the server's 3000.
			Assert.StartsWith("Profile Conflict", Message());
			Assert.Contains("server money : 3000", Message());
			// Button2 takes the server copy, so the money becomes device a's 3000.
			Host.Click("messageBox/Button2");
			WaitForServer();
			Assert.Equal(3000, PlayerPrefsWrapper.GetInt("Money"));
			PlayAndSync(4000);
			Assert.Equal("sync succeed", Message());

			// Starting device a again runs its start-up sync, which downloads b's copy: money 4000
			// and the same profile file bytes.
			Device("a");
			Assert.Equal("sync succeed", Message());
			Assert.Equal(4000, PlayerPrefsWrapper.GetInt("Money"));
			Assert.Equal(File.ReadAllBytes(Path.Combine(dataPath, "b", "profile_0.sqlite")), File.ReadAllBytes(Path.Combine(dataPath, "a", "profile_0.sqlite")));
		}

		[Fact]
		public void OnSyncKeepsAnUpToDateProfileAndUploadsTheChosenLocalCopy()
		{
			PRMGR.Profile.UserChoice choice = null;
			string result = null;
			PRMGR.CallbackParam done = r => result = r;
			PRMGR.Instance.CreateProfile(0, "Alex");
			PRMGR.Instance.ProfilesSync(0, done, done, c => choice = c);
			WaitForServer();
			string md5 = File.ReadAllText(Path.Combine(dataPath, "profile_0.sqlite.md5"));
			// An empty string is the success result, and profile_0.sqlite.md5 has been written.
			Assert.Equal(string.Empty, result);

			result = null;
			PRMGR.Instance.ProfilesSync(0, done, done, c => choice = c);
			WaitForServer();
			Assert.Equal(string.Empty, result);
			// A second sync with nothing changed also succeeds and leaves the .md5 file as it was.
			Assert.Equal(md5, File.ReadAllText(Path.Combine(dataPath, "profile_0.sqlite.md5")));

			byte[] bytes = ChangeServerCopy(dataPath);
			PRMGR.Instance.SetProfileName(0, "Alexa");
			result = null;
			// Both the server copy and the local name changed, so neither result callback runs and
			// the choice callback receives a UserChoice instead.
			PRMGR.Instance.ProfilesSync(0, done, done, c => choice = c);
			WaitForServer();
			Assert.Null(result);
			Assert.NotNull(choice);

			choice.UploadLocal();
			WaitForServer();
			// After UploadLocal the result is a checksum that differs from the other upload and
			// matches the local .md5 file.
			Assert.NotEqual(SDUtil.Md5Sum(bytes), result);
			Assert.Equal(result, File.ReadAllText(Path.Combine(dataPath, "profile_0.sqlite.md5")));
		}
	
		[Fact]
		public void ASyncWhoseNextRequestFailsEndsAsFailedWithTheProfileStillOpen()
		{
			Open("account");
			string result = null;
			PRMGR.CallbackParam done = r => result = r;
			PRMGR.Instance.CreateProfile(1, "Sam");
			SyncWhileTheServerGoesDown(() => PRMGR.Instance.ProfilesSync(1, done, done));
			// A non-empty result is a failure text.
			Assert.NotEqual(string.Empty, result);

			ChangeServerCopy(dataPath);
			SyncWhileTheServerGoesDown(() => PRMGR.Instance.ProfilesSync(0, done, done));
			// After the failed sync of a conflicting slot the profile still takes a score: 40
			// reads back as 40.
			PRMGR.Instance.PushProfileScore(0, "desert", 40);
			Assert.Equal(40f, PRMGR.Instance.GetProfileScore(0));

			SyncWhileTheServerGoesDown(UnityEngine.Object.FindObjectOfType<ProfileManager>().DoProfileSync);
			Assert.StartsWith("sync failed", Message());
			// The failed sync from the profile manager also leaves PlayerPrefsWrapper unlocked.
			Assert.False(PlayerPrefsWrapper.Lock);
		}

		[Fact]
		public void AClonedLoginCommandKeepsItsCallbacksAndClear()
		{
			Open("account");
			ProfileManager manager = UnityEngine.Object.FindObjectOfType<ProfileManager>();
			Command stale = new GameObject("stale").AddComponent<Command>();
			manager.OnLogInFailedCommand.Add(stale);
			ShowLoginCommand show = new GameObject("show").AddComponent<ShowLoginCommand>();
			show.profileIndex = 0;
			show.clear = true;
			show.onLoginSucceed = new GameObject("then").AddComponent<Command>();
			// Only the clone runs, so it must carry profileIndex, clear and onLoginSucceed; the
			// lists are then checked against show's own command.
			show.Clone().Do();
			Assert.Equal(new[] { show.onLoginSucceed }, manager.OnLogInSucceedCommand);
			// With clear set, the failed list is emptied, which drops the stale command added
			// before.
			Assert.Empty(manager.OnLogInFailedCommand);
		}
	}
}
