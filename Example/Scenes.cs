using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
	/// <summary>The scenes the jobs need: each has a builder (its objects) and a play (the host's part, printed).</summary>
	public static class Scenes
	{
		public static readonly SortedDictionary<string, Action> Plays = new SortedDictionary<string, Action>();
		static readonly Dictionary<string, string> about = new Dictionary<string, string>();

		/// <summary>Registers every scene builder and prefab with the engine stand-in.</summary>
		public static void RegisterAll()
		{
			Prefabs.Register();
			MenuScene.Register();
			GarageScene.Register();
			SettingsScene.Register();
			SelectScene.Register();
			PathScene.Register();
			TimeTrialScene.Register();
			ProfilesScene.Register();
			AccountScene.Register();
			RaceScene.Register();
			CamelScene.Register();
			AcademyScene.Register();
			StoryScene.Register();
			CrashScene.Register();
			AboutScene.Register();
			PerfScene.Register();
			LobbyScene.Register();
			MpTimeTrialScene.Register();
		}

		public static void Add(string name, string description, Action build, Action play)
		{
			Engine.RegisterScene(name, build);
			if (play != null)
			{
				Plays[name] = play;
				about[name] = description;
			}
		}

		public static string About(string name)
		{
			return about[name];
		}
	}
}
