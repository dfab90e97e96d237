// Stand-in for the AnimatedTextureUV sprite-sheet script: holds the frame index the game resets (-1 restarts); nothing is drawn.
using UnityEngine;

public class AnimatedTextureUV : MonoBehaviour
{
	public int index;
}
