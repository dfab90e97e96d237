// Stand-in for MobileMovieTexture's movie player: holds the movie size set on it (0 with no movie); nothing is decoded or played.
using UnityEngine;

namespace MMT
{
	public class MobileMovieTexture : MonoBehaviour
	{
		public int Width;
		public int Height;
	}
}
