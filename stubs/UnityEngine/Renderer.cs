// Stand-in for Unity's Renderer, MeshRenderer and SkinnedMeshRenderer: hold their materials; nothing is drawn.
namespace UnityEngine
{
	/// <summary>
	/// Here material is sharedMaterial; Unity's material clones it for this renderer.
	/// </summary>
	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] mats = new Material[] { new Material() };
		public Bounds bounds;

		public Material material
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}

		public Material sharedMaterial
		{
			get { return material; }
			set { material = value; }
		}

		public Material[] materials
		{
			get { return mats; }
			set { mats = value; }
		}

		public Material[] sharedMaterials
		{
			get { return mats; }
			set { mats = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}
}
