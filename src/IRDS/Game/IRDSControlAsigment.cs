/*
 * Serializable set of one player's input bindings and response timings: axis and button names as
 * strings, keyboard keys as KeyCode values, press and release times for throttle, steering, clutch
 * and handbrake, and raw analogue input records for steer, throttle, brake and clutch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace IRDS.Game
{
	[Serializable]
	public class IRDSControlAsigment
	{
		public float veloSteerReleaseTime;
		public IRDSPlayerControls.ControlType controlType;
		public bool overrideThrottleAxis;
		public bool overrideBrakeAxis;
		public int mobileControlSelected;
		public bool useGearShifter;
		public bool useCarInputControls;
		public bool combinedAxisPedals;
		/// <summary>
		/// Each control has a press time and a release time; throttle also has Traction variants
		/// whose defaults run the other way round, 10 to press against 0.1 to release.
		/// </summary>
		public float throttleTime = 1f;
		public float throttleTimeTraction = 10f;
		public float throttleReleaseTime = 0.5f;
		public float throttleReleaseTimeTraction = 0.1f;
		public float steerTime = 1.2f;
		public float veloSteerTime = 0.1f;
		public float steerReleaseTime = 0.6f;
		public float steerCorrectionFactor = 4f;
		/// <summary>
		/// Axis and button names for one control share a default string, so steeringAxis and both
		/// steering buttons all start as Horizontal.
		/// </summary>
		public string steeringAxis = "Horizontal";
		public string steeringButtonLeft = "Horizontal";
		public string steeringButtonRight = "Horizontal";
		public string throttleAxis = "Vertical1";
		public string throttleButton = "Vertical1";
		public string brakeAxis = "Vertical2";
		public string brakeButton = "Vertical2";
		public string shiftUpButton = "ShiftUp";
		public string shiftDownButton = "ShiftDown";
		public string handbrakeButton = "Jump";
		public string clutchAxis = "Clutch";
		public string clutchButton = "Clutch";
		public KeyCode throttleKey = KeyCode.UpArrow;
		public KeyCode altThrottleKey = KeyCode.LeftShift;
		public KeyCode brakesKey = KeyCode.DownArrow;
		public KeyCode leftKey = KeyCode.LeftArrow;
		public KeyCode rightKey = KeyCode.RightArrow;
		public KeyCode handbrakeKey = KeyCode.Space;
		public KeyCode shiftUpKey = KeyCode.A;
		public KeyCode shiftDownKey = KeyCode.Z;
		public KeyCode clutchKey = KeyCode.S;
		public float clutchTime = 1f;
		public float clutchReleaseTime = 0.5f;
		public float handbrakeTime = 1f;
		public float handbrakeReleaseTime = 1f;
		public KeyCode startEngineKey = KeyCode.Q;
		public string startEngineButton = "StartEngine";
		public KeyCode nitroKey = KeyCode.LeftControl;
		public string nitroButton = "Nitro";
		public KeyCode activateSirenKey = KeyCode.E;
		public string activateSirenButton = "Siren";
		/// <summary>
		/// Each raw input record is created inline, so a fresh instance has all four present rather
		/// than null.
		/// </summary>
		[SerializeField]
		public IRDSPlayerControls.IRDSAnalogueRawInputs steerRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
		[SerializeField]
		public IRDSPlayerControls.IRDSAnalogueRawInputs throttleRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
		[SerializeField]
		public IRDSPlayerControls.IRDSAnalogueRawInputs brakeRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
		[SerializeField]
		public IRDSPlayerControls.IRDSAnalogueRawInputs clutchRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
		/// <summary>
		/// Starts as an empty list, not null.
		/// </summary>
		public List<string> gearShifterButtons = new List<string>();
	}
}
