using UnityEngine;
using System.Collections.Generic;

public enum RaceModes { Race, OneVsOne, Obstacles, Coins }

/// <summary>
/// Buttons (the on-screen left/right buttons) is 0.
/// </summary>
public enum ControlTypes { Buttons, Accelerometer, Wheel }

/// <summary>
/// Game-wide settings of the current race: mode, selected car, controls and the garage upgrades of
/// each car. Instance is set in Awake.
/// </summary>
public class GameManager : MonoBehaviour {

	public static GameManager Instance;

	public RaceModes RaceMode;
	public int SelectedCarId;
	public ControlTypes ControlType;

	// Steering sensitivities, 0..1; 0.5 is the default.
	[Range(0, 1)]
	public float ButtonsSens = 0.5f;
	[Range(0, 1)]
	public float AccelSens = 0.5f;
	[Range(0, 1)]
	public float WheelSens = 0.5f;

	/// <summary>
	/// Indexed by car id. Starts with car 0, without upgrades.
	/// </summary>
	public List<Car> Cars = new List<Car> { new Car() };

	[System.Serializable]
	public class Car {
		/// <summary>
		/// Garage multipliers by name; 1 is no upgrade.
		/// </summary>
		public Dictionary<string, float> CarProps = new Dictionary<string, float> {
			{ "TopSpeed", 1f }, { "Acceleration", 1f }, { "Stability", 1f }, { "Nitro", 1f }
		};
	}

	void Awake() {
		Instance = this;
	}
}
