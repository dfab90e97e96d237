/*
 * Drives the story scene through the test host and checks its dialog lines, music and scene
 * change. Dialog() and Fsm() look up the current DialogManager and its PlayMaker FSM. Each test
 * writes its player prefs before Load, so the loaded scene reads them. It then waits for the FSM's
 * Show Dialog event before reading any line. Clicks on the dialog object advance the lines, and
 * sending ChangeScene ends the story.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StoryTests : GameTest
	{
		/// <summary>
		/// Looked up anew on each call, so every assertion reads whatever DialogManager the loaded
		/// scene holds at that moment.
		/// </summary>
		static DialogManager Dialog()
		{
			return Object.FindObjectOfType<DialogManager>();
		}

		static PlayMakerFSM Fsm()
		{
			return Dialog().GetComponent<PlayMakerFSM>();
		}

		[Fact]
		public void StoryShowsALineOnEachClickWithTheMusicThenLoadsTheTrack()
		{
			PlayerPrefsWrapper.SetString("selected_track", "Desert");
			Load("story");
			Assert.Equal(new Vector3(1024, -250, 0), Host.Find("UI Root (2D)/dialogPanel").transform.localPosition);
			// Waits, up to a limit of 200, for the FSM to record Show Dialog; the music and line
			// checks only hold after that.
			Assert.True(Engine.RunUntil(() => Fsm().Fsm.events.Contains("Show Dialog"), 200));
			MusicManager music = Object.FindObjectOfType<MusicManager>();
			Assert.Equal("story_theme", music.audio.clip.name);
			Assert.True(music.audio.isPlaying);
			Assert.False(music.GetComponent<AudioListener>().enabled);

			Assert.Equal("[coach] Coach: Welcome to the desert cup, rookie. (voice coach_welcome)", StoryScene.Shown(Dialog()));
			Host.Click(Dialog().gameObject);
			Assert.Equal("[rival] Rival: You will eat my dust on the dunes!", StoryScene.Shown(Dialog()));
			Host.Click(Dialog().gameObject);
			Assert.Equal("[coach] Coach: Show him. Your race starts now. (voice coach_go)", StoryScene.Shown(Dialog()));
			// The third line is the last one, but Hide Dialog must not fire until one more click.
			Assert.DoesNotContain("Hide Dialog", Fsm().Fsm.events);
			Host.Click(Dialog().gameObject);
			Assert.Equal("Hide Dialog", Fsm().Fsm.LastEvent);

			// ChangeScene loads the level named in selected_track, set to Desert at the start.
			Dialog().SendMessage("ChangeScene");
			Assert.Equal("Desert", Application.loadedLevelName);
		}

		[Fact]
		public void StoryStartsAtTheDialogTheRaceResultsChose()
		{
			// DialogID 2 starts on the same line the first test reaches only after two clicks.
			PlayerPrefsWrapper.SetString("DialogID", "2");
			Load("story");
			Assert.True(Engine.RunUntil(() => Fsm().Fsm.events.Contains("Show Dialog"), 200));
			Assert.Equal("[coach] Coach: Show him. Your race starts now. (voice coach_go)", StoryScene.Shown(Dialog()));
		}

		[Fact]
		public void StoryWithNoMusicOrNextSceneEndsAfterItsLastLineOnTheCareerMenu()
		{
			Load("story_short");
			Assert.True(Engine.RunUntil(() => Fsm().Fsm.events.Contains("Show Dialog"), 200));
			// The opening line is not checked; one click reaches the last line and the next one
			// hides the dialog.
			Host.Click(Dialog().gameObject);
			Assert.Equal("[coach] Coach: Tomorrow we train.", StoryScene.Shown(Dialog()));
			Host.Click(Dialog().gameObject);
			Assert.Equal("Hide Dialog", Fsm().Fsm.LastEvent);
			Dialog().SendMessage("ChangeScene");
			// No selected_track is set here, and ChangeScene leaves the career_menu object in the
			// scene.
			Assert.NotNull(GameObject.Find("career_menu"));
		}
	}
}
