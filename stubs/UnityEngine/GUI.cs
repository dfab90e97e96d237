// Stand-ins for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, Event): nothing is drawn and no control is clicked.
namespace UnityEngine
{
	public class GUIStyle
	{
	}

	public class GUILayoutOption
	{
	}

	public class Event
	{
		/// <summary>
		/// Never null here, unlike Unity, where Event.current is null outside OnGUI; its type stays
		/// Repaint.
		/// </summary>
		public static Event current = new Event();
		public EventType type = EventType.Repaint;
		public char character;
	}

	public static class GUI
	{
		public static void SetNextControlName(string name) { }
		public static void UnfocusWindow() { }
	}

	public static class GUILayout
	{
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Space(float pixels) { }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
	}
}
