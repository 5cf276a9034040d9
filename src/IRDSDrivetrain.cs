using UnityEngine;

/// <summary>
/// Moves the car, plainly: no engine curve and no tyre model. Gear 0 is reverse, 1 neutral (where
/// a car starts), 2 to 7 the forward gears. Throttle pushes along the car (backwards in reverse),
/// fading out towards the input's topSpeedLimit; brake and handbrake slow it down to a stop; the
/// steer input turns the body at a rate that grows with speed, and the velocity follows the nose.
/// </summary>
public class IRDSDrivetrain : MonoBehaviour {
	const int topGear = 7;
	// Acceleration at full throttle, in m/s^2 per unit of torque: 400 gives 5 m/s^2 from rest.
	const float accelPerTorque = 1f / 80f;
	// Deceleration at full brake and handbrake, in m/s^2, on top of the full throttle acceleration
	// so that a full brake always wins.
	const float brakeDecel = 10f;
	const float handbrakeDecel = 6f;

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
		Rigidbody body = input.body;
		float dt = Time.fixedDeltaTime;
		float throttle = Mathf.Clamp01(input.throttleInput);
		float brake = Mathf.Clamp01(input.brakeInput);
		float handbrake = Mathf.Clamp01(input.handbrakeInput);
		float steer = Mathf.Clamp(input.inputSteer, -1f, 1f);
		float topSpeed = input.topSpeedLimit / 3.6f;

		if (gearWanted != gear)
			SetGear(gearWanted);
		Vector3 forward = transform.forward;
		Vector3 velocity = body.velocity;
		float speed = Vector3.Dot(velocity, forward);
		if (automatic)
			AutomaticShift(speed / topSpeed, throttle);

		if (input.allTiresOffGround)
			return;

		// Engine push, fading out near the top speed.
		float accelMax = maxTorque * accelPerTorque;
		if (startEngine && gear != 1) {
			float direction = gear == 0 ? -1f : 1f;
			float ratio = Mathf.Clamp01(speed * direction / topSpeed);
			speed += direction * throttle * accelMax * (1f - ratio * ratio) * dt;
		}
		// Brakes take speed off towards 0, never past it.
		float decel = (brake * (brakeDecel + accelMax) + handbrake * handbrakeDecel) * dt;
		speed = speed > 0f ? Mathf.Max(speed - decel, 0f) : Mathf.Min(speed + decel, 0f);
		speed = Mathf.Clamp(speed, -topSpeed, topSpeed);

		// Yaw in degrees per second, reversed when rolling backwards.
		float yawRate = steer * Mathf.Clamp(speed * 4f, -60f, 60f);
		transform.rotation = Quaternion.Euler(0f, yawRate * dt, 0f) * transform.rotation;

		Vector3 newVelocity = transform.forward * speed;
		newVelocity.y = velocity.y;
		body.velocity = newVelocity;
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
