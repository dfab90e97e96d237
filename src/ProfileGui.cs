/*
 * Drives the profile selection screen. On start it gathers every ProfileButton in the scene, hides
 * the children of messageGui, and reopens the detail view if the scene's loaded command records
 * "viewprofile N" in its progress. selectedProfileButton is the shared state that Delete, Load and
 * OnProfilePressConfirmed act on. Delete and Load each find that button in profiles, change its
 * PlayerPrefsWrapper data, pop and undo the Manager's last command, then refresh the buttons.
 * OnProfilePressConfirmed runs an ActivateCommand that shows ProfileInfo and hides ProfileGui, and
 * writes the chosen index back into progress.
 */
using UnityEngine;
using System;

public class ProfileGui : MonoBehaviour
{
	
	public GameObject messageGui;
	public ProfileButton selectedProfileButton;
	/// <summary>
	/// The index stored in progress is a position in this array, so it is resolved against the
	/// order FindObjectsOfType returned in the current run.
	/// </summary>
	private ProfileButton[] profiles;
	void Start()
	{
		profiles = FindObjectsOfType(typeof(ProfileButton)) as ProfileButton[];
		
		//hide all
		foreach(Transform trans in messageGui.transform)
		{
			// Only the children of messageGui and their descendants are deactivated; messageGui
			// itself keeps its state.
			trans.gameObject.SetActiveRecursively(false);		
		}
		
		// applyState must run after profiles is filled, because it indexes into that array.
		applyState();
	}
	
	/// <summary>
	/// Reference comparison over profiles; returns -1 when the button is absent, including when it
	/// is null.
	/// </summary>
	int getProfileIndex(ProfileButton button)
	{
		for(int i = 0; i < profiles.Length; i++)
		{
			if(profiles[i] == button)
			{
				return i;
			}
		}
		return -1;
	}
	
	void applyState()
	{
		Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
		if(manager)
		{
			Command command = manager.GetCommandLoaded(Application.loadedLevelName);
			if(command.progress.Contains("viewprofile"))
			{
				
				// The second space-separated token is the index, e.g. "viewprofile 2" selects
				// profiles[2]; OnProfilePressConfirmed writes exactly this format.
				int index = int.Parse(command.progress.Split(' ')[1]);
				
				selectedProfileButton = profiles[index];
				// Passing true sets addToStack to false, so restoring the view pushes nothing onto
				// the command stack.
				OnProfilePressConfirmed(true);
			}
		}
	}
	
	//============================
	//Delete
	//========================
	void _delete()
	{
		Prime31.FlurryAnalytics.logEvent("Profile-Delete");
		AppEngineUtility.logEvent("Profile-Delete");
		
		foreach(ProfileButton button in profiles)
		{
			if(button == selectedProfileButton)
			{
				
				//delete file
				PlayerPrefsWrapper.DeleteAll(button.key);
				
				
				//delete from currentprofile
				if(PlayerPrefsWrapper.GetCurrentProfile() == button.key)
				{
					// The current-profile pointer is cleared only when the deleted profile was the
					// current one.
					PlayerPrefsWrapper.DeleteKeyFromProfile("Common", "CurrentProfile");
				}
				PlayerPrefsWrapper.Save();
				
				//select other profile if there is one (only when the pointer was cleared above)
				if(PlayerPrefsWrapper.GetStringFromProfile("Common", "CurrentProfile", string.Empty) == string.Empty)
				if(PlayerPrefsWrapper.GetStringFromProfile("Profile1", "LastPlayed", string.Empty) != string.Empty)
				{
					PlayerPrefsWrapper.SelectProfile("Profile1");					
				}
				else if(PlayerPrefsWrapper.GetStringFromProfile("Profile2", "LastPlayed", string.Empty) != string.Empty)
				{
					PlayerPrefsWrapper.SelectProfile("Profile2");					
				}
				else if(PlayerPrefsWrapper.GetStringFromProfile("Profile3", "LastPlayed", string.Empty) != string.Empty)
				{
					PlayerPrefsWrapper.SelectProfile("Profile3");					
				}
				
				ConfigManager.DoConfig(PlayerPrefsWrapper.GetCurrentProfile());
				
				
				
				//delete on server
				int index = PlayerPrefsWrapper.GetProfileIndex(button.key);
				PRMGR.Instance.DeleteProfile(index);
				
				
			}
		}
		
		Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
		if(manager)
		{		
			Command command = manager.PopLastCommand();			
			command.UnDo();			
		}

		foreach(ProfileButton button in profiles)
		{
			button.OnEnable();
		}
		FillInfo();
	}
	
	void Delete()
	{
		_delete();
	}
	
	void ShowDeleteMessage()
	{
		GuiManager gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		// "Delete" names the method below that runs _delete; this object is passed with it.
		gui.ShowOk_Cancel(gameObject,"Are you sure you want to delete profile?","Delete");
	}
	
	//============================
	//Load
	//========================
	void _load()
	{
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("ProfileGui _load started");
		
		foreach(ProfileButton button in profiles)
		{
			if(button == selectedProfileButton)
			{
				//Logout twitter if logged in
				if(TwitterAndroid.isLoggedIn())
				{
					// Both social sessions are closed before switching profile, so the newly
					// selected profile does not start with them.
					TwitterAndroid.logout();
					TwitterAndroid.init(
						"YOUR_TWITTER_CONSUMER_KEY",
						"YOUR_TWITTER_CONSUMER_SECRET",
						"twitterplugin");
				}
				
				//Logout facebook if logged in
				if(FacebookAndroid.isSessionValid())
				{
					FacebookAndroid.logout();
				}
				
				
				PlayerPrefsWrapper.SelectProfile(button.key);
				
				//set lastplayedtime
				string time = PlayerPrefsWrapper.GetStringFromProfile(button.key,"LastPlayed",string.Empty);
				// An empty LastPlayed marks a profile never loaded, so this path is counted as a
				// create; the stored text wraps the dd/MM/yyyy date and HH:mm time in literal
				// backslash-n pairs, not newline characters.
				if(time == string.Empty)//create new profile
				{
					
					Prime31.FlurryAnalytics.logEvent("Profile-Create");
					AppEngineUtility.logEvent("Profile-Create");
					
					System.DateTime now = System.DateTime.Now;
					
					PlayerPrefsWrapper.SetStringToProfile(button.key,"LastPlayed"
						,"\\n" + now.ToString("dd/MM/yyyy") + "\\n" + now.ToString("HH:mm") + "\\n");
					PlayerPrefsWrapper.Save();
				}
				else
				{
					Prime31.FlurryAnalytics.logEvent("Profile-Select");
					AppEngineUtility.logEvent("Profile-Select");

				}
			}
		}
		
		
		Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
		if(manager)
		{		
			Command command = manager.PopLastCommand();			
			command.UnDo();			
		}
		
		if(selectedProfileButton)
			selectedProfileButton.SendMessage("Activate");
		
		foreach(ProfileButton button in profiles)
		{
			button.OnEnable();
		}
		FillInfo();
		
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("ProfileGui _load finished");
	}
	void Load()
	{
		// Invoke looks _load up by name, so renaming that method makes this call do nothing.
		Invoke("_load",0.2f);
	}
	
	
	//===========================
	//Import
	//=========================
	void Import()
	{
		
	}
	
	public void OnProfilePressConfirmed(bool ghostDo)
	{
		CommandsRoot root = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
		// The root is created on demand and every command clone is parented under it.
		if(root == null)//create root if not avalibale 
		{
			GameObject go = new GameObject();
			go.name = "commandsRoot";
			root = go.AddComponent<CommandsRoot>();
		}
		
		GameObject clone = new GameObject();
		clone.name = "commandClone";
		clone.transform.parent = root.transform;
		ActivateCommand newCommand = clone.AddComponent<ActivateCommand>();
		
		// Two entries, both resolved by object name and applied recursively: activate ProfileInfo,
		// deactivate ProfileGui.
		newCommand.activateList = new System.Collections.Generic.List<ActivateCommand.Activate>();
		ActivateCommand.Activate a = new ActivateCommand.Activate();
		a.activate = true;
		a.objectName = "ProfileInfo";
		a.recursively = true;
		
		newCommand.activateList.Add(a);
		
		
		ActivateCommand.Activate b = new ActivateCommand.Activate();
		b.activate = false;
		b.objectName = "ProfileGui";
		b.recursively = true;
		
		newCommand.activateList.Add(b);
		
		newCommand.addToStack = !ghostDo;
		newCommand.Do();

		// messageGui must carry a ProfileInfo component; it fills the panel after the swap.
		messageGui.GetComponent<ProfileInfo>().FillInfo();
				
		int index = getProfileIndex(selectedProfileButton);
		Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
		Command command = manager.GetCommandLoaded(Application.loadedLevelName);
		// applyState parses this "viewprofile N" string when the scene starts again.
		command.progress = "viewprofile " + index;

	}
	
	public void FillInfo()
	{
		foreach(ProfileButton button in profiles)
		{
			button.OnEnable();
		}
		UILabelDynamic.Refresh();
	}
	
	
	/// <summary>
	/// With true, progress is cleared, so the next applyState finds no "viewprofile" entry and
	/// stays on the list.
	/// </summary>
	void OnActivateCommand(bool activate)
	{
		if(activate)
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
