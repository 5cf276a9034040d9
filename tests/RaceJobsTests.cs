/*
 * Every test builds the example scene through Scene, which fixes the random seed to 7 and uses
 * Race mode. Each then steps simulated time with Run and EngineHost and checks one race job
 * against IRDSManager, IRDSStatistics, IRDSPlacingCars-style grid data and IRDSCarCamera. The
 * internal helpers Cars, Logs and SecondPlayer give the cars, a log capture and a bare second
 * player, and other test classes can reuse them. Where a test drives the start itself, it disables
 * or overrides StartRaceAutomatically, RestartRace or startRaceManually first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IRDS.AI;
using IRDS.Game;
using IRDS.Camara;
using Xunit;

/// <summary>
/// One test for each race job, run in the example scene.
/// </summary>
public class RaceJobsTests
{
	// The example scene with repeatable draws (grid slots, skills, car numbers).
	internal static RaceScene Scene(int laps, int aiCars, int gridSlots = 8)
	{
		UnityEngine.Random.InitState(7);
		return RaceScene.Build(laps, aiCars, RaceModes.Race, gridSlots);
	}

	internal static IRDSCarControllerAI[] Cars(RaceScene scene)
	{
		// OpponentsVar holds every car, the player's included, so three AI cars give four entries.
		return scene.manager.OpponentsVar.ToArray();
	}

	internal static List<string> Logs()
	{
		List<string> logs = new List<string>();
		// From this call on, every logged message is collected in arrival order. Messages logged
		// before the call are not included.
		Application.logMessageReceived += (message, stack, type) => logs.Add(message);
		return logs;
	}

	internal static IRDSPlayerSettings SecondPlayer()
	{
		// An empty color array and a default control assignment are enough for the placement calls
		// under test.
		return new IRDSPlayerSettings { playerName = "Second", selectedCarColor = new Color32[0], controlAsigments = new IRDSControlAsigment() };
	}

	[Fact]
	public void PlaceCars_PutsPlayerAndAICarsOnDistinctGridSlotsAndRegistersThem()
	{
		RaceScene scene = Scene(2, 3);
		IRDSCarControllerAI[] cars = Cars(scene);

		Assert.Equal(4, cars.Length);
		IRDSCarControllerAI player = Assert.Single(cars, c => c.IsPlayer);
		Assert.Equal("Player", player.driverName);
		Assert.True(player.GetCarInputs().carPilot);
		IRDSCarControllerAI[] ai = cars.Where(c => !c.IsPlayer).ToArray();
		// The AI drivers get their names in the settings' order.
		Assert.Equal(new[] { "Alba", "Bruno", "Chen" }, ai.Select(c => c.driverName));
		Assert.All(ai, c => Assert.False(c.GetCarInputs().carPilot));
		// Each on its own slot (the grid's own transform is index 0 of gridPositions).
		Assert.Equal(4, cars.Select(c => c.myGridPosition).Distinct().Count());
		// The slot index is shifted by one because index 0 is the grid itself. For example,
		// myGridPosition 0 sits on gridPositions[1].
		Assert.All(cars, c => Assert.True(Vector3.Distance(scene.placeCars.gridPositions[c.myGridPosition + 1].position, c.transform.position) < 0.01f));
		Assert.Equal(4, cars.Select(c => c.carNumber).Where(n => !string.IsNullOrEmpty(n)).Distinct().Count());
		// Skill rolled within the driver settings, paint from the settings, respawn settings applied.
		Assert.All(cars, c => Assert.InRange(c.CorneringSpeedFactor, 1.5f, 1.6f));
		for (int i = 0; i < ai.Length; i++)
		{
			// The i-th AI car takes the i-th colour of carAiColors.
			Assert.Equal((Color)scene.settings.carAiColors[i], ai[i].transform.Find("Body").GetComponent<MeshRenderer>().materials[0].color);
			Assert.True(ai[i].respawn);
		}
		Assert.Equal((Color)scene.settings.firstPlayerSettings.selectedCarColor[0], player.transform.Find("Body").GetComponent<MeshRenderer>().materials[0].color);
		// The statistics know exactly the same cars as the manager, compared in ID order.
		Assert.Equal(cars.OrderBy(c => c.GetInstanceID()), scene.statistics.GetAllDrivers().OrderBy(c => c.GetInstanceID()));
	}

	[Fact]
	public void AddedAndRegisteredCarsAreKnownEverywhereAndRemoveCarFreesTheirSlots()
	{
		RaceScene scene = Scene(2, 3);
		// A tenth of a second lets the placed cars finish their setup before more are added.
		Run.Seconds(0.1f);
		IRDSCarControllerAI[] placed = Cars(scene);

		IRDSCarControllerAI ai = scene.placeCars.AddNewAICar(scene.car, new Color(0, 1, 0), "Newcomer");
		IRDSCarControllerAI second = scene.placeCars.AddNewPlayerCar(scene.car, SecondPlayer(), "Second");
		GameObject byHand = Object.Instantiate(scene.car, RaceScene.TrackPoint(0f), Quaternion.identity);
		IRDSCarControllerAI registered = byHand.GetComponent<IRDSCarControllerAI>();
		// The hand-made car is registered with true, and afterwards it reports isNetworkCar.
		Assert.True(scene.placeCars.RegisterNewCar(registered, true));
		Run.Seconds(0.1f);

		// The added cars take the first free slots; the registered one stays where it is.
		Assert.Equal(new[] { 4, 5 }, new[] { ai.myGridPosition, second.myGridPosition });
		// Grid positions 4 and 5 follow the four placed cars on 0 to 3. Grid position 4 sits on
		// gridPositions[5], shifted by one as above.
		Assert.True(Vector3.Distance(scene.placeCars.gridPositions[5].position, ai.transform.position) < 0.5f);
		Assert.True(Vector3.Distance(RaceScene.TrackPoint(0f), registered.transform.position) < 0.5f);
		Assert.Equal("Newcomer", ai.driverName);
		Assert.False(ai.IsPlayer || ai.GetCarInputs().carPilot);
		Assert.Equal("Second", second.driverName);
		Assert.True(second.IsPlayer && second.GetCarInputs().carPilot);
		Assert.True(registered.isNetworkCar);
		foreach (IRDSCarControllerAI car in new[] { ai, second, registered })
		{
			Assert.Contains(car, scene.manager.OpponentsVar);
			Assert.Contains(car, scene.statistics.GetAllDrivers());
			// Each car already on the grid also learns about the new ones.
			Assert.All(placed, p => Assert.Contains(car, p.OpponentsVar));
			// changeTarget with the car's input ID makes that car the current car.
			scene.carCamera.changeTarget(car.GetCarInputs().GetInstanceID());
			Assert.Same(car, IRDSStatistics.GetCurrentCar());
		}
		// A car already racing is handed to a player and back to the AI.
		Assert.Same(registered, scene.placeCars.AddNewPlayerCar(registered, SecondPlayer(), "Taken"));
		Assert.True(registered.IsPlayer && registered.GetCarInputs().carPilot);
		scene.placeCars.AddNewAICar(registered, new Color(0, 1, 0), "Given");
		Assert.False(registered.IsPlayer || registered.GetCarInputs().carPilot);
		Assert.Equal("Given", registered.driverName);

		Assert.True(scene.placeCars.RemoveCar(ai));
		// With false, RemoveCar unregisters the car and frees its slot but leaves the object
		// alive, as the next checks show.
		Assert.True(scene.placeCars.RemoveCar(second, false));
		Run.Seconds(0.1f);
		// Unity's overloaded == reports a destroyed object as null.
		Assert.True(ai == null);
		Assert.True(second != null);
		Assert.False(scene.placeCars.usedGridPosition[4] || scene.placeCars.usedGridPosition[5]);
		foreach (IRDSCarControllerAI car in new[] { ai, second })
		{
			Assert.DoesNotContain(car, scene.manager.OpponentsVar);
			Assert.DoesNotContain(car, scene.statistics.GetAllDrivers());
			Assert.All(placed, p => Assert.DoesNotContain(car, p.OpponentsVar));
		}
	}

	[Fact]
	public void RestartRace_KeysRebuildOrRegridTheCarsAndSpaceListsTheDrivers()
	{
		RaceScene scene = Scene(2, 3);
		Run.Until(IRDSStatistics.GetCanRace, 15);
		// Three seconds of racing make the total times nonzero, so the reset after Y can be seen.
		Run.Seconds(3);
		IRDSCarControllerAI[] before = Cars(scene);

		// Y: the same cars back on the grid, their race reset, the countdown needed again.
		Run.Press(KeyCode.Y);
		Assert.False(IRDSStatistics.GetCanRace());
		Assert.Equal(before.OrderBy(c => c.GetInstanceID()), Cars(scene).OrderBy(c => c.GetInstanceID()));
		Transform[] slots = scene.placeCars.GetGridPositions();
		// Each car must sit on one of grid slots 1 to 4, with slot 0 being the grid's own
		// transform.
		Assert.All(before, c => Assert.Contains(slots.Skip(1).Take(4), s => Vector3.Distance(s.position, c.transform.position) < 0.5f));
		Assert.All(before, c => Assert.Equal(0f, c.GetTotalTime()));
		Run.Until(IRDSStatistics.GetCanRace, 10);
		// The camera follows the player's car again, with its views.
		IRDSCarControllerAI player = before.Single(c => c.IsPlayer);
		Assert.Same(player, IRDSStatistics.GetCurrentCar());
		Assert.Same(player.transform, scene.carCamera.GetTarget().root);

		// R: new cars on the grid, the initial view again until a key skips it.
		Run.Press(KeyCode.R);
		IRDSCarControllerAI[] rebuilt = Cars(scene);
		Assert.Equal(4, rebuilt.Length);
		// R destroys the old cars, so each compares equal to null.
		Assert.All(before, c => Assert.True(c == null));
		Assert.Equal(rebuilt.OrderBy(c => c.GetInstanceID()), scene.statistics.GetAllDrivers().OrderBy(c => c.GetInstanceID()));
		Assert.All(rebuilt, c => Assert.True(Vector3.Distance(slots[c.myGridPosition + 1].position, c.transform.position) < 0.5f));
		Assert.False(IRDSStatistics.GetCanRace());
		Assert.True(IRDSCarCamera.GetInitialView());
		// Return skips the initial view, and then the countdown runs again.
		Run.Press(KeyCode.Return);
		Run.Until(IRDSStatistics.GetCanRace, 10);

		// Space: name, grid slot and race position of each driver.
		List<string> logs = Logs();
		Run.Press(KeyCode.Space);
		// Each line is the car name, two spaces, the grid slot, a space and the race position.
		// Comparing sorted lists makes the check ignore print order.
		Assert.Equal(rebuilt.Select(c => c.GetCarName() + "  " + c.myGridPosition + " " + c.racePosition).OrderBy(l => l), logs.OrderBy(l => l));
	}

	[Fact]
	public void Countdown_TicksThenStartsEveryCarAtTheSameTime()
	{
		RaceScene scene = Scene(2, 3);
		IRDSCarControllerAI[] cars = Cars(scene);
		int startingCounts = 0, raceStarts = 0, carStarts = 0;
		List<int> ticks = new List<int>();
		float[] timesAtStart = null;
		scene.statistics.onStartingInitialCount += () => startingCounts++;
		scene.statistics.onInitialCounting += ticks.Add;
		scene.statistics.onRaceStart += () => { raceStarts++; timesAtStart = cars.Select(c => c.GetTotalTime()).ToArray(); };
		foreach (IRDSCarControllerAI car in cars) car.onRaceStart += () => carStarts++;

		// Tick 3 arrives within 15 s while the race still cannot start. The -1 tick then follows
		// within 3 s and starts it.
		Run.Until(() => ticks.Contains(3), 15);
		Assert.False(IRDSStatistics.GetCanRace());
		Run.Until(() => ticks.Contains(-1), 3);

		Assert.Equal(new[] { 1, 2, 3, -1 }, ticks);
		Assert.Equal(1, startingCounts);
		Assert.Equal(1, raceStarts);
		Assert.Equal(cars.Length, carStarts);
		Assert.True(IRDSStatistics.GetCanRace());
		// At the moment of the start every total time is still 0.
		Assert.All(timesAtStart, t => Assert.Equal(0f, t));
		float total = cars[0].GetTotalTime();
		Assert.True(total > 0.5f);
		// All cars started in the same frame, so their totals stay equal.
		Assert.All(cars, c => Assert.Equal(total, c.GetTotalTime()));
	}

	[Fact]
	public void Standings_RankTheCarsAndRelayTheCurrentCarsLapsPositionAndWrongWay()
	{
		RaceScene scene = Scene(2, 3);
		List<int> laps = new List<int>(), currentPositions = new List<int>();
		List<bool> wrongWay = new List<bool>();
		int positionChanges = 0;
		scene.statistics.onCurrentCarLapCompleted += laps.Add;
		scene.statistics.onCurrentCarPositionChange += currentPositions.Add;
		scene.statistics.onCurrentCarWrongWay += wrongWay.Add;
		scene.statistics.onRacePositionChanged += (from, to) => positionChanges++;

		// Waits for the current car's second lap, up to 40 s.
		Run.Until(() => laps.Contains(2), 40);

		IRDSCarControllerAI[] drivers = scene.statistics.GetAllDrivers();
		// GetAllDrivers returns the drivers sorted by race position.
		Assert.Equal(new[] { 1, 2, 3, 4 }, drivers.Select(d => d.racePosition));
		for (int i = 1; i < drivers.Length; i++) Assert.True(drivers[i - 1].Position <= drivers[i].Position);
		// At least four position changes were reported while the cars ran the first lap.
		Assert.True(positionChanges >= 4);
		IRDSCarControllerAI current = IRDSStatistics.GetCurrentCar();
		Assert.True(current.IsPlayer);
		Assert.Equal(new[] { 1, 2 }, laps);
		Assert.Equal(current.racePosition, currentPositions.Last());
		Assert.Equal(current.racePosition, scene.statistics.GetCurrentCarPosition());
		string time = scene.statistics.GetCurrentCarTotalTimeString();
		Assert.Matches(@"^00:\d\d:\d\d$", time);
		// The middle field is the whole seconds of the total time. For example, 27.4 s gives
		// "00:27:..".
		Assert.Equal(Mathf.FloorToInt(current.GetTotalTime()), int.Parse(time.Substring(3, 2)));

		// Driving against the track for a moment, then along it again.
		Rigidbody body = current.GetComponent<Rigidbody>();
		// One frame against the track sets wrong way and one frame along it clears it. Each change
		// is reported once.
		body.velocity = -body.velocity;
		EngineHost.Step(Run.Frame);
		Assert.Equal(new[] { true }, wrongWay);
		body.velocity = -body.velocity;
		EngineHost.Step(Run.Frame);
		Assert.Equal(new[] { true, false }, wrongWay);
	}

	[Fact]
	public void RaceEnd_StopsEveryCarAndHandsThePlayerCarBack()
	{
		// One lap keeps the race short.
		RaceScene scene = Scene(1, 3);
		List<string> logs = Logs();
		IRDSCarControllerAI[] cars = Cars(scene);
		IRDSCarControllerAI player = cars.Single(c => c.IsPlayer);
		int ends = 0;
		foreach (IRDSCarControllerAI car in cars) car.onRaceEnd += () => ends++;
		HudPanels hud = scene.guiManager.GetComponent<GUIManager>().panels;

		// The AI drives every car (the player's through its aids) round the lap.
		Run.Until(player.GetEndRace, 40);
		// One more frame lets the end-of-race handoff run.
		EngineHost.Step(Run.Frame);
		Assert.True(player.GetCarInputs().GetCarPilot());
		Assert.Contains("OnRaceEnd, giving control back to player", logs);
		// EndRaceForceStop takes the AI off at once (IRDSDriftHelper only after its stop time).
		Assert.False(player.enabled);
		Assert.True(hud.finish.activeSelf);
		Assert.False(hud.gui.activeSelf);

		Run.Until(() => cars.All(c => c.GetEndRace()), 30);
		// After every car finishes, four more seconds let all cars come to a stop.
		Run.Seconds(4);
		Assert.Equal(4, ends);
		// Each car's FinishRaceEventTest and the player's FinishRaceEventGlobal.
		Assert.Equal(5, logs.Count(l => l == "FINISHED!"));
		// Only the player's car logs the OnRaceEnd handoff.
		Assert.Single(logs, l => l.StartsWith("OnRaceEnd"));
		Assert.All(cars.Where(c => !c.IsPlayer), c => Assert.False(c.GetCarInputs().GetCarPilot()));
		Assert.All(cars, c => Assert.False(c.enabled || c.GetComponent<IRDSDrivetrain>().enabled));
		// Each stopped car keeps full brake and ends below 1 m/s.
		Assert.All(cars, c => Assert.Equal(1f, c.GetCarInputs().GetBrakeInput()));
		Assert.All(cars, c => Assert.True(c.GetComponent<Rigidbody>().velocity.magnitude < 1f));
		IRDSCarControllerAI[] standings = scene.statistics.GetAllDrivers();
		// Standings end in rising total time, so the fastest car comes first.
		for (int i = 1; i < standings.Length; i++) Assert.True(standings[i - 1].GetTotalTime() <= standings[i].GetTotalTime());
	}

	[Fact]
	public void CarCamera_FliesTheTrackUntilAKeyThenChasesAndSwitchesViewsAndTargets()
	{
		RaceScene scene = Scene(2, 3);
		((StartRaceAutomatically)Object.FindObjectOfType(typeof(StartRaceAutomatically))).enabled = false;
		IRDSCarCamera camera = scene.carCamera;
		IRDSCarControllerAI player = Cars(scene).Single(c => c.IsPlayer);
		bool counting = false;
		scene.statistics.onStartingInitialCount += () => counting = true;

		Run.Seconds(3);
		Assert.True(IRDSCarCamera.GetInitialView());
		Assert.Equal("DummyCamTarget", camera.GetTarget().name);
		// Three seconds in, the view flies a dummy target more than 20 from the start line, and no
		// countdown has begun.
		Assert.True(Vector3.Distance(camera.GetTarget().position, RaceScene.TrackPoint(RaceScene.StartLine)) > 20f);
		Assert.False(counting);

		// Return ends the fly-over and starts the countdown in the same step.
		Run.Press(KeyCode.Return);
		Assert.False(IRDSCarCamera.GetInitialView());
		Assert.True(counting);
		Run.Seconds(2);
		Assert.Same(player, IRDSStatistics.GetCurrentCar());
		Assert.Same(player.transform, camera.GetTarget().root);
		Assert.True(Vector3.Distance(camera.transform.position, player.transform.position) < 10f);

		// The first changeView from the chase gives ExteriorViewF.
		Assert.Equal("ExteriorViewF", camera.changeView().name);
		// The front anchor is a side view: it keeps beside the car while the car drives away.
		Run.Until(IRDSStatistics.GetCanRace, 6);
		Run.Seconds(3);
		Assert.True(player.GetCarInputs().GetCarSpeed() > 30f);
		// The camera's position in the target's local space stays within 6 of distanceSides even
		// at more than 30 m/s.
		Assert.True(Vector3.Distance(camera.GetTarget().InverseTransformPoint(camera.transform.position), camera.GetTarget().GetComponent<IRDSCameraPosition>().distanceSides) < 6f);
		Assert.Equal("ExteriorViewB", camera.changeView("ExteriorViewB").name);
		// Without an argument, changeTarget moves to another car.
		camera.changeTarget();
		IRDSCarControllerAI other = IRDSStatistics.GetCurrentCar();
		Assert.NotSame(player, other);
		Assert.Same(other.transform, camera.GetTarget().root);
		camera.ChangeToPlayerCar();
		Assert.Same(player, IRDSStatistics.GetCurrentCar());

		// A removed car is skipped when cycling, an added one is reached again.
		camera.RemoveOpponent(other.GetCarInputs());
		HashSet<IRDSCarControllerAI> seen = new HashSet<IRDSCarControllerAI>();
		for (int i = 0; i < 4; i++) { camera.changeTarget(); seen.Add(IRDSStatistics.GetCurrentCar()); }
		// With one car removed, four cycles reach only the three cars left.
		Assert.Equal(3, seen.Count);
		Assert.DoesNotContain(other, seen);
		camera.AddOpponent(other.GetCarInputs());
		for (int i = 0; i < 4; i++) { camera.changeTarget(); seen.Add(IRDSStatistics.GetCurrentCar()); }
		Assert.Contains(other, seen);
	}

	[Fact]
	public void StartRaceAutomatically_EndsTheInitialViewAndTheRaceStarts()
	{
		RaceScene scene = Scene(2, 3);
		StartRaceAutomatically starter = (StartRaceAutomatically)Object.FindObjectOfType(typeof(StartRaceAutomatically));

		// Where the camera was when the view ended (the chase takes over in the same frame).
		Vector3 camera = Vector3.zero;
		// The camera position is saved each frame while the view lasts, so it holds the last
		// position before the view ended.
		Run.Until(() => { bool ended = !IRDSCarCamera.GetInitialView(); if (!ended) camera = scene.carCamera.transform.position; return ended; }, 15);
		// The view ended once the camera came within minDistanceToStartRace of the starter's
		// object.
		Assert.True(Vector3.Distance(camera, starter.transform.position) < starter.minDistanceToStartRace);
		// The starter switches itself off after ending the view.
		Assert.False(starter.enabled);
		// No key was pressed: the countdown runs all the same.
		Run.Until(IRDSStatistics.GetCanRace, 6);
	}

	[Fact]
	public void KeyPressFlipCurrentCar_FlipsOnRAndRetriesARefusedFlip()
	{
		RaceScene scene = Scene(2, 3);
		// In the example R also restarts the race; here it only flips, the cars held on the grid.
		((RestartRace)Object.FindObjectOfType(typeof(RestartRace))).enabled = false;
		// A manual start keeps the cars on the grid, so a car only moves when it is flipped.
		scene.settings.startRaceManually = true;
		Run.Until(() => IRDSStatistics.GetCurrentCar() != null, 10);
		IRDSCarControllerAI car = IRDSStatistics.GetCurrentCar();
		Vector3 grid = car.transform.position;
		// A flip puts the car on the current waypoint of its waypoint navigation.
		Vector3 respawn = car.NavigateTWaypoints.waypoints[car.NavigateTWaypoints.currentWaypoint].position;

		Run.Press(KeyCode.R);
		Assert.True(Vector3.Distance(respawn, car.transform.position) < 1f);

		// Within the respawn time FlipCar refuses; the flip is retried each frame until it is done.
		car.transform.position = grid;
		// This press falls inside the respawn time of the first flip. The car stays on the grid
		// for at least 2 s, and about 3.5 s after the press the retried flip has moved it.
		Run.Press(KeyCode.R);
		Run.Seconds(2);
		Assert.True(Vector3.Distance(grid, car.transform.position) < 0.5f);
		Run.Seconds(1.5f);
		Assert.True(Vector3.Distance(respawn, car.transform.position) < 1f);
	}

	[Fact]
	public void Singletons_FirstSettingsWinManagerResetsModeFieldsAndInitializeClearsCars()
	{
		RaceScene scene = Scene(2, 3);
		new GameObject("MoreSettings").AddComponent<IRDSLevelLoadVariables>();
		// A second settings component leaves the first one as Instance.
		Assert.Same(scene.settings, IRDSLevelLoadVariables.Instance);

		// Circuit: the other modes' fields are reset at Start.
		scene.manager.lastManStandingIsByTime = true;
		EngineHost.Step(Run.Frame);
		Assert.False(scene.manager.lastManStandingIsByTime);
		// In circuit mode the checkpoint start time is set to -1.
		Assert.Equal(-1f, scene.manager.checkPointStartTime);
		Assert.Equal(4, scene.manager.OpponentsVar.Count);
		// Initialize empties the manager's car list.
		scene.manager.Initialize();
		Assert.Empty(scene.manager.OpponentsVar);

		// Each mode keeps its own field.
		GameObject lastMan = new GameObject("LastManStanding");
		// The object is inactive while the component is added, so raceModes and the flag are set
		// before the manager's start-up code runs on activation.
		lastMan.SetActive(false);
		IRDSManager lastManManager = lastMan.AddComponent<IRDSManager>();
		lastManManager.raceModes = IRDSManager.RaceModes.LastManStanding;
		lastManManager.lastManStandingIsByTime = true;
		lastMan.SetActive(true);
		GameObject checkPoints = new GameObject("CheckPoints");
		checkPoints.SetActive(false);
		IRDSManager checkPointsManager = checkPoints.AddComponent<IRDSManager>();
		checkPointsManager.raceModes = IRDSManager.RaceModes.CheckPoints;
		checkPoints.SetActive(true);
		EngineHost.Step(Run.Frame);
		Assert.True(lastManManager.lastManStandingIsByTime);
		Assert.Equal(-1f, lastManManager.checkPointStartTime);
		// The CheckPoints manager, whose field was never set here, ends with a start time of 50.
		Assert.Equal(50f, checkPointsManager.checkPointStartTime);
	}
}
