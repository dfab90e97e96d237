/*
 * Runs a networked cone-collecting time trial. Start spawns this peer's car and wires it to the
 * car controller, input relay, laser pointers and camera, then ResetTimer restores the HUD and
 * picks the cone prefab. PreStartMultiplayerMode broadcasts RPCs that end the camera fly-by and
 * push the timer, and StartMultiplayerMode triggers the first cone through coneHit. Every peer
 * ticks its own clock, but only the server spawns cones and sends timer and game-over RPCs.
 * NetworkLobby's ranking decides the leader, read from its last entry.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using HutongGames.PlayMaker;

public class InitializeMultiplayerTimeTrialMode : MonoBehaviour {

	public Transform spawnPosition;
	public LookAtTarget[] 	laserLookAtTarget;
	public GameObject		playerCar;
	public string			current_body_model;
	
	public LookAtTheTarget  smLookAt;
	public GameObject		targetFSMObject;
	
	public string			defaultCar = "LandCruiser";
	
	public GameObject[] conePrefab;                   // Level prefab
	public GameObject nextCone;	
	/// <summary>
	/// Index into conePrefab chosen by ResetTimer; it stays at its previous value, initially 0,
	/// when no prefab name matches.
	/// </summary>
	private int	currentConeIndex;
	public float coneSpawnRadius = 50.0f;
	public Transform coneSpawnPoint;
	
	public CamSmoothLookAtFromPos camLookAt;     // Camera rig follow script
	
	public int				DefaultTime = 1000;
	/// <summary>
	/// Decremented once per elapsed second in Update; on clients each updateTimer RPC overwrites it
	/// with the server's value.
	/// </summary>
	private int 			timeLeft = 1000; 		// In seconds
	/// <summary>
	/// lastTime marks the most recent one-second tick and startTime the round start, from which
	/// totalTime is measured.
	/// </summary>
	private float 			lastTime;
	private float 			startTime;
	public UILabel 			timeLeftLabel;
	
	public UILabel			countLabel;
	/// <summary>
	/// Cones collected by this peer; sent as the lobby score and compared with the saved high score
	/// at game over.
	/// </summary>
	private int 			count;
	
	public UILabel 			highScoreLabel;
	
	public UILabel			gameOverLabel;
	public UILabel			totalTimeLabel;
	private float 			totalTime;
	public GameObject 		gameOverWindow;
	
	public UILabel 			difficultyLabel;
	
	public UIImageButton	continueButton;
	
	public UIImageButton	startMultButton;
	
	public UIAnchor			rankObject;
	public UIImageButton	restartButton;
	
	/// <summary>
	/// Set by showMultiGameOver to stop Update and coneCollected; ResetTimer clears it.
	/// </summary>
	public bool				isGameOver = false;
	
	public NetworkLobby		netLobby;
	
	void OnEnable()
	{
	}
	
	/// <summary>
	/// Loads the car prefab from Resources by the stored body model name, falling back to
	/// defaultCar, and destroys any car spawned earlier before creating the new one.
	/// </summary>
	void InitCar()
	{
		current_body_model = PlayerPrefsWrapper.GetString("car_body_model", defaultCar);
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log( "current_body_model: " + current_body_model );
		}
		
		GameObject go = (GameObject)Resources.Load( current_body_model );
		
		if( playerCar != null )
		{
			Destroy( playerCar );
		}
		
		Transform transformParent = this.transform;
		

		if( spawnPosition != null && spawnPosition.transform.childCount > 0 )
		{
			if(Network.isServer || Network.isClient)
			{
				// Network.player converts to the player's index as a string, so players spread
				// over the spawn children and wrap around: with 4 children, player 5 takes child
				// 1.
				transformParent = spawnPosition.transform.GetChild(int.Parse(Network.player.ToString()) % spawnPosition.transform.childCount);
      		}else
			{
				transformParent = spawnPosition.transform.GetChild(0);
			}
		}
		
		if(Network.isServer || Network.isClient)
		{
		    // Group 0 network instantiation makes the car appear on every peer; offline a plain
		    // local Instantiate is used.
		    playerCar = (GameObject) Network.Instantiate(go, transformParent.position, transformParent.rotation, 0);
		}else
		{
			playerCar = (GameObject) Instantiate(go, transformParent.position, transformParent.rotation);
		}
	}
	
	/// <summary>
	/// Points the look-at at the car, stores the car in the CameraFlyBy FSM's storePlayerCar
	/// variable, then fires StartFlyBy. If that FSM is missing it returns after only setting the
	/// target.
	/// </summary>
	void InitCameraFlyBy()
	{
		string sm_Event = "StartFlyBy";
		
		smLookAt.target			= playerCar.transform;
		
		// Send Event to FSM
		PlayMakerFSM sm = ActionHelpers.GetGameObjectFsm(targetFSMObject, "CameraFlyBy");
		
		if(sm == null)
		{
			return;
		}
		
		
		FsmGameObject sm_Go = sm.FsmVariables.GetFsmGameObject("storePlayerCar");
		sm_Go.Value = playerCar;
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			print("sending event fly");
		}
		sm.Fsm.Event(sm_Event);
		
	}
	
	void Start()
	{
		// A disabled instance stops here, so it spawns no car.
		if(!enabled)
		   return;
		
		//Find netLobby
		netLobby = GameObject.FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		
		InitCar();
		
		// CarMain must sit on this object; slot 0 receives the new car's CarControl, which is
		// disabled before being selected.
		CarMain carMain = GetComponent("CarMain") as CarMain;
		
		CarControl cc = playerCar.GetComponent<CarControl>();
		
		carMain.Cars[0] = cc;
		
		carMain.DisableCar(carMain.Cars[0]);
		carMain.SelectCar(carMain.Cars[0]);
	   
		RelayGUIInput relayControls = GetComponent<RelayGUIInput>();
		relayControls.callStart();
        
		foreach( LookAtTarget  laTarget in laserLookAtTarget )
		{	
			laTarget.target = playerCar.transform;
		}

		// The high score key is the level name plus "_Score", the same key ResetTimer and
		// showMultiGameOver use.
		string levelScoreKey = Application.loadedLevelName + "_Score";
        int highScore = PlayerPrefsWrapper.GetInt(levelScoreKey, 0);
        highScoreLabel.text = "Highest Score: " + highScore;
		rankObject.gameObject.SetActiveRecursively(true);
		
		// Replaces the inspector reference with the LookAtTheTarget on the object named
		// MainCamera.
		smLookAt = GameObject.Find("MainCamera").GetComponent<LookAtTheTarget>();
		if(smLookAt != null)
		{
			smLookAt.target = playerCar.transform;
			smLookAt.enabled = true;
		}
		ResetTimer();
	}
	
	public void ResetTimer()
	{	
		// Only the server reads the gameTime preference, defaulting to 300; clients keep
		// DefaultTime until updateTimer arrives.
		if(Network.isServer)
		{
			DefaultTime = PlayerPrefsWrapper.GetInt("gameTime", 300);
		}
		
		timeLeft = DefaultTime;
		lastTime = startTime = Time.time;
		
	    if(gameOverWindow != null)
		{
		    gameOverWindow.SetActiveRecursively(false);
		}
		int highScore = PlayerPrefsWrapper.GetInt(Application.loadedLevelName + "_Score", 0);
		highScoreLabel.text = "Highest Score: " + highScore;
		highScoreLabel.gameObject.SetActiveRecursively(false);
		
		// Example: 300 gives minutes 5, seconds 0 and centiseconds 0, shown as 5:0:0 with no zero
		// padding.
		int minutes = timeLeft/60; 
		int seconds = timeLeft%60;
		int centiseconds = (timeLeft*100)%100;
		timeLeftLabel.text = "Time Left: " + minutes + ":" + seconds + ":" + centiseconds;
		timeLeftLabel.gameObject.SetActiveRecursively(false);
		
		// Get Difficulty
		string difficulty = "Multi";
		// Looks for a prefab named ConeMulti; the first match wins.
		for(int i=0; i<conePrefab.Length; i++)
		{
			if(conePrefab[i].name == "Cone"+difficulty)
			{
				currentConeIndex = i;
				if(Manager.Instance != null && !Manager.Instance.Release)
				{
					print ("current diff: " + "Cone"+difficulty);
				}
				break;
			}
		}
		difficultyLabel.text = "Difficulty: " + difficulty;
		difficultyLabel.gameObject.SetActiveRecursively(false);
		
		countLabel.gameObject.SetActiveRecursively(true);
		totalTime = 0;
		// totalTime was just zeroed, so this label reads 0:0:0.
		minutes = (int)totalTime/60;
		seconds = (int)totalTime%60;
		centiseconds = (int)(totalTime*100)%100;
		totalTimeLabel.text = "Total time: " + minutes + ":" + seconds + ":" + centiseconds;
		totalTimeLabel.gameObject.SetActiveRecursively(false);
		
		gameOverLabel.text = "TIME UP!!!";
		gameOverLabel.gameObject.SetActiveRecursively(false);
		
		continueButton.gameObject.SetActiveRecursively(false);
		restartButton.gameObject.SetActiveRecursively(false);
		
		isGameOver = false;
	}

	/// <summary>
	/// Finds the first direct child named StartMarker, sets its active state to flag, and returns
	/// it, or null when none exists.
	/// </summary>
	GameObject setMarker(GameObject pathObject, bool flag)
	{
		GameObject marker = null;
		
		foreach( Transform t in pathObject.transform )
		{
			if(t.gameObject.name == "StartMarker")
			{
				marker = t.gameObject;
				break;
			}
		}
		
		if(marker != null)
		{
			marker.SetActiveRecursively(flag);
		}
			
		return marker;
	}		

	/// <summary>
	/// Ignored after game over. In a networked game the buffered updateScore also reaches peers
	/// that connect later.
	/// </summary>
	public void coneCollected(float coneValue)
	{	
		if(isGameOver)
		   return;
		   
		count++;
		countLabel.text = "Cones Collected: " + count;
		
		if(Network.isClient || Network.isServer)
		{
			if(Manager.Instance != null && !Manager.Instance.Release)
			{
				print("coneHit send cone collected");
			}
			// RPCMode.All includes the sender, but only the server acts on coneHit, so the server
			// alone replaces the cone.
			networkView.RPC("coneHit", RPCMode.All, string.Empty);
			netLobby.networkView.RPC("updateScore", RPCMode.AllBuffered, Network.player, count);
		}
	}

	/// <summary>
	/// Asks every networked car to refresh its own score label, then rebuilds the rank panel.
	/// </summary>
	public void UpdateLeaderboard()
	{
		NetworkRigidbody[] cars = (NetworkRigidbody[])FindObjectsOfType(typeof(NetworkRigidbody));
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			print("total cars found: " + cars.Length);
		}
			
		for(int i = 0; i < cars.Length; i++)
		{
			GameObject car = cars[i].gameObject;
			car.SendMessage("UpdateScoreLabel", SendMessageOptions.DontRequireReceiver);
		}
		
		updateRankLabel();
	}

	/// <summary>
	/// Builds the rank, name and score columns as newline-joined strings under Panel/rank,
	/// Panel/name and Panel/count of rankObject.
	/// </summary>
	void updateRankLabel()
	{
		List<NetworkLobby.PlayerInfo> ranking = netLobby.GetRanking();
		Transform rankChild = rankObject.transform.FindChild("Panel/rank");
		UILabel rankLabel = rankChild != null ? rankChild.GetComponent<UILabel>() : null;
		if(rankLabel == null)
		{
			if( Manager.Instance != null && !Manager.Instance.Release )
			{
				Debug.Log("rankLabel is null.");
			}
		}
		string rankText = string.Empty;
		
		UILabel nameLabel = rankObject.transform.FindChild("Panel/name").GetComponent<UILabel>();
		if(nameLabel == null)
		{
			if( Manager.Instance != null && !Manager.Instance.Release )
			{
				Debug.Log("nameLabel is null.");
			}
		}
		string nameText = string.Empty;
		
		UILabel scoreLabel = rankObject.transform.FindChild("Panel/count").GetComponent<UILabel>();
		if(scoreLabel == null)
		{
			if( Manager.Instance != null && !Manager.Instance.Release )
			{
				Debug.Log("countLabel is null.");
			}
		}
		string scoreText = string.Empty;
		
		for(int i=0; i<ranking.Count; i++)
		{
			// Reads the ranking from the end, so its last entry gets rank 1: with 3 players, i=0
			// reads index 2.
			int invertedIndex = ranking.Count-i-1;
			NetworkLobby.PlayerInfo p = ranking[invertedIndex];
			
			rankText += "\n" + (i+1);
			nameText += "\n" + p.username;
			scoreText += "\n" + p.score;
		}
		
		rankLabel.text = rankText;
		nameLabel.text = nameText;
		scoreLabel.text = scoreText;
	}

	/// <summary>
	/// Hides the start button and disables the camera look-at. Both RPCs are buffered, so late
	/// joiners also stop the fly-by and receive the current time.
	/// </summary>
	public void PreStartMultiplayerMode()
	{
		if(!enabled)
		   return;
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			print ("Calling StartGame from " + this.name);
		}
		startMultButton.gameObject.SetActiveRecursively(false);
		
		LookAtTheTarget smLookAt = GameObject.Find("MainCamera").GetComponent<LookAtTheTarget>();
		
		if(smLookAt != null)
		{
		    smLookAt.enabled = false;
		}
		
		networkView.RPC("fixCameraAndStart", RPCMode.AllBuffered);
		networkView.RPC("updateTimer", RPCMode.AllBuffered, timeLeft);
	}
	
	/// <summary>
	/// Sends the same coneHit and updateScore pair as coneCollected, which makes the server spawn
	/// the first cone and publishes the starting count, then reveals the timer and count labels.
	/// </summary>
	public void StartMultiplayerMode()
	{
		if(Network.isClient || Network.isServer)
		{
			if(Manager.Instance != null && !Manager.Instance.Release)
			{
				print("coneHit send cone collected");
			}
			networkView.RPC("coneHit", RPCMode.All, string.Empty);
			netLobby.networkView.RPC("updateScore", RPCMode.AllBuffered, Network.player, count);
			
			timeLeftLabel.gameObject.SetActiveRecursively(true);
			countLabel.gameObject.SetActiveRecursively(true);
		}
	}
	
	public void sendRestartGameRPC()
	{
		// Every peer reloads the current level through ResetMultiLevel.
		networkView.RPC("ResetMultiLevel", RPCMode.All);
	}
	
	[RPC]
	void fixCameraAndStart()
	{
		string sm_Event = "StopFlyBy";
		smLookAt.target			= playerCar.transform;
		
		// Send Event to FSM
		PlayMakerFSM sm = ActionHelpers.GetGameObjectFsm(targetFSMObject, "CameraFlyBy");
		
		if(sm == null)
		{
			return;
		}
		
		
		FsmGameObject sm_Go = sm.FsmVariables.GetFsmGameObject("storePlayerCar");
		sm_Go.Value = playerCar;
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			print("sending event fly");
		}
		sm.Fsm.Event(sm_Event);
	}

	[RPC]
	void coneHit(string coneName)
	{
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			print ("coneHit");
		}
		
		if(Network.isServer)
		{	
			if(nextCone != null)
			{
				// Buffered RPCs tied to the old cone's view are removed before it is destroyed, so
				// they are not replayed to peers that connect later.
				Network.RemoveRPCs(nextCone.networkView.viewID);
				Network.Destroy(nextCone);
			}
			
			spawnCone();
			
			if(Manager.Instance != null && !Manager.Instance.Release)
			{
				Debug.Log("Cone hit. Creating new cone. : " + coneName + " actual cone found: " + nextCone.name);
			}
			// Broadcasts the new cone's name, but clients locate the cone themselves in
			// lookAtCurrentCone.
			networkView.RPC("lookAtCurrentCone", RPCMode.All, nextCone.name);
		}
	}

	[RPC]
	IEnumerator lookAtCurrentCone(string coneName)
	{
		yield return new WaitForSeconds(0.1f);
		if(Network.isClient)
		{
			pickableObject pObj = (pickableObject)pickableObject.FindObjectOfType(typeof(pickableObject));
			if(pObj != null)
			{
				nextCone = pObj.gameObject;
			}
			if(Manager.Instance != null && !Manager.Instance.Release)
			{
				print("I am client:" + nextCone.name);
			}
		}
		camLookAt.pos	= playerCar.transform;
		camLookAt.target = nextCone.transform;
		GameObject.Find("MainCamera").SendMessage("SwitchToPathLook", SendMessageOptions.DontRequireReceiver);
	}
		
	/// <summary>
	/// Offsets coneSpawnPoint randomly on x and z by up to coneSpawnRadius, leaving y unchanged;
	/// with radius 50 the cone lands in a 100 by 100 square. It is rotated -90 degrees about x.
	/// </summary>
	public void spawnCone()
	{
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			print("spawnCone");
		}
		Vector3 spawnPos = coneSpawnPoint.position;
		spawnPos.x	+= UnityEngine.Random.Range(-coneSpawnRadius, coneSpawnRadius);
		spawnPos.z	+= UnityEngine.Random.Range(-coneSpawnRadius, coneSpawnRadius);
		 
		if(Network.isServer || Network.isClient)
		{
			nextCone = (GameObject) Network.Instantiate(conePrefab[currentConeIndex], spawnPos, Quaternion.Euler(-90.0f, 0.0f, 0.0f), 0);
		}else
		{
			nextCone = (GameObject) Instantiate(conePrefab[currentConeIndex], spawnPos, Quaternion.Euler(-90.0f, 0.0f, 0.0f));
		}
	}
	
	/// <summary>
	/// Ticks once at least a second has passed since lastTime. Example: frames at 0.0, 0.6 and 1.02
	/// tick at 1.02 and reset lastTime there, so the extra 0.02 s is not carried over.
	/// </summary>
	void	Update()
	{
		if(isGameOver)
		   return;
		   
		float timeDiff = Time.time - lastTime;
		totalTime = Time.time - startTime;
		
		if(timeDiff >= 1.0f)
		{
			timeLeft--;
			lastTime = Time.time;
			
			if(Network.isServer)
			{
				// When time reaches 0, the server sends showMultiGameOver instead of a final timer
				// update.
				if(timeLeft <= 0)
				{
					networkView.RPC("showMultiGameOver", RPCMode.All);
				}else
				{
					networkView.RPC("updateTimer", RPCMode.All, timeLeft);
				}
			}
		}
	}

	[RPC]
	void updateTimer(int tLeft)
	{
		// Overwrites the local countdown, so clients follow the server's clock.
		timeLeft = tLeft;
		int minutes = tLeft/60; 
		int seconds = tLeft%60;
		int centiseconds = (tLeft*100)%100;
		timeLeftLabel.text = "Time Left: " + minutes + ":" + seconds + ":" + centiseconds;
		
	}
	
	/// <summary>
	/// The winner is the last ranking entry, matched to a car by its network owner. Controls are
	/// disabled unless the winner is this peer's own car; the orbit camera then targets the winner
	/// and setFlagOut is sent to that car.
	/// </summary>
	void switchToWinnerCam()
	{
		List<NetworkLobby.PlayerInfo> ranking = netLobby.GetRanking();
		
		NetworkRigidbody[] cars = (NetworkRigidbody[])FindObjectsOfType(typeof(NetworkRigidbody));
		
		GameObject winnerGO = null;
		
		foreach(NetworkRigidbody c in cars)
		{
			if(c.owner == ranking[ranking.Count-1].player)
			{
				if(Manager.Instance != null && !Manager.Instance.Release)
				{
					Debug.Log("Winner found.");
				}
				winnerGO = c.gameObject;
				break;
			}
		}
		
		if(winnerGO != playerCar)
		{
			RelayGUIInput rg = (RelayGUIInput)RelayGUIInput.FindObjectOfType(typeof(RelayGUIInput));
			rg.enableControls = false;
		}
		
		CamMouseOrbit cmo = (CamMouseOrbit) CamMouseOrbit.FindObjectOfType(typeof(CamMouseOrbit));
		cmo.target = winnerGO.transform;
		GameObject.Find("MainCamera").SendMessage("SwitchToMouseOrbit", SendMessageOptions.DontRequireReceiver);
		
		winnerGO.SendMessage("setFlagOut", true, SendMessageOptions.DontRequireReceiver);
	}
	
	[RPC]
	void showMultiGameOver()
	{
		isGameOver = true;
		switchToWinnerCam();
		
		// Slows the whole game to a quarter of normal speed until ResetMultiLevel restores it.
		Time.timeScale = 0.25f;
		
		if(gameOverWindow != null)
		{
			gameOverWindow.SetActiveRecursively(true);
		}
		
		timeLeftLabel.gameObject.SetActiveRecursively(false);
		
		string levelScoreKey = Application.loadedLevelName + "_Score";
		// Saves count only when it beats the stored high score for this level.
		if(count > PlayerPrefsWrapper.GetInt(levelScoreKey, 0))
			PlayerPrefsWrapper.SetInt(levelScoreKey, count);
		
		List<NetworkLobby.PlayerInfo> ranking = netLobby.GetRanking();
		gameOverLabel.text = ranking[ranking.Count-1].username + " WINS!!!";
		gameOverLabel.gameObject.SetActiveRecursively(true);
		
		// Only the server gets the restart button, and it also removes the last cone and its
		// buffered RPCs.
		if(Network.isServer)
		{
			restartButton.gameObject.SetActiveRecursively(true);
			if(nextCone != null)
			{
				Network.RemoveRPCs(nextCone.networkView.viewID);
				Network.Destroy(nextCone);
			}
		}
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("Game Over!");
		}
	}
	
	/// <summary>
	/// Destroys, locally only, the object of every pickableObject in the scene.
	/// </summary>
	void destroyAllCones()
	{
		UnityEngine.Object[] cones = FindObjectsOfType(typeof(pickableObject));
		foreach(UnityEngine.Object cone in cones)
		{
			Destroy(((Component)cone).gameObject);
		}
	}
	
	[RPC]
	public void ResetMultiLevel()
	{
		// Time.timeScale is global and persists across level loads, so it is reset before
		// reloading.
		Time.timeScale = 1.0f;
		
		Application.LoadLevel(Application.loadedLevelName);
	}
}
