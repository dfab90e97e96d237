/*
 * Turns this object from its starting local rotation by maxAngle times the car's engineRPM over
 * 8000, about the chosen axis.
 */
using UnityEngine;

public class RpmPointer : MonoBehaviour {
	private GameObject _car;
	/// <summary>
	/// Setting a car that has a CarSound re-enables the component, which Update disables while none
	/// is present.
	/// </summary>
	public GameObject Car{
		get{return _car;}
		set{
			_car=value;
			if (_car){
				carsound=_car.GetComponent<CarSound>();
				if (carsound){
					enabled=true;
				}
			}
		}
	}
	private CarSound carsound;
	public ConstraintAxis rotationAxis;
	public float maxAngle; 
	private Vector3 startRotation;
	
	// Use this for initialization
	void Start () {
		startRotation=transform.localEulerAngles;			
	}
	// Update is called once per frame
	void Update () {
		if (carsound == null) {
			enabled=false;
			return;
		}			
		
		// Example: 4000 RPM with maxAngle 180 turns the object 90 degrees.
		float rpmRatio=carsound.engineRPM/8000f;
		float rotAngle=rpmRatio*maxAngle;
		Vector3 newRot=startRotation;
		switch(rotationAxis){
		case ConstraintAxis.AxisX:
			newRot.x+=rotAngle;
			transform.localEulerAngles=newRot;
			break;
		case ConstraintAxis.AxisY:
			newRot.y+=rotAngle;
			transform.localEulerAngles=newRot;
			break;
		case ConstraintAxis.AxisZ:
			newRot.z+=rotAngle;
			transform.localEulerAngles=newRot;
			break;
		}
	}
}
