/*
 * Fills the detail panel for the profile that ProfileGui has selected. It runs that profile's
 * config, shows its Money and Star values, points the name display at its key, tells
 * ProfileManager which slot is being viewed, and shows the login state in green or red, hiding
 * input when logged in. With false, OnActivateCommand clears the scene command's progress.
 */
using UnityEngine;

public class ProfileInfo : MonoBehaviour {
	
	public UILabelDynamic moneyLabel;
	public UILabelDynamic xpLabel;
	public UILabelDynamic loginState;
	
	public GameObject input;
	
	public SetUsername profileName;
	

	void OnEnable()
	{
	}
	
	// Use this for initialization
	void Start () {
	}
	
	public void FillInfo()
	{
		ProfileGui profileGui = FindObjectOfType(typeof(ProfileGui)) as ProfileGui;
		if(profileGui)
		{
			ConfigManager.DoConfig(profileGui.selectedProfileButton.key);
			moneyLabel.TextKey = PlayerPrefsWrapper.GetIntFromProfile(
						profileGui.selectedProfileButton.key,"Money",0).ToString();
			xpLabel.TextKey = PlayerPrefsWrapper.GetIntFromProfile(
						profileGui.selectedProfileButton.key,"Star",0).ToString();
			
			profileName.profileKey = profileGui.selectedProfileButton.key;
			profileName.RefreshText();
			
			ProfileManager profileManager = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;
			int index = PlayerPrefsWrapper.GetProfileIndex(profileName.profileKey);
			// The setter ignores indexes outside 0 to 2, keeping the previous value.
			if(profileManager)
				profileManager.ProfileViewIndex = index;
			
			// The login check uses the index even when no ProfileManager exists.
			if(PRMGR.Instance.IsProfileLogged(index))
			{
				loginState.color = Color.green;
				loginState.TextKey = "logged";
				input.SetActiveRecursively(false);
			}
			else
			{
				loginState.color = Color.red;
				loginState.TextKey = "not\nlogged";
				input.SetActiveRecursively(true);
			}
			
		}
	}
	
	
	void OnActivateCommand(bool activate)
	{
		if(!activate)
		{
			Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
			if(manager)
			{
				Command command = manager.GetCommandLoaded(Application.loadedLevelName);
				command.progress = string.Empty;
			}
		}
	}
}
