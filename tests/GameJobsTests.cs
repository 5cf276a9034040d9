using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IRDS.AI;
using IRDS.Game;
using IRDS.Camara;
using BeautifulTransitions.Scripts.Transitions.Components.Screen;
using Xunit;

/// <summary>
/// One test for each of the game's own jobs, run on the example scene or on the objects a job
/// needs, joined the way the program joins them.
/// </summary>
public class GameJobsTests
{
	/// <summary>
	/// Returns the first driver flagged as the player, in the order GetAllDrivers gives, or null
	/// when there is none, so a test on a scene without a player fails at its first use of the
	/// result.
	/// </summary>
	internal static IRDSCarControllerAI PlayerOf(RaceScene scene)
	{
		foreach (IRDSCarControllerAI driver in scene.statistics.GetAllDrivers())
			if (driver.IsPlayer) return driver;
		return null;
	}

	/// <summary>
	/// Uses the same scan as PlayerOf but takes the first non-player; with several rivals, which
	/// one comes back depends on the order of the driver list.
	/// </summary>
	internal static IRDSCarControllerAI RivalOf(RaceScene scene)
	{
		foreach (IRDSCarControllerAI driver in scene.statistics.GetAllDrivers())
			if (!driver.IsPlayer) return driver;
		return null;
	}

	/// <summary>
	/// Projects the velocity on the car's heading, so the result is positive going forward,
	/// negative when rolling backwards and zero for a pure sideways slide.
	/// </summary>
	internal static float ForwardSpeed(IRDSCarControllerAI car)
	{
		return Vector3.Dot(car.GetComponent<Rigidbody>().velocity, car.transform.forward);
	}

	/// <summary>
	/// The handler is attached here, so only errors and exceptions logged after the call are
	/// gathered, and the list keeps growing for as long as the handler stays subscribed.
	/// </summary>
	internal static List<string> Errors()
	{
		List<string> errors = new List<string>();
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
		return errors;
	}

	/// <summary>
	/// A dot product above 0.9998 between unit vectors puts the point within about 1.15 degrees of
	/// the camera's forward axis, since acos 0.9998 is about 0.02 rad.
	/// </summary>
	static bool LooksAt(Transform camera, Transform point)
	{
		return Vector3.Dot(camera.forward, (point.position - camera.position).normalized) > 0.9998f;
	}

	[Fact]
	public void CameraControll_OrbitsEachPointInTurnThenGivesTheRaceCameraBack()
	{
		EngineHost.Reset();
		IRDSCarCamera.SetInitialView(false);
		Transform first = new GameObject("Point1").transform;
		Transform second = new GameObject("Point2").transform;
		second.position = new Vector3(100f, 0f, 0f);
		GameObject cameraObject = new GameObject("Main Camera");
		// The object stays inactive while its components are added, so points is already assigned
		// when they wake up on activation below.
		cameraObject.SetActive(false);
		cameraObject.AddComponent<Camera>();
		IRDSCarCamera carCamera = cameraObject.AddComponent<IRDSCarCamera>();
		carCamera.forceFreeCamera = true;
		cameraObject.AddComponent<WipeScreen>();
		CameraControll intro = cameraObject.AddComponent<CameraControll>();
		intro.points = new List<Transform> { first, second };
		cameraObject.SetActive(true);
		Transform camera = cameraObject.transform;

		Run.Seconds(2f);
		Assert.True(LooksAt(camera, first));
		// The point started with zero yaw, so a yaw above 15 degrees shows that the intro turned
		// the point itself while circling it.
		Assert.True(first.eulerAngles.y > 15f, "the camera orbits the first point");
		Run.Seconds(5f);
		Assert.True(LooksAt(camera, second), "after 5 s the camera moves on to the second point");
		Assert.True(second.eulerAngles.y > 15f);
		Assert.True(carCamera.forceFreeCamera);
		Run.Until(() => !carCamera.forceFreeCamera, 5f);
		Assert.True(Time.time > 10f, "the race camera comes back after the last point");
	}

	[Fact]
	public void CameraPosition_FollowsItsRootsXZAtItsStartingHeight()
	{
		RaceScene scene = RaceScene.Build(1, 1, RaceModes.Race);
		Transform car = PlayerOf(scene).transform;
		Transform anchor = car.Find("ExteriorViewB");
		// Recording the start lets the test first require more than 3 m of travel, so an anchor
		// that never moved cannot pass.
		Vector3 start = car.position;
		Run.Until(() => IRDSStatistics.GetCanRace(), 10f);
		Run.Seconds(2f);
		Assert.True(Vector3.Distance(start, car.position) > 3f);
		// The car keeps its height on the flat ground, so an anchor that tracks x and z while
		// holding its first height is expected exactly 2.5 m above the car.
		Vector3 expected = car.position + new Vector3(0f, 2.5f, 0f);
		Assert.True(Vector3.Distance(expected, anchor.position) < 0.001f, "anchor at " + anchor.position + ", car at " + car.position);
	}

	[Fact]
	public void AutoThrottleAndAutoStartEngine_RevBeforeTheStartShiftUpOnceFollowTheBrake()
	{
		RaceScene scene = RaceScene.Build(1, 1, RaceModes.Race);
		IRDSCarControllerAI player = PlayerOf(scene);
		IRDSCarControllInput input = player.GetCarInputs();
		IRDSDrivetrain rivalEngine = RivalOf(scene).GetComponent<IRDSDrivetrain>();
		// A player at the keys with a manual gearbox: only AutoThrottle works the throttle and gears.
		player.autoThrottle = false;
		player.autoBrake = false;
		input.Drivetrain.automatic = false;
		Assert.False(rivalEngine.startEngine);

		// A single frame is enough for both engines to be started, the rival's included, well
		// before racing is allowed.
		EngineHost.Step(Run.Frame);
		Assert.True(rivalEngine.startEngine, "the engine starts on the first frame");
		Assert.True(input.Drivetrain.startEngine);
		Run.Seconds(1f);
		// Before the start the throttle is held full in first gear, which is revving on the grid;
		// once racing is allowed, the gearbox must be in second.
		Assert.Equal(1f, input.GetThrottleInput());
		Assert.Equal(1, input.Drivetrain.GetGear());
		Run.Until(() => IRDSStatistics.GetCanRace(), 10f);
		Assert.Equal(2, input.Drivetrain.GetGear());

		Run.Seconds(0.1f);
		// With a brake of 0.25, the expected throttle is 1 - 0.25 = 0.75, and no further gear
		// change may follow.
		input.setBrakeInput(0.25f);
		Run.Seconds(2f);
		Assert.Equal(0.75f, input.GetThrottleInput());
		Assert.Equal(2, input.Drivetrain.GetGear());
		Assert.False(RivalOf(scene).GetComponent<AutoThrottle>().enabled, "only the pilot car keeps it");
	}

	[Fact]
	public void DriftHelper_UpgradesNitroDriftDragAndTheFAndEKeys()
	{
		RaceScene scene = RaceScene.Build(1, 1, RaceModes.Race);
		// Scaling the first car's TopSpeed by 1.5 gives the player 180 x 1.5 = 270, while the
		// rival keeps the unscaled 180.
		scene.gameManager.Cars[0].CarProps["TopSpeed"] = 1.5f;
		IRDSCarControllerAI player = PlayerOf(scene);
		IRDSCarControllInput input = player.GetCarInputs();
		IRDSDriftHelper helper = player.GetComponent<IRDSDriftHelper>();
		Rigidbody body = player.GetComponent<Rigidbody>();
		EngineHost.Step(Run.Frame);
		Assert.Equal(270f, input.topSpeedLimit, 3);
		Assert.Equal(180f, RivalOf(scene).GetCarInputs().topSpeedLimit, 3);

		// Nitro: the flame and a push far above what the engine alone gives (5 m/s^2).
		Run.Until(() => IRDSStatistics.GetCanRace(), 10f);
		Run.Seconds(0.5f);
		// Auto brake is turned off and the brake zeroed, so nothing holds the car back during the
		// nitro burst.
		player.autoBrake = false;
		input.setBrakeInput(0f);
		// A gain of more than 5 m/s in 0.5 s is an average above 10 m/s^2, twice the engine-only
		// figure.
		float before = ForwardSpeed(player);
		helper.ActiveNitro();
		Run.Seconds(0.5f);
		Assert.True(helper.nitroEffect.activeSelf);
		Assert.True(ForwardSpeed(player) - before > 5f, "nitro: " + before + " -> " + ForwardSpeed(player));
		Run.Seconds(1.6f);
		Assert.False(helper.nitroEffect.activeSelf, "the flame goes out after 2 x nitroTime");

		// Drift: a growing slide raises the angular drag by the drift angle, else it falls back.
		input.enabled = false;
		// Going 10 m/s forward and 5 m/s sideways is a slide of atan2(5, 10), about 26.6 degrees,
		// so the expected drag is 10 x 26.6 / 45, about 5.90.
		body.velocity = player.transform.forward * 10f + player.transform.right * 5f;
		EngineHost.Step(Run.Frame);
		Assert.Equal(10f * Mathf.Atan2(5f, 10f) * Mathf.Rad2Deg / 45f, body.angularDrag, 2);
		// The slide drops to atan2(2, 10), about 11.3 degrees, which is smaller than before, so
		// the drag must fall back to zero.
		body.velocity = player.transform.forward * 10f + player.transform.right * 2f;
		EngineHost.Step(Run.Frame);
		Assert.Equal(0f, body.angularDrag);
		input.enabled = true;

		// F puts the car back on its waypoint; E sends RaceEnd to the "EPM" object (the HUD).
		player.transform.position += player.transform.right * 15f;
		// The car was pushed 15 m sideways first, so ending within 2 m of a waypoint shows that F
		// moved it back.
		Run.Press(KeyCode.F);
		float nearest = float.MaxValue;
		foreach (Transform waypoint in player.NavigateTWaypoints.waypoints)
			nearest = Mathf.Min(nearest, Vector3.Distance(waypoint.position, player.transform.position));
		Assert.True(nearest < 2f, "flipped car " + nearest + " m from the track");
		// The finish panel is checked hidden first, so its showing after E can only come from the
		// key press.
		GUIManager hud = scene.guiManager.GetComponent<GUIManager>();
		Assert.False(hud.panels.finish.activeSelf);
		Run.Press(KeyCode.E);
		Assert.True(hud.panels.finish.activeSelf);
	}

	[Fact]
	public void DriftAssistant_DampsYawWithoutSteerAndAddsSteerTorqueUpToTheCap()
	{
		RaceScene scene = RaceScene.Build(1, 1, RaceModes.Race);
		IRDSCarControllerAI player = PlayerOf(scene);
		IRDSCarControllInput input = player.GetCarInputs();
		Rigidbody body = input.body;
		EngineHost.Step(Run.Frame);
		// One fixed step at 20 m/s with this yaw rate and steer; the body's own drag is 1/(1+0.05 dt)
		// and the tyres' grip takes off yawGrip * dt of the yaw rate, both put back here.
		System.Func<float, float, float> yawAfter = (yaw, steer) =>
		{
			body.velocity = player.transform.forward * 20f;
			body.angularVelocity = new Vector3(0f, yaw, 0f);
			input.setSteerInput(steer);
			EngineHost.Step(Run.Frame);
			return body.angularVelocity.y * (1f + body.angularDrag * Time.fixedDeltaTime) + yaw * IRDSCarControllInput.yawGrip * Time.fixedDeltaTime;
		};
		// If fixedDeltaTime is 0.02 s, a fast yaw of 2 without steer loses 2 x 0.02 and ends at
		// 1.96. A slow yaw of 0.2 is left alone, and a steer of 0.5 from rest adds 0.5 x 0.02 =
		// 0.01. At 3.5 the steer adds nothing because that is the cap, and the negative cases
		// mirror these.
		Assert.Equal(2f - 2f * Time.fixedDeltaTime, yawAfter(2f, 0f), 4);
		Assert.Equal(0.2f, yawAfter(0.2f, 0f), 4);
		Assert.Equal(0.5f * Time.fixedDeltaTime, yawAfter(0f, 0.5f), 4);
		Assert.Equal(3.5f, yawAfter(3.5f, 0.5f), 4);
		Assert.Equal(-0.5f * Time.fixedDeltaTime, yawAfter(0f, -0.5f), 4);
		Assert.Equal(-3.5f, yawAfter(-3.5f, -0.5f), 4);
	}

	[Fact]
	public void Wing_LiftAtTheWingDragAgainstTheVelocityDragFromLiftAndAngle()
	{
		EngineHost.Reset();
		GameObject car = new GameObject("Car");
		// The car is raised to 10 m with gravity off, so the ground clamp at y = 0 never touches
		// the body and only the wing's forces change its motion.
		car.transform.position = new Vector3(0f, 10f, 0f);
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.useGravity = false;
		// An angular drag of 0 leaves the angular velocity as the torque set it, and a mass of 100
		// turns each force into an acceleration of force / 100.
		body.angularDrag = 0f;
		body.mass = 100f;
		body.velocity = new Vector3(0f, 0f, 10f);
		GameObject wingObject = new GameObject("Wing");
		wingObject.transform.parent = car.transform;
		// This is set after parenting, so the 2 m behind is in the car's frame; the car is
		// unrotated, which puts the wing at world z = -2.
		wingObject.transform.localPosition = new Vector3(0f, 0f, -2f);
		IRDSWing wing = wingObject.AddComponent<IRDSWing>();
		wing.liftCoefficient = 2f;
		wing.angle = 1f;

		EngineHost.Step(Run.Frame);
		float drag = 4f / Mathf.PI;
		Assert.Equal(drag, wing.dragCoefficient, 4);
		// The dynamic pressure is 0.5 x 1.23 x 10^2 = 61.5. One step therefore takes 61.5 x 1.273
		// / 100 x dt off the forward speed and adds 61.5 x 2 / 100 x dt upwards. The lift of 123
		// at z = -2 gives a torque of 2 x 123 = 246 about x, divided by the mass as inertia.
		float dynamicPressure = 0.5f * 1.23f * 100f;
		Assert.Equal(10f - dynamicPressure * drag / 100f * Time.fixedDeltaTime, body.velocity.z, 3);
		Assert.Equal(dynamicPressure * 2f / 100f * Time.fixedDeltaTime, body.velocity.y, 3);
		// Lift at the wing 2 m behind the centre pitches the nose down.
		Assert.Equal(2f * dynamicPressure * 2f / 100f * Time.fixedDeltaTime, body.angularVelocity.x, 3);
	}

	[Fact]
	public void ObstaclesManager_ObstaclesOnMostWaypointsHiddenAtRaceEnd()
	{
		// A fixed seed makes the random choice of waypoints repeatable, so the 20 to 33 range is
		// checked on the same layout on every run.
		Random.InitState(3);
		RaceScene scene = RaceScene.Build(1, 1, RaceModes.Obstacles);
		GameObject obstacles = GameObject.Find("Obstacles");
		Transform[] placed = obstacles.GetComponentsInChildren<Transform>();
		// GetComponentsInChildren includes the Obstacles object's own transform first, hence the
		// minus one and the loop starting at 1.
		int count = placed.Length - 1;
		Assert.True(count >= 20 && count <= 33, count + " obstacles on 33 waypoints");
		for (int i = 1; i < placed.Length; i++)
		{
			// Each obstacle's name, minus its first two characters, must parse as a waypoint
			// number, and the full name must find a waypoint of that name under Waypoints.
			int index = int.Parse(placed[i].name.Substring(2));
			Assert.InRange(index, 1, 33);
			Vector3 waypoint = GameObject.Find("Waypoints").transform.Find(placed[i].name).position;
			Assert.True(Vector3.Distance(placed[i].position, waypoint + new Vector3(0f, 0.5f, 0f)) <= 2f);
		}

		EngineHost.Step(Run.Frame);
		Run.Press(KeyCode.E);
		Assert.False(obstacles.activeInHierarchy);
	}

	[Fact]
	public void SV_KeepsOwnedCarsCurrentCarUpgradesAndMoneyInPlayerPrefs()
	{
		EngineHost.Reset();
		GameObject car = new GameObject("Car3");
		car.AddComponent<CarProps>().speedFactor = 1;
		new GameObject("SV").AddComponent<SV>();
		Assert.NotEmpty(SV.ownedCars);
		List<string> sorted = new List<string>(SV.ownedCars);
		sorted.Sort(System.StringComparer.Ordinal);
		// The list must already be in ordinal order: a sorted copy has to equal it element for
		// element.
		Assert.Equal(sorted, SV.ownedCars);

		SV.SetCurrentCar(3);
		Assert.Equal(3, PlayerPrefs.GetInt("CurrentCar"));
		new GameObject("SV at the next start").AddComponent<SV>();
		Assert.Equal(3, SV.currentCar);
		SV.car = car;
		SV.GetCarProps();
		Assert.Equal(1, SV.speedFactor);
		SV.speedFactor = 2;
		SV.accelFactor = 3;
		SV.nitroFactor = 4;
		SV.stabiFactor = 5;
		SV.money = 900;
		SV.SetCarProps();
		// The four fields are zeroed before reading again, so the 2, 3, 4, 5 must come back
		// through SetCarProps and GetCarProps rather than from the fields left over.
		SV.speedFactor = SV.accelFactor = SV.nitroFactor = SV.stabiFactor = 0;
		SV.GetCarProps();
		Assert.Equal(new[] { 2, 3, 4, 5 }, new[] { SV.speedFactor, SV.accelFactor, SV.nitroFactor, SV.stabiFactor });
		Assert.Equal(900, PlayerPrefs.GetInt("money"));
	}

	[Fact]
	public void ImageAlpha_FadesTheImageInFromItsStartingAlpha()
	{
		EngineHost.Reset();
		GameObject go = new GameObject("Banner");
		go.SetActive(false);
		Image image = go.AddComponent<Image>();
		ImageAlpha fade = go.AddComponent<ImageAlpha>();
		fade.from = 0.2f;
		go.SetActive(true);
		Assert.Equal(0.2f, image.color.a, 3);
		// Alpha is expected to rise by about 1 per second: from 0.2 to roughly 0.6 after 0.4 s,
		// and to between 1 and 1.03 by 1.4 s.
		Run.Seconds(0.4f);
		Assert.Equal(0.6f, image.color.a, 1);
		Run.Seconds(1f);
		Assert.True(image.color.a >= 1f && image.color.a < 1.03f, "alpha " + image.color.a);

		// A fade to half stops there.
		GameObject half = new GameObject("Half");
		half.SetActive(false);
		Image halfImage = half.AddComponent<Image>();
		half.AddComponent<ImageAlpha>().to = 0.5f;
		half.SetActive(true);
		Run.Seconds(1f);
		Assert.Equal(0.5f, halfImage.color.a, 3);
	}

	[Fact]
	public void WheelSize_DrawsItsGizmoFromTheWheelRadius()
	{
		RaceScene scene = RaceScene.Build(1, 1, RaceModes.Race);
		// Errors are gathered only from here on, so anything logged while building the scene does
		// not count against the gizmo call.
		List<string> errors = Errors();
		IRDSWheelSize wheel = PlayerOf(scene).GetComponentInChildren<IRDSWheelSize>();
		// Gizmos.color is set to white first, so yellow seen afterwards must have been set by
		// OnDrawGizmos.
		Gizmos.color = Color.white;
		wheel.gameObject.SendMessage("OnDrawGizmos");
		Assert.Empty(errors);
		Assert.Equal(Color.yellow, Gizmos.color);
	}

	[Fact]
	public void GUIManager_RaceStartAndRaceEndSwitchThePanels()
	{
		RaceScene scene = RaceScene.Build(1, 1, RaceModes.Race);
		HudPanels panels = scene.guiManager.GetComponent<GUIManager>().panels;
		IRDSCarControllerAI player = PlayerOf(scene);
		// One second in, the countdown is still running and only its panel shows. The race panel
		// replaces it at the start, and the finish panel replaces that when the player's race
		// ends, within 60 s.
		Run.Seconds(1f);
		Assert.True(panels.countdown.activeSelf && !panels.gui.activeSelf);
		Run.Until(() => IRDSStatistics.GetCanRace(), 10f);
		Assert.True(panels.gui.activeSelf && !panels.countdown.activeSelf && !panels.finish.activeSelf);
		Run.Until(() => player.GetEndRace(), 60f);
		Assert.True(panels.finish.activeSelf && !panels.gui.activeSelf);
	}
}
