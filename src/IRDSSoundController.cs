using UnityEngine;

/// <summary>
/// The car's sound settings: whether it is the watched car, its race position and the volumes.
/// </summary>
public class IRDSSoundController : MonoBehaviour {
	public bool currentCar;
	public int racePosition;
	public float masterVolume = 1f;
	public float engineVolumeMultiplier = 1f;
	public float skidVolumeMultiplier = 1f;
	public float scratchVolumeMultiplier = 1f;
}
