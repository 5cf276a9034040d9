using UnityEngine;
using IRDS.Game;

/// <summary>
/// The car's pedals and steering as set by the driver (AI or player), and the way to the car's
/// other parts. Throttle, brake and handbrake go 0..1, steer -1..1 with positive to the right.
/// The parts are looked up on first use, so other scripts may call this before its Awake.
/// </summary>
public class IRDSCarControllInput : MonoBehaviour {
	public bool carPilot;
	public bool controllerInputDigital;
	// When set, the engine is started at Start.
	public bool startEngine;
	// Deceleration at full brake and handbrake, in m/s^2; a full brake adds the full throttle
	// acceleration so that it always wins.
	const float brakeDecel = 10f;
	const float handbrakeDecel = 6f;
	// Per second: the share of the body's yaw rate that the tyres' grip takes off.
	public const float yawGrip = 10f;
	// Km/h.
	public float topSpeedLimit = 180f;
	public float inputSteer;
	internal float throttleInput;
	internal float brakeInput;
	internal float handbrakeInput;

	// Player aids from SetPlayerSettings, kept.
	public bool enableTCL;
	public float tcl;
	public float tclMinSpd;
	public bool enableABS;
	public float abs;
	public bool enableESC;
	public float esc;
	public bool enableSteerHelp;
	public float steerHelp;

	Rigidbody _body;
	IRDSDrivetrain _drivetrain;
	IRDSCarDamage _carDamage;
	IRDSSoundController _soundController;

	public Rigidbody body {
		get { if (_body == null) _body = GetComponent<Rigidbody>(); return _body; }
	}
	public IRDSDrivetrain Drivetrain {
		get { if (_drivetrain == null) _drivetrain = GetComponent<IRDSDrivetrain>(); return _drivetrain; }
	}
	public IRDSCarDamage CarDamage {
		get { if (_carDamage == null) _carDamage = GetComponent<IRDSCarDamage>(); return _carDamage; }
	}
	public IRDSSoundController soundController {
		get { if (_soundController == null) _soundController = GetComponent<IRDSSoundController>(); return _soundController; }
	}

	/// <summary>
	/// The velocity in the car's own axes: z forwards, x to the right.
	/// </summary>
	public Vector3 bodyVelocity {
		get { return transform.InverseTransformDirection(body.velocity); }
	}

	/// <summary>
	/// True while the body is off the ground: the ground stops the vertical speed of a body that
	/// rests on it, so a body that moves up or down is in the air.
	/// </summary>
	public bool allTiresOffGround {
		get { return body.velocity.y != 0f; }
	}

	void Start() {
		if (startEngine && Drivetrain)
			Drivetrain.startEngine = true;
	}

	/// <summary>
	/// The wheels on the ground, plainly (no tyre model): the drivetrain's push, the brakes taking
	/// speed off towards 0 and never past it (a full brake beats full throttle), the steer turning
	/// the body at a rate that grows with speed, the grip taking off the body's own yaw rate (which
	/// the steer does not ask for: it turns the body itself), and the velocity following the nose.
	/// </summary>
	void FixedUpdate() {
		if (allTiresOffGround)
			return;
		body.AddTorque(Vector3.up * -body.angularVelocity.y * yawGrip, ForceMode.Acceleration);
		float dt = Time.fixedDeltaTime;
		float topSpeed = topSpeedLimit / 3.6f;
		Vector3 velocity = body.velocity;
		float speed = Vector3.Dot(velocity, transform.forward);
		float fullThrottle = 0f;
		if (Drivetrain) {
			speed += Drivetrain.Push(speed, Mathf.Clamp01(throttleInput), topSpeed, dt);
			fullThrottle = Drivetrain.GetMaxTorque() * IRDSDrivetrain.accelPerTorque;
		}
		float decel = (Mathf.Clamp01(brakeInput) * (brakeDecel + fullThrottle) + Mathf.Clamp01(handbrakeInput) * handbrakeDecel) * dt;
		speed = speed > 0f ? Mathf.Max(speed - decel, 0f) : Mathf.Min(speed + decel, 0f);
		speed = Mathf.Clamp(speed, -topSpeed, topSpeed);

		// Yaw in degrees per second, reversed when rolling backwards.
		float yawRate = Mathf.Clamp(inputSteer, -1f, 1f) * Mathf.Clamp(speed * 4f, -60f, 60f);
		transform.rotation = Quaternion.Euler(0f, yawRate * dt, 0f) * transform.rotation;

		Vector3 newVelocity = transform.forward * speed;
		newVelocity.y = velocity.y;
		body.velocity = newVelocity;
	}

	public bool GetCarPilot() { return carPilot; }
	public void SetCarPilot(bool value) { carPilot = value; }

	public void setThrottleInput(float value) { throttleInput = value; }
	public void setBrakeInput(float value) { brakeInput = value; }
	public void setHandBrakeInput(float value) { handbrakeInput = value; }
	public void setSteerInput(float value) { inputSteer = value; }
	public float GetThrottleInput() { return throttleInput; }
	public float GetBrakeInput() { return brakeInput; }

	public void shiftUp() {
		Drivetrain.SetGear(Drivetrain.GetGear() + 1);
	}

	/// <summary>
	/// Speed in km/h.
	/// </summary>
	public float GetCarSpeed() {
		return body.velocity.magnitude * 3.6f;
	}

	public IRDSWheel[] GetIRDSWheels() {
		return GetComponentsInChildren<IRDSWheel>();
	}

	public IRDSSoundController GetSoundController() {
		return soundController;
	}

	public void SetPlayerSettings(IRDSPlayerSettings settings) {
		controllerInputDigital = settings.controlDigital;
		startEngine = settings.startEngineOnStart;
		if (Drivetrain) {
			Drivetrain.automatic = settings.automaticGearShifting;
			Drivetrain.automaticClucth = settings.automaticClutch;
		}
		enableTCL = settings.enableTCL;
		tcl = settings.tcl;
		tclMinSpd = settings.tclMinSpd;
		enableABS = settings.enableABS;
		abs = settings.abs;
		enableESC = settings.enableESC;
		esc = settings.esc;
		enableSteerHelp = settings.enableSteerHelp;
		steerHelp = settings.steerHelp;
	}
}
