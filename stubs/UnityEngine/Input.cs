// Stand-in for Unity's Input: reads a static state the host sets (nothing pressed by default).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		public static Vector3 acceleration;
		public static Touch[] touches = new Touch[0];


		/// <summary>Host: sets an axis ("Horizontal", "Vertical", "Jump") as a keyboard or pad would.</summary>
		public static void SetAxis(string name, float value)
		{
			axes[name] = value;
		}

		/// <summary>Host: holds a key down, or releases it (GetKeyUp is true during the next frame).</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				held.Add(key);
			else if (held.Remove(key))
				released.Add(key);
		}

		public static float GetAxis(string name)
		{
			float v;
			return axes.TryGetValue(name, out v) ? v : 0f;
		}

		public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }

		internal static void EndFrame()
		{
			released.Clear();
		}

		internal static void Reset()
		{
			axes.Clear();
			held.Clear();
			released.Clear();
			acceleration = Vector3.zero;
			touches = new Touch[0];
		}
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}
