// Stand-in for the racing-AI add-on's link to the vehicle: whether the AI drives the car (applyInput) and its ProRacingAI, kept on the car's place; no driving.
using UnityEngine;

public class AI4EdyVehiclePhysics : MonoBehaviour
{
	public bool applyInput = true;
	public ProRacingAI proRacingAI = new ProRacingAI();

	public ProRacingAI GetProRacingAI()
	{
		return proRacingAI;
	}

	void FixedUpdate()
	{
		proRacingAI.Follow(transform.position);
	}
}
