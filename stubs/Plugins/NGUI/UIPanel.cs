// Stand-in for NGUI's UIPanel: the panel that would draw the widgets below it; nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}
