/*
 * Spawns an AI-driven CamelCar01 from Resources at carSpawnPoint under the cars object and sets
 * its racing line, respawn rules and steering. The new car gets a KeepCarAroundMainPlayer tied to
 * the CheckPointChecker of the car held by this object's OtherCarSpawner, which must be present
 * with its car set.
 */
using UnityEngine;

public class SpawnCamelCar : MonoBehaviour {
	public RacingLine racingLine ;
	public  Transform carSpawnPoint ;
	// Use this for initialization
	void Start () {
	}
	public void SpawnAICar()
	{
		GameObject cars = GameObject.Find("cars");		
		
					
		GameObject carprefab = (GameObject)Resources.Load("CamelCar01");
					
						
		GameObject myOtherCar = (GameObject)Instantiate(carprefab,carSpawnPoint.position,carSpawnPoint.rotation);
		myOtherCar.transform.parent = cars.transform;
		AI4EdyVehiclePhysics vPhysic = (myOtherCar.GetComponent<AI4EdyVehiclePhysics>());
		
		// The AI follows racingLine by its index in the AI's own list of racing lines.
		vPhysic.proRacingAI.currentRacingLine = vPhysic.proRacingAI.IndexOfRacingLine ( this.racingLine ) ;
		vPhysic.proRacingAI.commonParameters.respawn.respawnOnStuck = true;
		vPhysic.proRacingAI.commonParameters.respawn.respawnOutOfLimits = true;
		// Unlike the player car, AI cars do not respawn on the wrong way, and they keep collision
		// avoidance on.
		vPhysic.proRacingAI.commonParameters.respawn.respawnOnWrongWay = false;
		vPhysic.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 2;
		vPhysic.proRacingAI.aiParameters.collisionAvoidance.enabled = true ;
		// random steeringSpeed 
		vPhysic.proRacingAI.aiParameters.traits.steeringSensibility = Random.Range(50,100)*0.01f;
		// Unlike the player car, the AI applies its own input.
		vPhysic.applyInput = true;
		
		// add attached scripts  
		OtherCarSpawner otherCarSpawner = GetComponent<OtherCarSpawner>();		
		
		KeepCarAroundMainPlayer keepCarAround = myOtherCar.GetComponent<KeepCarAroundMainPlayer>();
		if(keepCarAround == null)
		{
			keepCarAround = myOtherCar.AddComponent<KeepCarAroundMainPlayer>();		
		}
		keepCarAround.playerCheckeer = otherCarSpawner.car.GetComponent<CheckPointChecker>();
		keepCarAround.speedUpFactor = 2	 ;
		keepCarAround.speedDownFactor = 2;
		
	}
}
