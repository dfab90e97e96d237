// Stand-in for the vehicle kit's CarMain: the cars it drives, which one is selected, and enabling or disabling a car's control.
using UnityEngine;

public class CarMain : MonoBehaviour
{
	public CarControl[] Cars = new CarControl[1];
	public Vector3[] resetPositions = new Vector3[0];
	CarControl selected;

	public CarControl getSelectedCar()
	{
		return selected != null ? selected : (Cars.Length > 0 ? Cars[0] : null);
	}

	/// <summary>Selecting does not enable: a car disabled first stays inert until EnableCar.</summary>
	public void SelectCar(CarControl car)
	{
		selected = car;
	}

	public void EnableCar(CarControl car)
	{
		if (car != null)
			car.enabled = true;
	}

	public void DisableCar(CarControl car)
	{
		if (car != null)
			car.enabled = false;
	}

	/// <summary>Puts the selected car at the given place, at rest.</summary>
	public void resetCar(Transform place)
	{
		CarControl car = getSelectedCar();
		if (car == null || place == null)
			return;
		car.transform.position = place.position;
		car.transform.rotation = place.rotation;
		if (car.rigidbody != null)
			car.rigidbody.velocity = Vector3.zero;
	}
}
