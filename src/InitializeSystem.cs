/*
 * Sets up and runs a path-driving scene. Start finds the scoring component under the PathGame
 * object and picks the path whose name is stored in player prefs. It spawns the chosen car at that
 * path's SpawnPoint, hands the car to CarMain, the input relay and the laser look-at targets, and
 * then starts a PlayMaker camera fly-by. Update then reads the scoring component's start time and
 * inside-path flag to switch the "GET BACK TO START" prompt, start marker and restart button. The
 * score, unlock and next-path methods keep a best score per scene and path in player prefs under
 * "<scene>_<path>_Score".
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class InitializeSystem : MonoBehaviour {
#region Variables
	public Transform spawnPosition;
	public playerFollowPath pfPathScript;
	public CamSmoothLookAtFromPos camLookAt;
	public LookAtTarget[] laserLookAtTarget;
	
	public GameObject playerCar;
	public string defaultCar = "LandCruiser";
	public string defaultPath = "Curve";
	public string current_body_model;
	
	public LookAtTheTarget smLookAt;
	public GameObject targetFSMObject;
	public UILabel highScoreLabel;
	
	public UILabel finalScoreLabel;
	public UILabel currentScoreLabel;
	public UILabel currentTimeLabel;
	public UILabel isInsidePathLabel;
	
	/// <summary>
	/// setCamToPath aims the camera at targetBoard only when the final score is strictly greater
	/// than this: 80 shows the board, while 75 shows the path.
	/// </summary>
	public float highScoreLimit = 75;
	public UIImageButton continueButton;
	public UIImageButton restartButton;
	public UISprite pathSprite;
	
	public GameObject marker;
	public GameObject restartPoint;
	public GameObject targetBoard;
	
	private float finalScore;
	private float currentScore;
	private float currentTime;
#endregion
#region Initialization
	void OnEnable() {
	}

	//Use this for initialization
	void Start () {
		// A disabled component skips all of the setup below.
		if(!enabled)
			return;
		
		GameObject pathGameObj = GameObject.Find("PathGame");
		// Only direct children of PathGame are searched; if the scoring object is missing,
		// pfPathScript keeps whatever was assigned in the Inspector.
		Transform pathScriptChild = pathGameObj.transform.FindChild("carPathScroringObj");
		GameObject pathScriptObject = pathScriptChild != null ? pathScriptChild.gameObject : null;
		if(pathScriptObject != null) {
			pfPathScript = pathScriptObject.GetComponent<playerFollowPath>();
			pathScriptObject.SetActiveRecursively(true);
		}else{
			 if(Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log("null path obj");
			 }
		}

		// An empty stored name falls back to defaultPath; a name matching none of
		// pfPathScript.paths leaves pathToLoad null, so pfPathScript.path and spawnPosition keep their
		// earlier values.
		string pathName = PlayerPrefsWrapper.GetString("PathToLoad");
		if(pathName == string.Empty)
			pathName = defaultPath;
		GameObject pathToLoad = null;
		GameObject pathComponent = null;
		// The first path whose GameObject name matches wins, so duplicate names resolve to the
		// earlier array entry.
		for(int i = 0; i < pfPathScript.paths.Length; i++){
			if(pfPathScript.paths[i].name == pathName){
				pathToLoad = pfPathScript.paths[i];
				break;
			}	
		}
		
		if(pathToLoad != null){
			// The waypoint object is the first direct child that carries a wayPointsPath
			// component.
			foreach( Transform child in pathToLoad.transform )
			{
				if(child.gameObject.GetComponent<wayPointsPath>() !=null){
					pathComponent = child.gameObject;
					break;
				}
			}
			
			foreach( Transform child in pathToLoad.transform )
			{
				if(child.gameObject.name == "SpawnPoint"){
					spawnPosition = child;		
					break;
				}
			}
		}
		
		
		// InitCar instantiates at spawnPosition, so it must run after the SpawnPoint lookup above.
		InitCar();
		if(pathComponent != null)
			pfPathScript.path = pathComponent;
		pfPathScript.playerTransform = playerCar.transform;
		
		CarMain main = (CarMain)GetComponent("CarMain");
		CarControl car = playerCar.GetComponent<CarControl>();
		
		// Slot 0 of CarMain is replaced with the spawned car's CarControl, which is then passed to
		// DisableCar and then SelectCar, in that order.
		main.Cars[0] = car;
		main.DisableCar(main.Cars[0]);
		main.SelectCar(main.Cars[0]);
		
		RelayGUIInput rgInput = GetComponent<RelayGUIInput>();
		rgInput.callStart();
		
		foreach (LookAtTarget target in laserLookAtTarget) {
			target.target = playerCar.transform;
		}
		
		// The key has the same format that showFinalScore writes, for example
		// "Level1_Curve_Score"; a path with no saved entry shows 0.
		string scoreId = Application.loadedLevelName + "_" + pfPathScript.path.name + "_Score";
		float score = PlayerPrefsWrapper.GetFloat(scoreId, 0.0f);
		highScoreLabel.text = "Highest Score: " + score;
		continueButton.gameObject.SetActiveRecursively(false);
		restartButton.gameObject.SetActiveRecursively(false);
		// The marker and restart point are siblings of the waypoint object, found under its
		// parent, which is the path object; resetCarToMarker later moves the car to restartPoint.
		marker = getChildInParent(pfPathScript.path.transform.parent.gameObject, "StartMarker");
		restartPoint = getChildInParent(pfPathScript.path.transform.parent.gameObject, "SpawnPoint");
		pathSprite.spriteName = pfPathScript.path.name;

		pathSprite.gameObject.SetActiveRecursively(true);
		highScoreLabel.gameObject.SetActiveRecursively(true);
		isInsidePathLabel.gameObject.SetActiveRecursively(true);
		currentTimeLabel.gameObject.SetActiveRecursively(true);
		currentScoreLabel.gameObject.SetActiveRecursively(true);
		finalScoreLabel.gameObject.SetActiveRecursively(true);
			// This runs last because the fly-by stores playerCar in an FSM variable, so the car
			// must already exist.
			InitCameraFlyBy();
	}
#endregion
#region Single Functions
	
	// Update is called once per frame
	void Update () {
		

		if(pfPathScript == null)
			return;

		// A start time above zero marks a run in progress; showFinalScore and enableNextPath reset
		// it to 0.
		if(pfPathScript.startPathTime > 0.0f) {
			currentTimeLabel.text = "Current time: " + Mathf.Round(pfPathScript.duration);
		}
		
		if(pfPathScript.startPathTime > 0.0f && !pfPathScript.isInsidePath) {
			if(currentScoreLabel != null)
				currentScoreLabel.text = string.Empty;
			if(currentTimeLabel != null)
				currentTimeLabel.text = string.Empty;
			if(isInsidePathLabel != null) {
				isInsidePathLabel.text = "GET BACK TO START";
				
				// The marker.active guard makes the marker and restart button activate once, not
				// on every frame the car is off the path.
				if(!marker.active) {
					marker.SetActiveRecursively(true);
					restartButton.gameObject.SetActiveRecursively(true);
				}
			}
		}else {
			if(isInsidePathLabel != null) {
				isInsidePathLabel.text = string.Empty;
			
				// The marker is hidden only once the car is back inside the path, so leaving the
				// path while no run is active does not hide it.
				if(pfPathScript.isInsidePath && marker.active) {
					marker.SetActiveRecursively(false);
					restartButton.gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	/// <summary>
	/// This hands control to the player: it hides the best score, stops both camera look-at scripts
	/// and enables input on the relay.
	/// </summary>
	public void StartPathMode() {
		if(!enabled)
			return;
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("Calling StartGame from " + name);
		}
		
		highScoreLabel.gameObject.SetActiveRecursively(false);
		
		camLookAt.enabled = false;
		smLookAt.enabled = false;
		
		RelayGUIInput rgInput = GetComponent<RelayGUIInput>();
		rgInput.enableControls = true;
	}
	
	private void InitPath () {
	}
	
	private void InitCar () {
		// The stored model name, which falls back to defaultCar, is also the Resources path of the
		// car prefab loaded below.
		current_body_model = PlayerPrefsWrapper.GetString("car_body_model", this.defaultCar);
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("current_body_model: " + current_body_model);
		}
		
			GameObject carObject = (GameObject)Resources.Load(current_body_model);
			playerCar = (GameObject)Instantiate(carObject, spawnPosition.position, spawnPosition.rotation);	
		
		
	}
	
	private void InitCameraFlyBy () {
		string eventName = "StartFlyBy";
		// The fly-by looks at the path object, the parent of the waypoint object, instead of the
		// car.
		smLookAt.target = pfPathScript.path.transform.parent;
		smLookAt.enabled = true;
		
		PlayMakerFSM playMakerFSM = ActionHelpers.GetGameObjectFsm(targetFSMObject, "CameraFlyBy");
		// Without a "CameraFlyBy" FSM, smLookAt is still enabled but no fly-by event is sent.
		if(playMakerFSM == null)
			return;

		// The car is written into the FSM variable before the event is fired, so the fly-by states
		// can read it.
		FsmGameObject fsmGameObject = playMakerFSM.FsmVariables.GetFsmGameObject("storePlayerCar");
		fsmGameObject.Value = playerCar;
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("sending event fly");
		}
		
		playMakerFSM.Fsm.Event(eventName);
		
	}
	// you have reached your destination. calculate race time and score here...
	public void showFinalScore (Vector2 score, GameObject completedPath) {
		// Zeroing the start time first stops Update from treating the run as active or showing the
		// off-path prompt.
		pfPathScript.startPathTime = 0.0f;
		currentScoreLabel.text = string.Empty; 
		currentTimeLabel.text = string.Empty;

		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("path name: " + completedPath.name);
		}
		// The raw score is scaled by pathDuration/duration and rounded. For example, pathDuration
		// 20, duration 40 and score.x 80 give round(0.5 × 80) = 40, so finishing slower than
		// pathDuration lowers the score.
		score.x = Mathf.Round(pfPathScript.pathDuration/pfPathScript.duration* score.x);
		if(finalScoreLabel != null) {
			if(pfPathScript.startPathTime > 0.0f && !pfPathScript.isInsidePath) {
				finalScoreLabel.text = string.Empty;
			}else{
				finalScoreLabel.text = "Final Score: " + score.x;
			}
			string gameType = PlayerPrefsWrapper.GetString("gameType", "time");
			string pathType = PlayerPrefsWrapper.GetString("PathToLoad", "Curve");
			// ScoreManager receives a key built from the stored game type and path name, for
			// example "Level1_time_Curve", while the local best below is keyed by the completed
			// path's name.
			string id = Application.loadedLevelName + "_" + gameType + "_" + pathType;  
			ScoreManager scoreManager = (ScoreManager)FindObjectOfType(typeof(ScoreManager));
			if (scoreManager)
			{
				scoreManager.PushLevel(new ScoreManager.Level(id, "", score.x, 0));
			}
		
			string scoreId = Application.loadedLevelName + "_" + completedPath.name + "_Score";
			float prevScore = PlayerPrefsWrapper.GetFloat(scoreId, 0.0f);
			
			if(Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log("prev score: " + prevScore);
			}
			// The stored best is overwritten only by a strictly higher score; ties keep the old
			// entry.
			if(prevScore < score.x) {
				PlayerPrefsWrapper.SetFloat(scoreId, score.x);
			}
		}
		
		setCamToPath(score.x);
		
		// A score of 50 or more starts the target board's "Explosion" FSM animation.
		if(score.x >= 50.0f){
			PlayMakerFSM pmaker = ActionHelpers.GetGameObjectFsm(targetBoard, "Explosion");
			pmaker.Fsm.Event("Animation Start");
		}
	}
	
	public void showCurrentScore (Vector2 score) {
		// Uses the same pathDuration/duration scaling as showFinalScore, so the live and final
		// figures agree.
		score.x = Mathf.Round(pfPathScript.pathDuration/pfPathScript.duration* score.x);
		if(currentScoreLabel != null) 
			currentScoreLabel.text = "Current Score: " + score.x;
	}
	
	public void unlockPath(GameObject nextPath) {
			// The unlock key has the form "<scene>_<next path>_Status". The marker and
			// restartPoint are moved to the next path's objects, so later restarts send the car
			// there.
			string pathToUnlock = Application.loadedLevelName + "_" + nextPath.name + "_Status";  
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("pathtoUnlock: " + pathToUnlock);
		}
		
		PlayerProgress.UnlockLevel(pathToUnlock);
		continueButton.gameObject.SetActiveRecursively(true);
			marker = getChildInParent(nextPath.transform.parent.gameObject, "StartMarker");
			restartPoint = getChildInParent(nextPath.transform.parent.gameObject, "SpawnPoint");
		if(marker != null)
			marker.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Moves play to the next path: it disables input, switches paths, refreshes the score UI for
	/// the new path, resets the car and restarts the fly-by. resetCarToMarker uses restartPoint,
	/// which unlockPath points at the next path's SpawnPoint.
	/// </summary>
	public void enableNextPath() {	
		RelayGUIInput rgInput = GetComponent<RelayGUIInput>();
		rgInput.enableControls = false;
		
		pfPathScript.switchToNextPath();
		continueButton.gameObject.SetActiveRecursively(false);

		pfPathScript.startPathTime = 0.0f;
		
		pathSprite.spriteName = pfPathScript.path.name;
		pathSprite.gameObject.SetActiveRecursively(true);
		string scoreId = Application.loadedLevelName + "_" + pfPathScript.path.name + "_Score";
		
		ScoreManager scoreManager = (ScoreManager)FindObjectOfType(typeof(ScoreManager));
		if (scoreManager)
		{
			// ScoreManager gets the "<scene>_<path>_Score" key for the new path here, unlike the
			// game-type key that showFinalScore pushes.
			scoreManager.NewLevel(scoreId);
		}
		
		float score = PlayerPrefsWrapper.GetFloat(scoreId, 0.0f);
		highScoreLabel.text = "Highest Score: " + score;
		highScoreLabel.gameObject.SetActiveRecursively(true);
		currentScoreLabel.text = string.Empty; 
		currentTimeLabel.text = string.Empty; 
		finalScoreLabel.text = string.Empty;

		// reset Car to Marker
		resetCarToMarker();
		
		PlayMakerFSM pmaker = ActionHelpers.GetGameObjectFsm(targetBoard, "Explosion");
		// Resets the target board's explosion animation that showFinalScore may have started.
		pmaker.Fsm.Event("Reset");
		
		PlayMakerFSM playMakerFSM = ActionHelpers.GetGameObjectFsm(targetFSMObject, "CameraFlyBy");
		if(playMakerFSM == null)
			return;

		FsmGameObject fsmGameObject = playMakerFSM.FsmVariables.GetFsmGameObject("storePlayerCar");
		fsmGameObject.Value = playerCar;
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("sending event fly");
		}
		
		// camLookAt is switched off so that smLookAt alone drives the camera during the fly-by of
		// the new path.
		camLookAt.enabled = false;
		smLookAt.target = pfPathScript.path.transform.parent;
		smLookAt.enabled = true;
		playMakerFSM.Fsm.Event("StartFlyBy");
	}

	public void setCamToPlayer(GameObject playerCar) {
		if(!enabled)
			return;
		
		smLookAt.target = playerCar.transform;
	}
	
	public void setCamToPath(float scoreX) {
		// The camera view starts from the car's transform. The target is chosen by the
		// highScoreLimit threshold, and the switch happens through a message that needs no
		// receiver.
		camLookAt.pos = pfPathScript.playerTransform;
		if(scoreX > highScoreLimit)
			camLookAt.target = targetBoard.transform;
		else
			camLookAt.target = pfPathScript.path.transform.parent.transform;
		
		GameObject mainCamera = GameObject.Find("Main Camera");
		mainCamera.SendMessage("SwitchToPathLook", SendMessageOptions.DontRequireReceiver);
	}
	
	public void resetCarToMarker() {
		GameObject mainObject = GameObject.Find("MAIN");
		// The "MAIN" object is sent restartPoint's transform through a "resetCar" message; with
		// DontRequireReceiver, nothing happens if no script handles it.
		mainObject.SendMessage("resetCar", restartPoint.transform, SendMessageOptions.DontRequireReceiver);
	}

	// get child in parent
	private GameObject getChildInParent(GameObject parent, string childName) {
		GameObject returnObject = null;
		foreach( Transform child in parent.transform )
		{
			if(child.gameObject.name == childName){
				returnObject = child.gameObject;
				break;
			}	
		}
		
		return returnObject;
	}
	
	// set markers for the path
	private GameObject setMarker (GameObject pathObject, bool flag) {
		GameObject markerObject = null;
		foreach( Transform child in pathObject.transform )
		{
			if(child.gameObject.name == "StartMarker"){
				markerObject = child.gameObject;
				break;
				
			}	
		}
		
		if(markerObject != null)
			markerObject.SetActiveRecursively(flag);
		return markerObject;
	}
	
#endregion
}
