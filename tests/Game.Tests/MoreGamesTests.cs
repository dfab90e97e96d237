/*
 * Checks the about screen's list of other games fetched from the backend. It covers titles,
 * descriptions and icons per row, and the cached list and saved icons used when the server is
 * unreachable. Install opens a game's link only once the lock is held, not after a plain click.
 * Dispose puts the platform and language back to their defaults before the base cleanup, since
 * tests change them.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("backend")]
	public class MoreGamesTests : GameTest
	{
		public MoreGamesTests(Backend backend)
		{
			// Cleared so each test sees only the links it opens itself.
			Application.lastOpenedURL = null;
		}

		public override void Dispose()
		{
			Application.platform = RuntimePlatform.LinuxPlayer;
			Language.SwitchLanguage(LanguageCode.EN);
			base.Dispose();
		}

		static string[] Titles()
		{
			return AboutScene.Rows().Select(r => r.transform.Find("Label - Title").GetComponent<UILabel>().text).ToArray();
		}

		static bool Shown(string child)
		{
			return Host.Find("about").transform.Find(child).gameObject.activeSelf;
		}

		static void ServerDown()
		{
			PlayerPrefsWrapper.SetStringToProfile(PlayerPrefsWrapper.CommonProfile, "MoreGamesUrl", CrashScene.Unreachable());
		}

		[Fact]
		public void GamesComeFromTheServerAndInstallOpensTheLinkOnlyThroughTheLock()
		{
			AboutScene.Open();
			Assert.Equal(new[] { "Desert Rally", "Night Taxi", "Kart Cup" }, Titles());
			// Icon describes each row's image; the middle game has no icon from the server.
			Assert.Equal(new[] { "icon 16x16", "no icon", "icon 24x16" }, AboutScene.Rows().Select(AboutScene.Icon));
			Assert.Equal("Race the dunes against the clock.", AboutScene.Row(0).transform.Find("Label - Value").GetComponent<UILabel>().text);
			Assert.False(Shown("ErrorLabel") || Shown("CommingSoonLabel"));
			// Fetched icons are saved in the data folder under the game's title.
			Assert.True(File.Exists(Path.Combine(dataPath, "Desert Rally.png")));

			Host.Click(AboutScene.Row(2).transform.Find("Install").gameObject);
			Host.Click(AboutScene.Lock().gameObject);
			// Clicking the lock only dismisses it; no link is opened.
			Assert.Null(AboutScene.Lock());
			Assert.Null(Application.lastOpenedURL);
			Host.Click(AboutScene.Row(2).transform.Find("Install").gameObject);
			AboutScene.HoldLock();
			Assert.Equal("https://example.com/games/5", Application.lastOpenedURL);
			// After the link opens, every collider in the scene is enabled again.
			Assert.All(UnityEngine.Object.FindObjectsOfType<Collider>(), c => Assert.True(c.enabled));

			UtilityManager.ComposeSupportEmail();
			Assert.Equal("mailto:support@example.com?subject=I%20have%20a%20problem&body=", Application.lastOpenedURL);
			UtilityManager.ComposeEmail();
			Assert.Equal("mailto:?subject=A%20driving%20game%20for%20you&body=Try%20this%20driving%20game%20%26%20race%20me%21", Application.lastOpenedURL);
			Application.platform = RuntimePlatform.Android;
			AboutScene.Open();
			Assert.False(Shown("SMS"));
			UtilityManager.AskForReview();
			Assert.Equal("https://example.com/review/android", Application.lastOpenedURL);
		}

		[Fact]
		public void TheCachedListAndSavedIconsAreShownWhenTheServerIsDownAndWithNoCacheTheError()
		{
			AboutScene.Open();
			// The restart keeps the same data folder, so the list cached by the first Open is
			// still there.
			Program.Start();
			ServerDown();
			Language.SwitchLanguage(LanguageCode.AR);
			AboutScene.Open();
			Assert.Equal(new[] { "رالي الصحراء", "تاكسي الليل", "كأس الكارت" }, Titles().Select(CharSetControl.getUnfixed));
			Assert.Equal("ﺀﺍﺮﺤﺼﻟﺍ ﻲﻟﺍﺭ", Titles()[0]);
			// The row without a fetched icon falls back to a bundled one.
			Assert.Equal(new[] { "icon 16x16", "bundled icon MoreGamesIcon/3 (blank here)", "icon 24x16" }, AboutScene.Rows().Select(AboutScene.Icon));
			Assert.False(Shown("ErrorLabel"));

			// A new, empty data folder has no cache, so with the server down the list is empty and
			// both labels show.
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(dataPath, "other"));
			Program.Start();
			ServerDown();
			AboutScene.Open();
			Assert.Empty(AboutScene.Rows());
			Assert.True(Shown("ErrorLabel") && Shown("CommingSoonLabel"));
		}
	}
}
