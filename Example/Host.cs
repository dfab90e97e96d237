using System;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Example
{
	/// <summary>What the engine and NGUI would do for the player: clicks, and what is on screen.</summary>
	public static class Host
	{
		/// <summary>NGUI's camera: a press, a release and the click, sent to the object.</summary>
		public static void Click(string path)
		{
			Click(Find(path));
		}

		public static void Click(GameObject go)
		{
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			Engine.Frame();
		}

		/// <summary>An active object by name, or a path below one ("a/b"); inactive children are found through the path.</summary>
		public static GameObject Find(string path)
		{
			GameObject go = GameObject.Find(path);
			if (go == null)
			{
				string[] parts = path.Split(new char[] { '/' }, 2);
				foreach (GameObject candidate in Object.FindObjectsOfType<GameObject>())
					if (candidate.name == parts[0] && parts.Length == 2 && candidate.transform.Find(parts[1]) != null)
						return candidate.transform.Find(parts[1]).gameObject;
				throw new InvalidOperationException("no object " + path + " in the scene");
			}
			return go;
		}

		public static string Text(string path)
		{
			return Find(path).GetComponent<UILabel>().text;
		}

		public static void Say(string line)
		{
			Console.WriteLine(line);
		}

		/// <summary>Prints the active roots and their active children, as the player sees the screen.</summary>
		public static void ShowScreen()
		{
			List<string> active = new List<string>();
			foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
				if (go.transform.parent == null)
					active.Add(go.name + Children(go));
			Say("  on screen: " + string.Join(", ", active.OrderBy(s => s)));
		}

		static string Children(GameObject go)
		{
			List<string> names = new List<string>();
			foreach (Transform child in go.transform)
				if (child.gameObject.activeInHierarchy)
					names.Add(child.gameObject.name + Children(child.gameObject));
			return names.Count == 0 ? string.Empty : " [" + string.Join(", ", names) + "]";
		}

		public static void ShowSettings(params string[] keys)
		{
			foreach (string key in keys)
			{
				string value = PlayerPrefsWrapper.HasKey(key) ? FormatSetting(key) : "(not set)";
				Say("  setting " + key + " = " + value);
			}
		}

		static string FormatSetting(string key)
		{
			string s = PlayerPrefsWrapper.GetString(key, null);
			if (s != null)
				return "\"" + s + "\"";
			int i = PlayerPrefsWrapper.GetInt(key, int.MinValue);
			if (i != int.MinValue)
				return i.ToString();
			return PlayerPrefsWrapper.GetFloat(key, 0f).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
