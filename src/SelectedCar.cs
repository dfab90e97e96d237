/*
 * Spawns the car whose name is stored under "car_body_model", loading it from a StreamingAssets
 * asset bundle. It then points the scene's controllers, HUD and minimap at the new instance. Start
 * only begins the loadCar coroutine when a name is stored, and each scene lookup in loadCar is
 * skipped when its object or component is absent.
 */
using UnityEngine;
using System.Collections;

public class SelectedCar : MonoBehaviour {

	public GameObject car ;
	private string extension ;
	
	void Start () {
		string selected =   PlayerPrefsWrapper.GetString("car_body_model");
		
		if(selected != string.Empty )
		{
			StartCoroutine( loadCar(selected) ) ;	
		}
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	IEnumerator loadCar(string selected){
		extension = "assetBundle"  ;
		
		extension = "assetBundle_android" ;				
		
		string streamingAssetsPath =  Application.streamingAssetsPath + "/";
		
	   if (Application.platform != RuntimePlatform.Android && 
		    Application.platform != RuntimePlatform.IPhonePlayer && 
		        !streamingAssetsPath.Contains("://")) {
	        streamingAssetsPath = "file://" + streamingAssetsPath;
	    }
		
		// The bundle file is the stored car name plus the extension, at the StreamingAssets root.
		string file = streamingAssetsPath  + selected + "."+ extension;
		WWW www = new WWW(file );
		{
			
			yield return www;	
			
			// A failed download leaves the current car in place and logs the WWW error.
			if(www.assetBundle == null)
			{
				Debug.LogError("car " + file + " not loaded: " + www.error);
				yield break;
			}
			if(car != null) Destroy(car );
			
			GameObject model = ( GameObject )www.assetBundle.mainAsset;
			
			
			car = (GameObject)Instantiate(model,transform.position,transform.rotation);
			
			
			// The bundle is released only after instantiating; Unload(false) keeps the loaded
			// assets the instance uses.
			www.assetBundle.Unload(false);	
			
			
			
			// relay main to new one 
			GameObject main = GameObject.Find("MAIN"); 
			if(main){
				CarMain mainScript = main.GetComponent<CarMain>();
				if(mainScript){
					// The new car replaces slot 0 of CarMain.Cars and is then selected.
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
			
			// relay racingHUD to new one 
			GameObject racingHud = GameObject.Find("racingHUD"); 
			if(racingHud){
				RacingHUD hud = racingHud.GetComponent<RacingHUD>();
				if(hud){
					hud.Car = car ;
				} 
			}
			// Every RpmPointer and SpeedoMeter in the scene is repointed, not only those under the
			// HUD object.
			foreach(RpmPointer rpm in FindObjectsOfType(typeof(RpmPointer)) as RpmPointer[]) rpm.Car = car ;
			foreach(SpeedoMeter speedo in FindObjectsOfType(typeof(SpeedoMeter)) as SpeedoMeter[]) speedo.Car = car ;
			
			// relaze miniMap
			GameObject miniMapCamera = GameObject.Find("miniMap/Camera");
			if(miniMapCamera){
				MiniMap miniMap = miniMapCamera.GetComponent<MiniMap>();
				if(miniMap){
					miniMap.target = car ;		
				}
			}
			
		}
	}
	
}
