using UnityEngine;

/// <summary>
/// The on-screen steering wheel.
/// </summary>
public class SteeringWheel2 : MonoBehaviour {

	/// <summary>
	/// -1 (full left) .. 1 (full right).
	/// </summary>
	public static float steerValue;
}
