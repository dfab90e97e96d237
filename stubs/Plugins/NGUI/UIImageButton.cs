// Stand-in for NGUI's UIImageButton: a button whose sprite follows its state; the game only shows and hides it.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
}
