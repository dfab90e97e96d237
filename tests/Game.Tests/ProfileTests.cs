/*
 * Exercises profile slots on the profiles screen: creating, viewing, renaming and deleting them,
 * and reading them back after a program restart. It also covers the per-profile data chunk with
 * its icons and value callbacks, score averaging, opening an older profile database, and
 * per-profile preferences with text validation. The tests share the "backend" collection fixture.
 * Open, Create, View, Rename and Press are called unqualified, either from GameTest or from the
 * statically imported ProfilesScene. Each slot is saved to its own sqlite file under dataPath,
 * which is what the restart checks read back.
 */
using System.IO;
using Community.CsharpSqlite;
using Example;
using UnityEngine;
using Xunit;
using static Example.ProfilesScene;

namespace Game.Tests
{
	[Collection("backend")]
	public class ProfileTests : GameTest
	{
		/// <summary>
		/// The fixture is taken only so xunit provides the shared backend for this collection; the
		/// constructor body does not use it.
		/// </summary>
		public ProfileTests(Backend backend)
		{
		}

		/// <summary>
		/// Slots are numbered from 1 on screen, while their sqlite files are numbered from 0,
		/// profile_0 to profile_2.
		/// </summary>
		static string Slot(int i)
		{
			return Host.Text("ProfileGui/Profile" + i + "/Label");
		}

		[Fact]
		public void ProfilesScreenCreatesSelectsRenamesAndDeletesSlots()
		{
			Open("profiles");
			Create("Profile1", "Alex");
			Create("Profile2", "Sam");
			// These values go into the current profile, which is Profile2 because it was created
			// last, so only Profile2 shows 2500 money and 7 stars.
			PlayerPrefsWrapper.SetInt("Money", 2500);
			PlayerPrefsWrapper.SetInt("Star", 7);
			PlayerPrefsWrapper.Save();
			View("Profile1");
			Assert.Equal("0", Host.Text("ProfileInfo/money"));
			View("Profile2");
			Assert.Equal("2500", Host.Text("ProfileInfo/money"));
			Assert.Equal("7", Host.Text("ProfileInfo/stars"));
			Rename("Samira");
			Assert.Equal("Samira", Host.Text("ProfileInfo/name"));

			Create("Profile3", "Temp");
			Assert.Equal("Profile3", PlayerPrefsWrapper.GetCurrentProfile());
			View("Profile3");
			// Deleting the selected profile empties its slot and moves the selection to Profile1,
			// yet all three slot files still exist afterwards.
			Press("ProfileInfo/delete");
			Host.Click("okCancelBox/OK");
			MenuScene.Back();
			Assert.Equal("Empty", Slot(3));
			Assert.Equal("Profile1", PlayerPrefsWrapper.GetCurrentProfile());
			for (int i = 0; i < 3; i++)
				Assert.True(File.Exists(Path.Combine(dataPath, "profile_" + i + ".sqlite")));

			// Restarting the program reloads everything from the sqlite files, so names, the
			// rename and the money must survive it.
			Example.Program.Start();
			Open("profiles");
			Assert.StartsWith("Alex", Slot(1));
			Assert.StartsWith("Samira", Slot(2));
			Assert.Equal("Empty", Slot(3));
			View("Profile2");
			Assert.Equal("2500", Host.Text("ProfileInfo/money"));
			MenuScene.Back();
		}

		/// <summary>
		/// Profile2 is created last and so is current; deleting Profile3 while it is only viewed
		/// must leave that selection alone.
		/// </summary>
		[Fact]
		public void DeletingASlotThatIsNotSelectedKeepsTheSelection()
		{
			Open("profiles");
			Create("Profile1", "Alex");
			Create("Profile3", "Temp");
			Create("Profile2", "Sam");
			View("Profile3");
			Press("ProfileInfo/delete");
			Host.Click("okCancelBox/OK");
			Assert.Equal("Empty", Slot(3));
			Assert.Equal("Profile2", PlayerPrefsWrapper.GetCurrentProfile());
		}

		[Fact]
		public void AChunkReadsBackAStoredIconAndGivesAnImportedNumberToItsListener()
		{
			// An in-memory chunk returns the icon bytes it was given. The money callback receives
			// each newly set value as an int, 10 and then 20.
			DataChunk chunk = new DataChunk("Profile1", DataChunk.SaveType.SaveMemory);
			Texture2D icon = new Texture2D(1, 1);
			icon.LoadImage(new byte[] { 1, 2, 3 });
			chunk.SetIcon("face", icon);
			Assert.Equal(new byte[] { 1, 2, 3 }, chunk.GetIcon("face", null).EncodeToPNG());

			object money = null;
			chunk.AddValueChangeCallBack("Money", (sender, val) => money = val, null);
			chunk.Set("Money.type.2=value=10-key-");
			Assert.Equal(10, money);
			chunk.Set("Money.type.2=value=20-key-");
			Assert.Equal(20, money);
		}

		[Fact]
		public void PushedScoresGiveTheAverageOfEachLevelsBest()
		{
			Open("profiles");
			Create("Profile2", "Sam");
			View("Profile2");
			Press("ProfileInfo/sync");
			WaitForServer();
			MenuScene.Back();
			// The expected 70 is slot 1's average of per-level bests, and a score pushed for slot
			// 5 must not change it.
			PushScores(1);
			PRMGR.Instance.PushProfileScore(5, "desert", 99);
			Assert.Equal(70f, PRMGR.Instance.GetProfileScore(1));

			// Creating Profile1 and restarting must still give slot 1 the same average, read back
			// from its file.
			Create("Profile1", "Alex");
			Example.Program.Start();
			Open("profiles");
			Assert.Equal(70f, PRMGR.Instance.GetProfileScore(1));
		}

		[Fact]
		public void AVersion1FileGetsTheScoresTableWhenOpened()
		{
			// Writes a version-1 file holding only the version and info tables. Opening it through
			// PRMGR must still read the name, accept a score, and leave version 2 in the file.
			SQLiteDatabase old = new SQLiteDatabase(Path.Combine(dataPath, "profile_0.sqlite"));
			old.ExecuteNonQuery("CREATE TABLE version( version INT ); INSERT INTO version(version) VALUES (1);" +
				"CREATE TABLE info( uuid VARCHAR(64), empty INT, score FLOAT, name VARCHAR(64), prefs TEXT, login VARCHAR(255) );" +
				"INSERT INTO info VALUES ('0f8fad5b-d9cb-469f-a165-70867728950e', 0, 0, 'Old', '', '');");
			old.CloseDatabase();

			Assert.False(PRMGR.Instance.IsProfileEmpty(0));
			Assert.Equal("Old", PRMGR.Instance.GetProfileName(0));
			PRMGR.Instance.PushProfileScore(0, "desert", 40);
			Assert.Equal(40f, PRMGR.Instance.GetProfileScore(0));
			SQLiteDatabase db = new SQLiteDatabase(Path.Combine(dataPath, "profile_0.sqlite"));
			SQLiteDatabaseReader version = db.ExecuteQuery("SELECT version FROM version;");
			Assert.True(version.ReadNextRow());
			Assert.Equal(2, version["version"]);
			version.Cleanup();
			db.CloseDatabase();
		}

		[Fact]
		public void ProfilesKeepTheirOwnValuesAndOnlyTextThatReadsBackIsValid()
		{
			// Money set while Profile1 is current stays there. Profile2 starts at 0 with index 1,
			// while GetIntFromProfile reads Profile1 without switching back.
			PlayerPrefsWrapper.SetInt("Money", 100);
			PlayerPrefsWrapper.SelectProfile("Profile2");
			Assert.Equal(0, PlayerPrefsWrapper.GetInt("Money"));
			Assert.Equal(1, PlayerPrefsWrapper.GetCurrentProfileIndex());
			Assert.NotEqual(string.Empty, PlayerPrefsWrapper.GetString("ServerUrl"));
			Assert.Equal(100, PlayerPrefsWrapper.GetIntFromProfile("Profile1", "Money", 0));

			// LastError becomes "wrong data" once a stored string contains "-key-". Validate
			// rejects a non-numeric value for type 2 and an entry without ".type.", but accepts
			// several entries even when a value contains "=value=".
			PlayerPrefsWrapper.Dump(1);
			Assert.Equal(string.Empty, PlayerPrefsWrapper.LastError);
			PlayerPrefsWrapper.SetString("playerName", "a-key-b");
			PlayerPrefsWrapper.Dump(1);
			Assert.Equal("wrong data", PlayerPrefsWrapper.LastError);
			Assert.False(PlayerPrefsWrapper.Validate("Profile2", "Money.type.2=value=ten-key-"));
			Assert.False(PlayerPrefsWrapper.Validate("Profile2", "Money=value=10-key-"));
			Assert.True(PlayerPrefsWrapper.Validate("Profile2", "Money.type.2=value=10-key-name.type.1=value=x=value=y-key-"));
		}
	}
}
