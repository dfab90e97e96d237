// Stand-in for NGUI's UIDragCamera: a dragged widget that would scroll the draggable camera it names; there is no dragging here.
using UnityEngine;

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;
}
