// Stand-in for the racing-AI add-on's RacingLineNode: one point of a racing line, at its object's place.
using UnityEngine;

public class RacingLineNode : MonoBehaviour
{
	public Vector3 position;

	void Awake()
	{
		position = transform.position;
	}
}
