// Stand-in for Unity's Application: levels built by the host's scene builders, data paths from the environment, the log callback.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;

		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static int loadedLevel { get; internal set; } = -1;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool runInBackground;
		/// <summary>What OpenURL was last asked to open (the host shows it).</summary>
		public static string lastOpenedURL;

		static string dataPathSetting;
		static string dataFolder;

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (dataFolder == null || path != dataPathSetting)
				{
					dataPathSetting = path;
					dataFolder = string.IsNullOrEmpty(path) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "DrivingGame") : Path.GetFullPath(path);
					Directory.CreateDirectory(dataFolder);
				}
				return dataFolder;
			}
		}

		public static string streamingAssetsPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_STREAMING_ASSETS");
				return Path.GetFullPath(string.IsNullOrEmpty(path) ? "StreamingAssets" : path);
			}
		}

		/// <summary>The folder that holds StreamingAssets, as in a desktop build.</summary>
		public static string dataPath
		{
			get { return Path.GetDirectoryName(streamingAssetsPath.TrimEnd('/')); }
		}

		public static void LoadLevel(string name)
		{
			Engine.RequestLoad(name, false);
		}

		public static void LoadLevel(int index)
		{
			Engine.RequestLoad(Engine.SceneName(index), false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.RequestLoad(name, true);
		}

		public static bool CanStreamedLevelBeLoaded(string name)
		{
			return Engine.HasScene(name);
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			logCallback = handler;
		}

		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>As Unity's quit: OnApplicationQuit to the live scripts, then the scene ends (OnDisable, OnDestroy) and PlayerPrefs are written to disk.</summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.Quit();
		}
	}
}
