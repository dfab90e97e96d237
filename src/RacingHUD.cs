/*
 * Drives the in-race HUD for one car: on every sixth frame it turns a speedometer needle from the
 * car's horizontal speed and slides HUD objects and a camera forward or back with throttle. It
 * also adds a speed-scaled shake sampled from a random spline and writes speed, lap, position and
 * time labels from the racing system. The car must be set, in the inspector or through the Car
 * property, because Update disables the component while it is null. When the race ends,
 * RaceIsFinished hides the UI root and saves position, time and fines to preferences, and two
 * seconds later callRaceResult sends OnPress to this object and turns the HUD off.
 */
using UnityEngine; 

public class RacingHUD : MonoBehaviour { 
	public RacingSystem racingSystem;

	// The hero car - will supply various stats such as speed 
	// and various components needed for creating related effects 
	public GameObject car; 
	
	/// <summary>
	/// Assigning a car also caches its CarControl, whose throttle and steering Update reads, and
	/// its OutOfRoadChecking component.
	/// </summary>
	public GameObject Car{
		set{
			car=value;
			carControl=car.GetComponent<CarControl>();
			checker=car.GetComponent<OutOfRoadChecking>();
		}
	}
	
	// Will reference the car's controller directly 
	private CarControl carControl; 
	
	private OutOfRoadChecking checker;
	
	public GameObject speedoNeedle;
	public int speedoMaxAngle;
	public int speedoMaxSpeed;
	
	private Vector2 speedoVel;
	
	private Vector3 speedoAngles;
	private Vector3 speedoStartAngles; 
	
	
	// Stores movement vector of the GUI 
	public float hudMoveDist;
	public float hudMoveSpeed;
	public float hudSteerDist;
	
	private Vector3 hudMoveVec; 
	private Vector3 orginalPos;
	
	
	
	// The GameObject used to move the camera on motion 
	public GameObject cameraObject; 
	
	// Stores the magnitude of camera shake while moving 
	public Vector3 cameraShakeAmount; 
	
	// Store's the camera's original position 
	private Vector3 orginalCameraPosition; 

	// Time since the car last collided with another object 
	private float lastCarCollisionTime; 
	
	public float camMoveDist;
	public float camMoveSpeed;
	
	private Vector3 camMoveVec; 


	// Store all objects that will shake while car is moving 
	public GameObject[] shakingObjects; 
	
	private Vector3[] originalShakingPositions;     
	
	public Vector3 shakeAmount;
	private float elapsedShakeTime;
	public iTween.LoopType shakeLoopType;
	public Space shakeSpace;
	private CatmullRomSplines shakeSpline;
	private Vector3 shakeVec;
	private Vector3 inputVec;
	
	public UILabelDynamic speedLabel;
	public UILabelDynamic lapCounter;
	public UILabelDynamic order;
	public UILabelDynamic time;
	
	public GameObject finalResultHud;
	public UILabel finalPosLabel;
	public UILabel finalTimeLabel;
	public UILabel finalWrongWayLabel;
	public UILabel finalOutOfTrackLabel;
	public UILabel finalSpeedFinesLabel;
	public UILabel finalScoreValue;
	
	private CamFixTo insideCamera;
	private string themeColor;
	private int currentUpdate;
	
	public float shakeTime = 1f;
	public float speedAdjust = 1f;
	private int updateInputEvery = 6;
	
	/// <summary>
	/// Builds a 20-point spline of random offsets. Random.Range with int arguments excludes the
	/// upper bound, so each coordinate is one of -5..4 divided by 5, that is -1.0 to 0.8 in steps
	/// of 0.2. Awake and Start both call this, so Start replaces the spline made in Awake.
	/// </summary>
	void createShakeSpline(){
		shakeSpline = new CatmullRomSplines();
		for( int i = 0; i < 20; i++ ){
			float x = Random.Range(-5, 5) / 5f;
			float y = Random.Range(-5, 5) / 5f;
			float z = Random.Range(-5, 5) / 5f;
			shakeSpline.AddPoint(new Vector3(x, y, z));
		}
	}
	
	void Start(){
		if( car != null ){
			carControl = car.GetComponent<CarControl>();
			checker = car.GetComponent<OutOfRoadChecking>();
		}
		themeColor = PlayerPrefs.GetString("themeColor", "FFA31D");
		speedoAngles = Vector3.zero;
		if( speedoNeedle ){
			speedoStartAngles = speedoNeedle.transform.localEulerAngles;
		}
		hudMoveVec = Vector3.zero;
		if( cameraObject != null ){
			orginalCameraPosition = cameraObject.transform.localPosition;
		}
		// Original positions are stored only when there are shaking objects; Update loops over
		// shakingObjects.Length, so this array is not read when there are none.
		if( shakingObjects.Length > 0 ){
			originalShakingPositions = new Vector3[shakingObjects.Length];
			for( int i = 0; i < shakingObjects.Length; i++ ){
				originalShakingPositions[i] = shakingObjects[i].transform.localPosition;
			}
		}
		createShakeSpline();
		if( finalResultHud ){
			finalResultHud.SetActiveRecursively(false);
		}
		insideCamera = FindObjectOfType(typeof(CamFixTo)) as CamFixTo;
	}
	
	void Awake(){
		createShakeSpline();
	}
	
	void Update(){
		if( car == null ){
			Debug.LogError("RacingHUD : car is null ");
			enabled = false;
			return;
		}
		
		// The HUD refreshes only every sixth frame, so each refresh moves motion and shake on by
		// the time of all six frames.
		currentUpdate++;
		if( currentUpdate >= updateInputEvery ){
			currentUpdate = 0;
		}else{
			return;
		}
		float step = Time.deltaTime * updateInputEvery;
		
		// Only the forward and sideways parts of the velocity count, so vertical motion does not
		// show; the 3.6 factor turns metres per second into km/h, so 20 m/s reads 72.
		speedoVel.x = Vector3.Dot(car.rigidbody.velocity, car.transform.forward);
		speedoVel.y = Vector3.Dot(car.rigidbody.velocity, car.transform.right);
		float speed = speedoVel.magnitude * 3.6f;
		
		if( speedoNeedle ){
			// The angle is proportional and not clamped: with speedoMaxAngle 270 and
			// speedoMaxSpeed 240, 120 km/h gives -135 degrees on x, and higher speeds turn the
			// needle past the maximum.
			speedoAngles.x = -speedoMaxAngle * (speed / speedoMaxSpeed);
			speedoNeedle.transform.localEulerAngles = speedoStartAngles + speedoAngles;
		}
		
		// Throttle above 0.5 pushes the HUD and camera offsets toward their maximum distances;
		// otherwise they ease back, clamped between 0 and that maximum.
		if( carControl.motorInput > 0.5f ){
			hudMoveVec.z += step * hudMoveSpeed;
			hudMoveVec.z = Mathf.Clamp(hudMoveVec.z, 0f, hudMoveDist);
			camMoveVec.z += step * camMoveSpeed;
			camMoveVec.z = Mathf.Clamp(camMoveVec.z, 0f, camMoveDist);
			inputVec.z = 1f;
		}else{
			hudMoveVec.z -= step * hudMoveSpeed;
			hudMoveVec.z = Mathf.Clamp(hudMoveVec.z, 0f, hudMoveDist);
			camMoveVec.z -= step * camMoveSpeed;
			camMoveVec.z = Mathf.Clamp(camMoveVec.z, 0f, camMoveDist);
			inputVec.z = 0f;
		}
		inputVec.x = carControl.steerInput;
		
		// Shake reaches full strength at half of speedoMaxSpeed. With speedoMaxSpeed 200 and
		// shakeTime 1, 50 km/h gives speedFactor 0.5 and a 0.5 s period; at 100 km/h or more the
		// period would be 0, so it is held at 0.1 to keep t from dividing by zero.
		float speedFactor = Mathf.Clamp(speed / speedoMaxSpeed * 2f, 0f, 1f);
		float shakePeriod = shakeTime * (1f - speedFactor);
		shakePeriod = Mathf.Max(shakePeriod, 0.1f);
		elapsedShakeTime += step;
		// Resetting once the period is passed keeps t between 0 and 1 along the spline.
		if( elapsedShakeTime > shakePeriod ){
			elapsedShakeTime = 0f;
		}
		float t = elapsedShakeTime / shakePeriod;
		shakeSpline.GetInterpolatedPoint(t, out shakeVec);
		
		// Scaled per axis by shakeAmount and speed, so a stopped car gets no HUD shake.
		Vector3 hudShake = shakeAmount * speedFactor;
		Vector3 hudOffset = shakeVec;
		hudOffset.x *= hudShake.x;
		hudOffset.y *= hudShake.y;
		hudOffset.z *= hudShake.z;
		
		for( int i = 0; i < shakingObjects.Length; i++ ){
			// The sign of each object's current local x decides which way steering shifts it along
			// z: objects on the negative side move by hudSteerDist times steer, the others by the
			// opposite amount.
			if( shakingObjects[i].transform.localPosition.x < 0f ){
				shakingObjects[i].transform.localPosition = originalShakingPositions[i] + hudMoveVec + hudOffset + Vector3.forward * hudSteerDist * inputVec.x;
			}else{
				shakingObjects[i].transform.localPosition = originalShakingPositions[i] + hudMoveVec + hudOffset - Vector3.forward * hudSteerDist * inputVec.x;
			}
		}
		
		Vector3 camShake = cameraShakeAmount * speedFactor;
		// When a CamFixTo exists but is disabled, the camera gets no shake.
		if( insideCamera && !insideCamera.enabled ){
			camShake = Vector3.zero;
		}
		Vector3 camOffset = shakeVec;
		camOffset.x *= camShake.x;
		camOffset.y *= camShake.y;
		camOffset.z *= camShake.z;
		
		if( cameraObject != null ){
			// Subtracting camMoveVec moves the camera backward as throttle builds the offset.
			cameraObject.transform.localPosition = orginalCameraPosition - camMoveVec + camOffset;
		}
		
		if( racingSystem != null ){
			if( speedLabel != null ){
				speedLabel.TextKey = ((int)(racingSystem.carSpeed * speedAdjust)).ToString();
			}
			// Lap is clamped to at least 0 and shown one-based; the bracketed codes colour the
			// current value with themeColor and the total white.
			int lap = Mathf.Max(0, racingSystem.checkPointChecker.lap);
			if( lapCounter ){
				lapCounter.TextKey = "[" + themeColor + "]" + (lap + 1) + "[FFFFFF]/" + racingSystem.LapNumber;
			}
			if( order ){
				// Position is shown one-based, out of the AI car count plus one.
				order.TextKey = "[" + themeColor + "]" + (racingSystem.order + 1) + "[FFFFFF]/" + (racingSystem.aiCars.Count + 1);
			}
			if( time != null ){
				// Example: raceTime 3725.4 truncates to 3725, shown as 1 : 2 : 5; fields are not
				// zero-padded.
				int totalSeconds = (int)racingSystem.raceTime;
				int seconds = totalSeconds % 60;
				int minutes = totalSeconds / 60 % 60;
				int hours = totalSeconds / 60 / 60 % 60;
				time.TextKey = hours.ToString() + " : " + minutes.ToString() + " : " + seconds.ToString();
			}
		}
		
		// Counts scaled time since OnGameObjectCollision last reset it.
		lastCarCollisionTime += step;
	}
	
	void OnGameObjectCollision(GameObject obj){
		lastCarCollisionTime = 0f;
	}
	
	void RaceIsFinished(){
		// Requires a child named UI Root (3D); hiding it removes the live HUD before the results
		// are saved.
		GameObject uiRoot = transform.FindChild("UI Root (3D)").gameObject;
		uiRoot.SetActiveRecursively(false);
		
		PlayerPrefsWrapper.SetString("RacePosition", racingSystem.finalOrder.ToString());
		
		// Same hour, minute and second breakdown as in Update, but joined with no spaces around
		// the colons.
		int totalSeconds = (int)racingSystem.finalTime;
		int seconds = totalSeconds % 60;
		int minutes = totalSeconds / 60 % 60;
		int hours = totalSeconds / 60 / 60 % 60;
		string raceTime = hours.ToString() + ":" + minutes.ToString() + ":" + seconds.ToString();
		PlayerPrefsWrapper.SetString("RaceTime", raceTime);
		
		// The saved fine count is the sum of the wrong-way, out-of-track and speed counts.
		int fines = racingSystem.finalWrongWayCount + racingSystem.finalOutOfTrackCount + racingSystem.finalSpeedFinesCount;
		PlayerPrefsWrapper.SetString("RaceFines", fines.ToString());
		
		Invoke("callRaceResult", 2f);
	}
	
	void callRaceResult(){
		// OnPress is sent only when no object named RaceResult exists; DontRequireReceiver avoids
		// an error if nothing handles it. Disabling afterwards stops HUD updates in both cases.
		if( GameObject.Find("RaceResult") == null ){
			if( Manager.Instance != null && !Manager.Instance.Release ){
				Debug.Log("Do Load race result");
			}
			gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			if( Manager.Instance != null && !Manager.Instance.Release ){
				Debug.Log("finish calling loading");
			}
		}
		enabled = false;
	}
}
