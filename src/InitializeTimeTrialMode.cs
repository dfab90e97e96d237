/*
 * Runs a timed cone-collecting mode. Start spawns the car at spawnPosition, wires it into CarMain,
 * input and laser targets, shows the stored best for the current difficulty, and starts either a
 * camera fly-by or the round itself. ResetTimer resets the clock and labels and picks the cone
 * prefab for the difficulty, then spawnCone places one cone at a random point around
 * coneSpawnPoint. Each collected cone adds time and raises count. Update takes one second off the
 * clock per elapsed second, and at zero showGameOver stops the round, slows time and stores the
 * best count. ResetLevel restores normal time and reloads the scene.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class InitializeTimeTrialMode : MonoBehaviour {
#region Initialization
	public Transform spawnPosition;
	public LookAtTarget[] laserLookAtTarget;
	
	public GameObject playerCar;
	public string defaultCar = "LandCruiser";
	public string current_body_model;
	
	public LookAtTheTarget smLookAt;
	public GameObject targetFSMObject;
	
	/// <summary>
	/// ResetTimer selects the entry named "Cone" + difficulty; if none matches, currentConeIndex
	/// keeps its earlier value, which is 0 at first.
	/// </summary>
	public GameObject[] conePrefab;
	public GameObject nextCone;
	public int currentConeIndex = 0;
	/// <summary>
	/// This is the half-width of the spawn area: each cone lands up to this far from coneSpawnPoint
	/// on x and on z.
	/// </summary>
	public float coneSpawnRadius = 50.0f;
	public Transform coneSpawnPoint;
	
	public CamSmoothLookAtFromPos camLookAt;
	
	public float lastTime;
	public float startTime;
	public UILabel timeLeftLabel;
	public UILabel countLabel;
	public UILabel gameOverCountLabel;
	
	public UILabel highScoreLabel;
	
	public UILabel gameOverLabel;
	
	public UILabel totalTimeLabel;
	public float totalTime = 0;
	
	public GameObject gameOverWindow;
	public UILabel difficultyLabel;
	
	public UIImageButton continueButton;

	private float timeLeft = 30.0f;
	public float DefaultTime = 30.0f;
	
	/// <summary>
	/// count starts at -1, so the first coneCollected call brings it to 0.
	/// </summary>
	public int count = -1;
	
	public string currentDifficulty = "Easy";
	public bool isGameOver = false;
	
	void OnEnable() {
	}
	
	private void InitCar () {
		current_body_model = PlayerPrefsWrapper.GetString("car_body_model", this.defaultCar);
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("current_body_model: " + current_body_model);
		}
		
			// The prefab is loaded from Resources by the stored model name and instantiated at
			// spawnPosition, which must be assigned beforehand.
			GameObject carObject = (GameObject)Resources.Load(current_body_model);
			playerCar = (GameObject)Instantiate(carObject, spawnPosition.position, spawnPosition.rotation);	
		
		
	}
	
	private void InitCameraFlyBy () {
		string eventName = "StartFlyBy";
		smLookAt.target = playerCar.transform;
		
		PlayMakerFSM playMakerFSM = ActionHelpers.GetGameObjectFsm(targetFSMObject, "CameraFlyBy");
		if(playMakerFSM == null)
			return;

		FsmGameObject fsmGameObject = playMakerFSM.FsmVariables.GetFsmGameObject("storePlayerCar");
		fsmGameObject.Value = playerCar;
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("sending event fly");
		}
		
		playMakerFSM.Fsm.Event(eventName);
	}

	//Use this for initialization
	void Start () {
		if(!enabled)
			return;
		InitCar();
		CarMain main = (CarMain)GetComponent("CarMain");
		CarControl car = playerCar.GetComponent<CarControl>();
		
		
		main.Cars[0] = car;
		main.DisableCar(main.Cars[0]);
		main.SelectCar(main.Cars[0]);
		
		RelayGUIInput rgInput = GetComponent<RelayGUIInput>();
		rgInput.callStart();
		
		foreach (LookAtTarget target in laserLookAtTarget) {
			target.target = playerCar.transform;
		}
		
		// Best cone count per scene, game type and difficulty: the key showGameOver writes.
		currentDifficulty = PlayerPrefsWrapper.GetString("TimeTrialDifficult", "Easy");
		// The best cone count is read per scene, game type and difficulty, using the key that
		// showGameOver writes.
		string scoreId = Application.loadedLevelName + "_" + PlayerPrefsWrapper.GetString("gameType") + "_" + currentDifficulty;
		int score = PlayerPrefsWrapper.GetInt(scoreId, 0);
		highScoreLabel.text = "Highest Score: " + score;
		
		// With a look-at script, the fly-by runs and StartTimetrialMode is not called from here.
		// Without one, the round starts immediately.
		if(smLookAt != null) {
			smLookAt.target = playerCar.transform;
			smLookAt.enabled = true;
			InitCameraFlyBy();
		}else{
			StartTimetrialMode();
		}
	}
	
	public void StartTimetrialMode() {
		if(!enabled)
			return;

		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("Calling StartGame from " + name);
		}
		
		// ResetTimer runs first because it sets currentConeIndex, which spawnCone uses.
		ResetTimer();
		spawnCone();
	}
	
	public void ResetTimer() {
		timeLeft = DefaultTime;
		// Both clocks start now: lastTime drives the one-second countdown and startTime the total
		// elapsed time.
		lastTime = startTime = Time.time;
			
		gameOverWindow.SetActiveRecursively(false);
		
		currentDifficulty = PlayerPrefsWrapper.GetString("TimeTrialDifficult", "Easy");
		string scoreId = Application.loadedLevelName + "_" + PlayerPrefsWrapper.GetString("gameType") + "_" + currentDifficulty;
		int score = PlayerPrefsWrapper.GetInt(scoreId, 0);
		highScoreLabel.text = "Highest Score: " + score;
		highScoreLabel.gameObject.SetActiveRecursively(false);

		timeLeftLabel.text = "Time Left: " + timeLeft;
		timeLeftLabel.gameObject.SetActiveRecursively(true);
		
		for(int i = 0; i < conePrefab.Length; i++) {
			if(conePrefab[i].name == "Cone" + currentDifficulty){
				currentConeIndex = i;
				
				if(Manager.Instance != null && !Manager.Instance.Release) {
					Debug.Log("current diff: " + "Cone" + currentDifficulty);
				}
				break;
			}
		}
		
		difficultyLabel.text = "Difficulty: " + currentDifficulty;
		difficultyLabel.gameObject.SetActiveRecursively(false);
		
		countLabel.gameObject.SetActiveRecursively(true);
		gameOverCountLabel.gameObject.SetActiveRecursively(false);
		
		totalTime = 0;
		// The time is formatted as minutes:seconds:hundredths without zero-padding. For example,
		// 75.37 gives 1, 15 and 37, shown as "1:15:37". After the reset above it always reads
		// "0:0:0".
		int minutes = (int)totalTime / 60;
		int seconds = (int)totalTime % 60;
		int hundredths = (int)(totalTime * 100) % 100;
		
		totalTimeLabel.text = "Total time: " + minutes + ":" + seconds + ":" + hundredths;
		totalTimeLabel.gameObject.SetActiveRecursively(false);
		
		gameOverLabel.text = "TIME UP!!!";
		gameOverLabel.gameObject.SetActiveRecursively(false);
		continueButton.gameObject.SetActiveRecursively(false);
		
		countLabel.gameObject.SetActiveRecursively(true);
		
		isGameOver = false;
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

#region Actions	
	public void coneCollected(float coneValue) {
		// Cones collected after time runs out are ignored.
		if(isGameOver)
			return;
		
		spawnCone();
		// Each cone adds its value plus one second; for example, a coneValue of 2 adds 3 seconds.
		timeLeft += coneValue + 1;
		count ++;
		countLabel.text = "Cones: " + count;
		
		gameOverCountLabel.text = "Cones: " + count;
		
		// A separate running total per difficulty, "Cone<Difficulty>Count", grows only for cones
		// with a positive value.
		if(coneValue > 0.0f) {
			string scoreId = "Cone" + currentDifficulty + "Count";
			int score = PlayerPrefsWrapper.GetInt(scoreId, 0);
			score ++;
			PlayerPrefsWrapper.SetInt(scoreId, score);
		}
	}
	
	public void spawnCone() {
		Vector3 conePos = coneSpawnPoint.position;
		// The offsets are drawn independently on x and z, so cones fall in a square around
		// coneSpawnPoint, not a circle.
		conePos.x += Random.Range(-coneSpawnRadius, coneSpawnRadius);
		conePos.z += Random.Range(-coneSpawnRadius, coneSpawnRadius);
		
		nextCone = (GameObject)Instantiate(conePrefab[currentConeIndex], conePos, Quaternion.Euler(-90, 0, 0));
		// The camera is aimed from the car toward the new cone; the switch message needs no
		// receiver.
		camLookAt.pos = playerCar.transform;
		camLookAt.target = nextCone.transform;
		GameObject mainCamera = GameObject.Find("Main Camera");
		mainCamera.SendMessage("SwitchToPathLook", SendMessageOptions.DontRequireReceiver);
	}

	void Update() {
		if(isGameOver)
			return;
			
		float timeDiff = Time.time - lastTime;
		totalTime = Time.time - startTime;
		
		// Once at least a second has passed, exactly one second is subtracted and the reference
		// resets to now, so any excess is dropped. For example, a frame 1.3 s later still
		// subtracts 1. Time.time follows timeScale.
		if(timeDiff >= 1) {
			timeLeft -= 1;
			
			timeLeftLabel.text = "Time Left: " + timeLeft;
			lastTime = Time.time;
		}
		
		if(timeLeft <= 0.0f) {
			showGameOver();
		}
	}
	
	void showGameOver() {
		isGameOver = true;
		
		destroyAllCones();
		
		// Time stays at quarter speed until ResetLevel sets it back to 1.
		Time.timeScale = .25f;
		gameOverWindow.SetActiveRecursively(true);
		gameOverLabel.gameObject.SetActiveRecursively(true);
		
		currentDifficulty = PlayerPrefsWrapper.GetString("TimeTrialDifficult", "Easy");
		string gameType = PlayerPrefsWrapper.GetString("gameType");
		string trialType = PlayerPrefsWrapper.GetString("TimeTrialDifficult", "Easy");
		string id = Application.loadedLevelName + "_" + gameType + "_" + trialType;
		int oldScore = PlayerPrefsWrapper.GetInt(id, 0);			
		// The stored best is replaced only by a strictly higher count.
		if(oldScore < count) {
			oldScore = count;
			PlayerPrefsWrapper.SetInt(id, oldScore);
		}
		
		ScoreManager scoreManager = (ScoreManager)FindObjectOfType(typeof(ScoreManager));
		if (scoreManager)
		{
    		// ScoreManager receives this round's count even when it does not beat the stored best.
    		scoreManager.PushLevel(new ScoreManager.Level(id, "", count, 0));
		}
		
		highScoreLabel.text = "Highest Score: " + oldScore;
		highScoreLabel.gameObject.SetActiveRecursively(true);
		timeLeftLabel.gameObject.SetActiveRecursively(false);
		
		difficultyLabel.text = "Difficulty: " + currentDifficulty;
		difficultyLabel.gameObject.SetActiveRecursively(true);
		
		countLabel.text = "Cones: " + count;
		gameOverCountLabel.text = "Cones: " + count;
		
		countLabel.gameObject.SetActiveRecursively(false);
		gameOverCountLabel.gameObject.SetActiveRecursively(true);
		
		int minutes = (int)totalTime / 60;
		int seconds = (int)totalTime % 60;
		int hundredths = (int)(totalTime * 100) % 100;
		
		totalTimeLabel.text = "Total time: " + minutes + ":" + seconds + ":" + hundredths;
		totalTimeLabel.gameObject.SetActiveRecursively(true);
			continueButton.gameObject.SetActiveRecursively(true);
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log ("Game Over!");
		}
	}
	
	void destroyAllCones() {
		// Every pickableObject in the scene is destroyed, not only the current cone.
		pickableObject[] allCones = (pickableObject[])FindObjectsOfType(typeof(pickableObject));
		foreach(pickableObject cone in allCones) {
			Destroy(cone.gameObject);
		}
	}
	
	public void ResetLevel () {
		Time.timeScale = 1.0f;
		// Time scale is restored before reloading, because it would otherwise carry over the 0.25
		// set at game over.
		Application.LoadLevel(Application.loadedLevelName);
	}

	public void setCamToPlayer(GameObject playerCar) {
		if(!enabled)
			return;
		
		smLookAt.target = playerCar.transform;
	}
#endregion Actions
}
