/*
 * Runs one race for a player car and a list of AI cars. It counts down, ranks every car by track
 * percentage on each physics step, tracks wrong-way and off-road fines, runs the elimination
 * timer, and at the end computes a score and writes statistics and achievement flags through
 * PlayerPrefsWrapper. Awake picks the mode and lap count from the network lobby or from prefs.
 * Start sorts the checkpoints by name and starts the racing-line coroutine. FixedUpdate drives the
 * countdown through doCount, then ranking and fines. Lap events and the timer call
 * eliminateLastCar, which calls Eliminate, and eliminating the player calls OnGameFinished once.
 * finishedCars is shared by all of these and is pre-filled with null slots, so a car's index in it
 * is its finishing place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RacingSystem : MonoBehaviour
{
	/// <summary>
	/// The integer values are not read in the code shown; Awake picks a member by matching a
	/// lowercase game-type string.
	/// </summary>
	public enum GameMode : int {
		Lap = 0,
	    CheckPoint = 1,
	    Elimination = 2,
		Practice = 3,
	    Multiplayer = 4
	};
	
	/// <summary>
	/// Stays at its serialized value when the game-type string in Awake matches none of the five
	/// cases.
	/// </summary>
	public GameMode mode;
	/// <summary>
	/// Hidden in Awake and shown by Eliminate and CheckForRaceCompletion with the elimination or
	/// win message.
	/// </summary>
	public UILabelDynamic eliminationLabel;
	/// <summary>
	/// Used only in Elimination mode, where FixedUpdate activates it and writes the whole seconds
	/// left in the round.
	/// </summary>
	public UILabelDynamic timeLeftLabel;
	public GameObject carObject;
	CarControl carControl;
	CarSound carSound;
	CarMain main;
	CommentaryManager commentaryManager;
	
	/// <summary>
	/// Awake recreates this as an empty list. Entries are removed when they become null
	/// (FixedUpdate) or when the car is eliminated (Eliminate).
	/// </summary>
	public List<GameObject> aiCars;
	/// <summary>
	/// Snapshot taken at the start signal, so later removals from aiCars do not change it.
	/// </summary>
	public List<GameObject> aiCarsCopyForLeaderboard;
	/// <summary>
	/// Only grows, to the largest aiCars count seen, so single-player placings stay based on the
	/// full field after eliminated cars leave aiCars.
	/// </summary>
	public int maxJointedCars;
	
	/// <summary>
	/// Set by the count-0 signal in receiveDoCount; FixedUpdate does no race work until it is true.
	/// </summary>
	public bool raceStarted;
	public bool raceFinished;
	
	/// <summary>
	/// Seconds accumulated after the multiplayer wait ends; the countdown thresholds in FixedUpdate
	/// are compared against it.
	/// </summary>
	float elapsed;
	
	public AudioClip racingAudio;

	public string[] materialsName;
	public bool debug;

    public GUIStyle MessageStyle;

   
	
	OutOfRoadChecking checker;
	public bool isOutOfRoad;
	/// <summary>
	/// Incremented by the OnCarOutTheRoad message and copied into finalOutOfTrackCount when the
	/// race ends.
	/// </summary>
	public int outOfRoadFinesNumber;
	float totalOutOfRoadTime;
	
	public bool isInWrongWay;
	/// <summary>
	/// Counts physics steps, not seconds, in which the player's track percentage fell. Any step
	/// with a rise resets it to zero, and an unchanged percentage leaves it as it is.
	/// </summary>
	public float wrongWayTime;
	public int wrongWayFinesNumber;
	
	/// <summary>
	/// The player's track percentage from the previous FixedUpdate, used for the wrong-way
	/// comparison.
	/// </summary>
	float oldTrackPercentage;
	public float trackPercentage;
	[HideInInspector]
	public float carSpeed;
	float maxCarSpeed;
	public int LapNumber;
	
	[HideInInspector]
	public int order;
	
	/// <summary>
	/// Copied to the player's CheckPointChecker by the CarObject setter.
	/// </summary>
	public bool sparkFlag = true;
	public ProRacingAI mainCarAi;
	public CheckPointChecker checkPointChecker;
	protected ProRacingAI.InputParameters inputParameters;
	public string exitLevelName;
	public GameObject[] disableAtFinish;
	
	[System.NonSerialized]
	public List<float> orderList;
	/// <summary>
	/// Real seconds of racing: each step's delta is divided by Time.timeScale, so slow motion does
	/// not slow the clock.
	/// </summary>
	public float raceTime;
	
	/// <summary>
	/// Length in seconds of each elimination round; _eliminationTime counts down from it and is
	/// decremented once per elapsed second of Time.time.
	/// </summary>
	public float eliminationTime = 30.0f;
	private float _eliminationTime;
	float lastTime;
	bool startElimination;
	
	/// <summary>
	/// Reused buffer for eliminateLastCar, created on first use.
	/// </summary>
	private List<CheckPointChecker> rankedCheckers;
	
	/// <summary>
	/// The final* fields are a snapshot taken in OnGameFinished and then written to prefs.
	/// </summary>
	public int finalOrder;
	public float finalTime;
	public int finalWrongWayCount;
	public int finalOutOfTrackCount;
	public int finalSpeedFinesCount;
	public int finalCrashCount;
	public int finalScore;
	
	/// <summary>
	/// Objects that receive the "Count" message for each countdown digit and the "ShowFinalLap"
	/// message.
	/// </summary>
	public GameObject[] forwardCountingTo;
	public List<CheckPoint> CheckPoints;
	/// <summary>
	/// Set in AssignRacingLines to 200 divided by the main racing line's track length; for example,
	/// a length of 4000 gives 0.05.
	/// </summary>
	public float carLength;
	private GuiManager gui;
	
	/// <summary>
	/// One finisher entry. A null entry in finishedCars is an unfilled place, and the default empty
	/// name never matches in IsPlayerFinish.
	/// </summary>
	[System.Serializable]
	public class PlayerInfo
	{
		public GameObject obj = null;
		public string name = string.Empty;
	}
	
	public List<PlayerInfo> finishedCars = new List<PlayerInfo>();

    /// <summary>
    /// Rewires the race to a new player car. It replaces carObject, disables collision avoidance on
    /// the car's AI when it has AI4EdyVehiclePhysics, caches the flag animation states and re-reads
    /// the car's components. If the car has no CheckPointChecker, one is added, because FixedUpdate
    /// reads checkPointChecker without a null check.
    /// </summary>
    public GameObject CarObject
    {
        set
        {
            carObject = value;
            inputParameters = new ProRacingAI.InputParameters();
            AI4EdyVehiclePhysics physics = carObject.GetComponent<AI4EdyVehiclePhysics>();
            if (physics)
            {
                mainCarAi = physics.GetProRacingAI();
                mainCarAi.aiParameters.collisionAvoidance.enabled = false;
            }

            GameObject par = utiles.findChildByName(carObject, "RacerFlagDrive");
            Transform racerFlagAnchor = null;
            if (par)
            {
                racerFlagAnchor = par.transform;
            }

            if (racerFlagAnchor)
            {
				// These cached states are what FixedUpdate reweights by speed. If no
				// "RacerFlagDrive" child exists, they stay null and the flag blending is skipped.
				flagAnimation_idle = racerFlagAnchor.animation["Idle"];
				flagAnimation_wave = racerFlagAnchor.animation["wave"];
				
				racerFlagAnchor.animation.Blend("Idle");
				racerFlagAnchor.animation.Blend("wave");
				
            }
            
            carControl = carObject.GetComponent<CarControl>();
            if (carControl == null)
            {
                if ((Manager.Instance)&&(!Manager.Instance.Release))
                {
                    Debug.Log("Car Control is null");
                }
            }
            checker = carObject.GetComponent<OutOfRoadChecking>();
            checkPointChecker = carObject.GetComponent<CheckPointChecker>();
            if (checkPointChecker == null)
            {
                checkPointChecker = carObject.AddComponent<CheckPointChecker>();
            }
            checkPointChecker.sparkOnCollision = sparkFlag;
            carSound = carObject.GetComponent<CarSound>();
        }
    }
	
	/// <summary>
	/// Returns the zero-based place of obj in finishedCars, skipping null slots, or -1 when absent.
	/// For example, [null, A, null] gives 1 for A.
	/// </summary>
	public int GetOrder( GameObject obj ){
		for(int i=0; i<finishedCars.Count; i++){
			if ( finishedCars[i] == null ) continue;
			if ( finishedCars[i].obj == obj ){
				return i;
			}
		}	
		return -1;
	}
	
	/// <summary>
	/// Counts only filled places, so the null placeholders added at race end or at the first
	/// elimination are not counted.
	/// </summary>
	public int GetFinishedCarCount(){
		int count = 0;
		for(int i=0; i<finishedCars.Count; i++){
			if ( finishedCars[i] == null ) continue;
			count++;
		}
		return count;
	}
	
	/// <summary>
	/// An empty name returns false at once, so it can never match the default name of an unfilled
	/// entry.
	/// </summary>
	public bool IsPlayerFinish(string name){
		if ( name == string.Empty ){
			return false;
		}
		for(int i=0; i<finishedCars.Count; i++){
			if ( finishedCars[i] == null ) continue;
			if ( finishedCars[i].name == name ){
				return true;
			}
		}
		return false;
	}

	public bool IsPlayerFinish( GameObject obj ){
		if ( obj == null ){
			return false;
		}
		for(int i=0; i<finishedCars.Count; i++){
			if ( finishedCars[i] == null ) continue;
			if ( finishedCars[i].obj == obj ){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Same search as GetOrder, but a null object returns -1 before the loop.
	/// </summary>
	public int IndexOfFinished( GameObject obj ){
		if ( obj == null ){
			return -1;
		}
		for(int i=0; i<finishedCars.Count; i++){
			if ( finishedCars[i] == null ) continue;
			if ( finishedCars[i].obj == obj ){
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Runs before Start. It hides the elimination label, attaches the NetworkView that doCount's
	/// RPC goes through, clears the AI list and chooses mode and lap count.
	/// </summary>
	void Awake ()
	{
		if ( eliminationLabel != null ){
			eliminationLabel.gameObject.SetActiveRecursively(false);
		}
		gameObject.AddComponent<NetworkView>();

		aiCars = new List<GameObject>();
		aiCars.Clear();		

		inputParameters = new ProRacingAI.InputParameters();
		if(carObject!=null){
			AI4EdyVehiclePhysics physics = carObject.GetComponent<AI4EdyVehiclePhysics>();
			if (physics)
			{
				mainCarAi = physics.GetProRacingAI();
			}
		}
		
		// -1 marks the countdown as not started; FixedUpdate sends digit 3 when it sees this
		// value.
		count = -1;
		
		CheckPoints = new List<CheckPoint>();
		
		// Defaults to 1 lap in single player. In networked play, the lobby's lap count replaces it
		// here and again on each Lap-mode step.
		LapNumber = PlayerPrefsWrapper.GetInt("LapNumber", 1);
		string type = string.Empty;
		if ((Network.isServer)||(Network.isClient))
		{
			// In networked play a NetworkLobby must exist in the scene; it is used here without a
			// null check and again in FixedUpdate.
			lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			type = lobby.Mode.ToLower();
			LapNumber = lobby.Lapes;
		}
		else
		{
			type= (PlayerPrefsWrapper.GetString("selected_gameType", "lap"));
		}
		
		switch(type.ToLower()){
			case "lap": mode = GameMode.Lap; break;
			case "elimination": mode = GameMode.Elimination; break;
			case "checkpoint": mode = GameMode.CheckPoint; break;
			case "practice": mode = GameMode.Practice; break;
			case "multiplayer": mode = GameMode.Multiplayer; break;
		}
		
	
		Reset();

        AudioClip boost = (AudioClip)Resources.Load("Boost", typeof(AudioClip));
	}
	
	/// <summary>
	/// Re-enabling restarts the countdown clock. Reset does not clear raceStarted, so a race
	/// already started does not count down again.
	/// </summary>
	void OnEnable ()
	{
		Reset();
	}
	
	void Start ()
	{

        // The HUD child, if present, receives "RaceIsFinished" at the end of OnGameFinished.
        Transform hudTransform = transform.FindChild("racingHUD");
        if (hudTransform != null)
        {
            hud = hudTransform.gameObject;
        }

        GameObject commentaryManagerObj = GameObject.Find("CommentaryManager");
		if (commentaryManagerObj != null)
		{
			commentaryManager = commentaryManagerObj.GetComponent<CommentaryManager>();
		}
		
		if (carObject)
		{
			carControl = carObject.GetComponent<CarControl>();
			carSound = carObject.GetComponent<CarSound>();
		}
		
		materialsName = new string [4];
		
		if (carControl == null)
		{
            if ((Manager.Instance) && (!Manager.Instance.Release))
            {
                Debug.Log("Car Control is null");
            }
		}
		
		orderList = new List<float>();
		raceFinished = false;
		
		if (carObject)
		{
			checker = carObject.GetComponent<OutOfRoadChecking>();
		}
		
		// Checkpoints are ordered by name with a swap sort on string.Compare, which compares
		// character by character. For example, "CP1", "CP10", "CP2" end up in that order, not in
		// numeric order.
		CheckPoint[] checkPoints = FindObjectsOfType(typeof(CheckPoint)) as CheckPoint[];
		
		for (int i=0; i<checkPoints.Length-1; i++)
		{
			for (int j=i+1; j<checkPoints.Length; j++)
			{
				if (string.Compare(checkPoints[i].name, checkPoints[j].name)>0)
				{
					CheckPoint temp = checkPoints[i];
					checkPoints[i] = checkPoints[j];
					checkPoints[j] = temp;
				}
			}
		}
		
		for (int i=0; i<checkPoints.Length; i++)
		{
			CheckPoints.Add(checkPoints[i]);
		}
		
		// The racing lines are assigned one second later, inside the coroutine.
		StartCoroutine(AssignRacingLines());
		StartCoroutine(DoOptimize());
		
		// Zeroes the boost counter that OnGameFinished reads for the no-boost achievement, and
		// marks the race as started in prefs.
		PlayerPrefsWrapper.SetInt("BoostCollected", 0);
		PlayerPrefsWrapper.SetString("RaceStatus", "RaceStarted");
		gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		main = FindObjectOfType(typeof(CarMain)) as CarMain;
		// Clears the guard so ShowMyGameOver and OnGameFinished can run once for this race.
		onGameFinishedIsCalled = false;
	}
	
	/// <summary>
	/// Rewinds only the countdown clock and the finished flag; raceTime, fines and finishedCars are
	/// left as they are.
	/// </summary>
	public void Reset ()
	{
		elapsed = 0.0f;
		count = -1;
		raceFinished = false;
	}
	
	/// <summary>
	/// Starts a new elimination round of eliminationTime seconds, timed from the current Time.time.
	/// </summary>
	void resetElimination(){
		_eliminationTime = eliminationTime;
		startElimination = true;
		lastTime = Time.time;
	}
	
	/// <summary>
	/// Current countdown digit: -1 before the countdown, then 3, 2, 1, 0 as each is sent.
	/// </summary>
	int count;

    /// <summary>
    /// In multiplayer only the server sends the digit, as a buffered RPC to every peer, so late
    /// joiners also receive it. A client's own call does nothing, and clients act only on the RPC.
    /// Single player handles the digit directly.
    /// </summary>
    void doCount(int count)
    {
        if (NetworkLobby.IsMultiplayer())
        {
            if (Network.isServer)
            {
                networkView.RPC("receiveDoCount", RPCMode.AllBuffered, count);
            }
        }
        else
        {
            receiveDoCount(count);
        }
	}

    /// <summary>
    /// Forwards the digit to forwardCountingTo. Digit 3 freezes every car and the GUI controls;
    /// digit 0 releases them and starts the race. Digits 2 and 1 are only forwarded.
    /// </summary>
    [RPC]
    void receiveDoCount(int count)
    {
        foreach (GameObject target in forwardCountingTo)
        {
            target.SendMessage("Count", count);
        }

        // The start signal: AI input is applied again, stuck timers are reset with a 2-second
        // respawn delay, and the AI cars are stopped in place before they drive.
        if (count == 0)
        {
            foreach (GameObject car in aiCars)
            {
                AI4EdyVehiclePhysics physics = car.GetComponent<AI4EdyVehiclePhysics>();
                if (physics)
                {
                    physics.applyInput = true;
                    physics.proRacingAI.TimeStuck = 0;
                    physics.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 2.0f;
                    car.rigidbody.velocity = Vector3.zero;
                }
            }

            AI4EdyVehiclePhysics physicsMain = carObject.GetComponent<AI4EdyVehiclePhysics>();
            if (physicsMain)
            {
                physicsMain.proRacingAI.TimeStuck = 0;
                physicsMain.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 2.0f;
            }

            CarControl control = carObject.GetComponent<CarControl>();
            if (control)
            {
                control.motorInput = 0;
                control.steerInput = 0;
                control.gearInput = 0;
            }

            RelayGUIInput input = FindObjectOfType(typeof(RelayGUIInput)) as RelayGUIInput;
            if (input)
            {
                input.enableControls = true;
            }

            // Starts the first elimination round in every mode, but the round only ticks in
            // FixedUpdate when mode is Elimination.
            resetElimination();

            // finishedCars is emptied here, so entries from an earlier race do not carry over.
            aiCarsCopyForLeaderboard = new List<GameObject>(aiCars);
            finishedCars.Clear();

            raceStarted = true;

            if (carControl)
            {
                carControl.enabled = true;
            }
            foreach (GameObject aiCar in aiCars)
            {
                CarControl c = aiCar.GetComponent<CarControl>();
                // Each AI car is expected to have a CarControl, since the result is used without a
                // check.
                c.enabled = true;

                AI4EdyVehiclePhysics carPhysics = aiCar.GetComponent<AI4EdyVehiclePhysics>();
                if (carPhysics)
                {
                    carPhysics.proRacingAI.commonParameters.respawn.respawnOnStuck = true;
                    carPhysics.proRacingAI.commonParameters.respawn.respawnOutOfLimits = true;
                    carPhysics.proRacingAI.commonParameters.respawn.respawnOnWrongWay = true;
                }
            }

            if (audio != null)
            {
                audio.clip = racingAudio;
                audio.Play();
            }
        }
        else if (count == 3)
        {
            foreach (GameObject car in aiCars)
            {
                AI4EdyVehiclePhysics physics = car.GetComponent<AI4EdyVehiclePhysics>();
                if (physics)
                {
                    physics.applyInput = false;
                    physics.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 10.0f;
                }

                CarControl control = car.GetComponent<CarControl>();
                if (control)
                {
                    control.motorInput = 0;
                    control.steerInput = 0;
                    control.gearInput = 0;
                }
            }

            AI4EdyVehiclePhysics physicsMain = carObject.GetComponent<AI4EdyVehiclePhysics>();
            if (physicsMain)
            {
                physicsMain.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 10.0f;
            }

            CarControl controlMain = carObject.GetComponent<CarControl>();
            if (controlMain)
            {
                controlMain.motorInput = 0;
                controlMain.steerInput = 0;
                controlMain.gearInput = 0;
            }

            RelayGUIInput input = FindObjectOfType(typeof(RelayGUIInput)) as RelayGUIInput;
            if (input)
            {
                input.enableControls = false;
            }
        }
    }
	
	void FixedUpdate ()
	{
        // While this static flag is set, the whole race update is skipped, including the countdown
        // and timers.
        if (driveAcademyInterface.stopRacingSystem)
            return;

		//set flag animation
		if (flagAnimation_wave!=null){
			// Speed maps to a flag factor clamped to 0.5..3. For example, 100 km/h gives 2.0, so
			// the wave weight is 0.667 at speed 2 and the idle weight is 0.333; a stopped car
			// still gives a wave weight of 0.167.
			float speedFlag = Mathf.Clamp(carSpeed*0.02f,0.5f,3.0f);
			flagAnimation_wave.weight = speedFlag/3.0f;
		 	flagAnimation_wave.speed = speedFlag;

			flagAnimation_idle.weight = 1.0f - speedFlag/3.0f;
			flagAnimation_idle.speed = 1.0f;
		}
		
		if (aiCars.Count>maxJointedCars){
			maxJointedCars = aiCars.Count;
		}
		
		// In networked Lap mode, the lap count follows the lobby on each step.
		switch (mode){
			case GameMode.Lap:
			if ((Network.isServer)||(Network.isClient))
			{
				LapNumber = lobby.Lapes;
			}
			break;
		}

        // Until this reaches 10, networked play waits for all players to load. The message shows
        // whole seconds left; for example, 3.4 s waited shows 6. Once everyone is loaded, or in
        // single player, the value jumps to 20 so this branch is never entered again. If 10
        // seconds pass first, the race proceeds anyway. elapsed is not advanced on a step that
        // takes this branch.
        if (multiplayerTimeOut < 10.0f)
        {
            if ((Network.isServer) || (Network.isClient))
            {
                if (gui)
                {
                    gui.ShowMessage("waiting other players\n" + (10 - (int)multiplayerTimeOut), 1.0f, Color.blue);
                }
                if (lobby.allPlayersLevelAreLoaded())
                {
                    multiplayerTimeOut = 20.0f;
                }
                else
                {
                    multiplayerTimeOut += Time.deltaTime;
                    return;
                }
            }
            else
            {
                multiplayerTimeOut = 20.0f;
            }
        }
        else
        {
            elapsed += Time.deltaTime;
        }
		
		// Each time at least one second of Time.time has passed, one whole second is taken off the
		// round. The last ten seconds each queue timer commentary. At zero, the rearmost car is
		// eliminated and a new round begins.
		if (mode == GameMode.Elimination && raceStarted && !raceFinished){
			float deltaTime = (Time.time-lastTime);
			
			if ( deltaTime >= 1.0f ){
				_eliminationTime--;
				lastTime = Time.time;
				
				if (_eliminationTime > 0 && _eliminationTime <= 10 && commentaryManager != null)
				{
					commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Timer);
				}
			}
			
			if ( _eliminationTime <= 0 && startElimination ){
				eliminateLastCar();
				resetElimination();
			}
			
			// timeLeftLabel must be assigned in Elimination mode, since it is used here without a
			// null check.
			if ( !timeLeftLabel.gameObject.active ){
				timeLeftLabel.gameObject.SetActiveRecursively(true);
			}
			
			timeLeftLabel.TextKey = Language.Get("Time Left") + " " + (int)_eliminationTime;
		}
		
		// Countdown schedule: 3 on the first step, 2 after 1.2 s, 1 after 2.4 s, 0 after 3.6 s.
		// The count checks make each digit fire once.
		if (raceStarted == false && elapsed <= 4.0f)
		{
			if (count == -1)
			{
				count = 3;
				doCount(3);
			}
			
			if (elapsed > 1.2 && count == 3)
			{
				count = 2;
				doCount(2);				
			}
			if (elapsed > 2.4 && count == 2)
			{
				count = 1;
				doCount(1);				
			}
			if (elapsed > 3.6 && count == 1)
			{
				count = 0;
				doCount(0);
							
			}
		}
		if (!raceStarted) return;

        // Off-road time builds up only while the player's OutOfRoadChecking reports it. Without
        // that component, isOutOfRoad keeps its last value.
        if (checker != null)
        {
			isOutOfRoad = checker.isOutOfRoad;
		}
		if (isOutOfRoad == true)
		{
			totalOutOfRoadTime += Time.deltaTime;
			
			
		}
		// Pausing, with a timeScale of 0.1 or less, stops the race clock. For example, at
		// timeScale 0.5 a 0.02 s step adds 0.04 s.
		if (Time.timeScale > 0.1F){
			raceTime += Time.deltaTime / Time.timeScale;
		}
		
		// After the finish, placings, speed and wrong-way state are no longer updated.
		if (raceFinished) return;
		
		trackPercentage = checkPointChecker.TotalTrackPercentage;

		// Ranking: percentages are sorted ascending, so index i counts from the rearmost car and a
		// placing is maxJointedCars - i. For example, with 3 AI cars at 40, 60, 80 and the player
		// at 70, the sorted list is [40, 60, 70, 80], so the player gets 1, the leader 0 and the
		// last car 3.
		orderList.Clear ();
		
		int i;
		// Null AI entries are removed in place, and i is stepped back so the next car is not
		// skipped.
		for (i=0; i<aiCars.Count; i++)
		{
			if (aiCars[i]==null)
			{
				aiCars.RemoveAt(i);
				i--;
				continue;
			}
			AI4EdyVehiclePhysics physics = aiCars[i].GetComponent<AI4EdyVehiclePhysics>();
			ProRacingAI path = physics.GetProRacingAI();
			CheckPointChecker aiChecker = aiCars[i].GetComponent<CheckPointChecker>();
			orderList.Add (aiChecker.TotalTrackPercentage);
		}
		float mainPercent = checkPointChecker.TotalTrackPercentage;
		orderList.Add(checkPointChecker.TotalTrackPercentage);
		orderList.Sort ();
		for (i=0; i<orderList.Count; i++)
		{
			// Matching is by exact float equality. If an AI car has the same percentage as the
			// player, that slot is treated as the player's.
			if (orderList[i]==mainPercent)
			{
				order = maxJointedCars-i;
				
				// Multiplayer bases placings on the current aiCars count instead of the largest
				// field seen.
				if ( NetworkLobby.IsMultiplayer() ){
					order = aiCars.Count-i;
				}
				
				// Cars that are already in finishedCars keep their last placing.
				if ( IsPlayerFinish(checkPointChecker.gameObject) == false ){
					checkPointChecker.order = order;
				}
				
				// In Elimination mode each placing is shifted down by the number of filled finish
				// places.
				if( mode == GameMode.Elimination ){
					order -= GetFinishedCarCount();
					checkPointChecker.order -= GetFinishedCarCount();
				}
			}
			else
			{
				// For tied percentages, only the first AI car found with that value gets this
				// slot.
				foreach (GameObject car in aiCars)
				{
					CheckPointChecker otherCheckPointChecker = car.GetComponent<CheckPointChecker>();
					if (otherCheckPointChecker.TotalTrackPercentage==orderList[i])
					{
						if ( IsPlayerFinish(otherCheckPointChecker.gameObject) == false ){
							otherCheckPointChecker.order = maxJointedCars-i;
						}
						
						if( mode == GameMode.Elimination ){
							otherCheckPointChecker.order -= GetFinishedCarCount();
						}
						
						break;
					}
				}
			} 
		}
		// Velocity magnitude times 3.6, which converts metres per second to km/h; the highest
		// value is kept for the S3 statistic.
		carSpeed = carObject.rigidbody.velocity.magnitude*3.6f;
		if(carSpeed>maxCarSpeed){
			maxCarSpeed = carSpeed;	
		}
		
		if (trackPercentage>oldTrackPercentage)
		{
			wrongWayTime = 0;
		}
		else if (trackPercentage<oldTrackPercentage)
		{
			wrongWayTime += 1;
		}
		bool wasInWrongWay = isInWrongWay;
		// Wrong way means more than 5 steps of falling progress with no step of rising progress. A
		// fine is counted and saved only on the step it turns true.
		isInWrongWay = wrongWayTime>5;
		if (wasInWrongWay==false && isInWrongWay==true)
		{
			wrongWayFinesNumber += 1;
			
			PlayerPrefsWrapper.SetInt("wrongwayCount", wrongWayFinesNumber);
		}
		oldTrackPercentage = trackPercentage;

		
		// Within each one-percent band, commentary is requested on every physics step the player
		// spends there.
		if (commentaryManager != null)
		{
			if (trackPercentage >= 25 && trackPercentage <= 26)
			{
				commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Distance25);
			}
			else if (trackPercentage >= 50 && trackPercentage <= 51)
			{
				commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Distance50);
			}
			else if (trackPercentage >= 75 && trackPercentage <= 76)
			{
				commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Distance75);
			}
			else if (trackPercentage >= 95 && trackPercentage <= 96)
			{
				commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Distance99);
			}
		}
	}

    /// <summary>
    /// Message handler for an off-road event. The running count is saved at once and again at race
    /// end.
    /// </summary>
    void OnCarOutTheRoad()
    {
        outOfRoadFinesNumber++;
        PlayerPrefsWrapper.SetInt("outOfTrackCount", outOfRoadFinesNumber);
    }
	
	/// <summary>
	/// Shared run-once guard for ShowMyGameOver and OnGameFinished, cleared in Start.
	/// </summary>
	bool onGameFinishedIsCalled = false;
	/// <summary>
	/// Ends the race for the player through Eliminate. If no finish places exist yet, it first adds
	/// one null slot per AI car plus one for the player, so index-based placing works.
	/// </summary>
	public void ShowMyGameOver(){
		
		if ( onGameFinishedIsCalled ) return;
		
        PlayerPrefsWrapper.SetString("played_completely", "true");
		if ( finishedCars.Count == 0 ){
			finishedCars.Clear();
			foreach(GameObject go in aiCars){
				finishedCars.Add(null);
			}
			finishedCars.Add(null);	
		}
		
		Eliminate(carObject);
	}
	
	/// <summary>
	/// Runs once per race. A drive-academy level only logs. Otherwise, if the player has a
	/// CarControl, it freezes the field, fixes the player's place, scores the race and updates
	/// statistics and achievement flags. Prefs are saved and the HUD notified in both cases.
	/// </summary>
	public void OnGameFinished ()
	{
		if ( onGameFinishedIsCalled ) return;
		onGameFinishedIsCalled = true;
		
		
        if ((Manager.Instance) && (!Manager.Instance.Release))
        {
            Debug.Log("OnGameFinished sart");
        }

        if (commentaryManager != null)
		{
			commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.AfterCrossing);
		}
		
		if (levelDAManager.currentLevelMan != null) 
		{
			
			
            if ((Manager.Instance) && (!Manager.Instance.Release))
            {
                Debug.Log("OnGameFinished Drive academy");
            }
			
		}
		else
		{
			
		
			if (carControl!=null)
			{
				foreach(GameObject obj in disableAtFinish){
					obj.SetActiveRecursively(false);
				}
				raceFinished = true;
				PlayerPrefsWrapper.SetString("RaceStatus", "RaceFinished");
				// If the player is not in finishedCars, order keeps its last in-race placing.
				for ( int i=0; i<finishedCars.Count; i++ ){
					if ( finishedCars[i] == null ) continue;
					if ( finishedCars[i].obj == carObject ){
						order = i;
						break;
					}
				}
				
				// Single player only: AI cars are sorted by placing, leader first, and sent
				// "AddToFinishList" in that order. Each AI car and each car in finishedCars is
				// then braked with input off.
				if (!Network.isClient && !Network.isServer){
					//Order cars
					aiCars.Sort( delegate ( GameObject go1, GameObject go2 ) {
													CheckPointChecker cp1 = go1.GetComponent<CheckPointChecker>();
													CheckPointChecker cp2 = go2.GetComponent<CheckPointChecker>();
													return cp1.order.CompareTo(cp2.order); } );
					
					for ( int i=0; i < aiCars.Count; i++ ){
						
						GameObject go = aiCars[i];
						go.SendMessage("AddToFinishList", SendMessageOptions.DontRequireReceiver);
						
						AI4EdyVehiclePhysics carPhysics = go.GetComponent<AI4EdyVehiclePhysics>();
						carPhysics.applyInput = false;
						CarControl ctl = go.GetComponent<CarControl>();
						if ( ctl ){
							ctl.motorInput = 0.0f;
							ctl.steerInput = 0.0f;
							ctl.gearInput = 0;
							ctl.brakeInput = 1.0f;
						}
					}
					foreach ( PlayerInfo val in finishedCars ){
						if ( val == null ) continue;
						// Every filled finish entry is expected to have AI4EdyVehiclePhysics, used
						// without a check.
						AI4EdyVehiclePhysics carPhysics = val.obj.GetComponent<AI4EdyVehiclePhysics>();
						carPhysics.applyInput = false;
						CarControl ctl = val.obj.GetComponent<CarControl>();
						if ( ctl ){
							ctl.motorInput = 0.0f;
							ctl.steerInput = 0.0f;
							ctl.gearInput = 0;
							ctl.brakeInput = 1.0f;
						}
					}
				}
				
				finalOrder = order;
				finalTime = raceTime;
				finalWrongWayCount = wrongWayFinesNumber;

				finalOutOfTrackCount = outOfRoadFinesNumber;
				// The player car must have CarSpeedFines and CheckPointChecker here.
				finalSpeedFinesCount = carObject.GetComponent<CarSpeedFines>().fines.Count;
				finalCrashCount = carObject.GetComponent<CheckPointChecker>().crashCount;
				PlayerPrefsWrapper.SetInt("wrongwayCount", finalWrongWayCount);
				PlayerPrefsWrapper.SetInt("speedFinesCount", finalSpeedFinesCount);
				PlayerPrefsWrapper.SetInt("outOfTrackCount", finalOutOfTrackCount);
				PlayerPrefsWrapper.SetInt("crashFinesCount", finalCrashCount);
                PlayerPrefsWrapper.SetString("played_completely", "true");
				
				
				// Elimination scores the truncated total track percentage. Other modes score (cars
				// - place + 1) * 3600 / seconds. For example, 4 cars, first place and 120 s give 5
				// * 30 = 150, while last place gives 2 * 30 = 60.
				if ( mode == GameMode.Elimination ){
					finalScore = (int)(checkPointChecker.TotalTrackPercentage);
				}
				else{						
					finalScore = (int)((orderList.Count-order+1)*(3600.0f/finalTime));
				}
				
				//Minuses
				finalScore -= (int)(finalOutOfTrackCount*0.15+finalWrongWayCount*0.35+finalCrashCount*0.50); 
				PlayerPrefsWrapper.SetInt("FinalRaceScore", finalScore);
				
                if ((Manager.Instance) && (!Manager.Instance.Release))
                {
                    Debug.Log("OnGameFinished middle");
                }
				
				// BoostCollected was zeroed in Start, so zero here means no boost was picked up in
				// this race.
				int boostCollected = PlayerPrefsWrapper.GetInt("BoostCollected", 0);
				
				if (boostCollected == 0)
				{
					PlayerPrefsWrapper.SetInt("A61", 1);
				}
				
				// Laps are added to the running total in every mode. At 50 or more,
				// AchievementCompleted is called and any positive score it returns is added to
				// TotalXP.
				int totalGameLaps = PlayerPrefsWrapper.GetInt("TotalGameLaps", 0);
				
				totalGameLaps += LapNumber;
				PlayerPrefsWrapper.SetInt("TotalGameLaps", totalGameLaps);
				
				// The stored S7 plus this race's laps is handed to StatisticsManager.
				int S7 = PlayerPrefsWrapper.GetInt("S7", 0);
				S7 = S7 + LapNumber;
				StatisticsManager.Instance.UpdateStatistic("S7", S7);
				
				if (totalGameLaps >= 50)
				{
					int achievementScore = AchievementsManager.Instance.AchievementCompleted("A28");
					
					if (achievementScore > 0)
					{
						int totalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
						
						PlayerPrefsWrapper.SetInt("TotalXP", achievementScore+totalXP);
					}		
				}
				if (finalSpeedFinesCount == 0 
					&& finalOutOfTrackCount == 0
					&& finalWrongWayCount == 0)
				{
					PlayerPrefsWrapper.SetInt("A18", 1);
				}
				
				if (finalOutOfTrackCount == 0 )
				{
					PlayerPrefsWrapper.SetInt("A30", 1);
				}
				
				if (finalSpeedFinesCount == 0 )
				{
							PlayerPrefsWrapper.SetInt("A31", 1);
				}
				
				if (finalWrongWayCount == 0)
				{
					PlayerPrefsWrapper.SetInt("A33", 1);
				}

                if ((Manager.Instance) && (!Manager.Instance.Release))
                {
                    Debug.Log("OnGameFinished sart StatisticsManager");
                }

                // S16 to S18 add this race's fines to their stored values; S3 gets the top speed
                // of this race.
                int S16 = PlayerPrefsWrapper.GetInt("S16", 0);
				StatisticsManager.Instance.UpdateStatistic("S16", S16+finalOutOfTrackCount);
				int S17 = PlayerPrefsWrapper.GetInt("S17", 0);
				StatisticsManager.Instance.UpdateStatistic("S17", S17+finalWrongWayCount);
				int S18 = PlayerPrefsWrapper.GetInt("S18", 0);	
				StatisticsManager.Instance.UpdateStatistic("S18", S18+finalCrashCount);
				StatisticsManager.Instance.UpdateStatistic("S3", (int)maxCarSpeed);
				
				//Multiplayer win gameMode
				if ( mode == GameMode.Multiplayer && finalOrder == 0 ){
					int win = PlayerPrefsWrapper.GetInt("MultiplayerWinCount", 0 );					
					win++;
					
					PlayerPrefsWrapper.SetInt("MultiplayerWinCount", win );
					
					if ( win >= 5 ){
						PlayerPrefsWrapper.SetInt("A9", 1);
					}
				}
				
				if (audio)
				{
					audio.Stop();
				}
				RelayGUIInput input = FindObjectOfType(typeof(RelayGUIInput)) as RelayGUIInput;
				if (input)
				{
					input.enableControls = false;
				}
				// The player car must have AI4EdyVehiclePhysics here; its input is switched off so
				// it stops driving.
				AI4EdyVehiclePhysics physics = carObject.GetComponent<AI4EdyVehiclePhysics>();
				physics.applyInput = false;
					
				StatisticsManager.Instance.UpdateStatistic("S4", AchievementsManager.Instance.AchievementCompletedCount());

                if ((Manager.Instance) && (!Manager.Instance.Release))
                {
                    Debug.Log("OnGameFinished end StatisticsManager");
                }
			}
		}
		
		// Runs on both branches, so prefs written during the race are saved even for drive-academy
		// levels.
		PlayerPrefsWrapper.Save();

        if (hud != null)
        {
            hud.SendMessage("RaceIsFinished");
        }
	}
	
	/// <summary>
	/// Career mode only. Lap, checkpoint and elimination each pass when the zero-based finalOrder
	/// equals the stored required position; any other game type never passes. A pass records the
	/// completed division, heat and type and counts wins, with A16 at 5. A fail counts losses, with
	/// A15 at 5.
	/// </summary>
	void CheckForRaceCompletion()
	{
		if (PlayerPrefsWrapper.GetString("selected_gameMode").ToLower()=="career")
		{
			string divType = PlayerPrefsWrapper.GetString("CurrentCareerDivType");
			string heatType = PlayerPrefsWrapper.GetString("CurrentCareerHeatType");
			string gameType = PlayerPrefsWrapper.GetString("selected_gameType");
			int requiredPosition = PlayerPrefsWrapper.GetInt("CurrentCareerRequiredPosition");
			int requiredTime = PlayerPrefsWrapper.GetInt("CurrentCareerRequiredTime");
			int requiredPoints = PlayerPrefsWrapper.GetInt("CurrentCareerPoints");
			bool passed = false;
			if (gameType.ToLower()=="lap")
			{
				if (finalOrder==requiredPosition)
				{
					passed = true;
				}
			}
			else if (gameType.ToLower()=="checkpoint")
			{
				if (finalOrder==requiredPosition)
				{
					passed = true;
				}
			}
			else if (gameType.ToLower()=="elimination")
			{
				if (finalOrder==requiredPosition)
				{
					passed = true;
					if (eliminationLabel!=null)
					{
						eliminationLabel.gameObject.SetActiveRecursively(true);
						eliminationLabel.TextKey = Language.Get("Congratulations") + " " + Language.Get(carObject.name) + " " + Language.Get("You WON");
					}
				}
			}
			if (passed==true)
			{
				PlayerPrefsWrapper.SetString("CompletedCareerDivType", divType);
				PlayerPrefsWrapper.SetString("CompletedCareerHeatType", heatType);
				PlayerPrefsWrapper.SetString("CompletedCareerGameType", gameType);
				PlayerPrefsWrapper.SetInt("A0", 1);
				int win = PlayerPrefsWrapper.GetInt("WonRace", 0);
				win += 1;
				PlayerPrefsWrapper.SetInt("WonRace", win);
				if (win>=5)
				{
					PlayerPrefsWrapper.SetInt("A16", 1);
				}
			}
			else
			{
				int lose = PlayerPrefsWrapper.GetInt("LostRace", 0);
				lose += 1;
				PlayerPrefsWrapper.SetInt("LostRace", lose);
				if (lose>=5)
				{
					PlayerPrefsWrapper.SetInt("A15", 1);
				}
			}
		}
		PlayerPrefsWrapper.Save();
	}
	
	/// <summary>
	/// Leaves any network session before loading exitLevelName.
	/// </summary>
	private void Exit()
	{
		if ((Network.isServer)||(Network.isClient))
		{
			Network.Disconnect();
		}
		Application.LoadLevel(exitLevelName);
	}
    /// <summary>
    /// Optional "racingHUD" child found in Start.
    /// </summary>
    private GameObject hud;
    /// <summary>
    /// Set only in networked play, in Awake.
    /// </summary>
    private NetworkLobby lobby;
    /// <summary>
    /// 0 to 10 while waiting for players to load; 20 once the wait is over.
    /// </summary>
    private float multiplayerTimeOut = 0.0f;
    /// <summary>
    /// Finds the racing lines by exact name: "RacingLine" goes to slot 0, "RacingLine2" to slot 1
    /// and "RacingLine3" to slot 2. A line named "RacingLine" must exist, because its track length
    /// is read without a check. Each AI car's ProRacingAI is initialised and given the line
    /// matching its spawner's side: Left uses slot 1, Center slot 0, Right slot 2. Cars without
    /// MySpawnPointIs get line index 0.
    /// </summary>
    IEnumerator AssignRacingLines()
    {
        //To be sure all path are correct don't do this in the Start if they can
        yield return new WaitForSeconds(1);
        RacingLine[] lines = FindObjectsOfType(typeof(RacingLine)) as RacingLine[];
        racingLines = new RacingLine[3];

        RacingLine line = null;
        RacingLine line2 = null;
        RacingLine line3 = null;

        foreach (RacingLine l in lines)
        {
			if (l.name=="RacingLine")
			{
				line = l;
				racingLines[0] = l;
			}
			else if (l.name=="RacingLine2")
			{
				line2 = l;
				racingLines[1] = l;
			}
			if (l.name=="RacingLine3")
			{
				line3 = l;
				racingLines[2] = l;
			}
        }

        carLength = 200.0f / line.trackLength;

        racingInfo = new RacingLineInformation[3];
        racingInfo[0] = new RacingLineInformation(line, 1.0f);
        racingInfo[1] = new RacingLineInformation(line2, 1.0f);
        racingInfo[2] = new RacingLineInformation(line3, 1.0f);

        int lineIndex = 0;
        GameObject spawnPoint = GameObject.Find("spawnPoints");

        for (int i = 0; i < aiCars.Count; i++)
        {
            AI4EdyVehiclePhysics physics = aiCars[i].GetComponent<AI4EdyVehiclePhysics>();
            physics.proRacingAI.Init(aiCars[i].rigidbody);
            lineIndex = 0;
            MySpawnPointIs mySpawn = aiCars[i].GetComponent<MySpawnPointIs>();
            if (mySpawn != null)
            {
                switch (mySpawn.spawn.GetComponent<OtherCarSpawner>().spawnAtLine)
                {
                    case OtherCarSpawner.LineType.Left:
                        lineIndex = physics.proRacingAI.IndexOfRacingLine(line2);
                        break;
                    case OtherCarSpawner.LineType.Center:
                        lineIndex = physics.proRacingAI.IndexOfRacingLine(line);
                        break;
                    case OtherCarSpawner.LineType.Right:
                        lineIndex = physics.proRacingAI.IndexOfRacingLine(line3);
                        break;
                }
            }

            physics.proRacingAI.currentRacingLine = lineIndex;
        }
    }
	/// <summary>
	/// Highest lap that has already triggered an elimination, so only the first car to reach each
	/// new lap causes one.
	/// </summary>
	private int maxLapReached = 0;
	/// <summary>
	/// Lap 0 is ignored. In Lap mode the player gets the final-lap banner on completing lap
	/// LapNumber - 1 (for example lap 2 of 3) and lap commentary on earlier laps. In Elimination
	/// mode the first car to reach a new lap eliminates the rearmost car.
	/// </summary>
	public void CarFinishedLap(CheckPointChecker checker){
		if (checker.lap == 0)
		{
			return;
		}
		if (mode==GameMode.Lap
			&& checker.gameObject==carObject && LapNumber>1 && checker.lap==LapNumber-1
			)
		{
			foreach(GameObject target in forwardCountingTo){
				target.SendMessage("ShowFinalLap", 2.0f);
			}
		}
		if (mode==GameMode.Lap
			&& checker.gameObject==carObject
			&& checker.lap<LapNumber
			&& commentaryManager != null)
		{
			commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Lap);
		}
		if ( mode != GameMode.Elimination ){
			return;
		}
		if ( checker.lap <= maxLapReached ){
			return;
		}
		maxLapReached = checker.lap;
		
		if ( mode == GameMode.Elimination ){
			eliminateLastCar();
		}
	}
	
	/// <summary>
	/// Ranks all cars by total track percentage, leader first, with a swap sort. It then walks back
	/// from the last car to the rearmost one not yet finished, eliminates it and drops it from the
	/// ranking. The walk stops at index 0 without checking it. When one car remains after removing
	/// a car behind it, that car is eliminated too. For example, with [A, B], B goes, then A is
	/// eliminated as the last car left.
	/// </summary>
	void eliminateLastCar(){
		if ( rankedCheckers == null ) rankedCheckers = new List<CheckPointChecker>();
		rankedCheckers.Clear();
		foreach(GameObject go in aiCars ){
			rankedCheckers.Add( go.GetComponent<CheckPointChecker>() );
		}
		rankedCheckers.Add( carObject.GetComponent<CheckPointChecker>() );
		
		for (int i=0; i<rankedCheckers.Count-1; i++)
		{
			for (int j=i+1; j<rankedCheckers.Count; j++)
			{
				if (rankedCheckers[i].TotalTrackPercentage<rankedCheckers[j].TotalTrackPercentage)
				{
					CheckPointChecker checker = rankedCheckers[i];
					rankedCheckers[i] = rankedCheckers[j];
					rankedCheckers[j] = checker;
				}
			}
		}
		
		// The first elimination sizes finishedCars with one null slot per car in the field.
		if ( finishedCars.Count == 0 ){
			foreach(CheckPointChecker t in rankedCheckers){
				finishedCars.Add(null);	
			}
		}
		
		int rearIndex = rankedCheckers.Count-1;
		while( rearIndex > 0 ){
			if ( IsPlayerFinish(rankedCheckers[rearIndex].gameObject) == false  ){
				break;
			}
			rearIndex--;
		}
		
		if ( rearIndex >= 0 ){
			Eliminate(rankedCheckers[rearIndex].gameObject);
			rankedCheckers.RemoveAt(rearIndex);
		}
		
		if ( rankedCheckers.Count == 1 && rearIndex != 0 ){
			Eliminate(rankedCheckers[0].gameObject);
		}
	}
	
	/// <summary>
	/// Makes a car invisible and non-colliding by disabling all child renderers, colliders and name
	/// boards, and turning gravity off. The GameObject itself stays active and can still receive
	/// messages.
	/// </summary>
	public void HideCar( GameObject car ){
		
		Renderer[] renderers = car.GetComponentsInChildren<Renderer>();
		foreach( Renderer rend in renderers ){
			rend.enabled = false;
		}
		
		Collider[] colliders = car.GetComponentsInChildren<Collider>();
		foreach( Collider col in colliders ){
			col.enabled = false;
		}
		
		car.rigidbody.useGravity = false;
		
		//Hide boards
		UILabelDynamic[] uiobj = car.GetComponentsInChildren<UILabelDynamic>();
		foreach(UILabelDynamic lab in uiobj){
			lab.enabled = false;
		}
		
		UITextureDynamic[] texObj = car.GetComponentsInChildren<UITextureDynamic>();
		foreach(UITextureDynamic tex in texObj){
			tex.enabled = false;
		}
		
	}
	
	/// <summary>
	/// Removes a car from the race; it does nothing on drive-academy levels. The display name comes
	/// from the driver label of the "InfoBoard" child, which must exist. The player's elimination
	/// shows "You WON" only at place 0 outside CheckPoint mode, then ends the race. An AI car is
	/// hidden, dropped from aiCars and stopped, and is only announced if it was not leading. Every
	/// eliminated car is then sent "AddToFinishListFromLast".
	/// </summary>
	public void Eliminate(GameObject car){
		//If the race is from drive academy then we shouldn't make this method
		if (levelDAManager.currentLevelMan != null) 
			return;

		
		string carName = car.name;
		InfoBoard infoBoard = car.transform.FindChild("InfoBoard").GetComponent<InfoBoard>();
		if (infoBoard!=null)
		{
			carName = infoBoard.driverLabel.TextKey;
		}
		
		if( car != this.carObject ){
			HideCar(car);
		}
		
		
		//Label eliminating name...
		CheckPointChecker checker = car.GetComponent<CheckPointChecker>();
		if (car==carObject)
		{
			if (order!=0)
			{
				eliminationLabel.TextKey =  Language.Get("You were eliminated");
			}
			else{
				if ( mode == GameMode.CheckPoint ){
					eliminationLabel.TextKey =  Language.Get("You were eliminated");
				}
				else{
					eliminationLabel.TextKey =  Language.Get("You WON");
				}
			}
			eliminationLabel.gameObject.SetActiveRecursively(true);
			timeLeftLabel.gameObject.SetActiveRecursively(false);
			OnGameFinished();
		}
		else
		{
			if ( eliminationLabel!=null && checker.order > 0 ){
				eliminationLabel.gameObject.SetActiveRecursively(true);
				eliminationLabel.TextKey = Language.Get(carName) + " " + Language.Get("was eliminated");
			}
			aiCars.Remove(car);
			
			AI4EdyVehiclePhysics vehicle = car.GetComponent<AI4EdyVehiclePhysics>();
			vehicle.applyInput = false;
			
		}
		car.SendMessage("AddToFinishListFromLast");
	}
	
    /// <summary>
    /// Returns null until AssignRacingLines has filled racingInfo. Otherwise it asks each line's
    /// node tree for the nearest node to pos and returns the line whose reported distance is
    /// smallest.
    /// </summary>
    public RacingLine GetNearestRacingLine(Vector3 pos)
    {
        if (racingInfo == null)
        {
            return null;
        }

        int nLine = -1;
        float sqrMag = float.PositiveInfinity;
        for (int i = 0; i < racingInfo.Length; i++)
        {
            float thisMag;
            int index = racingInfo[i].nodeTree.FindNearest(pos, out thisMag);
            if (thisMag < sqrMag)
            {
                sqrMag = thisMag;
                nLine = i;
            }
        }
        return racingLines[nLine];
    }
	/// <summary>
	/// Slots 0, 1 and 2 hold the lines named "RacingLine", "RacingLine2" and "RacingLine3".
	/// </summary>
	public RacingLine[] racingLines;
	
	/// <summary>
	/// Lookup structures built in AssignRacingLines, parallel to racingLines by index.
	/// </summary>
	RacingLineInformation[] racingInfo;
	
	AnimationState flagAnimation_idle;
	AnimationState flagAnimation_wave;

    /// <summary>
    /// Switches a fixed set of visual, sound, networking and driving-aid components on or off for
    /// the player and every AI car. Any component a car lacks is skipped.
    /// </summary>
    void EnableBehaviors(bool state)
    {
        List<GameObject> list = new List<GameObject>(aiCars);
        list.Add(carObject);
        for (int i = 0; i < list.Count; i++)
        {
            GameObject car = list[i];

            CarVisuals visuals = car.GetComponent<CarVisuals>();
            if (visuals)
            {
                visuals.enabled = state;
            }

            CarCameras cameras = car.GetComponent<CarCameras>();
            if (cameras)
            {
                cameras.enabled = state;
            }

            CarSound_p sound = car.GetComponent<CarSound_p>();
            if (sound)
            {
                sound.enabled = state;
            }

            CarSound soundd = car.GetComponent<CarSound>();
            if (soundd)
            {
                soundd.enabled = state;
            }

            BrakeLight brake = car.GetComponent<BrakeLight>();
            if (brake)
            {
                brake.enabled = state;
            }

            NetworkView n = car.GetComponent<NetworkView>();
            if (n)
            {
                n.enabled = state;
            }

            AttachSpeedo speedo = car.GetComponent<AttachSpeedo>();
            if (speedo)
            {
                speedo.enabled = state;
            }

            OutOfRoadChecking checker = car.GetComponent<OutOfRoadChecking>();
            if (checker)
            {
                checker.enabled = state;
            }

            BlockPlayer blockp = car.GetComponent<BlockPlayer>();
            if (blockp)
            {
                blockp.enabled = state;
            }

            CarsAvoid avoid = car.GetComponent<CarsAvoid>();
            if (avoid)
            {
                avoid.enabled = state;
            }

            KeepCarAroundMainPlayer keepAround = car.GetComponent<KeepCarAroundMainPlayer>();
            if (keepAround)
            {
                keepAround.enabled = state;
            }

            CarSpeedFines fin = car.GetComponent<CarSpeedFines>();
            if (fin)
            {
                fin.enabled = state;
            }

            NearestRacingLineCalculation near = car.GetComponent<NearestRacingLineCalculation>();
            if (near)
            {
                near.enabled = state;
            }

            ForwardOnCollision forward = car.GetComponent<ForwardOnCollision>();
            if (forward)
            {
                forward.enabled = state;
            }

            CarAntiRoll roll = car.GetComponent<CarAntiRoll>();
            if (roll)
            {
                roll.enabled = state;
            }

            PreventCarSpawnWhenIdle idle = car.GetComponent<PreventCarSpawnWhenIdle>();
            if (idle)
            {
                idle.enabled = state;
            }

            ApplyBoost boost = car.GetComponent<ApplyBoost>();
            if (boost)
            {
                boost.enabled = state;
            }

            NetWorkPlayer netw = car.GetComponent<NetWorkPlayer>();
            if (netw)
            {
                netw.enabled = state;
            }

            MySpawnPointIs spw = car.GetComponent<MySpawnPointIs>();
            if (spw)
            {
                spw.enabled = state;
            }

            CheckPointChecker cp = car.GetComponent<CheckPointChecker>();
            if (Mathf.Abs(checkPointChecker.TrackPercentage - cp.TrackPercentage) < (carLength * 10))
            {
            }
        }
    }

    /// <summary>
    /// Flips behaviours to the opposite of the player's CarVisuals state and shows or hides the
    /// first child of "optimizeButton" to match. Both the component and that object must exist.
    /// </summary>
    void ToggleOptimize()
    {
        bool state = !carObject.GetComponent<CarVisuals>().enabled;
        GameObject optimizeButton = GameObject.Find("optimizeButton");
        optimizeButton.transform.GetChild(0).gameObject.active = state;
        EnableBehaviors(state);
    }

    IEnumerator DoOptimize()
    {
        yield break;
    }
}
