using HutongGames.PlayMaker;
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// A career story: DialogManager shows its DialogInfo lines (speaker, text, image, voice) one click
	/// after another with the story music, then loads the scene the last line names. The Example plays
	/// the dialog's state machine: it slides the panel in on Show Dialog and, on Hide Dialog, sends
	/// ChangeScene as the machine's last state does.
	/// </summary>
	public static class StoryScene
	{
		public static void Register()
		{
			Scenes.Add("story", "story dialog: a line on each click with the story music, then the race the dialog names", () => Build(true), Play);
			Scenes.Add("story_short", null, () => Build(false), null);
			Scenes.Add("career_menu", null, () => Label(Obj("career_menu"), "title", "Career"), null);
		}

		/// <summary>The dialog object with its lines, the panel it fills, and (with music) the music manager.</summary>
		static void Build(bool full)
		{
			Obj("manager").AddComponent<Manager>();
			if (full)
			{
				GameObject musicObject = Obj("music");
				musicObject.AddComponent<AudioSource>();
				musicObject.AddComponent<AudioListener>();
				musicObject.AddComponent<MusicManager>().music = new[] { new AudioClip { name = "story_theme" } };
			}

			GameObject root = Obj("UI Root (2D)");
			root.transform.localScale = new Vector3(0.0026f, 0.0026f, 0.0026f);
			GameObject panel = Obj("dialogPanel", root);
			panel.transform.localPosition = new Vector3(0, -250, 0);

			GameObject story = Obj("story");
			story.AddComponent<AudioSource>();
			story.AddComponent<Collider>();
			PlayMakerFSM fsm = story.AddComponent<PlayMakerFSM>();
			fsm.FsmName = "dialogFSM";
			fsm.FsmVariables.GameObjectVariables.Add(new FsmGameObject("panel"));
			DialogManager dialog = story.AddComponent<DialogManager>();
			dialog.dialogPanel = panel;
			dialog.dialogName = DynamicLabel(panel, "speaker");
			dialog.dialogDesc = DynamicLabel(panel, "text");
			dialog.dialogImage = Obj("image", panel).AddComponent<UITextureDynamic>();
			dialog.dialogImage.File = string.Empty;

			if (full)
			{
				Line(story, "Coach", "Welcome to the desert cup, rookie.", "coach", "coach_welcome", "1", "");
				Line(story, "Rival", "You will eat my dust on the dunes!", "rival", null, "2", "");
				Line(story, "Coach", "Show him. Your race starts now.", "coach", "coach_go", "", "Race");
			}
			else
			{
				Line(story, "Coach", "Rest today, rookie.", "coach", null, "1", "");
				Line(story, "Coach", "Tomorrow we train.", "coach", null, "", "");
			}
		}

		/// <summary>A line of the story: the next child of the dialog object, named by its index.</summary>
		static void Line(GameObject story, string player, string desc, string image, string voice, string next, string nextScene)
		{
			DialogInfo info = Obj(story.transform.childCount.ToString(), story).AddComponent<DialogInfo>();
			info.name = string.Empty;
			info.player = player;
			info.desc = desc;
			info.image = image;
			info.voice = voice == null ? null : new AudioClip { name = voice };
			info.nextDialogID = next;
			info.nextScene = nextScene;
		}

		static void Play()
		{
			Say("== the story before the race (the career menu chose the track Desert)");
			PlayerPrefsWrapper.SetString("selected_track", "Desert");
			Tell("story");
			Say("== a short story with no music manager in the scene, whose last line names no scene");
			Tell("story_short");
		}

		/// <summary>Loads the story, clicks through its lines and plays the dialog machine's end.</summary>
		public static void Tell(string scene)
		{
			Application.LoadLevel(scene);
			Engine.Run(2);
			GameObject panel = Find("UI Root (2D)/dialogPanel");
			Say("  the panel waits off screen at " + panel.transform.localPosition);
			DialogManager dialog = Object.FindObjectOfType<DialogManager>();
			PlayMakerFSM fsm = dialog.GetComponent<PlayMakerFSM>();
			Engine.RunUntil(() => fsm.Fsm.events.Contains("Show Dialog"), 200);
			panel.transform.localPosition = new Vector3(0, panel.transform.localPosition.y, panel.transform.localPosition.z);
			MusicManager music = Object.FindObjectOfType<MusicManager>();
			Say("  Show Dialog: the panel slides in to " + panel.transform.localPosition + "; music: " + (music ? music.audio.clip.name + " playing " + music.audio.isPlaying + ", the music's listener on " + music.GetComponent<AudioListener>().enabled : "none"));
			for (int clicks = 0; fsm.Fsm.LastEvent != "Hide Dialog" && clicks < 10; clicks++)
			{
				Say("  " + Shown(dialog));
				Click(dialog.gameObject);
			}
			Say("  Hide Dialog after the last line; the machine's last state sends ChangeScene");
			dialog.SendMessage("ChangeScene");
			Engine.Run(2);
			Say("  scene now: " + Application.loadedLevelName + (GameObject.Find("career_menu") ? ", with career_menu loaded over it" : ""));
		}

		public static string Shown(DialogManager dialog)
		{
			Texture image = dialog.dialogImage.GetComponent<UITexture>().material.mainTexture;
			return "[" + image.name + "] " + Text("UI Root (2D)/dialogPanel/speaker") + ": " + Text("UI Root (2D)/dialogPanel/text") + (dialog.currentDialog.voice ? " (voice " + dialog.audio.lastOneShot.name + ")" : "");
		}
	}
}
