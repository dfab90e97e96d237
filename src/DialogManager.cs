/*
 * Runs a story dialog through a PlayMaker FSM. After a delay it wires the panel into the FSM,
 * gathers its child entries in numeric order, and shows the entry whose id is stored under
 * "DialogID". Each click either saves the next id and loads it, or sends "Hide Dialog".
 * ChangeScene then clears the id and picks the scene to load from loadSceneAfterEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using HutongGames.PlayMaker;

public class DialogManager : MonoBehaviour {
	public List<GameObject> allDialogs = null;
	
	public GameObject dialogPanel = null;
	public UILabelDynamic dialogName = null;
	public UILabelDynamic dialogDesc = null;
	public UITextureDynamic dialogImage = null;
	
	public DialogInfo currentDialog = null;
	
	public PlayMakerFSM dialogFSM = null;
	
	public float waitTime = 2.0f;
	
	public int dialogIndex = -1;
	public string loadSceneAfterEnd = string.Empty;
	// Use this for initialization
	void Start () {
		// Moves the panel to x = 1024 and keeps its y and z.
		dialogPanel.transform.localPosition = new Vector3(1024, dialogPanel.transform.localPosition.y, dialogPanel.transform.localPosition.z);
		StartCoroutine("Initialize");
	}
	
	IEnumerator Initialize () {
		// The FSM is looked up only after waitTime seconds.
		yield return new WaitForSeconds(waitTime);
		dialogFSM = ActionHelpers.GetGameObjectFsm(gameObject, "dialogFSM");
		
		FsmGameObject panel = dialogFSM.FsmVariables.GetFsmGameObject("panel");
		panel.Value = dialogPanel;
		
		allDialogs = new List<GameObject>();
		foreach (Transform trChild in gameObject.transform) {
			allDialogs.Add(trChild.gameObject);
		}
		
		// Child names must parse as integers, or int.Parse throws. Sorting by number puts "1",
		// "2", "10" in that order rather than string order.
		allDialogs.Sort(delegate(GameObject go1, GameObject go2) {
			int go1_i = int.Parse(go1.name);
			int go2_i = int.Parse(go2.name);
			return go1_i.CompareTo(go2_i);
		});
		
		// The story starts at the DialogID the race results left (0 when none), and the first
		// LoadDialog raises dialogIndex from -1 to 0.
		reset ();
		LoadDialog();
		
		dialogFSM.Fsm.Event("Show Dialog");
		
		MusicManager music_manager = FindObjectOfType(typeof(MusicManager)) as MusicManager;
		
		if(music_manager) {
			music_manager.Play(MusicManager.MusicType.StoryMusic);
			music_manager.GetComponent<AudioListener>().enabled = false;
		}
	}
	
	void LoadDialog() {
		string currentDialogID = PlayerPrefsWrapper.GetString("DialogID", "0");
		
		foreach (GameObject dialog in allDialogs) {
			DialogInfo dInfo = dialog.GetComponent<DialogInfo>();
			// Entries are matched by id, not by position. If none matches, currentDialog keeps its
			// previous value, which is null on the first load.
			if (dInfo.name == currentDialogID) {
				currentDialog = dInfo;
				break;
			}
		}
		
		dialogName.TextKey = currentDialog.player;
		dialogDesc.TextKey = currentDialog.desc;
		dialogImage.File = currentDialog.image;
		dialogImage.enabled = false;
		dialogImage.enabled = true;
		
		if(currentDialog.voice != null) {
			audio.Stop();
			audio.PlayOneShot(currentDialog.voice);
		}
		// Counts the entries shown so far. It does not track the position of currentDialog in the
		// list.
		dialogIndex++;
	}
	
	void reset () {
		dialogIndex = -1;
		foreach (GameObject dialog in allDialogs) {
			DialogInfo dInfo = dialog.GetComponent<DialogInfo>();
		}
	}
	
	void OnClick () {
		Debug.Log("clickedd...");
		// A non-empty nextScene ends the dialog here, and the scene name is kept for ChangeScene.
		if(currentDialog.nextScene.Length > 0) {
			loadSceneAfterEnd = currentDialog.nextScene;
			dialogFSM.Fsm.Event("Hide Dialog");
		} else {
			// The next id is saved even when the dialog then ends, so it persists for the next
			// story.
			PlayerPrefsWrapper.SetString("DialogID", currentDialog.nextDialogID);
			
			// Caps the number of entries shown at the child count. With 3 children, the clicks
			// after loads 0, 1 and 2 hide at index 2.
			if(dialogIndex >= allDialogs.Count-1) {
				dialogFSM.Fsm.Event("Hide Dialog");
			} else {
				LoadDialog();
			}
		}
	}
	
	void ChangeScene() {
		Debug.Log("stop fly by");
		// The story is over: the next one starts at 0 unless the race results choose its line.
		PlayerPrefsWrapper.SetString("DialogID", "0");

		Manager m = FindObjectOfType(typeof(Manager)) as Manager;
		
		if (m) {
			// Trims the Manager's command stack back to "career_menu".
			m.RemoveAllCommandsAfterScene("career_menu");
		}
		
		// "Race" loads the track stored under "selected_track". An empty name returns to
		// "career_menu" without stacking, and any other name loads that scene.
		if(loadSceneAfterEnd == "Race") {
			string track_name = PlayerPrefsWrapper.GetString("selected_track");
			LoadLevelCommand loadLevelCommand = new LoadLevelCommand();
			loadLevelCommand.currentScene = "career_menu";
			loadLevelCommand.menuScene = track_name;
			loadLevelCommand.Do();
        
		} else if(loadSceneAfterEnd == string.Empty) {
			LoadMenuCommand loadMenuCommand = new LoadMenuCommand();
			loadMenuCommand.addToStack = false;
			loadMenuCommand.menuScene = "career_menu";
        	loadMenuCommand.Do();
		} else {
			LoadLevelCommand loadLevelCommand = new LoadLevelCommand();
			loadLevelCommand.currentScene = "career_menu";
			loadLevelCommand.menuScene = loadSceneAfterEnd;
			loadLevelCommand.Do();
		}
	}
}
