/*
 * Loads one level prefab at a time from the levels array and shows or hides the level menu around
 * it. Whenever currentLevel differs from lastLevel and no menu is open, Update destroys the old
 * instance and spawns the new one. So nextLevel, prevLevel and gotoLevel only change the index,
 * and the load follows on the next frame. In play mode Awake sets the static currentLevelMan; in
 * edit mode it is found by search. A gotoLevel made before the manager exists is held in levelTogo
 * and applied in Awake. setCurrentLevelScore persists a finished level's score, fine totals and
 * progress through PlayerPrefsWrapper.
 */
using UnityEngine;

[ExecuteInEditMode]
public class levelDAManager : MonoBehaviour {

    public levelDA[] levels;
    public int currentLevel;
    [HideInInspector]
    public int lastLevel;

    public UILabel levelLabel; // reference to the level label

    public GameObject levelInstance;
    public GameObject currentLevelSource; // original one

    public daLevelsMenu gmController;
    [HideInInspector]
    public GameObject gmcInstance;

    /// <summary>
    /// Filled by showLevelGUI and read by hideGameMenu. hideGameMenu loops over it only while a
    /// menu instance exists, and showLevelGUI creates that instance after filling this array.
    /// </summary>
    private static Camera[] cameras; //referents to the system cameras

    public string appKey = "DriveAcademy";

    public static bool successLevel = false;
    
    /// <summary>
    /// -1 means no level request is pending.
    /// </summary>
    static int levelTogo = -1;

    static levelDAManager mCurrentLevelMan;
    /// <summary>
    /// In play mode only Awake sets the cache, so this returns null until then.
    /// </summary>
    public static levelDAManager currentLevelMan{
        get{
            if(!Application.isPlaying && mCurrentLevelMan == null){
                mCurrentLevelMan = FindObjectOfType(typeof(levelDAManager)) as levelDAManager;
            }
            return mCurrentLevelMan;
            
        }
    }

    public void initUIControllers(){
        driveAcademyInterface daInt = FindObjectOfType(typeof(driveAcademyInterface)) as driveAcademyInterface;
        if(daInt == null) return;

        if (levelLabel == null){
            levelLabel = daInt.levelLabel;
        }
    }

	void Awake () {
        initUIControllers();
        
        // Opens the menu by itself only in play mode, when no level or menu instance exists and no
        // level was requested beforehand. The menu appears 0.1 s later through Invoke.
        if(levelInstance == null && gmController != null && gmcInstance == null && Application.isPlaying && levelTogo == -1){
            utiles.findChildByName<Transform>(transform, "levels_menuBack").gameObject.SetActiveRecursively(true);
            AudioListener.pause = true;
            Invoke("showLevelGUI", 0.1f);
        }


        if (Application.isPlaying){
         	// Requires a child named levels_menuBack; in play mode it is destroyed 0.2 s after
         	// Awake.
         	Transform camtr = transform.Find("levels_menuBack");
            DestroyObject(camtr.gameObject, 0.2f);
		}
		
        mCurrentLevelMan = this;
        if(levelTogo != -1){
            gotoLevel(levelTogo);
        }
	}

    void OnDestroy() {
        if (mCurrentLevelMan == this) {
            mCurrentLevelMan = null;
        }
    }
	
	public static void showGameMenu(){
        currentLevelMan.showLevelGUI();
	}
	
	private void showLevelGUI(){
		// The guard prevents a second menu. Inside it, the level is unloaded, every camera whose
		// root isn't named Instructions is disabled, and time and audio stop.
		if(gmController != null && gmcInstance == null){
			
			successLevel = false;
			unLoadLevel();
			
			cameras = FindObjectsOfType(typeof(Camera)) as Camera[];

			foreach (Camera cam in cameras) {
				if(!cam.transform.root.name.Equals("Instructions")){
					cam.gameObject.active = false;
				}
			}
			gmcInstance = Instantiate(gmController.gameObject) as GameObject;
			
			Time.timeScale = 0;
			
			AudioListener.pause = true;
		}
		
	}
	
	public static void hideGameMenu(){
        // Re-enables the cameras saved by showLevelGUI, skipping any destroyed since, and restores
        // time and audio.
        if (currentLevelMan != null && currentLevelMan.gmcInstance != null)
        {

            foreach(Camera cam in cameras){
                if(cam) cam.gameObject.active = true;
                
            }

            DestroyObject(currentLevelMan.gmcInstance, 0.1f);
			Time.timeScale = 1;
			AudioListener.pause = false;
		}
	}

    public static void setCurrentLevelScore(int score){
        GameLevels.Level currentL = driveAcademyInterface.currentDAInt.levels.levels[currentLevelMan.currentLevel];
        // Never stores less than firstStar, so a level reached always counts as passed, nor less
        // than the best saved, so a worse replay keeps it.
        string maxKey = currentLevelMan.appKey + "_LevelScore_Max_" + currentLevelMan.currentLevel;
        PlayerPrefsWrapper.SetInt(maxKey, Mathf.Max(PlayerPrefsWrapper.GetInt(maxKey, 0), (currentL.firstStar <= score) ? score : currentL.firstStar));
        PlayerPrefsWrapper.SetInt(currentLevelMan.appKey + "_PlayerFinesCash" + currentLevelMan.currentLevel, driveAcademyInterface.currentDAInt.finesMoney);
        PlayerPrefsWrapper.SetInt(currentLevelMan.appKey + "_PlayerBlackPoints" + currentLevelMan.currentLevel, driveAcademyInterface.currentDAInt.blackPoints);

        // Integer division over the GameLevels count, so level index 3 of 10 stores 30. The
        // license keys below compare against the levelDA array length instead.
        PlayerPrefsWrapper.SetInt("DriveAcademy_Percentage", currentLevelMan.currentLevel * 100 / driveAcademyInterface.currentDAInt.levels.levels.Length);
        if (currentLevelMan.currentLevel >= currentLevelMan.levels.Length - 1){
            PlayerPrefsWrapper.SetInt(RaceResults.LicenseInvalidKey, 0);
            PlayerPrefsWrapper.SetInt(RaceResults.LicenseValidKey, 1);

        }

        // The fines are written before Save, so one flush covers the score keys and the fines.
        driveAcademyInterface.saveLevelFines();

        PlayerPrefsWrapper.Save();
    }

    public static void setAllScores(int score)
    {
        for (int i = 0; i < currentLevelMan.levels.Length; i++)
        {
            PlayerPrefsWrapper.SetInt(currentLevelMan.appKey + "_LevelScore_Max_" + i, score);
        }
        PlayerPrefsWrapper.Save();
    }

    public static void setScores(int score, int count)
    {
        // Writes the first min(count, levels) entries: setScores(s, 3) with 10 levels sets indexes
        // 0 to 2.
        for (int i = 0; i < Mathf.Min(count, currentLevelMan.levels.Length); i++)
        {
            PlayerPrefsWrapper.SetInt(currentLevelMan.appKey + "_LevelScore_Max_" + i, score);
        }
        PlayerPrefsWrapper.Save();
    }

    public static void showLevelMessage(FinesMessagesDataBase.eMessageType mt){
        currentLevelMan.levelInstance.GetComponent<levelDA>().showLevelMessage(mt);
    }

    public static void restartCurrentLevel(){
        successLevel = false;
        currentLevelMan.reCurrentLevel();
	}

    public void reCurrentLevel(){
        // An out-of-range index is replaced by the first level with no saved best score, or by the
        // last level if every level has one. loadCurrentLevel then reloads even when the index
        // didn't change.
        if(currentLevel >= levels.Length || currentLevel < 0){
            currentLevel = levels.Length - 1;
            for (int i = 0; i < levels.Length; i++){
                if (PlayerPrefsWrapper.GetInt(appKey + "_LevelScore_Max_" + i, 0) == 0){
                    currentLevel = i;
                    break;
                }
            }
        }

        currentLevelMan.loadCurrentLevel();
    }

    void unLoadLevel(){

        if(levelInstance != null){
            // ToDestroy lets level components such as localFog restore global settings before the
            // delayed destroy.
            levelInstance.BroadcastMessage("ToDestroy");
		    levelInstance.SetActiveRecursively(false);
		    DestroyObject(levelInstance, 0.1f);
        }
	    levelInstance = null;
        // -1 differs from every valid index, so once the menu is gone Update reloads currentLevel.
        lastLevel = -1;
    }

    /// <summary>
    /// Pairs children by index, recursively. Reports a difference when child counts differ, or when
    /// local position, local scale or world Euler angles differ by more than 0.1.
    /// </summary>
    bool dirtyTransforms(Transform trans1, Transform trans2){
        if(trans1.GetChildCount() != trans2.GetChildCount()) return true;
        if(Vector3.Distance(trans1.localPosition, trans2.localPosition) > 0.1) return true;
        if(Vector3.Distance(trans1.localScale, trans2.localScale) > 0.1) return true;
        if(Vector3.Distance(trans1.eulerAngles, trans2.eulerAngles) > 0.1) return true;

        // no problem in current transfor values ...lets see the childrens
        for (int i = 0; i < trans1.GetChildCount(); i ++){
            if(dirtyTransforms(trans1.GetChild(i), trans2.GetChild(i))){
                return true;
            }
        }

        // everithing is Okay
        return false;
    }
	
	public void loadCurrentLevel(){
        if(levelInstance != null){
            levelInstance.BroadcastMessage("ToDestroy");
            levelInstance.SetActiveRecursively(false);
            DestroyObject(levelInstance, 0.1f);
        }
        // lastLevel is set before the range and null checks, so Update does not retry a failed
        // load every frame.
        lastLevel = currentLevel;
        // Loads the fine totals of all earlier levels into the HUD.
        if(driveAcademyInterface.currentDAInt)
            driveAcademyInterface.currentDAInt.getMoneyAndBP(lastLevel);

        levelInstance = null;
        currentLevelSource = null;
        if(currentLevel < 0 || currentLevel >= levels.Length) return;

        if (levels[currentLevel] == null)
        {
            if(Manager.Instance != null && !Manager.Instance.Release) Debug.Log("null object in levels at :" + currentLevel);
            return;
        }

        levelInstance = Instantiate(levels[currentLevel].gameObject) as GameObject;
        currentLevelSource = levels[currentLevel].gameObject;
        levelInstance.name = levels[currentLevel].name;
	}
	
	public static void nextLevel(){
        // Past the last level, full completion is recorded when every level is passed, and control
        // returns through the Manager command queue instead of changing the index.
        if (currentLevelMan.currentLevel >= currentLevelMan.levels.Length - 1)
        {
            if(driveAcademyInterface.currentDAInt && driveAcademyInterface.currentDAInt.allLevelsPassed() ){ // on completing every thing 
                PlayerPrefsWrapper.SetInt(driveAcademyInterface.currentDAInt.levels.appKey + "RoadTestDone", 100);
                PlayerPrefsWrapper.SetInt("DriveAcademy_Percentage", 100);
            }

            // Correctly go back to the main levels menu and perform an action asigned to it
            // it also will remove the academy_menu from the command queue
            Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
            manager.RemoveAllCommandsAfterScene("academy_menu");

            if (manager.HasCommand())
            {
                Command c = manager.PopLastCommand();
                c.Do();

            }else{
                manager.DoPopLastCommand();
            }
            return;
        }

        currentLevelMan.currentLevel ++;
        if(currentLevelMan.currentLevel >= currentLevelMan.levels.Length) currentLevelMan.currentLevel = 0;
	}

    public static void prevLevel(){
        currentLevelMan.currentLevel --;
        // Wraps from 0 to the last index.
        if(currentLevelMan.currentLevel < 0) currentLevelMan.currentLevel = currentLevelMan.levels.Length-1;
	}

    public static void gotoLevel(int levelId){
        if(currentLevelMan == null){
            successLevel = false;
            levelTogo = levelId;
            return;
        }

        levelTogo = -1;
        if(levelId < 0 || levelId >= currentLevelMan.levels.Length){
            if(Manager.Instance != null && !Manager.Instance.Release) Debug.Log("value out levels range :" + levelId);
            return;
        }
        currentLevelMan.currentLevel = levelId;
    }

    public static void gotoLevel(string levelName){
        for (int i = 0; i < currentLevelMan.levels.Length; i++) {
            if(currentLevelMan.levels[i].name == levelName){
                gotoLevel(i);
                return;
            }
        }
        if(Manager.Instance != null && !Manager.Instance.Release) Debug.Log("not found " + levelName);
    }

	public void Update () {
		if(gmcInstance){
			return;
		}
		
		if(currentLevel < 0){
			currentLevel = 0;
		}
		
		if(currentLevel != lastLevel){
			loadCurrentLevel();
		}
		
		if(levelLabel != null){
			// NGUI colour tag followed by the one-based level number, so index 0 shows as 1.
			levelLabel.text = "[FFFFCC]" + (currentLevel+1);
		}
    }
    
    void OnGUI(){
    }
}
