// Stand-in for Unity's Resources: objects the host registered, ScriptableObject tables from Resources/<path>.json, blank art.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, which returns null when no asset is at the path, a texture, audio clip,
	/// material or constructible font request always returns a new blank object.
	/// </summary>
	public static class Resources
	{
		/// <summary>The folder of the data tables: GAME_RESOURCES, else Resources under the working folder.</summary>
		public static string folder
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_RESOURCES");
				return Path.GetFullPath(string.IsNullOrEmpty(path) ? "Resources" : path);
			}
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type type)
		{
			Object registered;
			if (Engine.resources.TryGetValue(path, out registered) && type.IsInstanceOfType(registered))
				return registered;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				string file = Path.Combine(folder, path + ".json");
				if (!File.Exists(file))
					return null;
				ScriptableObject table = (ScriptableObject)JsonTable.Read(File.ReadAllText(file), type);
				table.name = Path.GetFileName(path);
				return table;
			}
			Object art = null;
			if (type == typeof(Texture2D) || type == typeof(Texture))
				art = new Texture2D(1, 1);
			else if (type == typeof(AudioClip) || type == typeof(Material) || (type.Name.EndsWith("Font") && type.GetConstructor(Type.EmptyTypes) != null))
				art = (Object)Activator.CreateInstance(type);
			if (art != null)
				art.name = Path.GetFileName(path);
			return art;
		}
	}
}
