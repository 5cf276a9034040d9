using UnityEngine;

/// <summary>
/// The engine and gearbox, plainly: no engine curve. Gear 0 is reverse, 1 neutral (where a car
/// starts), 2 to 7 the forward gears. With the engine running, throttle pushes along the car
/// (backwards in reverse), fading out towards the input's topSpeedLimit; the car's input applies
/// that push with its brakes and steering (IRDSCarControllInput.FixedUpdate).
/// </summary>
public class IRDSDrivetrain : MonoBehaviour {
	const int topGear = 7;
	// Acceleration at full throttle, in m/s^2 per unit of torque: 400 gives 5 m/s^2 from rest.
	internal const float accelPerTorque = 1f / 80f;

	public int gearWanted = 1;
	public bool automatic = true;
	public bool automaticClucth = true;
	// The engine runs only once this is set.
	public bool startEngine;
	public float nitroFuel = 1f;
	public float fuelConsumptionMultiplier = 1f;
	float maxTorque = 400f;
	int gear = 1;

	IRDSCarControllInput _input;
	IRDSCarControllInput input {
		get { if (_input == null) _input = GetComponent<IRDSCarControllInput>(); return _input; }
	}

	public int GetGear() { return gear; }
	public void SetGear(int value) {
		gear = Mathf.Clamp(value, 0, topGear);
		gearWanted = gear;
	}
	public bool GetAutomatic() { return automatic; }
	public void SetAutomatic(bool value) { automatic = value; }
	public float GetMaxTorque() { return maxTorque; }
	public void SetMaxTorque(float value) { maxTorque = value; }

	void FixedUpdate() {
		if (gearWanted != gear)
			SetGear(gearWanted);
		if (automatic)
			AutomaticShift(Vector3.Dot(input.body.velocity, transform.forward) / (input.topSpeedLimit / 3.6f), Mathf.Clamp01(input.throttleInput));
	}

	/// <summary>
	/// The change of forward speed (m/s) the engine gives in dt at this forward speed: none while
	/// disabled, with the engine off or in neutral.
	/// </summary>
	internal float Push(float speed, float throttle, float topSpeed, float dt) {
		if (!enabled || !startEngine || gear == 1)
			return 0f;
		float direction = gear == 0 ? -1f : 1f;
		float ratio = Mathf.Clamp01(speed * direction / topSpeed);
		return direction * throttle * maxTorque * accelPerTorque * (1f - ratio * ratio) * dt;
	}

	// Forward gears by speed: gear 2 up to a sixth of the top speed, gear 7 in the last sixth.
	void AutomaticShift(float speedRatio, float throttle) {
		if (gear == 1) {
			if (throttle > 0f)
				SetGear(2);
			return;
		}
		if (gear < 2)
			return;
		float band = 1f / (topGear - 1);
		if (gear < topGear && speedRatio > (gear - 1) * band)
			SetGear(gear + 1);
		else if (gear > 2 && speedRatio < (gear - 2) * band * 0.8f)
			SetGear(gear - 1);
	}
}
