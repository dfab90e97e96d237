// Stand-in for the iTween animation library: only its loop types, which the HUD keeps as a setting.
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum LoopType { none, loop, pingPong }
}
