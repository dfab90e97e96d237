// Stand-in for Unity's GUIText: holds its text and offset; nothing is drawn.
namespace UnityEngine
{
	public class GUIText : Behaviour
	{
		public string text = string.Empty;
		public Vector2 pixelOffset;
	}
}
