/*
 * Drives per-car behaviour alongside the IRDS AI and input components: drift feel, player
 * steering, engine sound, nitro effects, respawning and collision particles. Start caches
 * components and sets up sound and upgrades differently for the player car and for opponents, then
 * schedules repeating checks with InvokeRepeating. FixedUpdate scales angular drag with the drift
 * angle, and Update turns the chosen control source into steerValue, which CarController smooths
 * into carInput. The speed and wrong-way checks start RespawnCar, which reschedules those checks
 * through RestartInvoking. hitObj is shared by OnCollisionEnter and DespawnObject so that only one
 * hit effect exists at a time.
 */
using UnityEngine;
using System.Collections;
using IRDS.Game;
using IRDS.AI;

public class IRDSDriftHelper : MonoBehaviour
{

	/// <summary>
	/// Drift angle in degrees at which angular drag reaches maxAngularDrag; Mathf.Lerp clamps, so
	/// larger angles stay at the maximum.
	/// </summary>
	public float maxDriftAngle = 45f;
	public float maxAngularDrag = 10f;
	public float minAngularDrag = 0f;
	/// <summary>
	/// Seconds of nitro push; the flame stays visible for twice this. The player's value is scaled
	/// by the Nitro upgrade.
	/// </summary>
	public float nitroTime = 1f;
	public float speedCheckRate = 0.2f;
	public float reverseCheckRate = 0.5f;
	public float wrongWayCheckRate = 1f;
	public float nitroSpeed = 100f;

	/// <summary>
	/// Signed angle in degrees between the car's forward axis and its velocity, as of the last
	/// FixedUpdate.
	/// </summary>
	private float driftAngle = 0f;
	/// <summary>
	/// Seconds spent below speed 1, advanced by speedCheckRate on each CheckSpeed call.
	/// </summary>
	private float timerS = 0f;


	private Transform myTransform;
	private IRDSCarControllInput carInput;
	private IRDSCarControllerAI ai;

	public GameObject nitroEffect;
	

	#region Car Controll
	public int maxSteerAngle = 30;

	private float steerTime = 1.5f;
	private float steerReleaseTime = 0.5f;
	private float stopTime = 2f;
	private float steerCorrectionFactor = 4f;
	/// <summary>
	/// Static, so every car shares one value; it is read as the steering input when ControlType is
	/// Buttons.
	/// </summary>
	public static int steer = 0;
	private bool isCarEngineSoundSet = false;
	private IRDSSoundController soundController;

	#region Cross Platform Input Spoof
	private float steerValue;
	#endregion
	#endregion

	/// <summary>
	/// The active hit effect; while it is non-null, OnCollisionEnter spawns nothing.
	/// </summary>
	private GameObject hitObj;

	private float steering;
	/// <summary>
	/// Added to the steer times in CarController after being multiplied by the velocity magnitude.
	/// </summary>
	private float veloSteerTime;
	private float veloSteerReleaseTime;



	/// <summary>
	/// The handlers must be removed in OnDisable in the same way, or a disabled car would keep
	/// receiving race events.
	/// </summary>
	void OnEnable()
	{
		GetComponent<IRDSCarControllerAI>().onRaceStart += RaceStart;
		GetComponent<IRDSCarControllerAI>().NavigateTWaypoints.OnLapCompleted += LapCompleted;
	}

	void OnDisable()
	{
		GetComponent<IRDSCarControllerAI>().onRaceStart -= RaceStart;
		GetComponent<IRDSCarControllerAI>().NavigateTWaypoints.OnLapCompleted -= LapCompleted;
	}

	void LapCompleted()
	{
		if (carInput.GetCarPilot()) {
			GameObject.Find("GUIManager").BroadcastMessage("LapCompleted", SendMessageOptions.DontRequireReceiver);
		}
	}

	void RaceStart()
	{
		if (carInput.GetCarPilot()) {
			GameObject.Find("GUIManager").SendMessage("RaceStart", carInput.topSpeedLimit);
		}
	}

	void RaceEnd()
	{
		if (carInput.GetCarPilot()) {
			GameObject.Find("GUIManager").SendMessage("RaceEnd", carInput.topSpeedLimit);
		}
	}

	void Start()
	{
		SetCameraView();

		myTransform = transform;
		ai = GetComponent<IRDSCarControllerAI>();
		carInput = GetComponent<IRDSCarControllInput>();
		carInput.setSteerInput(0);

		soundController = carInput.GetSoundController();
		// The engine stays muted until Update first sees the player car moving faster than 1.
		soundController.engineVolumeMultiplier = 0;


		if (!carInput.GetCarPilot()) {
			//Sound options for opponents
			soundController.masterVolume = 0;
			soundController.skidVolumeMultiplier = 0;
			soundController.scratchVolumeMultiplier = 0;
			// Opponents try to show a nitro flame every nitroTime*2 seconds, starting after 3 s;
			// ShowNitro only shows it near top speed.
			InvokeRepeating("ShowNitro", 3, nitroTime*2);

			//Set opponents car upgrades
			SetOpponentExtra();
		} else {
			// Clears the damage ignore mask for the player car by setting an empty LayerMask.
			carInput.CarDamage.ignoreLayer = default(LayerMask);

			//Set car upgrades from Garage
			SetCarUpgrades();

			InvokeRepeating("CheckSpeed", 3, speedCheckRate);
			InvokeRepeating("CheckWrongWay", 3, wrongWayCheckRate);
		}

		if (nitroEffect)
			nitroEffect.SetActive(false);

		if (GameManager.Instance.RaceMode == RaceModes.Coins) {

			// In coin mode, the CoG child gets a 1x1x1 trigger box and a CoinsTriggerManager,
			// which is flagged as the player's only on the player car.
			Transform carBodyTransform = transform.Find("CoG");

			if (carBodyTransform == null) {
				Debug.LogError("No car body founded");
			} else {
				BoxCollider coinsBox = carBodyTransform.gameObject.AddComponent<BoxCollider>();
				coinsBox.size = Vector3.one;
				coinsBox.isTrigger = true;
				CoinsTriggerManager coinsTriggerManager = carBodyTransform.gameObject.AddComponent<CoinsTriggerManager>();
				if (carInput.GetCarPilot()) {
					coinsTriggerManager.isPlayer = true;
				}
			}
		}
	}

	void SetCameraView()
	{

		//Set proper backview position for behind objects with rigidbody constraint (z)
		IRDSCameraPosition[] cameraPositions = gameObject.GetComponentsInChildren<IRDSCameraPosition>();

		// Only the camera position named ExteriorViewF gets its side offset changed.
		for (int i = 0; i < cameraPositions.Length; i++) {
			if (cameraPositions [i].name == "ExteriorViewF") {
				cameraPositions [i].distanceSides = new Vector3 (5, 5, -10);
			}
		}
	}

	private void SetNitroActive(bool flag)
	{
		//find all sub emitters under nitroEffect
		ParticleSystem[] emitters = nitroEffect.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem emitter in emitters) {
			// Play is called only when turning the flame on; emission is switched on or off in
			// both cases.
			if (flag)
				emitter.Play();
			Debug.Log(emitter.name + " " + flag);
			emitter.enableEmission = flag;
		}
	}

	private void SetOpponentExtra()
	{
		// 1vs1 mode.
		if (GameManager.Instance.RaceMode == RaceModes.OneVsOne) {
			// Example: a topSpeedLimit of 200 becomes 240 in OneVsOne, or 180 in the Brazil_Track1
			// race with car 0.
			carInput.topSpeedLimit *= 1.2f;
			carInput.Drivetrain.SetMaxTorque(carInput.Drivetrain.GetMaxTorque() * 1.1f);
		} else if (GameManager.Instance.SelectedCarId == 0 && GameManager.Instance.RaceMode == RaceModes.Race && Application.loadedLevelName == "Brazil_Track1") {
			carInput.topSpeedLimit *= 0.9f;
			carInput.Drivetrain.SetMaxTorque(carInput.Drivetrain.GetMaxTorque() * 0.9f);
		}
	}

	private void SetCarUpgrades()
	{
		// Each garage stat multiplies the base value; for example, TopSpeed 1.1 on a limit of 200
		// gives 220.
		carInput.topSpeedLimit *= GameManager.Instance.Cars[GameManager.Instance.SelectedCarId].CarProps["TopSpeed"];
		carInput.Drivetrain.SetMaxTorque(carInput.Drivetrain.GetMaxTorque() * GameManager.Instance.Cars[GameManager.Instance.SelectedCarId].CarProps["Acceleration"]);

		for (int i = 0; i < carInput.GetIRDSWheels().Length; i++) {
			carInput.GetIRDSWheels()[i].SetSpringForceRatio(carInput.GetIRDSWheels()[i].GetSpringForceRatio() * GameManager.Instance.Cars[GameManager.Instance.SelectedCarId].CarProps["Stability"]);
		}

		nitroTime *= GameManager.Instance.Cars[GameManager.Instance.SelectedCarId].CarProps["Nitro"];
	}

	void FixedUpdate()
	{
		if (IRDSStatistics.GetCanRace()) {
			// Local velocity: x is sideways and z is forward.
			Vector3 localVelocity = myTransform.InverseTransformDirection(myTransform.GetComponent<Rigidbody>().velocity);

			// Drift angle.
			float lastAngle = Mathf.Abs(driftAngle);
			// Example: local x=1 and z=1 give 45 degrees.
			driftAngle = Mathf.Atan2(localVelocity.x, localVelocity.z) * Mathf.Rad2Deg;

			// Steering instability
			if (carInput.GetCarSpeed() > 1 && carInput.Drivetrain.GetGear() > 0 && lastAngle < Mathf.Abs(driftAngle)) {
				//Setting the drift instability according to the drift angle.
				myTransform.GetComponent<Rigidbody>().angularDrag = Mathf.Lerp(minAngularDrag, maxAngularDrag, Mathf.Abs(driftAngle) / maxDriftAngle);
			} else {
				//Default value
				myTransform.GetComponent<Rigidbody>().angularDrag = minAngularDrag;
			}
		}
	}

	void Update()
	{
		//sound
		if (carInput.GetCarSpeed() > 1 && carInput.GetCarPilot() && !isCarEngineSoundSet) {
			soundController.engineVolumeMultiplier = 1;
			isCarEngineSoundSet = true;
		}

		//End race;
		if (ai.GetEndRace()) {
			soundController.engineVolumeMultiplier = 0;
			nitroEffect.SetActive(false);
			//Stop the car
			carInput.setSteerInput(0);
			carInput.setThrottleInput(0);

			if (stopTime > 0) {
				stopTime -= Time.deltaTime;
				carInput.setBrakeInput(0.2f);
			} else {
				GetComponent<IRDSDrivetrain>().enabled = false;
				ai.enabled = false;
				carInput.setBrakeInput(1);
				carInput.setHandBrakeInput(1);
			}

			CancelInvoke();
		} else {
			if (GameManager.Instance.ControlType == ControlTypes.Accelerometer) {
				steerValue = Input.acceleration.x;
			} else if (GameManager.Instance.ControlType == ControlTypes.Buttons) {
				steerValue = steer;
			} else if (GameManager.Instance.ControlType == ControlTypes.Wheel) {
				steerValue = SteeringWheel2.steerValue;
			}
		}
			
		if (carInput.GetCarPilot() && !ai.GetEndRace())
			CarController();


		// F flips the player car; E sends RaceEnd to the object tagged EPM.
		if (Input.GetKeyDown(KeyCode.F) && carInput.GetCarPilot())
			ai.FlipCar();

		if (Input.GetKeyDown(KeyCode.E)) {
			GameObject.FindWithTag("EPM").SendMessage("RaceEnd");
		}
	}


	/// <summary>
	/// Cancels every pending invoke on this component, including DisableNitro, then restarts the
	/// speed and wrong-way checks after t seconds.
	/// </summary>
	void RestartInvoking(float t)
	{
		CancelInvoke();
		InvokeRepeating("CheckSpeed", t, speedCheckRate);
		InvokeRepeating("CheckWrongWay", t, wrongWayCheckRate);
	}

	void CheckWrongWay()
	{
		// Cars slower than 1 are left to CheckSpeed.
		if (!IRDSStatistics.GetCanRace() || carInput.GetCarSpeed() < 1)
			return;

		if (ai.GetWrongWay()) {
			StartCoroutine(RespawnCar());
		}
	}
	void CheckReverse()
	{
		if (!IRDSStatistics.GetCanRace())
			return;
		// Gear 0 triggers a respawn.
		if (carInput.Drivetrain.GetGear() == 0) {
			StartCoroutine(RespawnCar());
		}
	}


	void CheckSpeed()
	{
		if (!IRDSStatistics.GetCanRace())
			return;
		// With the default rate of 0.2 s, it takes about one second of consecutive slow checks to
		// trigger a respawn; any faster check resets the count.
		if (carInput.GetCarSpeed() < 1)
			this.timerS += this.speedCheckRate;
		else
			this.timerS = 0;

		if (this.timerS >= 1) {
			this.timerS = 0;
			StartCoroutine(RespawnCar());
		}
	}


	IEnumerator RespawnCar()
	{
		// Acts only when FlipCar reports success. The checks are delayed by the same 0.5 s so they
		// cannot fire again while velocity is being held at zero every frame.
		if (ai.FlipCar()) {
			nitroEffect.SetActive(false);

			float timer = 0.5f;
			RestartInvoking(timer);
			GameObject respawnEffect = PoolManager.Pools["Particles"].Spawn("CycloneLight", myTransform.position, Quaternion.identity);
			PoolManager.Pools["Particles"].Despawn(respawnEffect, 0.7f);
			AudioManager.Play2D("Respawn");

			while (timer > 0) {
				timer -= Time.deltaTime;
				myTransform.GetComponent<Rigidbody>().velocity = Vector3.zero;
				yield return null;
			}
		}
	}

	void ShowCar()
	{
		gameObject.SetActive(true);
	}


	public void ShowNitro()
	{
		// Example: with a limit of 200, the flame shows at speed 190 or more. Cancelling the
		// pending DisableNitro makes repeated calls extend the flame.
		if (carInput.GetCarSpeed() >= carInput.topSpeedLimit * 0.95f) {
			CancelInvoke("DisableNitro");

			nitroEffect.SetActive(true);
			Invoke("DisableNitro", nitroTime * 2);
		}
	}


	public void ActiveNitro()
	{
		StartCoroutine(Nitro(nitroTime));
	}

	IEnumerator Nitro(float timer)
	{
		// ActiveNitro passes nitroTime, so this frame wait is skipped on that path.
		if (timer < nitroTime)
			yield return null;

		if (nitroEffect) {
			nitroEffect.SetActive(true);
			Invoke("DisableNitro", nitroTime * 2);
		}
		AudioManager.Play2D("Nitro");

		while (timer >= 0) {
			// Acceleration is mass times Lerp(0, 0.3, deltaTime*2); at a deltaTime of 0.02 that is
			// 0.012 times mass per frame, so it depends on frame rate.
			myTransform.GetComponent<Rigidbody>().AddForce(myTransform.forward * myTransform.GetComponent<Rigidbody>().mass * Mathf.Lerp(0, 0.3f, Time.deltaTime * 2), ForceMode.Acceleration);
			timer -= Time.deltaTime;
			yield return null;
		}
	}

	void DisableNitro()
	{
		nitroEffect.SetActive(false);
	}

	void OnCollisionEnter(Collision collision)
	{
		if (hitObj != null)
			return;

		Vector3 sumVelocity = Vector3.zero;
		foreach (ContactPoint contact in collision.contacts) {
			// Contacts involving wheels are ignored, so normal driving makes no effects.
			if (contact.otherCollider.GetType() == typeof(WheelCollider) || contact.thisCollider.GetType() == typeof(WheelCollider)) {
				continue;
			}

			// sumVelocity builds up the relative point velocity across contacts; it is not reset
			// for each contact.
			sumVelocity += contact.thisCollider.attachedRigidbody.GetPointVelocity(contact.point);

			if (contact.otherCollider)
				if (contact.otherCollider.attachedRigidbody != null)
					sumVelocity -= contact.otherCollider.attachedRigidbody.GetPointVelocity(contact.point);

			// coef is 1 minus the absolute cosine between the relative velocity and the contact
			// normal: near 0 for head-on hits and near 1 for glancing scrapes.
			var coef = 1.0f - Mathf.Abs(Vector3.Dot(sumVelocity.normalized, contact.normal));

			// Sparks or hit
			if (coef < 0.5) {
				if (collision.collider.tag == "PAT") {
					hitObj = PoolManager.Pools["Particles"].Spawn("CartoonHit", myTransform.position + new Vector3(0, 0.5f, 0), Quaternion.identity);
					StartCoroutine(DespawnObject(hitObj, 1));
					break;
				}
			} else {
				hitObj = PoolManager.Pools["Particles"].Spawn("SparksHit", contact.point, Quaternion.identity);
				StartCoroutine(DespawnObject(hitObj, 0.5f));
				break;
			}
		}
	}

	IEnumerator DespawnObject(GameObject obj, float t)
	{
		if (hitObj == null)
			yield return null;

		// After t seconds the effect is returned to the pool and hitObj is cleared, which allows
		// the next hit effect.
		yield return new WaitForSeconds(t);
		PoolManager.Pools["Particles"].Despawn(obj);
		hitObj = null;
	}

	#region IRDSCarControllInput - Test Controll
	/// <summary>
	/// Smoothed steer value sent to carInput when the control type is not Wheel.
	/// </summary>
	public float Steering
	{
		get
		{ 
			return steering;
		}
		set
		{
			steering = value;
		}
	}

	void CarController()
	{
		SetSteerTime();

		if (GameManager.Instance.ControlType == ControlTypes.Wheel) {
			// The wheel value is scaled directly by the sensitivity factor from SetSteerTime, with
			// no smoothing.
			carInput.setSteerInput(_steerTime * steerValue);
		} else {
			Vector3 carDir = myTransform.forward;
			float fVelMag = GetComponent<Rigidbody>().velocity.magnitude;
			Vector3 velDir = GetComponent<Rigidbody>().velocity * (1f / fVelMag); // Normalize(velocity)
			// Slip angle in radians between velocity and heading; 15 degrees with a maxSteerAngle
			// of 30 gives an optimalSteering of 0.5.
			float fAngle = -Mathf.Asin(Mathf.Clamp(Vector3.Cross(velDir, carDir).y, -1, 1));
			float optimalSteering = fAngle / (maxSteerAngle * Mathf.Deg2Rad);

			if (fVelMag < 1)
				optimalSteering = 0;

			if (steerValue < Steering) {
				// Moving back toward zero uses the release rate (1/0.5 = 2 per second); steering
				// away uses 1/_steerTime. The rate grows with the distance from optimalSteering
				// times steerCorrectionFactor. The result is clamped so it never overshoots
				// steerValue.
				float time = Steering > 0 ? 1 / (steerReleaseTime + veloSteerReleaseTime * fVelMag) : 1 / (_steerTime + veloSteerTime * fVelMag);
				if (Steering > optimalSteering)
					time *= 1 + (Steering - optimalSteering) * steerCorrectionFactor;
				Steering -= time * Time.deltaTime;
				if (steerValue > Steering)
					Steering = steerValue;
			} else if (steerValue > Steering) {
				float time = Steering < 0 ? 1 / (steerReleaseTime + veloSteerReleaseTime * fVelMag) : 1 / (_steerTime + veloSteerTime * fVelMag);
				if (Steering < optimalSteering)
					time *= 1 + (optimalSteering - Steering) * steerCorrectionFactor;
				Steering += time * Time.deltaTime;
				if (steerValue < Steering)
					Steering = steerValue;
			}
			carInput.setSteerInput(Steering);
		}
	}

	void SetSteerTime()
	{
		// Buttons and accelerometer: sensitivity 0.5 gives 1.5 s, 1 gives 0.75 s and 0 gives 2.25
		// s. Wheel: 0 gives 0.5, 0.5 gives 0.75 and 1 gives 1.0, used as a multiplier.
		if (GameManager.Instance.ControlType == ControlTypes.Buttons) { //ButtonsSenz 0.5(default) - 1(max sense) 
			if (GameManager.Instance.ButtonsSens >= 0.5f) {
				_steerTime = steerTime - (GameManager.Instance.ButtonsSens - 0.5f) * steerTime;
			} else {
				_steerTime = steerTime + Mathf.Abs(GameManager.Instance.ButtonsSens - 0.5f) * steerTime;
			}
		} else if (GameManager.Instance.ControlType == ControlTypes.Accelerometer) { //AccelSens 0.5(default) - 1(max sens)
			if (GameManager.Instance.AccelSens >= 0.5f) {
				_steerTime = steerTime - (GameManager.Instance.AccelSens - 0.5f) * steerTime;
			} else {
				_steerTime = steerTime + Mathf.Abs(GameManager.Instance.AccelSens - 0.5f) * steerTime;
			}
		} else if (GameManager.Instance.ControlType == ControlTypes.Wheel) { //WheelSens 0 - 1 
			if (GameManager.Instance.WheelSens >= 0.5f) {
				_steerTime = 0.75f + (GameManager.Instance.WheelSens - 0.5f) * 0.5f;
			} else {
				_steerTime = 0.75f - Mathf.Abs((GameManager.Instance.WheelSens - 0.5f)) * 0.5f;
			}
		}
	}

	/// <summary>
	/// Set each frame by SetSteerTime before CarController reads it; for any other control type it
	/// keeps its previous value.
	/// </summary>
	private float _steerTime;




	#endregion
}
