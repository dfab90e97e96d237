using UnityEngine;

/// <summary>
/// Loads a menu scene, additively by default so the screen below stays. UnDo destroys the roots
/// named in additiveDestroy (a menu scene's root object carries the scene's name), turns the
/// cameras it switched off back on, and for a scene loaded alone loads the one it left.
/// </summary>
public class LoadMenuCommand : Command
{
	public string menuScene = string.Empty;

	/// <summary>
	/// The scene that was loaded when Do ran.
	/// </summary>
	public string currentScene = string.Empty;

	public bool loadAdditive = true;

	public string[] additiveDestroy = new string[0];

	public bool disableOldCameras = false;

	public bool enableOnPress = true;

	Camera[] oldCameras = new Camera[0];

	/// <summary>
	/// Loads the scene additively through a new command.
	/// </summary>
	public static void Load(string scene)
	{
		LoadMenuCommand command = new LoadMenuCommand();
		command.menuScene = scene;
		command.Do();
	}

	public override void Do()
	{
		if(isEmpty)
			return;
		if(currentScene == string.Empty)
			currentScene = Application.loadedLevelName;
		if(disableOldCameras)
			oldCameras = FindObjectsOfType(typeof(Camera)) as Camera[];
		// The clone made here keeps the cameras and scenes for its UnDo.
		base.Do();
		foreach(Camera cam in oldCameras)
			cam.enabled = false;
		if(loadAdditive)
			Application.LoadLevelAdditive(menuScene);
		else
			Application.LoadLevel(menuScene);
	}

	public override void UnDo()
	{
		base.UnDo();
		string[] roots = additiveDestroy.Length > 0 ? additiveDestroy : new string[] { menuScene };
		if(loadAdditive)
		{
			foreach(string root in roots)
			{
				GameObject go = GameObject.Find(root);
				if(go)
					Destroy(go);
			}
		}
		foreach(Camera cam in oldCameras)
		{
			if(cam)
				cam.enabled = true;
		}
		if(!loadAdditive && currentScene != string.Empty)
			Application.LoadLevel(currentScene);
	}

	void OnPress(bool isPressed)
	{
		if(isPressed && enableOnPress)
			Do();
	}

	public override Command Clone()
	{
		LoadMenuCommand command = (LoadMenuCommand)CloneOnRoot();
		command.menuScene = menuScene;
		command.currentScene = currentScene;
		command.loadAdditive = loadAdditive;
		command.additiveDestroy = additiveDestroy;
		command.disableOldCameras = disableOldCameras;
		command.oldCameras = oldCameras;
		command.enableOnPress = false;
		return command;
	}
}
