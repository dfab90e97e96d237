using System;
using System.IO;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Start();
			if (args.Length == 0 || !Scenes.Plays.ContainsKey(args[0]))
			{
				if (args.Length > 0)
					Console.WriteLine("no scene " + args[0]);
				Console.WriteLine("usage: dotnet run --project Example -- <scene>");
				foreach (string name in Scenes.Plays.Keys)
					Console.WriteLine("  " + name.PadRight(14) + Scenes.About(name));
				return args.Length == 0 ? 0 : 1;
			}
			Scenes.Plays[args[0]]();
			Quit();
			return 0;
		}

		/// <summary>A fresh start of the game: the engine, the scenes, and the device's configuration.</summary>
		public static void Start()
		{
			Engine.Reset();
			// The game's own static state that a new process would start without: the progress kept
			// in the empty command (ProfileGui's reopened info view) and a sync's settings lock.
			Command.Empty.progress = string.Empty;
			PlayerPrefsWrapper.Lock = false;
			Scenes.RegisterAll();
			Configure();
		}

		/// <summary>
		/// The device's configuration, which no script writes: the server addresses from GAME_SERVER_URL
		/// (in the "Common" settings, which every profile sees),
		/// and on a first run the plain settings file (support e-mail, review links, application key...).
		/// </summary>
		public static void Configure()
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(server))
				server = "http://127.0.0.1:5080";
			PlayerPrefsWrapper.SetStringToProfile(PlayerPrefsWrapper.CommonProfile, "ServerUrl", server.TrimEnd('/'));
			PlayerPrefsWrapper.SetStringToProfile(PlayerPrefsWrapper.CommonProfile, "MoreGamesUrl", server.TrimEnd('/'));
			bool raw = false;
			foreach (string text in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "DeviceSettings.txt")))
			{
				string line = text.Trim();
				int eq = line.IndexOf('=');
				if (line.StartsWith("["))
					raw = line == "[PlayerPrefs]";
				else if (eq > 0 && !line.StartsWith("#"))
				{
					string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
					if (raw && !PlayerPrefs.HasKey(key))
						PlayerPrefs.SetString(key, value);
					else if (!raw && PlayerPrefsWrapper.GetStringFromProfile(PlayerPrefsWrapper.CommonProfile, key, null) == null)
						PlayerPrefsWrapper.SetStringToProfile(PlayerPrefsWrapper.CommonProfile, key, value);
				}
			}
		}

		/// <summary>The player ends the game: the engine's quit (OnApplicationQuit, OnDisable, PlayerPrefs written to disk).</summary>
		public static void Quit()
		{
			Application.Quit();
		}
	}
}
