// Stand-in for the MobileMovieTexture plug-in's movie component: the size of the movie it would play; no video.
using UnityEngine;

namespace MMT
{
	public class MobileMovieTexture : MonoBehaviour
	{
		public int Width;
		public int Height;
	}
}
