using UnityEngine;

/// <summary>
/// One profile slot of the profiles screen, named by its key (Profile1 to Profile3). It shows the
/// player's name and last played time, or "Empty"; a click opens the slot's info view.
/// </summary>
public class ProfileButton : MonoBehaviour
{
	public string key = "Profile1";

	public UILabelDynamic label;

	/// <summary>
	/// Also called by ProfileGui to reload the label after a profile changed.
	/// </summary>
	public void OnEnable()
	{
		if(label == null)
			return;
		string lastPlayed = PlayerPrefsWrapper.GetStringFromProfile(key, "LastPlayed", string.Empty);
		if(lastPlayed == string.Empty)
			label.TextKey = "Empty";
		else
			label.TextKey = PlayerPrefsWrapper.GetStringFromProfile(key, "playerName", key) + lastPlayed;
	}

	void OnClick()
	{
		ProfileGui gui = FindObjectOfType(typeof(ProfileGui)) as ProfileGui;
		if(gui)
		{
			gui.selectedProfileButton = this;
			gui.OnProfilePressConfirmed(false);
		}
	}
}
