using UnityEngine;

/// <summary>
/// The board above a car: its driver's name, which the race also uses as the car's name, and the
/// car's name. The race sets them with SetDriverName and SetCarName.
/// </summary>
public class InfoBoard : MonoBehaviour
{
	public UILabelDynamic driverLabel;
	public UILabelDynamic carLabel;

	void SetDriverName(string driverName)
	{
		if(driverLabel)
		{
			driverLabel.TextKey = driverName;
		}
	}

	void SetCarName(string carName)
	{
		if(carLabel)
		{
			carLabel.TextKey = carName;
		}
	}
}
