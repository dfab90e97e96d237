// Stand-in for NGUI's UIDraggableCamera: the camera of a scrolled list; nothing scrolls here.
using UnityEngine;

public class UIDraggableCamera : MonoBehaviour
{
}
