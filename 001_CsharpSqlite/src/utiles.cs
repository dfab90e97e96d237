using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public class utiles
{
	/// <summary>
	/// A texture as text: its image bytes in base64, read back by setFromStringData.
	/// </summary>
	public static string getStringData(Texture2D image)
	{
		return System.Convert.ToBase64String(image.EncodeToPNG());
	}

	public static void setFromStringData(Texture2D image, string data)
	{
		image.LoadImage(System.Convert.FromBase64String(data));
	}
}
