/*
 * Holds the bindings as plain public fields and has no behaviour of its own: string input names,
 * Unity KeyCodes, four analogue settings objects, timing values, the control type and gear shifter
 * buttons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A player's input bindings and response times on the car, copied from an IRDSControlAsigment
/// (IRDSPlaceCars.PlayerControlsAsigment). The strings are input axis or button names.
/// </summary>
public class IRDSPlayerControls : MonoBehaviour {
	public enum ControlType { Keyboard, Gamepad, Wheel, Mobile }

	/// <summary>
	/// Settings of one analogue input.
	/// </summary>
	[Serializable]
	public class IRDSAnalogueRawInputs {
	}

	public string steeringAxis;
	public string throttleAxis;
	public string brakeAxis;
	public bool overrideBrakeAxis;
	public bool combinedAxisPedals;
	public bool overrideThrottleAxis;
	public string steeringButtonLeft;
	public string steeringButtonRight;
	public string throttleButton;
	public string brakeButton;
	public string shiftUpButton;
	public string shiftDownButton;
	public string handbrakeButton;
	public string clutchAxis;
	public string startEngineButton;
	public string nitroButton;
	public string activateSirenButton;

	/// <summary>
	/// Keys are Unity KeyCode values, separate from the string names above; throttle has a second
	/// key, altThrottleKey.
	/// </summary>
	public KeyCode activateSirenKey;
	public KeyCode nitroKey;
	public KeyCode throttleKey;
	public KeyCode altThrottleKey;
	public KeyCode brakesKey;
	public KeyCode leftKey;
	public KeyCode rightKey;
	public KeyCode handbrakeKey;
	public KeyCode shiftUpKey;
	public KeyCode shiftDownKey;
	public KeyCode clutchKey;
	public KeyCode startEngineKey;

	/// <summary>
	/// Brake, steer, throttle and clutch each get their own settings object of the nested type.
	/// </summary>
	public IRDSAnalogueRawInputs brakeRawInput;
	public IRDSAnalogueRawInputs steerRawInput;
	public IRDSAnalogueRawInputs throttleRawInput;
	public IRDSAnalogueRawInputs clutchRawInput;

	public float steerCorrectionFactor;
	public float steerReleaseTime;
	public float steerTime;
	public float veloSteerReleaseTime;
	public float veloSteerTime;
	public float throttleReleaseTime;
	public float throttleTime;
	public float throttleTimeTraction;
	public float throttleReleaseTimeTraction;
	public float clutchTime;
	public float clutchReleaseTime;
	public float handbrakeTime;
	public float handbrakeReleaseTime;

	/// <summary>
	/// Picks one of keyboard, gamepad, wheel or mobile; mobileControlSelected is a plain int kept
	/// beside it.
	/// </summary>
	public ControlType controlType;
	public int mobileControlSelected;
	public List<string> gearShifterButtons;
	public bool useGearShifter;
}
