// Stand-in for Unity's AssetBundle: its mainAsset is what the host registered under the bundle's file name.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Object main;

		internal AssetBundle(Object main)
		{
			this.main = main;
		}

		public Object mainAsset { get { return main; } }

		public void Unload(bool unloadAllLoadedObjects)
		{
			destroyed = true;
		}
	}
}
