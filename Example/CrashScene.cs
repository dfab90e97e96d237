using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The crash reporter: CrashReport catches every error logged while the game runs, keeps the list
	/// in PlayerPrefs (crash_list) and posts each report to the server's /crashlogs/.
	/// </summary>
	public static class CrashScene
	{
		public static void Register()
		{
			Scenes.Add("crash", "crash reports: errors caught and posted, repeats counted, a report kept while the server is down and sent at the next start (server first)", Build, Play);
			// The level the reporter starts in: its name goes into each kept report, and "crash"
			// would read as the list's own separator "-crash-".
			Scenes.Add("title", null, Build, null);
		}

		static void Build()
		{
			Obj("manager").AddComponent<Manager>();
			Obj("crashReport").AddComponent<CrashReport>();
		}

		static void Play()
		{
			Say("== the game starts with its crash reporter; reports go to " + PlayerPrefsWrapper.GetString("ServerUrl") + "/crashlogs/");
			// No reports kept from an earlier run.
			PlayerPrefs.DeleteKey("crash_list");
			ServerReports();
			Start();
			Say("== an error while the game runs: a profile text that does not read");
			for (int i = 0; i < 6; i++)
			{
				TypedKeyError();
				if (i == 0)
				{
					ShowReports();
					Say("== the same error five times more: counted, and the fifth repeat is posted again with its count");
				}
			}
			ShowReports();
			Say("== the server cannot be reached: another error is kept, unsent");
			PlayerPrefsWrapper.SetStringToProfile(PlayerPrefsWrapper.CommonProfile, "ServerUrl", Unreachable());
			PairError();
			ShowReports();
			Program.Quit();
			Say("== the next start of the game, the server reachable again: the kept report is sent");
			Program.Start();
			Start();
			ShowReports();
		}

		/// <summary>Loads the first level and runs past the reporter's delayed start (0.1 s).</summary>
		public static void Start()
		{
			Application.LoadLevel("title");
			Engine.Run(10);
		}

		public static void TypedKeyError()
		{
			PlayerPrefsWrapper.Set("Profile1", "Money=value=5-key-");
			Engine.Run(2);
		}

		public static void PairError()
		{
			PlayerPrefsWrapper.Set("Profile1", "Money");
			Engine.Run(2);
		}

		/// <summary>An address on this machine where nothing listens.</summary>
		public static string Unreachable()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return "http://127.0.0.1:" + port;
		}

		/// <summary>The reports the game keeps (crash_list: type, time, scene, condition, stack, count, sent).</summary>
		public static string[][] Kept()
		{
			string list = PlayerPrefs.GetString("crash_list", string.Empty);
			return list == string.Empty ? new string[0][] : list.Split(new[] { "-crash-" }, StringSplitOptions.None).Select(e => e.Split(new[] { "-seperator-" }, StringSplitOptions.None)).ToArray();
		}

		static void ShowReports()
		{
			foreach (string[] e in Kept())
				Say("  kept: " + e[0] + " \"" + e[3] + "\" in " + e[2] + ", repeats " + e[5] + ", sent " + e[6]);
			foreach (FileInfo f in ServerReports())
				Say("  the server got " + f.Name + ": " + string.Join(", ", System.Text.Json.JsonDocument.Parse(File.ReadAllText(f.FullName)).RootElement.EnumerateObject()
					.Where(p => p.Name != "stacktrace" && p.Name != "received").Select(p => p.Name + "=" + p.Value.GetString())));
		}

		static int serverReportsShown;

		/// <summary>
		/// The reports the server got since the last look, where the server started as README says
		/// keeps them (its DataFolder is server-data in its project folder).
		/// </summary>
		static FileInfo[] ServerReports()
		{
			DirectoryInfo folder = new DirectoryInfo(Path.Combine("stubs", "Server", "server-data", "crashlogs"));
			FileInfo[] reports = folder.Exists ? folder.GetFiles("*.json").OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f.Name))).ToArray() : new FileInfo[0];
			FileInfo[] fresh = reports.Skip(serverReportsShown).ToArray();
			serverReportsShown = reports.Length;
			return fresh;
		}
	}
}
