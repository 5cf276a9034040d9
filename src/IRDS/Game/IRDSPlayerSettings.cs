/*
 * Serializable per-player profile: name, colours, car number, grid slot, driving aids, input
 * bindings in an IRDSControlAsigment, chosen car and camera view, and TCL, ABS, ESC and steer-help
 * toggles, each enabled by default with its own strength value.
 */
using UnityEngine;
using System;

namespace IRDS.Game
{
	[Serializable]
	public class IRDSPlayerSettings
	{
		public string playerName;
		public Color32[] selectedCarColor;
		public string carNumber;
		public bool controlDigital;
		public bool automaticGearShifting;
		public bool pitsAutoPilot;
		public bool autoSteering;
		public bool autoBrake;
		public bool autoThrottle;
		public int gridPosNumber;
		public bool imACop;
		[SerializeField]
		public IRDSControlAsigment controlAsigments;
		public string selectedCar = string.Empty;
		public bool automaticClutch = true;
		public bool startEngineOnStart = true;
		public string preferredCameraView = string.Empty;
		public bool enableTCL = true;
		public float tcl = 0.45f;
		public float tclMinSpd = 1f;
		public bool enableABS = true;
		public float abs = 0.4f;
		public bool enableESC = true;
		public float esc = 1f;
		public bool enableSteerHelp = true;
		public float steerHelp = 0.01f;
	}
}
