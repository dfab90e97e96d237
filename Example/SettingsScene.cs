/*
 * Builds an options screen and a test-drive control rig in one scene, plus a Play script that
 * drives both and prints the results. BuildSettings points every option widget at one
 * controllerDetector object through eventReceiver and a function name, and gives the detector
 * references to the scheme buttons, checkboxes, sliders and control pictures. BuildControls adds a
 * player car, MAIN with CarMain and RelayGUIInput, and the HUD widgets the relay is handed. Play
 * changes options by clicks and slider values, gives the relay the car, then feeds each control
 * scheme with drags, Input axes, acceleration or touches, and reads CarControl's inputs after
 * frames run.
 */
using System.Globalization;
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The options screen (control scheme, auto-accelerate, flip, sensitivities, volumes, with a music
	/// and an engine sound), and beside it a test drive: the race's control layer (MAIN with CarMain,
	/// RelayGUIInput, its on-screen controls and motion zones) and a car.
	/// </summary>
	public static class SettingsScene
	{
		public static void Register()
		{
			// Passing Play makes Scenes.Add record this description for "settings".
			Scenes.Add("settings", "options: control scheme, sliders, volumes, pause; then each control scheme drives a car", BuildSettings, Play);
		}

		static void BuildSettings()
		{
			Obj("MainCamera").AddComponent<Camera>();

			GameObject panel = Obj("options");
			// The detector is a child of options; its GameObject is the single receiver for every
			// checkbox and slider message below.
			telvabex_controllerDetector detector = Add<telvabex_controllerDetector>(panel, "controllerDetector");
			GameObject receiver = detector.gameObject;
			// The three scheme buttons share radio group 1; their label keys Steering, Joystick
			// and Accelerometer are what each saves under ControlType.
			detector.steeringButton = Scheme(panel, "Button(steering)", "Steering");
			detector.joystickButton = Scheme(panel, "Button(joystick)", "Joystick");
			detector.acceleratingButton = Scheme(panel, "Button(tilt)", "Accelerometer");
			detector.autoAccelerate = Checkbox(panel, "autoAccelerate", receiver, "OnAutoAccelerate");
			detector.flipControl = Checkbox(panel, "flipControl", receiver, "OnFlipControl");
			detector.steeringSensitivity = Slider(panel, "steeringSensitivity", receiver, "OnSteeringSensitivityChange");
			detector.tiltSensitivity = Slider(panel, "tiltSensitivity", receiver, "OnTiltSensitivityChange");
			detector.musicVolume = Slider(panel, "musicVolume", receiver, "OnMusicVolumeChange");
			detector.sfxVolume = Slider(panel, "sfxVolume", receiver, "OnSFXVolumeChange");
			// The master slider alone is kept on no detector field; it reaches the detector only
			// through the OnMasterVolumChange function name.
			Slider(panel, "masterVolume", receiver, "OnMasterVolumChange");
			// The picture of the on-screen controls: steering on the left of the detector, pedals on the right.
			detector.steering = Picture(panel, "picture(steering)", -300f);
			// Negative x places a picture left of the detector, positive x right: steering -300,
			// joystick -250, keyboard -200, accelerate 300, brake 200.
			detector.joystick = Picture(panel, "picture(joystick)", -250f);
			detector.keyboard = Picture(panel, "picture(keyboard)", -200f);
			detector.accelerate = Picture(panel, "picture(accelerate)", 300f);
			detector.brake = Picture(panel, "picture(brake)", 200f);

			AudioSource music = Obj("music").AddComponent<AudioSource>();
			// 0.8 is the authored level that ShowSound prints beside the current one.
			music.volume = 0.8f;
			ControlAudioVolume musicVolume = music.gameObject.AddComponent<ControlAudioVolume>();
			musicVolume.audioType = ControlAudioVolume.AudioType.Music;
			musicVolume.updateType = ControlAudioVolume.UpdateType.EveryUpdate;
			// The engine sound's AudioSource keeps Unity's default volume of 1, the authored value
			// ShowSound prints.
			Obj("engineSound").AddComponent<AudioSource>().gameObject.AddComponent<ControlAudioVolumeJava>().audioType = AudioTypeJava.SFX;

			// The control rig is built after the options, in the same scene.
			BuildControls();
		}

		static UIRadioButton Scheme(GameObject parent, string name, string scheme)
		{
			UIRadioButton button = Obj(name, parent).AddComponent<UIRadioButton>();
			// Scheme buttons light yellow when active and return to white.
			button.myGroup = 1;
			button.activeColor = Color.yellow;
			button.orginalColor = Color.white;
			button.onActivateEnable = button.onActivateDisable = new GameObject[0];
			button.onDeActivateEnable = button.onDeActivateDisable = new GameObject[0];
			button.forwardActivate = button.forwardDeActivate = new GameObject[0];
			button.forwardActivateByName = new string[0];
			Add<UISlicedSprite>(button.gameObject, "Background");
			// The button saves its label's text under ControlType.
			UIButtonSetPlayerPrefFromLabel save = button.gameObject.AddComponent<UIButtonSetPlayerPrefFromLabel>();
			save.key = "ControlType";
			save.label = DynamicLabel(button.gameObject, "Label");
			save.label.TextKey = scheme;
			return button;
		}

		static UICheckboxDynamic Checkbox(GameObject parent, string name, GameObject receiver, string function)
		{
			UICheckboxDynamic box = Obj(name, parent).AddComponent<UICheckboxDynamic>();
			// The checkmark is a child sprite of the box.
			box.checkMark = Add<UISprite>(box.gameObject, "Checkmark").gameObject;
			box.eventReceiver = receiver;
			box.functionName = function;
			return box;
		}

		static UISlider Slider(GameObject parent, string name, GameObject receiver, string function)
		{
			UISlider slider = Obj(name, parent).AddComponent<UISlider>();
			slider.eventReceiver = receiver;
			slider.functionName = function;
			return slider;
		}

		static UITextureDynamic Picture(GameObject parent, string name, float x)
		{
			UITextureDynamic picture = Add<UITextureDynamic>(parent, name);
			// Each picture's file name is its object's name.
			picture.File = name;
			picture.transform.localPosition = new Vector3(x, 0f, 0f);
			return picture;
		}

		/// <summary>
		/// MAIN as a race scene holds it, and a player car with its CarControl. The steering side sits
		/// under a bottom-left anchor, the pedals under a bottom-right one (each widget's grandparent).
		/// </summary>
		static void BuildControls()
		{
			GameObject car = Obj("playerCar");
			// The Rigidbody is what Play sets a velocity on for the keyboard braking case.
			car.AddComponent<Rigidbody>();
			CarControl control = car.AddComponent<CarControl>();

			GameObject main = Obj("MAIN");
			// CarMain is given a single car, the player's CarControl.
			main.AddComponent<CarMain>().Cars = new[] { control };
			RelayGUIInput relay = main.AddComponent<RelayGUIInput>();
			relay.accToRevFactor = 0f;
			relay.accToTurnFactor = 1f;
			relay.revToTurnFactor = 0.5f;

			GameObject hud = Obj("UI Root (HUD)");
			// Anchored returns the anchor's child panel, so widgets sit at anchor/panel/widget,
			// the paths ShowSides reads.
			GameObject left = Anchored(hud, "anchor(left)", UIAnchor.Side.BottomLeft);
			GameObject right = Anchored(hud, "anchor(right)", UIAnchor.Side.BottomRight);
			relay.nguiSteering = Add<UISteering>(left, "steeringWheel");
			// ShowSides prints this x of 150 and the accelerate pedal's x of -120.
			relay.nguiSteering.transform.localPosition = new Vector3(150f, 120f, 0f);
			relay.nguiStick = Add<UIJoystick>(left, "joystick");
			relay.nguiStick.transform.localPosition = new Vector3(140f, 120f, 0f);
			// The joystick gets its thumb as a child transform.
			relay.nguiStick.thumb = Obj("thumb", relay.nguiStick.gameObject).transform;
			relay.steeringSlider = Add<UISlider>(left, "steeringSlider");
			relay.leftButton = Obj("left", left);
			relay.rightButton = Obj("right", left);
			relay.accelerateButton = Pedal(right, "accelerate");
			relay.accelerateButton.transform.localPosition = new Vector3(-120f, 100f, 0f);
			relay.reverseButton = Pedal(right, "reverse");
			// Handbrake and boost are bare objects with no sprites, unlike the pedals.
			relay.handbrakeButton = Obj("handbrake", right);
			relay.boostButton = Obj("boost", right);
			relay.accelerateSlider = Add<UISlider>(right, "accelerateSlider");

			// The motion controls: touch zones on a 1024 x 768 screen.
			Zone(main, "Left", new Rect(0f, 0f, 200f, 768f));
			Zone(main, "Right", new Rect(200f, 0f, 200f, 768f));
			// Rect is x, y, width, height: Left and Right split x 0 to 400 over the full height;
			// Accelerate covers x 824 to 1024, y 384 to 768; Reverse is the same strip at y 0 to
			// 384.
			Zone(main, "Accelerate", new Rect(824f, 384f, 200f, 384f));
			Zone(main, "Reverse", new Rect(824f, 0f, 200f, 384f));
		}

		static GameObject Anchored(GameObject root, string name, UIAnchor.Side side)
		{
			GameObject anchor = Obj(name, root);
			anchor.AddComponent<UIAnchor>().side = side;
			// The widget's grandparent is the anchor, not the HUD root.
			return Obj("panel", anchor);
		}

		static GameObject Pedal(GameObject parent, string name)
		{
			GameObject pedal = Obj(name, parent);
			// Each pedal gets two sprites, icon and icon_d.
			Add<UISprite>(pedal, "icon");
			Add<UISprite>(pedal, "icon_d");
			return pedal;
		}

		static void Zone(GameObject main, string gesture, Rect area)
		{
			// One motionsStick per gesture, all on MAIN.
			motionsStick zone = main.AddComponent<motionsStick>();
			zone.forceName = gesture;
			zone.area = area;
		}

		static void Play()
		{
			Say("== options, first visit");
			// The options are first read with nothing changed in this run.
			Application.LoadLevel("settings");
			Engine.Run(2);
			ShowOptions();

			Say("== choose the steering wheel, auto-accelerate and flipped controls; move the sliders");
			Click("Button(steering)");
			Click("options/autoAccelerate");
			Click("options/flipControl");
			Move("steeringSensitivity", 0.8f);
			Move("tiltSensitivity", 0.05f);
			Move("musicVolume", 0.25f);
			Move("sfxVolume", 0.6f);
			ShowSettings("ControlType", "AutoAccelerate", "ControlFlip", "SteeringSensitivity", "AccelerometerSensitivity", "MusicVolume", "SFXVolume");
			Say("  (the tilt slider at 0.05 is stored as the least, 0.1)");
			ShowSound();

			Say("== pause: the music is muted; resume restores it");
			// One frame is run with time stopped; then the scale is restored before Resume is sent
			// to the music object.
			Time.timeScale = 0f;
			Engine.Frame();
			ShowSound();
			Time.timeScale = 1f;
			Find("music").SendMessage("Resume");
			ShowSound();

			Say("== the screen reopens");
			// Reloading shows which changes survive a new load of the screen.
			Application.LoadLevel("settings");
			Engine.Run(2);
			ShowOptions();
			ShowSound();

			Say("== the master slider sets every level");
			Move("masterVolume", 0.4f);
			ShowSettings("MusicVolume", "SFXVolume");
			ShowSound();

			Say("== test drive: the car spawner hands MAIN the car, the race turns the controls on");
			RelayGUIInput relay = Find("MAIN").GetComponent<RelayGUIInput>();
			// The car is assigned before controls are enabled, the order the spawner and race
			// give.
			relay.CarObject = Find("playerCar");
			relay.enableControls = true;
			Say("  scheme from the options: " + relay.currentControl + "; on screen: " + Visible("steeringWheel", "joystick", "accelerate", "reverse", "handbrake", "left", "right"));
			ShowSides();

			Say("-- steering wheel dragged 45 px right (sensitivity 0.8); auto-accelerate gives the throttle");
			Drag("steeringWheel", new Vector2(45f, 0f));
			Engine.Run(40);
			ShowCar();
			Say("-- reverse held at standstill: auto-accelerate pauses and the motor drives in reverse gear");
			// One frame is run while reverse is held, then reverse and the wheel are released.
			relay.doReverse(true);
			Engine.Frame();
			ShowCar();
			relay.doReverse(false);
			Find("steeringWheel").SendMessage("OnPress", false);
			Engine.Run(40);
			Say("-- reverse and the wheel released: auto-accelerate again");
			ShowCar();

			Say("-- options: auto-accelerate and flip turned off; the pause menu applies them");
			Click("options/autoAccelerate");
			Click("options/flipControl");
			// The changed options are applied to the relay explicitly before the next frame.
			relay.UpdateControlSettings();
			Engine.Frame();
			ShowCar();
			ShowSides();

			Say("-- joystick (the pause menu switches scheme): pushed up and right");
			// Schemes are switched by name: Joystick, Keyboard, Accelerometer and MotionsStick.
			relay.SetControlType("Joystick");
			Say("  on screen: " + Visible("steeringWheel", "joystick", "accelerate", "reverse", "handbrake"));
			Drag("joystick", new Vector2(40f, 60f));
			Engine.Run(60);
			ShowCar();
			Say("  pulled down: reverse gear");
			// A fresh press and drag is sent without a release in between; the release comes after
			// 60 frames.
			Drag("joystick", new Vector2(-40f, -140f));
			Engine.Run(60);
			ShowCar();
			Find("joystick").SendMessage("OnPress", false);

			Say("-- keyboard: left arrow, down arrow at standstill, then braking while rolling forward, space for handbrake");
			relay.SetControlType("Keyboard");
			Input.SetAxis("Horizontal", -1f);
			Input.SetAxis("Vertical", -0.7f);
			Engine.Frame();
			ShowCar();
			// 30 m/s forward along z; at that speed the printed scale is 1 - 30/75 = 0.6.
			Find("playerCar").GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 30f);
			Input.SetAxis("Vertical", -1f);
			Input.SetAxis("Jump", 1f);
			Engine.Frame();
			ShowCar();
			Say("  (at 30 m/s the steering is scaled by 1 - 30/75)");
			Find("playerCar").GetComponent<Rigidbody>().velocity = Vector3.zero;
			// Velocity and every axis are reset so they do not carry into the tilt and touch
			// cases.
			Input.SetAxis("Horizontal", 0f);
			Input.SetAxis("Vertical", 0f);
			Input.SetAxis("Jump", 0f);

			Say("-- tilt: the device tilted right by 0.3 (saved sensitivity 0.1, so a gentle turn)");
			relay.SetControlType("Accelerometer");
			// Acceleration is reset after the tilt case ends.
			Input.acceleration = new Vector3(0.3f, -0.2f, -0.9f);
			Engine.Frame();
			Say("  first frame, smoothed from the last scheme's value: tilt x " + F(relay.filteredVector.x));
			Engine.Run(30);
			Say("  after 30 frames: tilt x " + F(relay.filteredVector.x));
			ShowCar();
			Input.acceleration = Vector3.zero;

			Say("-- motion zones: a finger on the right zone and one on the accelerate zone");
			relay.SetControlType("MotionsStick");
			// Worked: (300, 300) lies in Right (x 200 to 400), and (900, 600) in Accelerate (x 824
			// to 1024, y 384 to 768).
			Input.touches = new[] { Touch(300f, 300f), Touch(900f, 600f) };
			Engine.Frame();
			ShowCar();
			// An empty array lifts every finger for the next frame.
			Input.touches = new Touch[0];
			Engine.Frame();
			Say("  fingers lifted:");
			ShowCar();
		}

		static void Move(string slider, float value)
		{
			// Each value is set directly, then one frame runs.
			Find("options/" + slider).GetComponent<UISlider>().sliderValue = value;
			Engine.Frame();
		}

		/// <summary>NGUI's drag: a press on the widget, then the finger's movement.</summary>
		public static void Drag(string path, Vector2 delta)
		{
			GameObject widget = Find(path);
			// DontRequireReceiver keeps Unity from raising an error when the widget has no
			// handler; the press stays held until OnPress false is sent.
			widget.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			widget.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}

		static Touch Touch(float x, float y)
		{
			Touch touch = new Touch();
			touch.position = new Vector2(x, y);
			// Stationary touches stay in place from frame to frame.
			touch.phase = TouchPhase.Stationary;
			return touch;
		}

		static void ShowOptions()
		{
			// If several buttons are active, the last in the list wins; none active prints none.
			string scheme = "none";
			foreach (string name in new[] { "steering", "joystick", "tilt" })
				if (Find("Button(" + name + ")").GetComponent<UIRadioButton>().isActive)
					scheme = name;
			Say("  scheme lit: " + scheme
				+ ", auto-accelerate " + Find("options/autoAccelerate").GetComponent<UICheckboxDynamic>().isChecked
				+ ", flip " + Find("options/flipControl").GetComponent<UICheckboxDynamic>().isChecked);
			Say("  sliders: steering " + SliderValue("steeringSensitivity") + ", tilt " + SliderValue("tiltSensitivity")
				+ ", music " + SliderValue("musicVolume") + ", sfx " + SliderValue("sfxVolume"));
		}

		static string SliderValue(string name)
		{
			return F(Find("options/" + name).GetComponent<UISlider>().sliderValue);
		}

		static void ShowSound()
		{
			Say("  music plays at " + F(Find("music").GetComponent<AudioSource>().volume) + " (authored 0.8), engine sound at "
				+ F(Find("engineSound").GetComponent<AudioSource>().volume) + " (authored 1)");
		}

		static void ShowCar()
		{
			CarControl car = Find("playerCar").GetComponent<CarControl>();
			Say("  car: steer " + F(car.steerInput) + ", motor " + F(car.motorInput) + ", brake " + F(car.brakeInput)
				+ ", handbrake " + F(car.handbrakeInput) + ", gear " + car.gearInput);
		}

		static void ShowSides()
		{
			Say("  steering wheel: anchor " + Find("UI Root (HUD)/anchor(left)").GetComponent<UIAnchor>().side + ", x " + Find("UI Root (HUD)/anchor(left)/panel/steeringWheel").transform.localPosition.x
				+ "; pedals: anchor " + Find("UI Root (HUD)/anchor(right)").GetComponent<UIAnchor>().side + ", accelerate x " + Find("UI Root (HUD)/anchor(right)/panel/accelerate").transform.localPosition.x);
		}

		static string Visible(params string[] names)
		{
			// GameObject.Find returns only active objects, so hidden controls drop out of the
			// list.
			return string.Join(", ", System.Array.FindAll(names, n => GameObject.Find(n) != null));
		}

		static string F(float v)
		{
			// Invariant culture, at most three decimals: 0.25 prints 0.25, and 1/3 prints 0.333.
			return v.ToString("0.###", CultureInfo.InvariantCulture);
		}
	}
}
