using UnityEngine;

/// <summary>
/// The name field of a profile's info view: shows the profile's player name, and stores the name
/// typed in (NGUI's input sends OnSubmit) into the profile and its sqlite file.
/// </summary>
public class SetUsername : MonoBehaviour
{
	public string profileKey = "Profile1";

	public void RefreshText()
	{
		UILabel label = GetComponent<UILabel>();
		if(label)
			label.text = PlayerPrefsWrapper.GetStringFromProfile(profileKey, "playerName", string.Empty);
	}

	void OnSubmit(string name)
	{
		PlayerPrefsWrapper.SetStringToProfile(profileKey, "playerName", name);
		PlayerPrefsWrapper.Save();
		PRMGR.Instance.UpdateProfile(PlayerPrefsWrapper.GetProfileIndex(profileKey), name);
		RefreshText();
	}
}
