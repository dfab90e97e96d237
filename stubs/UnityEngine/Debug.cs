// Stand-in for Unity's Debug: messages go to the error stream and to Application's log callback.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>When false, messages only reach the log callback (the Example keeps its output for what the player sees).</summary>
		public static bool echo = Environment.GetEnvironmentVariable("GAME_LOG") == "1";

		public static void Log(object message) { Write(message, null, LogType.Log); }
		public static void LogWarning(object message) { Write(message, null, LogType.Warning); }
		public static void LogError(object message) { Write(message, null, LogType.Error); }

		public static void LogException(Exception e)
		{
			Write(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		static void Write(object message, string stack, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			if (echo || type == LogType.Exception)
				Console.Error.WriteLine("[" + type + "] " + text);
			Application.LogCallback callback = Application.logCallback;
			if (callback != null)
				callback(text, stack ?? Environment.StackTrace, type);
		}
	}
}
