/*
 * Shows one car prefab as a preview at this object's position and lets the player step through
 * carPrefabs. The chosen prefab name is saved under the "car_body_model" key of
 * PlayerPrefsWrapper. Start and Change repeat the same spawn steps: instantiate at this transform,
 * parent under the "cars" object, move the cone child to the miniMap layer, disable the car's own
 * scripts, and add a ForwardOnMouseDown that targets this object. current_body_model and car carry
 * the selection and the live preview from one call to the next.
 */
using UnityEngine;

public class CarSelector2 : MonoBehaviour {
	
	public GameObject[] carPrefabs ;
	/// <summary>
	/// Name of the prefab currently shown; getBodyModel and getBodyModelNextTo match against this
	/// field.
	/// </summary>
	private string current_body_model ;
	
	/// <summary>
	/// Preview instance; any object assigned here is destroyed in Start and replaced.
	/// </summary>
	public GameObject car;
	/// <summary>
	/// Time.time of the last accepted Change, used for the one-second throttle.
	/// </summary>
	float lastSwitchTime = 0f ;
	
	void Start () {
		current_body_model = PlayerPrefsWrapper.GetString("car_body_model");
		
		// An empty stored name is treated as no choice yet, and carPrefabs[0] becomes the default.
		if(current_body_model == string.Empty)
		{
			PlayerPrefsWrapper.SetString("car_body_model", carPrefabs[0].name );
			current_body_model = carPrefabs[0].name ;		
		}
		
		Destroy(car);
		
		
		GameObject model = getBodyModel(current_body_model);
		// A stored name that matches no prefab also falls back to carPrefabs[0].
		if(model==null)
		{
			PlayerPrefsWrapper.SetString("car_body_model", carPrefabs[0].name );
			current_body_model = carPrefabs[0].name ;		
			model = getBodyModel(current_body_model);	
		
		}
		
		car = (GameObject)Instantiate(model,transform.position,transform.rotation);
		
		
		GameObject cars = GameObject.Find("cars");
		if(cars != null ) {
			car.transform.parent = cars.transform ;
			UIPanel panel = car.GetComponent<UIPanel>();
			if (panel){Destroy(panel );}
			
		}
		
		
		Transform child = car.transform.FindChild("cone");
		if(child !=null)
		{
			child.gameObject.layer = LayerMask.NameToLayer("miniMap");
		}
		
		
		PlayerPrefsWrapper.SetString("car_body_model", current_body_model );
		
		
		// Only components on the root object are disabled, so the preview does not drive;
		// ForwardOnMouseDown is added after this loop and so stays enabled.
		MonoBehaviour[] scripts = car.GetComponents<MonoBehaviour>();
		
		foreach (MonoBehaviour script in scripts) {
			
			script.enabled = false ;
		
		}
		
		
		ForwardOnMouseDown forwardOnMouseDown = car.AddComponent<ForwardOnMouseDown>();
		forwardOnMouseDown.to = new GameObject[1];
		forwardOnMouseDown.to[0] = this.gameObject ;
		
		foreach (Transform mainChild in car.transform )
		{
			if(mainChild.gameObject.name == "fire" || mainChild.gameObject.name == "Racer")
			{
				mainChild.gameObject.SetActiveRecursively(false) ;
					
			}
		}
		
	}
	
	void Update () {
	
	}
	
	void Change(){
		// Calls less than a second apart are ignored; for example, a call at 3.4 s after one at
		// 2.9 s is dropped and lastSwitchTime is not moved.
		if(  ( Time.time - lastSwitchTime )  < 1f)
		{
			print (" not now ");
			return ;
		
		}
		
		lastSwitchTime = Time.time ;
		
		current_body_model = getBodyModelNextTo(current_body_model);
		
		GameObject model = getBodyModel(current_body_model);
		
		Destroy( car);
		
		car = (GameObject)Instantiate(model,transform.position,transform.rotation);
		
		
		GameObject cars = GameObject.Find("cars");
		if(cars != null ) {
			car.transform.parent = cars.transform ;
			UIPanel panel = car.GetComponent<UIPanel>();
			if (panel){Destroy(panel );}
			
		}
		
		Transform child = car.transform.FindChild("cone");
		if(child !=null)
		{
			child.gameObject.layer = LayerMask.NameToLayer("miniMap");
		}
		
		PlayerPrefsWrapper.SetString("car_body_model", current_body_model );
		
		MonoBehaviour[] scripts = car.GetComponents<MonoBehaviour>();
		
		foreach (MonoBehaviour script in scripts) {
			
			script.enabled = false ;
		
		}
		
		
		
		ForwardOnMouseDown forwardOnMouseDown = car.AddComponent<ForwardOnMouseDown>();
		forwardOnMouseDown.to = new GameObject[1];
		forwardOnMouseDown.to[0] = this.gameObject ;
		
		
		foreach (Transform mainChild in car.transform )
		{
			if(mainChild.gameObject.name == "fire" || mainChild.gameObject.name == "Racer")
			{
				mainChild.gameObject.SetActiveRecursively(false) ;
					
			}
		}
	}
	
	
	
	/// <summary>
	/// Returns the first prefab whose name equals current_body_model, or null when none matches.
	/// </summary>
	GameObject getBodyModel(string name)
	{
		for(int i = 0 ; i < carPrefabs.Length ; i++)
		{
			if(carPrefabs[i].name == current_body_model)
			{
				return carPrefabs[i];
			}
		}
		
		return null ;
	}
	
	/// <summary>
	/// Returns the name after current_body_model, wrapping to index 0 after the last entry or when
	/// nothing matches; with three prefabs, index 2 gives carPrefabs[0]. Needs carPrefabs to be
	/// non-empty.
	/// </summary>
	string getBodyModelNextTo(string name)
	{
		int nextIndex = 0 ;
		for(int i = 0 ; i < carPrefabs.Length ; i++)
		{
			if(carPrefabs[i].name == current_body_model)
			{
				if(i < (carPrefabs.Length -1  )) { 	nextIndex = i + 1;}
				break ;
			
			}
		}
		
		return carPrefabs[nextIndex].name  ;
		
	}
	
	
	void OnGameObjectMouseDown(){
		
	}
	
	/// <summary>
	/// Only stores the name; the shown preview is not respawned.
	/// </summary>
	public void SelectKnightRiderCar(string carName)
	{
		PlayerPrefsWrapper.SetString("car_body_model", carName );
	}
	
	
}
