// Stand-in for Unity's AssetBundle: its mainAsset is what the host registered under the bundle's file name; a file loads again only once unloaded.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		static readonly HashSet<string> loaded = new HashSet<string>();
		readonly Object main;
		readonly string file;

		AssetBundle(Object main, string file)
		{
			this.main = main;
			this.file = file;
		}

		/// <summary>Null while a bundle of the same file is still loaded, as Unity refuses it.</summary>
		internal static AssetBundle Load(string file, Object main)
		{
			lock (loaded)
				return loaded.Add(file) ? new AssetBundle(main, file) : null;
		}

		internal static void UnloadAll()
		{
			lock (loaded)
				loaded.Clear();
		}

		public Object mainAsset { get { return main; } }

		public void Unload(bool unloadAllLoadedObjects)
		{
			lock (loaded)
				loaded.Remove(file);
			destroyed = true;
		}
	}
}
