using UnityEngine;

/// <summary>
/// A driving licence icon: "LicenseIconLocked" while the saved licence is revoked
/// (RaceResults.LicenseInvalidKey), else "LicenseIcon".
/// </summary>
public class LicenseIconCheck : MonoBehaviour
{
	void Start()
	{
		UpdateLicenseImage();
	}

	public void UpdateLicenseImage()
	{
		UITextureDynamic icon = GetComponent<UITextureDynamic>();
		if(icon)
		{
			icon.File = PlayerPrefsWrapper.GetInt(RaceResults.LicenseInvalidKey, 0) == 1 ? "LicenseIconLocked" : "LicenseIcon";
		}
	}
}
