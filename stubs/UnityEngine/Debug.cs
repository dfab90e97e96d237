// Stand-in for Unity's Debug: messages go to the error stream and to Application's log callback.
using System;
using System.Diagnostics;
using System.Linq;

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
			Write(e.GetType().Name + ": " + e.Message, ScriptFrames(e), LogType.Exception);
		}

		/// <summary>The exception's stack without the frames below the script's outermost one (reflection, the engine), so a line failing on two frames logs one stack.</summary>
		static string ScriptFrames(Exception e)
		{
			StackFrame[] frames = new StackTrace(e, true).GetFrames();
			int count = frames.Length;
			for (; count > 0; count--)
			{
				Type type = frames[count - 1].GetMethod() == null ? null : frames[count - 1].GetMethod().DeclaringType;
				if (type != null && type.Assembly != typeof(object).Assembly && type.Assembly != typeof(Debug).Assembly)
					break;
			}
			return count == 0 ? e.StackTrace : new StackTrace(frames.Take(count)).ToString();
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
