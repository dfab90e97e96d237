/*
 * Drives a controls and audio settings panel. Start deactivates the three controller buttons, then
 * the detect coroutine activates the one matching RelayGUIInput's controller type and loads the
 * saved checkbox and slider values, while OnEnable loads the volume sliders. Handler methods save
 * each change through PlayerPrefsWrapper, and OnDisable flushes it. The auto-accelerate, flip and
 * sensitivity handlers do nothing until loadedfromPref is set, so they cannot save before loading;
 * the volume handlers have no such gate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class telvabex_controllerDetector : MonoBehaviour {
	
	public UIRadioButton steeringButton;
	public UIRadioButton joystickButton;
	public UIRadioButton acceleratingButton;
	
	public UICheckboxDynamic autoAccelerate;
	public UICheckboxDynamic flipControl;
	
	public UISlider steeringSensitivity;
	public UISlider tiltSensitivity;
	
	public UISlider musicVolume;
	public UISlider sfxVolume;
	
	/// <summary>
	/// False until detect has applied the saved values; it is set once and never cleared here.
	/// </summary>
	private bool loadedfromPref;
	
	public UITextureDynamic accelerate;
	public UITextureDynamic brake;
	public UITextureDynamic steering;
	public UITextureDynamic joystick;
	public UITextureDynamic keyboard;
	
	/// <summary>
	/// Scratch vector reused by every branch of OnFlipControl.
	/// </summary>
	private Vector3 temp;
	
	void Start ()
	{
		DoDetect();
	}
	
	void OnEnable()
	{
		// Runs before Start, so the volume sliders show saved levels, defaulting to 0.5, before
		// detect fills the rest.
		float val = PlayerPrefsWrapper.GetFloat("MusicVolume", 0.5f);
		musicVolume.sliderValue = val;
		
		val = PlayerPrefsWrapper.GetFloat("SFXVolume", 0.5f);
		sfxVolume.sliderValue = val;
	}
	
	void DoDetect ()
	{
		// All three are cleared directly rather than by message, so only the one detect activates
		// is left on; an unknown controller type leaves all three off.
		if(acceleratingButton)
			acceleratingButton.DeActivate();
		if(joystickButton)
			joystickButton.DeActivate();
		if(steeringButton)
			steeringButton.DeActivate();
		
		StartCoroutine("detect");
	}
	
	/// <summary>
	/// Flushes the settings saved while the panel was open.
	/// </summary>
	void OnDisable()
	{
		PlayerPrefsWrapper.Save();
	}
	
	/// <summary>
	/// Everything up to the yield runs inside the StartCoroutine call, so the buttons and widgets
	/// are set before Start returns; the coroutine only ends a frame later.
	/// </summary>
	IEnumerator detect ()
	{
		string controlType = RelayGUIInput.GetControllerType();
		switch (controlType)
		{
		case "Accelerometer":
			if(acceleratingButton)
				acceleratingButton.Activate();
			break;
		case "Joystick":
			if(joystickButton)
				joystickButton.Activate();
			break;
		case "Steering":
			if(steeringButton)
				steeringButton.Activate();
			break;
		}
		
		// The flag is stored as the string true or false; any other stored text reads as false.
		string temp = PlayerPrefsWrapper.GetString("AutoAccelerate", "false");
		autoAccelerate.updateCheckbox(temp == "true" ? true : false);
		
		temp = PlayerPrefsWrapper.GetString("ControlFlip", "false");
		flipControl.updateCheckbox(temp == "true" ? true : false);

		float sens = PlayerPrefsWrapper.GetFloat("SteeringSensitivity", 0.5f);

		steeringSensitivity.sliderValue = sens;
		
		sens = PlayerPrefsWrapper.GetFloat("AccelerometerSensitivity", 1f);
		tiltSensitivity.sliderValue = sens;
		// Set before the two calls below so their gates let them through: they write the loaded
		// flags back and apply the accelerate visibility and the control layout.
		loadedfromPref = true;
		OnAutoAccelerate(autoAccelerate.isChecked);
		OnFlipControl(flipControl.isChecked);
		yield return null;
	}
	
	void OnAutoAccelerate(bool c)
	{
		if(!loadedfromPref)
			return;
			
		// Disabling the UITextureDynamic runs its OnDisable, which also hides its UITexture;
		// re-enabling reloads it.
		accelerate.enabled = !c;
		
		PlayerPrefsWrapper.SetString("AutoAccelerate", !c ? "false" : "true");
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		Debug.Log("OnAutoAccelerate " + c);
	}
	
	void OnFlipControl(bool c)
	{
		if(!loadedfromPref)
			return;

		PlayerPrefsWrapper.SetString("ControlFlip", !c ? "false" : "true");
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		Debug.Log("OnFlipControl " + c);
		
		// Each item is mirrored about this object's x: offset is this x minus the item's x, and
		// the item moves to this x plus offset. When flipped, steering, joystick and keyboard on
		// the left go right, and accelerate and brake on the right go left; with this x at 0,
		// steering at -300 moves to 300. The sign tests make repeat calls harmless, since an item
		// already on its side is not moved.
		if(c)
		{
			float offset = 0;
			if(steering != null)
			{
				temp = transform.localPosition - steering.transform.localPosition;
				offset = temp.x;
				if(offset > 0)
				{
					temp = steering.transform.localPosition;
					temp.x = transform.localPosition.x + offset;
					steering.transform.localPosition = temp;
				}
			}
			if(joystick != null)
			{
				temp = transform.localPosition - joystick.transform.localPosition;
				offset = temp.x;
				if(offset > 0)
				{
					temp = joystick.transform.localPosition;
					temp.x = transform.localPosition.x + offset;
					joystick.transform.localPosition = temp;
				}
			}
			if(keyboard != null)
			{
				temp = transform.localPosition - keyboard.transform.localPosition;
				offset = temp.x;
				if(offset > 0)
				{
					temp = keyboard.transform.localPosition;
					temp.x = transform.localPosition.x + offset;
					keyboard.transform.localPosition = temp;
				}
			}
			if(accelerate != null)
			{
				temp = transform.localPosition - accelerate.transform.localPosition;
				offset = temp.x;
				if(offset < 0)
				{
					temp = accelerate.transform.localPosition;
					temp.x = transform.localPosition.x + offset;
					accelerate.transform.localPosition = temp;
				}
			}
			if(brake != null)
			{
				temp = transform.localPosition - brake.transform.localPosition;
				offset = temp.x;
				if(offset < 0)
				{
					temp = brake.transform.localPosition;
					temp.x = transform.localPosition.x + offset;
					brake.transform.localPosition = temp;
				}
			}
		}
		else
		{
			// Unflipped reverses the sides: steering, joystick and keyboard on the right return
			// left, and accelerate and brake on the left return right.
			float offset = 0;
			if(steering != null)
			{
				temp = transform.localPosition - steering.transform.localPosition;
				offset = temp.x;
				if(offset < 0)
				{
					temp = steering.transform.localPosition;
					temp.x = transform.localPosition.x + offset;
					steering.transform.localPosition = temp;
				}
			}
			if(joystick != null)
			{
				temp = transform.localPosition - joystick.transform.localPosition;
				offset = temp.x;
				if(offset < 0)
				{
					temp = joystick.transform.localPosition;
					temp.x = transform.localPosition.x + offset;
					joystick.transform.localPosition = temp;
				}
			}
			if(keyboard != null)
			{
				temp = transform.localPosition - keyboard.transform.localPosition;
				offset = temp.x;
				if(offset < 0)
				{
					temp = keyboard.transform.localPosition;
					temp.x = transform.localPosition.x + offset;
					keyboard.transform.localPosition = temp;
				}
			}
			if(accelerate != null)
			{
				temp = transform.localPosition - accelerate.transform.localPosition;
				offset = temp.x;
				if(offset > 0)
				{
					temp = accelerate.transform.localPosition;
					temp.x = transform.localPosition.x + offset;
					accelerate.transform.localPosition = temp;
				}
			}
			if(brake != null)
			{
				temp = transform.localPosition - brake.transform.localPosition;
				offset = temp.x;
				if(offset > 0)
				{
					temp = brake.transform.localPosition;
					temp.x = transform.localPosition.x + offset;
					brake.transform.localPosition = temp;
				}
			}
		}
	}
	
	void OnSteeringSensitivityChange(float val)
	{
		if(!loadedfromPref)
			return;

		float val2 = val;
		// Saved values never go below 0.1: a slider at 0.05 stores 0.1, while the slider itself
		// keeps 0.05.
		if(val2 < 0.1f)
			val2 = 0.1f;

		PlayerPrefsWrapper.SetFloat("SteeringSensitivity", val2);
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		Debug.Log("OnSteeringSensitivityChange " + val2);
	}
	
	void OnTiltSensitivityChange(float val)
	{
		if(!loadedfromPref)
			return;

		// Same 0.1 floor as steering, saved under the accelerometer key that detect reads back.
		float val2 = val;
		if(val2 < 0.1f)
			val2 = 0.1f;
		PlayerPrefsWrapper.SetFloat("AccelerometerSensitivity", val2);
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		Debug.Log("OnTiltSensitivityChange " + val2);
	}
	
	/// <summary>
	/// Master volume is applied to every ControlAudioVolume regardless of audio type, and saved as
	/// both levels, which the next scene and the music and SFX sliders read back.
	/// </summary>
	void OnMasterVolumChange(float val)
	{
		PlayerPrefsWrapper.SetFloat("MasterVolum", val);
		PlayerPrefsWrapper.SetFloat("MusicVolume", val);
		PlayerPrefsWrapper.SetFloat("SFXVolume", val);
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		Debug.Log("OnMasterVolumChange " + val);
		
		// FindObjectsOfType reaches only components on active objects, so others are not changed
		// here.
		ControlAudioVolume[] list = FindObjectsOfType(typeof(ControlAudioVolume)) as ControlAudioVolume[];
		if(list != null && list.Length > 0)
		{
			foreach(ControlAudioVolume vol in list)
			{
				vol.SetVolume(val);
			}
		}
		foreach(ControlAudioVolumeJava vol in FindObjectsOfType(typeof(ControlAudioVolumeJava)) as ControlAudioVolumeJava[])
			vol.SetVolume(val);
	}
	
	void OnMusicVolumeChange(float val)
	{
		PlayerPrefsWrapper.SetFloat("MusicVolume", val);
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		Debug.Log("OnMusicVolumeChange " + val);
		
		ControlAudioVolume[] list = FindObjectsOfType(typeof(ControlAudioVolume)) as ControlAudioVolume[];
		if(list != null && list.Length > 0)
		{
			foreach(ControlAudioVolume vol in list)
			{
				// Only Music-type controls change; both the ControlAudioVolume and
				// ControlAudioVolumeJava components are updated.
				if(vol.audioType == ControlAudioVolume.AudioType.Music)
					vol.SetVolume(val);
			}
		}
		
		ControlAudioVolumeJava[] list2 = FindObjectsOfType(typeof(ControlAudioVolumeJava)) as ControlAudioVolumeJava[];
		if(list2 != null && list2.Length > 0)
		{
			foreach(ControlAudioVolumeJava vol in list2)
			{
				if(vol.audioType == AudioTypeJava.Music)
					vol.SetVolume(val);
			}
		}
	}
	
	void OnSFXVolumeChange(float val)
	{
		PlayerPrefsWrapper.SetFloat("SFXVolume", val);
		
		if(Manager.Instance != null && !Manager.Instance.Release)
		Debug.Log("OnSFXVolumeChange " + val);
		
		ControlAudioVolume[] list = FindObjectsOfType(typeof(ControlAudioVolume)) as ControlAudioVolume[];
		if(list != null && list.Length > 0)
		{
			foreach(ControlAudioVolume vol in list)
			{
				// Mirrors the music handler, limited to SFX-type controls of both component kinds.
				if(vol.audioType == ControlAudioVolume.AudioType.SFX)
					vol.SetVolume(val);
			}
		}
		
		ControlAudioVolumeJava[] list2 = FindObjectsOfType(typeof(ControlAudioVolumeJava)) as ControlAudioVolumeJava[];
		if(list2 != null && list2.Length > 0)
		{
			foreach(ControlAudioVolumeJava vol in list2)
			{
				if(vol.audioType == AudioTypeJava.SFX)
					vol.SetVolume(val);
			}
		}
	}

}
