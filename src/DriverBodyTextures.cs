using UnityEngine;

/// <summary>
/// The main asset of the driver skins list bundle: the names of the skin bundles.
/// </summary>
public class DriverBodyTextures : MonoBehaviour
{
	public string[] textures = new string[0];
}
