using UnityEngine;

/// <summary>
/// A number plate on a car: LoadPlateNow puts the plate texture (Resources path `plate`) on its
/// renderer once the car is spawned.
/// </summary>
public class AttachPlate : MonoBehaviour
{
	public string plate = "plate";

	public void LoadPlateNow()
	{
		if(renderer)
		{
			renderer.material.mainTexture = (Texture2D)Resources.Load(plate, typeof(Texture2D));
		}
	}
}
