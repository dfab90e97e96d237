/*
 * Checks the options screen and the car controls. Saved options must reload into the widgets, and
 * volume sliders must set the AudioSource levels. Each RelayGUIInput scheme (keyboard, joystick,
 * wheel, tilt, touch zones) must turn its input into CarControl inputs. Drive saves ControlType
 * before loading, so the relay starts with that scheme; the tests then set Input values and step
 * frames.
 */
using System.Collections.Generic;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SettingsTests : GameTest
	{
		static float Slider(string name)
		{
			return Host.Find("options/" + name).GetComponent<UISlider>().sliderValue;
		}

		static void Move(string name, float value)
		{
			Host.Find("options/" + name).GetComponent<UISlider>().sliderValue = value;
		}

		static float Volume(string name)
		{
			return Host.Find(name).GetComponent<AudioSource>().volume;
		}

		/// <summary>
		/// Looked up again on every use, so it always reads the car in the currently loaded scene.
		/// </summary>
		static CarControl Car
		{
			get { return Host.Find("playerCar").GetComponent<CarControl>(); }
		}

		/// <summary>The race's start: the car spawner hands MAIN the car, then the controls are turned on.</summary>
		static RelayGUIInput Drive(string scheme)
		{
			PlayerPrefsWrapper.SetString("ControlType", scheme);
			Load("settings");
			RelayGUIInput relay = Host.Find("MAIN").GetComponent<RelayGUIInput>();
			relay.CarObject = Host.Find("playerCar");
			relay.enableControls = true;
			return relay;
		}

		[Fact]
		public void OptionsAreSavedAndShownAgainWhenTheScreenReopens()
		{
			Load("settings");
			Host.Click("Button(joystick)");
			Host.Click("options/autoAccelerate");
			// A tilt value of 0.02 is saved, and later shown, as 0.1. A music slider of 0.25 gives
			// the music source a volume of 0.2.
			Move("steeringSensitivity", 0.7f);
			Move("tiltSensitivity", 0.02f);
			Move("musicVolume", 0.25f);
			Assert.Equal("Joystick", PlayerPrefsWrapper.GetString("ControlType"));
			Assert.Equal("true", PlayerPrefsWrapper.GetString("AutoAccelerate"));
			Assert.Equal(0.1f, PlayerPrefsWrapper.GetFloat("AccelerometerSensitivity"));
			Assert.Equal(0.2f, Volume("music"), 3);

			// A time scale of 0 mutes the music. The scale is put back to 1 so later frames are
			// not paused.
			Time.timeScale = 0f;
			Engine.Frame();
			Assert.Equal(0f, Volume("music"));
			Time.timeScale = 1f;

			// Reopening restores the radio choice, the checkbox with its checkmark and each
			// slider, and the music level again.
			Load("settings");
			Assert.True(Host.Find("Button(joystick)").GetComponent<UIRadioButton>().isActive);
			Assert.False(Host.Find("Button(steering)").GetComponent<UIRadioButton>().isActive);
			Assert.True(Host.Find("options/autoAccelerate").GetComponent<UICheckboxDynamic>().isChecked);
			Assert.True(Host.Find("options/autoAccelerate/Checkmark").activeInHierarchy);
			Assert.Equal(0.7f, Slider("steeringSensitivity"));
			Assert.Equal(0.1f, Slider("tiltSensitivity"));
			Assert.Equal(0.25f, Slider("musicVolume"));
			Assert.Equal(0.2f, Volume("music"), 3);
		}

		[Fact]
		public void NothingSavedShowsTheSensitivitiesTheCarDrivesWith()
		{
			Load("settings");
			Assert.Equal(0.5f, Slider("steeringSensitivity"));
			Assert.Equal(1f, Slider("tiltSensitivity"));
			Assert.Equal(0.5f, Slider("musicVolume"));
			Assert.Equal(0.4f, Volume("music"), 3);
			Assert.Equal("Keyboard", RelayGUIInput.GetControllerType());
			Assert.False(Host.Find("options/flipControl").GetComponent<UICheckboxDynamic>().isChecked);

			Drive("Steering");
			Assert.Equal(0.5f, Host.Find("steeringWheel").GetComponent<UISteering>().steeringSensitivity);
		}

		[Fact]
		public void TheMasterSliderLevelReachesTheNextScene()
		{
			Load("settings");
			// Moving the master slider to 0.4 gives music 0.32. After a reload the sfx slider
			// reads 0.4 and the engine sound plays at 0.4.
			Move("masterVolume", 0.4f);
			Assert.Equal(0.32f, Volume("music"), 3);
			Load("settings");
			Assert.Equal(0.4f, Slider("sfxVolume"));
			Assert.Equal(0.32f, Volume("music"), 3);
			Assert.Equal(0.4f, Volume("engineSound"), 3);
		}

		[Fact]
		public void PausingAVolumeControlWithoutAudioSourceLogsNoError()
		{
			List<string> errors = new List<string>();
			// Only exception-type log entries are collected, so warnings do not fail the test.
			Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) errors.Add(text); });
			Load("settings");
			// The component sits on a bare object with no AudioSource and updates every frame
			// while time is paused.
			ControlAudioVolume silent = new GameObject("silent").AddComponent<ControlAudioVolume>();
			silent.updateType = ControlAudioVolume.UpdateType.EveryUpdate;
			silent.enabled = true;
			Time.timeScale = 0f;
			Engine.Run(2);
			Time.timeScale = 1f;
			Assert.Empty(errors);
		}

		[Fact]
		public void KeyboardAxesDriveTheCarThroughItsGears()
		{
			// Axes of 0.5 and 0.8 pass straight through as steer and motor, in gear 1.
			Drive("Keyboard");
			Input.SetAxis("Horizontal", 0.5f);
			Input.SetAxis("Vertical", 0.8f);
			Engine.Frame();
			Assert.Equal(0.5f, Car.steerInput);
			Assert.Equal(0.8f, Car.motorInput);
			Assert.Equal(1, Car.gearInput);

			// A negative vertical selects reverse gear -1 with motor 0.6 and no brake.
			Input.SetAxis("Vertical", -0.6f);
			Engine.Frame();
			Assert.Equal(-1, Car.gearInput);
			Assert.Equal(0.6f, Car.motorInput, 3);
			Assert.Equal(0f, Car.brakeInput);

			// Moving at 37.5 along z with Jump held brings gear 1, brake 0.6 and full handbrake,
			// and halves steering to 0.25.
			Host.Find("playerCar").GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 37.5f);
			Input.SetAxis("Jump", 1f);
			Engine.Frame();
			Assert.Equal(1, Car.gearInput);
			Assert.Equal(0.6f, Car.brakeInput, 3);
			Assert.Equal(1f, Car.handbrakeInput);
			Assert.Equal(0.25f, Car.steerInput, 3);

			// Pressing and releasing O within the same frame still sets flagOut.
			Input.SetKey(KeyCode.O, true);
			Input.SetKey(KeyCode.O, false);
			Engine.Frame();
			Assert.True(Car.flagOut);
		}

		[Fact]
		public void JoystickAndWheelAreSmoothedTowardTheirPosition()
		{
			RelayGUIInput relay = Drive("Joystick");
			// The filtered y goes 0.1 and then 0.19, consistent with closing a tenth of the gap to
			// 1 each frame: 0 + 0.1 × 1, then 0.1 + 0.1 × 0.9. After 80 more frames the motor is
			// at 1.
			SettingsScene.Drag("joystick", new Vector2(0f, 200f));
			Engine.Frame();
			Assert.Equal(0.1f, relay.filteredVector.y, 3);
			Engine.Frame();
			Assert.Equal(0.19f, relay.filteredVector.y, 3);
			Engine.Run(80);
			Assert.Equal(1f, Car.motorInput, 2);
			Assert.Equal(0f, Car.steerInput);

			// The new sensitivity takes effect through UpdateControlSettings before switching to
			// the wheel.
			PlayerPrefsWrapper.SetFloat("SteeringSensitivity", 0.8f);
			relay.UpdateControlSettings();
			relay.SetControlType("Steering");
			SettingsScene.Drag("steeringWheel", new Vector2(-45f, 0f));
			Engine.Run(100);
			// A -45 drag at sensitivity 0.8 settles at -0.4 steer, and releasing the wheel returns
			// it to 0.
			Assert.Equal(-0.4f, Car.steerInput, 2);
			Host.Find("steeringWheel").SendMessage("OnPress", false);
			Engine.Run(100);
			Assert.Equal(0f, Car.steerInput, 2);
		}

		[Fact]
		public void TiltSteersByTwiceTheSavedSensitivity()
		{
			PlayerPrefsWrapper.SetFloat("AccelerometerSensitivity", 0.5f);
			RelayGUIInput relay = Drive("Accelerometer");
			// A saved sensitivity of 0.5 is doubled to 1, so a tilt of -0.4 steers -0.4, with the
			// first frame reaching half, -0.2. A tilt of 3 is held at full steer, 1.
			Input.acceleration = new Vector3(-0.4f, 0f, -1f);
			Engine.Frame();
			Assert.Equal(-0.2f, relay.filteredVector.x, 3);
			Engine.Run(40);
			Assert.Equal(-0.4f, Car.steerInput, 3);
			Input.acceleration = new Vector3(3f, 0f, 0f);
			Engine.Run(40);
			Assert.Equal(1f, Car.steerInput);
		}

		[Fact]
		public void MotionZonesGiveTheFirstActiveGesture()
		{
			Drive("MotionsStick");
			// With these three touches, full steer and reverse are expected.
			Input.touches = new[] { Touch(100f, 100f), Touch(300f, 100f), Touch(900f, 100f) };
			Engine.Frame();
			Assert.Equal(1f, Car.steerInput);
			Assert.Equal(-1, Car.gearInput);
			// With these two touches, steer 0, gear 1 and full motor are expected, and with no
			// touches the motor drops to 0.
			Input.touches = new[] { Touch(900f, 700f), Touch(900f, 100f) };
			Engine.Frame();
			Assert.Equal(0f, Car.steerInput);
			Assert.Equal(1, Car.gearInput);
			Assert.Equal(1f, Car.motorInput);
			Input.touches = new Touch[0];
			Engine.Frame();
			Assert.Equal(0f, Car.motorInput);
		}

		static Touch Touch(float x, float y)
		{
			Touch touch = new Touch();
			touch.position = new Vector2(x, y);
			return touch;
		}
	}
}
