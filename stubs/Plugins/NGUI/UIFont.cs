// Stand-in for NGUI's UIFont: a font asset, only its name.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
