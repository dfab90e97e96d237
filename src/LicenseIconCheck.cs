using UnityEngine;

/// <summary>
/// A driving licence icon: "LicenseIcon" while the saved licence is valid
/// (RaceResults.LicenseValidKey is 1), else "LicenseIconLocked", as the results screen shows it.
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
			icon.File = PlayerPrefsWrapper.GetInt(RaceResults.LicenseValidKey, 0) == 1 ? "LicenseIcon" : "LicenseIconLocked";
		}
	}
}
