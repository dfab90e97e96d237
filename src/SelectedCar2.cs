/*
 * Spawns the player's car from Resources at a spawn point, over the network or locally. It then
 * equips the car with race scripts and points the scene's controllers, HUD, minimap and reset
 * positions at it. The car name comes from defaultCar, else the stored "car_body_model", else the
 * first entry of the carsList resource. Offline spawns also get the main-player type, name board,
 * driver flag, a seated racer and rope visibility; networked spawns only get the flag. Most helper
 * components are added only when the car prefab lacks them, so settings already on the prefab are
 * kept.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectedCar2 : MonoBehaviour {

	public GameObject car ;
	/// <summary>
	/// When set, this name overrides the stored selection.
	/// </summary>
	public string defaultCar = string.Empty ;
	/// <summary>
	/// When true, this script does not seat the racer; offline, the racer is set through
	/// CustomizeCar instead.
	/// </summary>
	public bool createRacerFromGarage = false ;
	public string racerPrefabName = "Racer";
	
	public void Start () {
		// Start is public and can be called by other scripts; this check keeps a disabled instance
		// from spawning.
		if(this.enabled == false) return ;
		
		
		
		string selected =   string.Empty;	
		if(defaultCar != string.Empty)
		{
			selected = defaultCar ;	
			
		}else
			selected = PlayerPrefsWrapper.GetString("car_body_model", string.Empty);
		
		if(selected == string.Empty)
		{
			CarListData carListData = Resources.Load ("carsList",  typeof(CarListData)) as CarListData;	
			
			selected = carListData.cars[0].model ;
		}
		
		// selected must be a path under a Resources folder; the same name is used for network and
		// local spawns.
		GameObject model = (GameObject)Resources.Load(selected) ;
		
		
		if(model == null )
		{
			Debug.LogError("model : " + selected + " not found ");
			return ;
		}
		
		if(car!=null)Destroy( car) ;
		Transform spawnPosition = transform ;
		
		GameObject positions = GameObject.Find("spawnPoints");
		
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby ;
		
		// Without a spawnPoints object that has children, the car spawns at this object's
		// transform.
		if(positions!=null && positions.transform.childCount > 0)
		{
			if( Network.isServer || Network.isClient ) {
				// In a network session the player's number picks the spawn child: player 0 uses
				// child 0 and player 1 uses child 1, so spawnPoints needs at least as many
				// children as players.
				spawnPosition = positions.transform.GetChild(   int.Parse( Network.player.ToString()) )  ;
			}else
			{
				spawnPosition = positions.transform.GetChild(0)  ;
			}
		}
		
		if(Network.isServer || Network.isClient )
		{
			 // Group 0 is used for the networked instantiate.
			 car =  (GameObject)Network.Instantiate(model,
			                  spawnPosition.position,
			          					spawnPosition.rotation , 0 );
			
			GameObject racerFlagDriveObj = utiles.findChildByName(car , "RacerFlagDrive" );
			Transform racerFlagDrive = null ;
			if(racerFlagDriveObj)
			{
				racerFlagDrive = racerFlagDriveObj.transform;
			}
			if(racerFlagDrive != null)
			{
				// The stored flag name is sent, or flag_uae when none is stored; the message needs
				// no receiver.
				string flag =  PlayerPrefsWrapper.GetString("driver_flag_texture", "flag_uae");		
				
				racerFlagDrive.gameObject.SendMessage("setFlagTextureTo", flag ,SendMessageOptions.DontRequireReceiver);
			}
			 
		}else
		{
			
			 car =  (GameObject)Instantiate(model,
			                  spawnPosition.position,
			          					spawnPosition.rotation );
			PlayerInformation pinfo = car.GetComponent<PlayerInformation>();
			if(pinfo != null ) 
			{
				pinfo.Type = PlayerInformation.PlayerType.MainPlayerType ;		
			}
			
			Transform board = car.transform.FindChild("InfoBoard");
			if(board != null)
			{
				// The car name on the board is set to empty, while the driver name comes from the
				// stored playerName.
				selected = string.Empty ;
				board.gameObject.SendMessage("SetCarName", selected,SendMessageOptions.DontRequireReceiver);
				board.gameObject.SendMessage("SetDriverName", PlayerPrefsWrapper.GetString("playerName"),SendMessageOptions.DontRequireReceiver);	
			}
			
			
			GameObject racerFlagDriveObj = utiles.findChildByName(car , "RacerFlagDrive" );
			Transform racerFlagDrive = null ;
			if(racerFlagDriveObj)
			{
				racerFlagDrive = racerFlagDriveObj.transform;
			}
			if(racerFlagDrive != null)
			{
				string flag =  PlayerPrefsWrapper.GetString("driver_flag_texture", "flag_uae");		
				
				racerFlagDrive.gameObject.SendMessage("setFlagTextureTo", flag ,SendMessageOptions.DontRequireReceiver);
			}
			
			
			GameObject seatObj = utiles.findChildByName(car , "RacerSeatPosition" );
			Transform seatPosition = null ;
			if(seatObj != null ) 
			{
				seatPosition = seatObj.transform;
			}
			
			// A racer is seated only when the car has a RacerSeatPosition child and the garage
			// option is off.
			if(seatPosition == null || createRacerFromGarage ) 
			{
				
				
			}else{
				// instatiate after car spawn
				GameObject racer = null ;
				GameObject racerPrefab = (GameObject)Resources.Load( racerPrefabName ) ;
				if(racerPrefab != null && seatPosition != null ) 
				{
					racer =  (GameObject)Instantiate( racerPrefab, racerPrefab.transform.position,
						              					racerPrefab.transform.rotation );
				racer.transform.parent = seatPosition.transform ;
				// The prefab's world position and rotation are reused as offsets relative to the
				// seat.
				racer.transform.localPosition = racerPrefab.transform.position ;
				racer.transform.localRotation = racerPrefab.transform.rotation ;
				racer.transform.localScale = racerPrefab.transform.localScale;
				
				PrepareRacer racerPrepare = racer.GetComponent<PrepareRacer>() ;
				if(racerPrepare != null)
				{
					racerPrepare.vehicleType = "Buggy";
				}
				}
				
				
				
			}
			
			
			
			GameObject ropeObj = utiles.findChildByName(car , "ropes" );
			// Rope visibility follows the racer name, case-insensitively: a name containing jockey
			// shows the ropes, robot hides them, and any other name leaves them as the prefab has
			// them.
			if( racerPrefabName.ToLower().Contains("jockey") )
			{
				if(ropeObj != null) ropeObj.SetActive(true);
			}else if(racerPrefabName.ToLower().Contains("robot") )
			{
				if(ropeObj != null) ropeObj.SetActive(false);
			}
			
		}
		
		
		// The spawn point's OtherCarSpawner, if any, is marked as holding a car and supplies the
		// spark setting for the checkpoint checker.
		OtherCarSpawner otherCarSpawner = ( spawnPosition.gameObject.GetComponent<OtherCarSpawner>()) ;
		
		if(otherCarSpawner != null)
		{
			otherCarSpawner.hasCar = true ;
			
		}
		
		CheckPointChecker checkpointChecker = car.GetComponent<CheckPointChecker>();
		if(checkpointChecker==null)
		{
			checkpointChecker = car.AddComponent<CheckPointChecker>();	
		}
		if(otherCarSpawner)
		{
			checkpointChecker.sparkOnCollision = otherCarSpawner.sparkFlag ;
			
		}			
		
		MySpawnPointIs mySpawn = car.GetComponent<MySpawnPointIs>();
		if(mySpawn == null)
		{
			mySpawn = car.AddComponent<MySpawnPointIs>();
			
		}
		
		
		// Records which spawn object this car started from.
		mySpawn.spawn = spawnPosition.gameObject ;
		
		
		// Requires a scene object named cars to parent the car under; any UIPanel on the car is
		// then removed.
		GameObject cars = GameObject.Find("cars");
		{
			car.transform.parent = cars.transform ;
			UIPanel panel = car.GetComponent<UIPanel>();
			if (panel){Destroy(panel );}
			
			
			
		}
		
		
		
		// Only a direct child named Label is hidden; a lookup by plain name does not search
		// deeper.
		Transform childlabel = car.transform.FindChild("Label")	;
		if(childlabel!=null)
		{
			childlabel.gameObject.SetActiveRecursively(false);			
		}
		
		
		// relay main to new one 
		GameObject main = GameObject.Find("MAIN"); 
		if(main){
			
			CarMain mainScript = main.GetComponent<CarMain>();
			if(mainScript){
				mainScript.Cars[0] = car.GetComponent<CarControl>();
				mainScript.SelectCar(car.GetComponent<CarControl>());
			} 
			
			RelayGUIInput relay = main.GetComponent<RelayGUIInput>();
			if(relay){
				relay.CarObject = car ;
			
			}
		}
		
		// relay racingSystem to new one 
		GameObject racingSystem = GameObject.Find("racingSystem"); 
		if(racingSystem){
			RacingSystem systemScript = racingSystem.GetComponent<RacingSystem>();
			if(systemScript){
				systemScript.CarObject = car ;
			} 
		}
		
		// relaze miniMap
		GameObject miniMapCamera = GameObject.Find("miniMap/Camera");
		if(miniMapCamera){
			MiniMap miniMap = miniMapCamera.GetComponent<MiniMap>();
			if(miniMap){
				miniMap.target = car ;		
			}
		}
		
		// add expected scripts 
		
		OutOfRoadChecking outOfRoadChecking = car.GetComponent<OutOfRoadChecking>();
		if(outOfRoadChecking==null)
		{
			outOfRoadChecking = car.AddComponent<OutOfRoadChecking>();	
		}
		// Out-of-road events go to racingSystem and collisions to racingHUD; each target is looked
		// up by name here.
		outOfRoadChecking.forwardOnOutTo= new GameObject[1];
		outOfRoadChecking.forwardOnOutTo[0] = GameObject.Find("racingSystem");
		
		ForwardOnCollision forwardOnCollision  = car.GetComponent<ForwardOnCollision>();
		if(forwardOnCollision==null)
		{
			forwardOnCollision = car.AddComponent<ForwardOnCollision>();	
		}
		forwardOnCollision.to = new GameObject[1];
		forwardOnCollision.to[0] = GameObject.Find("racingHUD");
		
		CarSpeedFines carSpeedFines = car.GetComponent<CarSpeedFines>();
		if(carSpeedFines==null)
		{
			carSpeedFines = car.AddComponent<CarSpeedFines>();	
		}	
		
		Transform coneObj = car.transform.FindChild("cone");
		if(coneObj != null)
		{
			coneObj.gameObject.layer = LayerMask.NameToLayer("miniMap");	
			// The layer change is logged only when a Manager instance exists and is not in Release
			// mode.
			if(Manager.Instance!=null && !Manager.Instance.Release){
				Debug.Log(" car "+car.name +" cone is changed to layer " +  LayerMask.NameToLayer("miniMap"));
			}
		}
		
		
		PreventCarSpawnWhenIdle preventCarSpawnWhenIdle = car.GetComponent<PreventCarSpawnWhenIdle>();
		if(preventCarSpawnWhenIdle==null)
		{
			preventCarSpawnWhenIdle = car.AddComponent<PreventCarSpawnWhenIdle>();	
		}
		
		GameObject racingHud = GameObject.Find("racingHUD"); 
		if(racingHud){
			RacingHUD hud = racingHud.GetComponent<RacingHUD>();
			if(hud){
				hud.Car = car ;
			} 
		}
		foreach(RpmPointer rpm in FindObjectsOfType(typeof(RpmPointer)) as RpmPointer[]) rpm.Car = car ;
		foreach(SpeedoMeter speedo in FindObjectsOfType(typeof(SpeedoMeter)) as SpeedoMeter[]) speedo.Car = car ;
		
		
		
		GameObject racingLine = GameObject.Find("RacingLine");
		if(racingLine)
		{	
			RacingLine rLine = racingLine.GetComponent<RacingLine>();
			if(rLine)
			{
				// The racing line's node positions are copied in order into
				// CarMain.resetPositions; this step requires a MAIN object with CarMain whenever
				// RacingLine exists.
				List<RacingLineNode> nodes= rLine.nodes ;
				List<Vector3> nodesPositions = new List<Vector3>();
				
				foreach(RacingLineNode node in nodes)
				{
					nodesPositions.Add(node.position);
				}
				
				CarMain carMain = GameObject.Find("MAIN").GetComponent<CarMain>();
				carMain.resetPositions = nodesPositions.ToArray() ;
				
			}
		}
		
		
		AI4EdyVehiclePhysics vPhysic = (car.GetComponent<AI4EdyVehiclePhysics>());
		if(vPhysic)
		{
			// The player car's AI physics does not apply its own input; it respawns when stuck for
			// a time of 2, when out of limits or when on the wrong way, with collision avoidance
			// off.
			vPhysic.applyInput= false ;
			vPhysic.proRacingAI.commonParameters.respawn.respawnOnStuck = true;
			vPhysic.proRacingAI.commonParameters.respawn.respawnOutOfLimits = true;
			vPhysic.proRacingAI.commonParameters.respawn.respawnOnWrongWay = true;
			vPhysic.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 2;
			vPhysic.proRacingAI.aiParameters.collisionAvoidance.enabled = false ;
		}
		
		
		Transform nos = car.transform.FindChild("NOS");
		if(nos){
			// The NOS child starts inactive.
			nos.gameObject.SetActiveRecursively(false);	
		}
		
		NearestRacingLineCalculation nearestRacingLine = car.GetComponent<NearestRacingLineCalculation>();
		if(nearestRacingLine==null)
		{
			nearestRacingLine = car.AddComponent<NearestRacingLineCalculation>();	
		}
		
		
		CustomizeCar customizeCar = car.GetComponent<CustomizeCar>() ;
		if(customizeCar == null)
		{
			customizeCar = car.AddComponent<CustomizeCar>();			
			
		}
		// Customization runs only outside multiplayer; in garage mode the racer item matching
		// racerPrefabName is also set through it.
		if(!NetworkLobby.IsMultiplayer()){
			customizeCar.DoCustomize();
			if(createRacerFromGarage )
			{
				customizeCar.SetItemWhichContains("racer" , racerPrefabName);
			}
		} 
		
		AttachSpeedo attachSpeedo = car.GetComponent<AttachSpeedo>() ;
		if(attachSpeedo == null)
		{
			attachSpeedo = car.AddComponent<AttachSpeedo>();			
			
		}
		
		// SpawnCamelCar adds this component to its AI cars, tying them to the player's
		// CheckPointChecker, so it is removed from the player car.
		KeepCarAroundMainPlayer keepCarAround = car.GetComponent<KeepCarAroundMainPlayer>();
		if(keepCarAround != null)
		{
			Destroy(keepCarAround);
		}
		
		
		// Every AttachPlate anywhere under the car loads its plate once the rest of the setup is
		// done.
		AttachPlate[] plates = car.transform.GetComponentsInChildren<AttachPlate>();
		foreach(AttachPlate plate in plates )
		{
			plate.LoadPlateNow();	
		}
		

	}
}
