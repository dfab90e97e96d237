/*
 * Turns the chosen control scheme into steer, throttle, reverse and handbrake values and writes
 * them each frame to the selected car's CarControl. The schemes are keyboard axes, device tilt, an
 * on-screen stick or wheel, touch buttons, or motionsStick forces. callStart binds the car from
 * CarMain and caches the layout positions of the on-screen controls. UpdateControlSettings then
 * reads the saved preferences, and SetControlType/switchControl hide every control, show the
 * chosen scheme's widgets and mirror the layout if it is flipped. While enableControls is set,
 * Update polls the active scheme, then updateCarControl maps the shared
 * steerValue/forwardValue/reverseValue/handbrakeValue into gear, motor, brake and steer inputs.
 * Touch widgets call the public do* methods, whose *Held flags stop keyboard polling from
 * overwriting the values they set.
 */
using UnityEngine;
using System;

public class RelayGUIInput : MonoBehaviour {
	
	
	/// <summary>
	/// Member names match the strings stored under the "ControlType" preference, which
	/// SetControlType maps back to these values.
	/// </summary>
	public enum ControlType{
		Keyboard,
		Joystick,
		Accelerometer,
		Joypad,
		Steering,
		MotionsStick	
	}
	
	/// <summary>
	/// Update dispatches on this each frame; it is assigned through switchControl.
	/// </summary>
	public ControlType currentControl;
	
	/// <summary>
	/// While false, Update returns at once, so no input is polled and updateCarControl does not
	/// run.
	/// </summary>
	public bool enableControls = false;
	
	/// <summary>
	/// Last low-pass-filtered input of the active scheme; the joystick reads y as throttle/reverse
	/// and x as steering, and the accelerometer uses only x for steering.
	/// </summary>
	public Vector3 filteredVector;
	
	/// <summary>
	/// Threshold on the filtered stick y: above it the car drives forward, below it reverses, and
	/// exactly equal releases steering and both pedals.
	/// </summary>
	public float accToRevFactor;
	/// <summary>
	/// Scales stick x into steering while driving forward; revToTurnFactor does the same while
	/// reversing.
	/// </summary>
	public float accToTurnFactor;
	public float revToTurnFactor;
	
	public GameObject accelerateButton;
	public GameObject reverseButton;
	public GameObject leftButton;
	public GameObject rightButton;
	
	public GameObject handbrakeButton;
	public GameObject boostButton;
	
	public UISlider accelerateSlider;
	
	public UIJoystick nguiStick;
	
	public UISteering nguiSteering;
	public UISlider steeringSlider;
	
	
	/// <summary>
	/// The assigned car is stored, but callStart then reassigns both fields from
	/// CarMain.getSelectedCar(), so the car that ends up controlled is CarMain's selected one.
	/// </summary>
	public GameObject CarObject{
		set{
			currentCarObject = value;
			currentCarControl = currentCarObject.GetComponent<CarControl>(); 
			
			callStart();
		}
	}
	
	/// <summary>
	/// Cached positions must be captured before UpdateControlSettings, because that applies
	/// flipControls, which reads them. Calling this again after a flip first puts the controls back
	/// unflipped, so the originals are cached.
	/// </summary>
	public void callStart(){
		
		carMain = (CarMain)GetComponent("CarMain");
		currentCarControl = carMain.getSelectedCar();
		currentCarObject=currentCarControl.gameObject;
		// mStick is what enableMotionsStick iterates; it stays null until callStart runs, and a
		// foreach over null throws NullReferenceException, so callStart has to precede any
		// switchControl or EnableAllButtons call.
		mStick = gameObject.GetComponents<motionsStick>();
		
		if(controlFlip)
			flipControls(false);
		CACHEaccelerateButton = accelerateButton.transform.localPosition;
		CACHEreverseButton = reverseButton.transform.localPosition;
		CACHEleftButton = leftButton.transform.localPosition;
		CACHErightButton = rightButton.transform.localPosition;
		
		CACHEhandbrakeButton = handbrakeButton.transform.localPosition;
		// Scale is cached because a flip mirrors the handbrake graphic by negating its x scale,
		// and unflipping restores this value.
		CACHEhandbrakeButtonScale = handbrakeButton.transform.localScale;
		
		CACHEboostButton = boostButton.transform.localPosition;
		
		CACHEaccelerateSlider = accelerateSlider.transform.localPosition;
		
		CACHEnguiStick = nguiStick.transform.localPosition;
		
		CACHEnguiSteering = nguiSteering.transform.localPosition;
		CACHEsteeringSlider = steeringSlider.transform.localPosition;
		
		// Reads the preferences and activates the saved scheme, which ends by applying the flip
		// from the values just cached.
		UpdateControlSettings();
	}
	
	private Vector3 CACHEaccelerateButton;
	private Vector3 CACHEreverseButton;
	private Vector3 CACHEleftButton;
	private Vector3 CACHErightButton;
	private Vector3 CACHEhandbrakeButton;
	private Vector3 CACHEhandbrakeButtonScale;
	
	private Vector3 CACHEboostButton;

	private Vector3 CACHEaccelerateSlider;
	
	private Vector3 CACHEnguiStick;
	
	private Vector3 CACHEnguiSteering;
	private Vector3 CACHEsteeringSlider;
	
	
	
	private float cacheAccelerometerSensitivity;
	
	private float cacheSteeringSensitivity;
	
	/// <summary>
	/// Loaded from preferences (default 1); tilt steering uses twice this, so with 1 a filtered x
	/// of 0.3 steers 0.6, and 0.6 gives 1.2, clamped to 1.
	/// </summary>
	private float accelerometerSensitivity;
	
	private float steeringSensitivity;
	
	private bool controlFlip = false;
	/// <summary>
	/// autoAccelerate is the saved preference, and m_autoAccelerate is the effective per-frame
	/// value. The second is cleared while reverse or the handbrake is active and restored to the
	/// first when they are released.
	/// </summary>
	private bool autoAccelerate = false;
	
	private bool m_autoAccelerate = false ;
	
	
	// Values for throttle etc.
	private float steerValue = 0 ;
	private float forwardValue = 0 ;
	private float reverseValue = 0 ;
	private float handbrakeValue = 0 ;
	
	private bool flagOutValue = false ;
	
	
	
	/// <summary>
	/// Set by the touch, stick and slider handlers (do* methods); while a flag is set, the polling
	/// code skips writing the matching value.
	/// </summary>
	private bool leftHeld = false ;
	private bool rightHeld = false ;
	private bool forwardHeld = false ;
	private bool reverseHeld = false ;
	private bool handbrakeHeld = false ;
	private bool boostHeld = false ;
	
	/// <summary>
	/// Final multiplier on steering in updateCarControl; Start resets it to 1.
	/// </summary>
	public float keyBoardSteeringSensitivity = 1 ;
	
	
	private CarMain carMain;
	
	private CarControl currentCarControl;
	
	private GameObject currentCarObject;
	
	public GameObject mainCamera;
	
	public bool disableHandbrake = false;
	public bool disableReverse = false;
	
	/// <summary>
	/// Speed at or above which steering is scaled down to its 0.1 floor in updateCarControl.
	/// </summary>
	public float steeringBasedOnVelocity_maxSpeed = 75f;
	
	public enum BaseOrientation {
		Portrait, 
		LandscapeLeft , 
		LandscapeRight
	};

	/// <summary>
	/// Used in updateCarControl both as a forward-speed threshold and as the minimum pedal input
	/// that selects a gear.
	/// </summary>
	static float GEARSPEEDMIN = 0.2f ;
	
	
	public void UpdateControlSettings()
	{
		if (Manager.Instance != null && !Manager.Instance.Release) Debug.Log ("update controls....");
		
		// Only the exact string "true" enables flipping; a missing or any other value leaves it
		// off.
		string controlFlipSetting = PlayerPrefsWrapper.GetString("ControlFlip", "false");
		if (controlFlipSetting == "true")
		{
			controlFlip = true;
		}
		else
		{
			controlFlip = false;
		}
		
		string autoAccelerateSetting = PlayerPrefsWrapper.GetString("AutoAccelerate", "false");
		if (autoAccelerateSetting == "true")
		{
			autoAccelerate = true;
		}
		else
		{
			autoAccelerate = false;
		}
		m_autoAccelerate = autoAccelerate;
		
		accelerometerSensitivity = PlayerPrefsWrapper.GetFloat("AccelerometerSensitivity", 1f);
		steeringSensitivity = PlayerPrefsWrapper.GetFloat("SteeringSensitivity", 0.5f);
		// Pushed into the on-screen wheel so it uses the saved sensitivity.
		nguiSteering.steeringSensitivity = steeringSensitivity;
		
		// SetControlType also writes the string back to preferences and switches the visible
		// widgets.
		string curControlType = GetControllerType();
		SetControlType(curControlType);
		
	}
	
	public static string GetControllerType()
	{
		String value = PlayerPrefsWrapper.GetString("ControlType",string.Empty);
		// With no saved choice, mobile players default to tilt steering and other platforms to the
		// keyboard; any saved string is returned unchecked, and SetControlType treats unknown
		// strings as Keyboard.
		if( value == string.Empty)//If user never seen control selector UI
			if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
				value = "Accelerometer";
			else
				value = "Keyboard";
		
		return value;	
	}
	
	/// <summary>
	/// true mirrors each control across x by negating its cached x and swaps the anchor sides;
	/// false restores the cached positions and anchors. Both work from the cache, so flipping
	/// repeatedly does not accumulate offsets.
	/// </summary>
	public void flipControls(bool flag)
	{
		if (Manager.Instance != null && !Manager.Instance.Release) Debug.Log ("flip flag: " + flag);
		
		if (flag)
		{
			//turn left and right buttons around
			UIAnchor anchor = nguiSteering.transform.parent.parent.GetComponent<UIAnchor>();
			anchor.side = UIAnchor.Side.BottomRight;
			
			// Only x changes; y and z keep their current values.
			nguiSteering.transform.localPosition = new Vector3 (- CACHEnguiSteering.x, nguiSteering.transform.localPosition.y, nguiSteering.transform.localPosition.z);
			
			nguiStick.transform.localPosition = new Vector3 (- CACHEnguiStick.x, nguiStick.transform.localPosition.y, nguiStick.transform.localPosition.z);
			
			//Joypad
			leftButton.transform.localPosition = new Vector3 (- CACHErightButton.x, leftButton.transform.localPosition.y, leftButton.transform.localPosition.z);
			// Each button takes the other's negated x, so they keep their left/right order: left
			// at 20 and right at 100 become left at -100 and right at -20.
			rightButton.transform.localPosition = new Vector3 (- CACHEleftButton.x, rightButton.transform.localPosition.y, rightButton.transform.localPosition.z);
			
			
			// The extra -fullSize.x shift mirrors the slider's whole extent, not just its origin:
			// cached x 50 and width 200 give x -250.
			steeringSlider.transform.localPosition = new Vector3 (- CACHEsteeringSlider.x - steeringSlider.fullSize.x, steeringSlider.transform.localPosition.y, steeringSlider.transform.localPosition.z);
			
			//turn throttle and brake around
			UIAnchor reverseAnchor = accelerateButton.transform.parent.parent.GetComponent<UIAnchor>();
			reverseAnchor.side = UIAnchor.Side.BottomLeft;
			
			accelerateButton.transform.localPosition = new Vector3 (- CACHEaccelerateButton.x, accelerateButton.transform.localPosition.y, accelerateButton.transform.localPosition.z);
			reverseButton.transform.localPosition = new Vector3 (- CACHEreverseButton.x, reverseButton.transform.localPosition.y, reverseButton.transform.localPosition.z);
			
			accelerateSlider.transform.localPosition = new Vector3 (- CACHEaccelerateSlider.x, accelerateSlider.transform.localPosition.y, accelerateSlider.transform.localPosition.z);
			
			boostButton.transform.localPosition = new Vector3 (- CACHEboostButton.x, boostButton.transform.localPosition.y, boostButton.transform.localPosition.z);
			
			//turn handbrake around
			handbrakeButton.transform.localPosition = new Vector3 (- CACHEhandbrakeButton.x, handbrakeButton.transform.localPosition.y, handbrakeButton.transform.localPosition.z);
			
			// A negative x scale mirrors the handbrake graphic as well as its position.
			handbrakeButton.transform.localScale = new Vector3 (- CACHEhandbrakeButtonScale.x, handbrakeButton.transform.localScale.y, handbrakeButton.transform.localScale.z);
		}
		else
		{
			UIAnchor steerAnchor = nguiSteering.transform.parent.parent.GetComponent<UIAnchor>();
			steerAnchor.side = UIAnchor.Side.BottomLeft;
			
			nguiSteering.transform.localPosition = CACHEnguiSteering;
			
			nguiStick.transform.localPosition = CACHEnguiStick;
			
			//Joypad
			leftButton.transform.localPosition = CACHEleftButton;
			rightButton.transform.localPosition = CACHErightButton;
			
			steeringSlider.transform.localPosition = CACHEsteeringSlider;
			
			//turn throttle and brake around
			UIAnchor reverseAnchor = accelerateButton.transform.parent.parent.GetComponent<UIAnchor>();
			reverseAnchor.side = UIAnchor.Side.BottomRight;
			
			accelerateButton.transform.localPosition = CACHEaccelerateButton;
			reverseButton.transform.localPosition = CACHEreverseButton;
			
			accelerateSlider.transform.localPosition = CACHEaccelerateSlider;
			
			boostButton.transform.localPosition = CACHEboostButton;

			handbrakeButton.transform.localPosition = CACHEhandbrakeButton;
            handbrakeButton.transform.localScale = CACHEhandbrakeButtonScale;
		}
	}
	
	// Use this for initialization
	void Start () {
	
		
		if (mainCamera == null)
		{
			// Falls back to a scene object named "MainCamera" when none was assigned in the
			// inspector.
			mainCamera = GameObject.Find("MainCamera");
		}
		
		if (mainCamera == null)
		{
			if (Manager.Instance != null && !Manager.Instance.Release) Debug.Log ("MainCamera not found.");
		}
			
				
		keyBoardSteeringSensitivity = 1 ;

		
		
	}
	
	private float lastZAngle = 0f;
	
	
	private void rotateCamera()
	{
		Vector3 eulerAngle = new Vector3 (0f, 0f, filteredVector.y);
		mainCamera.transform.localEulerAngles = (Quaternion.Euler(eulerAngle).eulerAngles * 45f);
	}
	
	private void resetCamera()
	{
		mainCamera.transform.localEulerAngles = new Vector3 (0f, 0f, 0f);
	}
	
	public void SetControlType (string ctString)
	{
		
		// The string is saved before it is mapped, so an unknown value is stored as given while
		// Keyboard becomes active.
		PlayerPrefsWrapper.SetString("ControlType", ctString);
		PlayerPrefsWrapper.Save();

		if (ctString == "Keyboard")
		{
			currentControl = ControlType.Keyboard ;
		}
		else if (ctString == "Accelerometer")
		{
			currentControl = ControlType.Accelerometer ;
		}
		else if (ctString == "Joypad")
		{
			currentControl = ControlType.Joypad ;
		}
		else if (ctString == "Joystick")
		{
			currentControl = ControlType.Joystick ;
		}
		else if (ctString == "MotionsStick")
		{
			currentControl = ControlType.MotionsStick ;
		}
		else if (ctString == "Steering")
		{
			currentControl = ControlType.Steering ;
		}
		else
		{
			currentControl = ControlType.Keyboard ;
		}
		
		switchControl(currentControl);
		
	}
	
	void Update () {
		
		if (enableControls == false)
		{
			return;	
		}
		
		switch (currentControl)
		{
			
			case ControlType.Keyboard:
				getKeyboardInput();
				break;
			case ControlType.Joystick:
				getJoystickInput();
				break;
			case ControlType.Joypad:
				getJoypadInput();
				break;
			case ControlType.Accelerometer:
				getAccelerometerInput();
				break;
			case ControlType.MotionsStick:
				getMotionsStickInput();
				break;
			case ControlType.Steering:
				getSteeringInput();
				break;
			default:
				if (Manager.Instance != null && !Manager.Instance.Release) Debug.Log ("RelayInput::Update() -> Unidentified control type.");
				break;
		}
		
		// Runs after the scheme poll, so auto-accelerate overrides throttle each frame:
		// forwardValue becomes 1 or 0 depending on whether reverse or the handbrake currently
		// suspends it.
		if (autoAccelerate)
		{
			doAccelerate(m_autoAccelerate);
		}
				
		// Last step, so the car receives this frame's values from whichever source set them.
		updateCarControl();
	}
	
	public void switchToKeyboard()
	{
		switchControl(ControlType.Keyboard);
	}
	
	public void switchToJoystick()
	{
		switchControl(ControlType.Joystick);
	}
	
	public void switchToJoypad()
	{
		switchControl(ControlType.Joypad);
	}
	
	public void switchToAccelerometer()
	{
		switchControl(ControlType.Accelerometer);
	}
	
	public void switchToSteering()
	{
		switchControl(ControlType.Steering);
	}
	
	public void switchToMotionsStick()
	{
		switchControl(ControlType.MotionsStick);
	}
	
	private void switchControl(ControlType ct)
	{
		resetCamera();
		
		currentControl = ct ;
		
		// Everything is hidden and the input values are reset first. Several schemes share the
		// handbrake and pedal buttons, so the one scheme enabled afterwards leaves only its own
		// widgets visible.
		EnableAllButtons(false);
		
		enableKeyboard(false);
		enableJoypad(false);
		enableJoystick(false);
		enableAccelerometer(false);
		enableMotionsStick(false);
		enableSteering(false);
		
		// No per-scheme step shows the boost button or either slider; only EnableAllButtons(true)
		// does.
		switch (currentControl)
		{
			case ControlType.Keyboard:
				enableKeyboard(true);
				break;
			case ControlType.Joystick:
				enableJoystick(true);
				break;
			case ControlType.Accelerometer:
				enableAccelerometer(true);
				break;
			case ControlType.Joypad:
				enableJoypad(true);
				break;
			case ControlType.MotionsStick:
				enableMotionsStick(true);
				break;
			case ControlType.Steering:
				enableSteering(true);
				break;
			default:
				if (Manager.Instance != null && !Manager.Instance.Release) Debug.Log ("RelayInput::switchControl() -> Unidentified control type.");
				break;
		}
		
		// Applied after the widgets are shown, so the newly visible controls take the flipped or
		// cached positions.
		flipControls(controlFlip);
		
	}
	
	private void enableKeyboard(bool flag)
	{
	}
    
	private void enableJoystick(bool flag)
	{
		// disableHandbrake keeps the handbrake hidden whatever the flag is.
		if (disableHandbrake)
		{
			handbrakeButton.gameObject.SetActiveRecursively(false);
		}
		else
		{
			handbrakeButton.gameObject.SetActiveRecursively(flag);
		}
		
		
		if (nguiStick == null)
		{
			return;
		}
		
		nguiStick.gameObject.SetActiveRecursively(flag);
		
	}
	
	private void enableJoypad(bool flag)
	{
		// With auto-accelerate the accelerate button stays as it is, because throttle is supplied
		// automatically; "icon" children follow the flag while "icon_d" children are always turned
		// off.
		if (!autoAccelerate)
		{
			accelerateButton.gameObject.SetActiveRecursively(flag);
			utiles.enableChildrenByName(accelerateButton.transform, flag, "icon");
			utiles.enableChildrenByName(accelerateButton.transform, false, "icon_d");
		}
		
		reverseButton.gameObject.SetActiveRecursively(flag);
		utiles.enableChildrenByName(reverseButton.transform, flag, "icon");
		utiles.enableChildrenByName(reverseButton.transform, false, "icon_d");
		
		leftButton.gameObject.SetActiveRecursively(flag);
		rightButton.gameObject.SetActiveRecursively(flag);
		
		if (disableHandbrake)
		{
			handbrakeButton.gameObject.SetActiveRecursively(false);
		}
		else
		{
			handbrakeButton.gameObject.SetActiveRecursively(flag);
		}
	}
	
	
	private void enableSteering(bool flag)
	{
		if (!autoAccelerate)
		{
			accelerateButton.gameObject.SetActiveRecursively(flag);
			utiles.enableChildrenByName(accelerateButton.transform, flag, "icon");
			utiles.enableChildrenByName(accelerateButton.transform, false, "icon_d");
		}
		
		reverseButton.gameObject.SetActiveRecursively(flag);
		utiles.enableChildrenByName(reverseButton.transform, flag, "icon");
		utiles.enableChildrenByName(reverseButton.transform, false, "icon_d");
		
		if (disableHandbrake)
		{
			handbrakeButton.gameObject.SetActiveRecursively(false);
		}
		else
		{
			handbrakeButton.gameObject.SetActiveRecursively(flag);
		}
		
		if (nguiSteering == null)
		{
			return;
		}
		
		nguiSteering.gameObject.SetActiveRecursively(flag);
		
	}
	
	private void enableAccelerometer(bool flag)
	{
		if (!autoAccelerate)
		{
			accelerateButton.gameObject.SetActiveRecursively(flag);
			utiles.enableChildrenByName(accelerateButton.transform, flag, "icon");
			utiles.enableChildrenByName(accelerateButton.transform, false, "icon_d");
		}
		
		reverseButton.gameObject.SetActiveRecursively(flag);
		utiles.enableChildrenByName(reverseButton.transform, flag, "icon");
		utiles.enableChildrenByName(reverseButton.transform, false, "icon_d");
		
		if (disableHandbrake)
		{
			handbrakeButton.gameObject.SetActiveRecursively(false);
		}
		else
		{
			handbrakeButton.gameObject.SetActiveRecursively(flag);
		}
		
	}
	
	private motionsStick[] mStick ;
	
	private void enableMotionsStick(bool flag)
	{
		// Toggles the components' enabled state rather than their GameObjects.
		foreach (motionsStick ms in mStick)
		{
			ms.enabled = flag ;
		}
		
	}
	
	public void EnableAllButtons(bool flag)
	{
		accelerateButton.gameObject.SetActiveRecursively(flag);
		utiles.enableChildrenByName(accelerateButton.transform, flag, "icon");
		utiles.enableChildrenByName(accelerateButton.transform, false, "icon_d");
		
		
		reverseButton.gameObject.SetActiveRecursively(flag);
		utiles.enableChildrenByName(reverseButton.transform, flag, "icon");
		utiles.enableChildrenByName(reverseButton.transform, false, "icon_d");
		
		
		leftButton.gameObject.SetActiveRecursively(flag);
		rightButton.gameObject.SetActiveRecursively(flag);
		
		if (disableHandbrake)
		{
			handbrakeButton.gameObject.SetActiveRecursively(false);
		}
		else
		{
			handbrakeButton.gameObject.SetActiveRecursively(flag);
		}
		
		boostButton.gameObject.SetActiveRecursively(flag);
		
		accelerateSlider.gameObject.SetActiveRecursively(flag);
		steeringSlider.gameObject.SetActiveRecursively(flag);
		
		nguiStick.gameObject.SetActiveRecursively(flag);
		nguiSteering.gameObject.SetActiveRecursively(flag);
		
		
		enableMotionsStick(flag);
		
		
		// Hiding also clears every value and held flag, so no throttle or steer stays latched
		// after its control disappears.
		if (!flag)
		{
			ResetInputVariables();
		}
		
		
	}
    
	void ResetInputVariables()
	{
		// Values for throttle etc.
		steerValue = 0 ;
		forwardValue = 0 ;
		reverseValue = 0 ;
		handbrakeValue = 0 ;
		
		leftHeld = false ;
		rightHeld = false ;
		forwardHeld = false ;
		reverseHeld = false ;
		handbrakeHeld = false ;
		boostHeld = false ;
		
		
	}
	
	void getKeyboardInput()
	{
		if (!leftHeld && !rightHeld)
		{
			// The Horizontal axis steers only when no touch control has claimed steering.
			steerValue = Mathf.Clamp(Input.GetAxis("Horizontal"), -1f, 1f);
		}
		
		// Keyboard input only writes a value when no button, slider or stick has claimed it
		// through the *Held flags. This stops the keyboard from overwriting touch input each
		// frame.
		if (!forwardHeld && !boostHeld && !m_autoAccelerate)
		{
			forwardValue = Mathf.Clamp(Input.GetAxis("Vertical") , 0, 1);	
		}
		
		if (!reverseHeld)
		{
			// Negative vertical input becomes a positive reverse amount: Vertical -0.7 gives
			// reverse 0.7, and any positive value gives 0.
			reverseValue = (-1 * Mathf.Clamp(Input.GetAxis("Vertical") , -1, 0));	
		}
		
		if (!handbrakeHeld)
		{
			// The Jump axis drives the handbrake, clamped to 0..1.
			handbrakeValue = Mathf.Clamp(Input.GetAxis("Jump") , 0 , 1);	
		}
		
		// Auto-accelerate is suspended while braking or reversing, so it cannot fight those
		// inputs.
		if (handbrakeValue > 0 || reverseValue > 0)
		{
			m_autoAccelerate = false;
		}
		else
		{
			m_autoAccelerate = autoAccelerate;
		}

		// The O key toggles the car's flagOut on release.
		if(Input.GetKeyUp(KeyCode.O) && currentCarControl != null)
		{
			currentCarControl.flagOut = !currentCarControl.flagOut;
		}

		
		// y is signed and forward takes priority: forward 0 with reverse 0.7 gives y -0.7, and
		// then it is smoothed with factor 0.5.
		Vector3 curVector = new Vector3(steerValue, forwardValue, 0f);
		if (forwardValue > 0f)
		{
			curVector.y = forwardValue;
		}
		else if (reverseValue > 0f)
		{
			curVector.y = -reverseValue;
		}
		else
		{
			curVector.y = 0f;
		}
		
		filteredVector = lowPassFilter ( curVector, 0.5f);
	}
	
	void getAccelerometerInput()
	{
		
		Vector3 accelerationSnapshot = Input.acceleration;
		Vector3 curAcceleration = new Vector3(accelerationSnapshot.x, Input.acceleration.y, Input.acceleration.z);
		// Tilt is smoothed with factor 0.5; only x is used here, and throttle comes from the touch
		// buttons.
		filteredVector = lowPassFilter (curAcceleration, 0.5f);

		if (!leftHeld && !rightHeld )
		{
			steerValue = Mathf.Clamp(filteredVector.x * (accelerometerSensitivity * 2), -1f , 1f);
		}
		
	}
	
	void DoGetDeviceRoll() {
		
		Vector3 acceleration = Input.acceleration;
		
		float uX = acceleration.x, 
		      uY = acceleration.y ,
			roll = 0.0f, 
			maxAngle = 45 ,
			smooth = 1;

		
		
		DeviceOrientation orientation = DeviceOrientation.LandscapeLeft;
		// The orientation is fixed to LandscapeLeft, so only that branch runs.
		switch (orientation) {
			
			case DeviceOrientation.Portrait:
				roll = -(Mathf.Atan2( -uX, uY ));
				break;	
			case DeviceOrientation.LandscapeLeft:
				roll = (Mathf.Atan2( -uX, uY ));
				break;
			case DeviceOrientation.LandscapeRight:
				roll = -(Mathf.Atan2( uY, -uX ));
				break;
		}
		
		// Converts the Atan2 result from radians to degrees and limits it to ±45.
		roll = Mathf.Clamp( (57.29578f) * (roll), -maxAngle, maxAngle);
		
		// Lerping by deltaTime eases the camera roll: at 60 fps each frame moves about 1/60 of the
		// way to the target angle.
		roll = Mathf.LerpAngle (lastZAngle, roll, Time.deltaTime);
		lastZAngle = roll;
		
		Vector3 vRot = new Vector3( 0, 0, roll );
		mainCamera.transform.localRotation = Quaternion.Euler( vRot );

		
		
	}
	
	void getJoystickInput ()
	{
		if (nguiStick == null)
		{
			return ;
		}
		
		// Factor 0.1 smooths heavily: a raw y jump from 0 to 1 yields 0.1, 0.19, 0.271 on
		// successive frames.
		filteredVector = lowPassFilter (nguiStick.position, 0.1f);
		
		if (filteredVector.y > accToRevFactor)
		{
			doReverse(false);
			// Analog throttle equals the filtered y. Any nonzero x then calls doAccelerate(true),
			// so turning while pushing forward gives full throttle 1 and moves the slider to 1.
			doAccelerate(filteredVector.y);
			
			if (filteredVector.x > 0)
			{
				doTurn(filteredVector.x * accToTurnFactor);
				doAccelerate(true);
			}
			else if (filteredVector.x < 0)
			{
				doTurn(filteredVector.x * accToTurnFactor);
				doAccelerate(true);
			}
			else
			{
				doTurn(filteredVector.x * accToTurnFactor);
			}
		}
		else if (filteredVector.y < accToRevFactor)
		{
			doAccelerate(false);
			// Reverse strength is the magnitude of y, with steering scaled by revToTurnFactor.
			doReverse(Mathf.Abs(filteredVector.y));
			
			if (filteredVector.x > 0)
			{
				doTurn(filteredVector.x * revToTurnFactor);
			}
			else if (filteredVector.x < 0)
			{
				doTurn(filteredVector.x * revToTurnFactor);
			}
			else
			{
				doTurn(filteredVector.x * revToTurnFactor);
			}
		}
		else
		{
			// Reached only when y equals accToRevFactor exactly.
			doTurn(0);
			doAccelerate(false);
			doReverse(false);	
		}
		
	}
	
	void getJoypadInput()
	{
	}
	
	void getSteeringInput()
	{
		if (nguiSteering == null)
		{
			return ;
		}

		filteredVector = lowPassFilter (nguiSteering.position, 0.1f);
		
		if (!leftHeld && !rightHeld )
		{
			steerValue = Mathf.Clamp(filteredVector.x, -1f, 1f);
		}
	}
	
	void getMotionsStickInput()
	{
		Vector2 fVal = new Vector2 ();
		
		// Steering priority is Right, then Left. Up and Down are only logged and leave steering as
		// it was, and when no force is active both turns are released.
		if (motionsStick.getForceActive("Right" , ref fVal)  )
		{
			if (Manager.Instance != null && !Manager.Instance.Release) Debug.Log("Motions Stick Right force: " + fVal);
			doTurnLeft (false);
			doTurnRight (true);
		}
		else if (motionsStick.getForceActive("Left" , ref fVal)  )
		{
			if (Manager.Instance != null && !Manager.Instance.Release) Debug.Log("Motions Stick Left force: " + fVal);
			doTurnRight (false);
			doTurnLeft (true);
		}
		else if (motionsStick.getForceActive("Up" , ref fVal)  )
		{
			if (Manager.Instance != null && !Manager.Instance.Release) Debug.Log("Motions Stick Up force: " + fVal);
		}
		else if (motionsStick.getForceActive("Down" , ref fVal)  )
		{
			if (Manager.Instance != null && !Manager.Instance.Release) Debug.Log("Motions Stick Down force: " + fVal);
		}
		else
		{
			doTurnLeft (false);
			doTurnRight (false);
		}
		
		// Pedal actions exclude one another, with priority accelerate, reverse, boost, handbrake.
		// doBoost(false) calls doAccelerate(false), so doAccelerate(true) has to come last in this
		// branch.
		if (motionsStick.getForceActive("Accelerate" , ref fVal))
		{
			doReverse (false);
			doBoost (false);
			doHandbrake (false);
			doAccelerate (true);
		}
		else if (motionsStick.getForceActive("Reverse" , ref fVal))
		{
			doAccelerate (false);
			doBoost (false);
			doHandbrake (false);
			doReverse (true);
		}
		else if (motionsStick.getForceActive("Boost" , ref fVal))
		{
			doAccelerate (false);
			doReverse (false);
			doHandbrake (false);
			doBoost (true);
		}
		else if (motionsStick.getForceActive("Handbrake" , ref fVal))
		{
			doAccelerate (false);
			doReverse (false);
			doBoost (false);
			doHandbrake (true);
		}
		else
		{
			doAccelerate (false);
			doReverse (false);
			doBoost (false);
			doHandbrake (false);
		}
	}
	
	/// <summary>
	/// Shared by every scheme, so after a switch the first frames blend toward the previous
	/// scheme's last filtered value.
	/// </summary>
	private Vector3 lastFilteredVector;
	
	/// <summary>
	/// Exponential moving average per axis: out = v·f + last·(1−f). With f 0.5, last x 0.2 and
	/// input 1, x becomes 0.6.
	/// </summary>
	Vector3 lowPassFilter(Vector3 v3, float filteringFactor)
	{
		Vector3 returnVector = new Vector3 (v3.x,v3.y,v3.z) ;
		
		returnVector.x = ( (v3.x) * filteringFactor) + (lastFilteredVector.x * (1.0f - filteringFactor)) ;
        returnVector.y = ( (v3.y) * filteringFactor) + (lastFilteredVector.y * (1.0f - filteringFactor)) ;
        returnVector.z = ( (v3.z) * filteringFactor) + (lastFilteredVector.z * (1.0f - filteringFactor)) ;
		
		lastFilteredVector = returnVector ;
		return returnVector ;
	}
	
	void updateCarControl()
	{
		if (currentCarControl == null)
		{
			return ;
		}
		
		float steer, forward, foreRate, backRate;
		// Velocity projected onto the car's forward axis, positive when moving forward.
		float aForwardVel = Vector3.Dot(currentCarControl.rigidbody.velocity, currentCarControl.transform.forward);
		float aRightVel = Vector3.Dot(currentCarControl.rigidbody.velocity, currentCarControl.transform.right);

		float angularVel = currentCarControl.rigidbody.angularVelocity.magnitude;
		
		forward = aForwardVel * aForwardVel;
		aRightVel=  aRightVel * aRightVel;
		foreRate = 0;
		backRate = 0;

		// Moving forward faster than 0.2: forward gear, throttle drives the motor and reverse
		// input brakes. At speed 10 with forward 1 and reverse 0.5, motor is 1 and brake 0.5.
		if(aForwardVel > GEARSPEEDMIN)
		{ 
			currentCarControl.gearInput = 1;
			// brake while in forward direction
			foreRate = forwardValue;
			backRate = reverseValue;
		}
		else if(aForwardVel <= GEARSPEEDMIN && reverseValue > GEARSPEEDMIN && !disableReverse)
		{ 
			// Nearly stopped or rolling back with reverse above 0.2: reverse gear, and the reverse
			// amount drives the motor.
			currentCarControl.gearInput = -1;
			// gas while in reverse direction
			foreRate = reverseValue;
			backRate = 0;
		}
		else if(forwardValue > GEARSPEEDMIN && reverseValue <= 0)
		{ 
			// Forward input with no reverse input pressed selects forward gear and full motor from
			// forwardValue.
			currentCarControl.gearInput = 1;
			// accelerating
			foreRate = forwardValue;
			backRate = 0;
		}
		else if(forwardValue > GEARSPEEDMIN)
		{
			// Forward and reverse both pressed while slow: only the gear is set, leaving motor and
			// brake at 0.
			currentCarControl.gearInput = 1;
		}
		else if(reverseValue > GEARSPEEDMIN && !disableReverse)
		{ 
			// accelerating in reverse gear
			currentCarControl.gearInput = -1;
		}
		else
		{ 
			currentCarControl.gearInput = 0;
		}
		
		//Steering works better when cars are stopped
		
		float steerFactor = 
		Mathf.Max(
			1.00f - (
				Mathf.Min(currentCarControl.rigidbody.velocity.magnitude, 
						steeringBasedOnVelocity_maxSpeed)
				/ steeringBasedOnVelocity_maxSpeed),
			0.1f);
		
		
		
		// steerFactor falls linearly with speed and has a floor of 0.1. With maxSpeed 75, a
		// stopped car gets 1, one at 30 gets 0.6, and one at 75 or faster gets 0.1.
		currentCarControl.steerInput = steerValue * steerFactor * keyBoardSteeringSensitivity ;
		
		if (Time.timeScale > 0.1f)
		{
			// At timeScale 0.5 the steer input doubles; at 0.1 or below it is left undivided,
			// which also avoids dividing by zero.
			currentCarControl.steerInput /= Time.timeScale;
		}
		
		currentCarControl.motorInput = foreRate;
		currentCarControl.brakeInput = backRate;
		if (disableHandbrake)
		{
			currentCarControl.handbrakeInput = 0;
		}
		else
		{
			currentCarControl.handbrakeInput = handbrakeValue;
		}
		
		// -1 means no punctured wheel; wheel 0 pulls steering by -0.1 and any other wheel by +0.1.
		if (puncherArea.puncheredWheel != -1)
		{
			currentCarControl.steerInput += puncherArea.puncheredWheel != 0 ?  0.1f : -0.1f;
		}
	}
	
	/// <summary>
	/// Analog throttle: holds forward while above 0 and, unlike the bool overload, leaves the
	/// slider untouched.
	/// </summary>
	public void doAccelerate(float aValue)
	{
		if (aValue > 0)
		{
            forwardHeld = true;
		}
		else
		{
			forwardHeld = false;
		}
		
		forwardValue = aValue;
		
	}
	
	/// <summary>
	/// All-or-nothing throttle, 1 or 0, mirrored into the accelerate slider.
	/// </summary>
	public void doAccelerate(bool flag)
	{
		forwardHeld = flag;
		
		if (flag == true)
		{
			forwardValue = 1;
		}
		else
		{
			forwardValue = 0;
		}
		
		accelerateSlider.sliderValue = forwardValue;

	}
	
	public void doReverse(float aValue)
	{
		// Any reverse above 0 suspends auto-accelerate, and releasing it restores the preference.
		if (aValue > 0)
		{
			m_autoAccelerate = false;
		}
		else
		{
			m_autoAccelerate = autoAccelerate;
		}
		
		if (aValue > 0)
		{
			reverseHeld = true;
		}
		else
		{
			reverseHeld = false;
		}
		
		reverseValue = aValue;
		// Reversing always shows the accelerate slider at 0.
		accelerateSlider.sliderValue = 0;
	}
	
	public void doReverse(bool flag)
	{
		
		if (flag)
		{
			m_autoAccelerate = false;
		}
		else
		{
			m_autoAccelerate = autoAccelerate;
		}
		
		reverseHeld = flag;
		
		if (flag == true)
		{
			reverseValue = 1;
		}
		else
		{
			reverseValue = 0;
		}
		
		accelerateSlider.sliderValue = 0;
	}
	
	public void doTurnLeft(bool flag)
	{
		// Claims the left side and steers fully left (-1); releasing sets steering to 0.
		leftHeld = flag;
		
		if (flag == true)
		{
			steerValue = -1;
		}
		else
		{
			steerValue = 0;
		}
	}
	
	public void doTurn(float aValue)
	{
		// The sign of the value picks which side is held, and 0 releases both.
		if (aValue > 0)
		{
			leftHeld = false;
			rightHeld = true;
		}
		else if (aValue < 0)
		{
			rightHeld = false;
			leftHeld = true;
		}
		else
		{
			rightHeld = false;
			leftHeld = false;
		}
		
		steerValue = aValue;
	}
	
	public void doTurnRight(bool flag)
	{
		rightHeld = flag;
		
		if (flag == true)
		{
			steerValue = 1;
		}
		else
		{
			steerValue = 0;
		}
	}

	
	public void doSliderTurn(float aValue)
	{
		// Maps a 0..1 slider to -1..1 steering: 0.25 gives -0.5, and 0.5 gives 0 and releases both
		// sides.
		float curSteer = (aValue - 0.5f) * 2;
		
		if (curSteer < 0)
		{
			leftHeld = true;
		}
		else if (curSteer > 0)
		{
			rightHeld = true;
		}
		else
		{
			leftHeld = false;
			rightHeld = false;
		}
				
		steerValue = curSteer;
		
	}

	public void doResetSteering()
	{
		// Recenters the widget and applies the centered value, which clears steering.
		steeringSlider.sliderValue = 0.5f;
		doSliderTurn(0.5f);
	}
	
	
	public void doHandbrake(bool flag)
	{
		// Handbrake suspends auto-accelerate while held.
		if (flag)
		{
			m_autoAccelerate = false;
		}
		else
		{
			m_autoAccelerate = autoAccelerate;
		}
		
		handbrakeHeld = flag;
		
		if (flag == true)
		{
			handbrakeValue = 1;
		}
		else
		{
			handbrakeValue = 0;
		}
	}
	
	public void doBoost(bool flag)
	{
		boostHeld = flag;
		
		// Notifies the car object's applyBoost handler; DontRequireReceiver means no error when
		// none exists.
		currentCarObject.SendMessage("applyBoost", flag, SendMessageOptions.DontRequireReceiver);
		
		// Boost also sets full throttle, so releasing it drops throttle to 0.
		doAccelerate(flag);
		
		
	}
	
}
