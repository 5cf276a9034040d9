/*
 * Holds a wheel's radius and a spring force ratio defaulting to 1.
 */
using UnityEngine;

public class IRDSWheel : MonoBehaviour {
	public float radius = 0.35f;
	float springForceRatio = 1f;

	public float GetSpringForceRatio() {
		return springForceRatio;
	}
	public void SetSpringForceRatio(float value) {
		springForceRatio = value;
	}
}
