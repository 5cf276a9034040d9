/*
 * Builds race scenes through RaceJobsTests, advances them frame by frame with EngineHost.Step and
 * the Run helpers, then checks the results on the cars, the placement component, the statistics
 * and the car camera. The shared helpers do three jobs: Racing waits out the countdown, Finish
 * forces a car's end of race for one frame, and ByTrack and AssertRankedByTrack compare race
 * positions with track Position. Engine state is static, so each test starts from a new scene or
 * EngineHost.Reset. A field set between steps is only picked up by the next EngineHost.Step, so
 * many checks step once after a change.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IRDS.AI;
using IRDS.Game;
using IRDS.Camara;
using Xunit;

/// <summary>
/// The rules the race jobs rest on: standings per mode, countdown, laps and wrong way, flips, grid
/// slots and car numbers, the number of cars, removal, camera cycling, time format.
/// </summary>
public class RaceRulesTests
{
	/// <summary>
	/// The returned array holds every car of the scene, the player included, so a scene with three
	/// AI cars yields four and tests pick the player out through IsPlayer.
	/// </summary>
	static IRDSCarControllerAI[] Cars(RaceScene scene)
	{
		return RaceJobsTests.Cars(scene);
	}

	// The example race, a few seconds after the start.
	static RaceScene Racing(int aiCars)
	{
		// Scene(2, 3) gives four cars in the tests below: aiCars AI cars plus the player.
		RaceScene scene = RaceJobsTests.Scene(2, aiCars);
		// Run.Until fails the test if the countdown has not let the cars race within 15 simulated
		// seconds.
		Run.Until(IRDSStatistics.GetCanRace, 15);
		// The cars are under way before a test changes the standings.
		Run.Seconds(3);
		return scene;
	}

	// Ends the cars' race where they are: their lap count only reaches the race's laps for one step.
	static void Finish(params IRDSCarControllerAI[] cars)
	{
		// The laps are saved so they can be put back once the end of race has been recorded.
		int[] laps = cars.Select(c => c.NavigateTWaypoints.Lap).ToArray();
		// totalLaps + 1 lies above the race's laps, so the next step marks each car as ended.
		foreach (IRDSCarControllerAI car in cars) car.NavigateTWaypoints.Lap = IRDSStatistics.totalLaps + 1;
		EngineHost.Step(Run.Frame);
		// Restoring the laps keeps later standings from reading the forced value, while the end
		// flag stays set, as the assert checks.
		for (int i = 0; i < cars.Length; i++) cars[i].NavigateTWaypoints.Lap = laps[i];
		Assert.All(cars, c => Assert.True(c.GetEndRace()));
	}

	static IRDSCarControllerAI[] ByTrack(IEnumerable<IRDSCarControllerAI> cars)
	{
		// Ascending Position puts the car furthest ahead first: the standings tests read track[0]
		// as ahead of track[3].
		return cars.OrderBy(c => c.Position).ToArray();
	}

	// The cars hold the race positions from first on, in track order (cars side by side may tie).
	static void AssertRankedByTrack(int first, params IRDSCarControllerAI[] cars)
	{
		// Sorting by racePosition lets the next check require consecutive positions from first,
		// with no gaps or repeats.
		IRDSCarControllerAI[] ranked = cars.OrderBy(c => c.racePosition).ToArray();
		Assert.Equal(Enumerable.Range(first, cars.Length), ranked.Select(c => c.racePosition));
		// The check uses <= rather than <, so cars side by side with equal Position pass in either
		// order.
		for (int i = 1; i < ranked.Length; i++) Assert.True(ranked[i - 1].Position <= ranked[i].Position);
	}

	[Fact]
	public void Standings_Default_FinishedCarsFirstByTotalTimeThenTheOthersByTrackPosition()
	{
		// Two rows of two: track[0..1] ahead of track[2..3]; the back row, side by side, finishes.
		RaceScene scene = Racing(3);
		IRDSCarControllerAI[] track = ByTrack(scene.manager.OpponentsVar);
		IRDSCarControllerAI ahead = track[2], behind = track[3];
		// Moving the back-row car 2 units down z raises its Position above its neighbour's, so the
		// two no longer tie.
		behind.transform.position -= new Vector3(0f, 0f, 2f);
		EngineHost.Step(Run.Frame);
		Assert.True(track[1].Position + 3f < ahead.Position && ahead.Position < behind.Position);

		// The car behind finishes later but with the shorter time.
		Finish(ahead);
		// A start one second later shortens this car's total. Ahead finishes at time T with total
		// T - s, and behind finishes a frame later with T + 0.02 - (s + 1), about 0.98 s less.
		behind.SetStartTime(IRDSStatistics.raceStartTime + 1f);
		Finish(behind);
		// One more step recomputes the standings with both cars finished.
		EngineHost.Step(Run.Frame);

		Assert.True(behind.GetTotalTime() < ahead.GetTotalTime());
		Assert.Equal(new[] { 1, 2 }, new[] { behind.racePosition, ahead.racePosition });
		AssertRankedByTrack(3, track[0], track[1]);
	}

	[Fact]
	public void Standings_LastManStanding_ByTrackPositionAndFinishedCarsKeepTheirOrder()
	{
		RaceScene scene = Racing(3);
		// The mode changes mid-race and takes effect on the next step.
		scene.manager.raceModes = IRDSManager.RaceModes.LastManStanding;
		EngineHost.Step(Run.Frame);
		IRDSCarControllerAI[] cars = Cars(scene);
		AssertRankedByTrack(1, cars);

		// All finish, the last with the shortest time; then it is put laps ahead: the order stays.
		IRDSCarControllerAI[] order = cars.OrderBy(c => c.racePosition).ToArray();
		// The last car gets the shortest time. Neither this nor the lap count set afterwards
		// changes the finished order in this mode.
		order[3].SetStartTime(IRDSStatistics.raceStartTime + 1f);
		Finish(cars);
		order[3].NavigateTWaypoints.Lap = 5;
		EngineHost.Step(Run.Frame);
		Assert.Equal(new[] { 1, 2, 3, 4 }, order.Select(c => c.racePosition));
	}

	[Fact]
	public void Standings_SpeedTrapPointsAndAFinishedFlagHolderComeFirst()
	{
		RaceScene scene = Racing(3);
		IRDSCarControllerAI[] track = ByTrack(scene.manager.OpponentsVar);

		// SpeedTrap: more points first, cars without points by track position.
		scene.manager.raceModes = IRDSManager.RaceModes.SpeedTrap;
		// Points go to the two rear cars, so they move to first and second against track order.
		track[3].speedTrapPoints = 5;
		track[2].speedTrapPoints = 2;
		EngineHost.Step(Run.Frame);
		Assert.Equal(new[] { 1, 2 }, new[] { track[3].racePosition, track[2].racePosition });
		AssertRankedByTrack(3, track[0], track[1]);

		// CaptureTheFlag: by track position, for a finished car without the flag and a flag holder
		// still racing too; a finished flag holder first.
		scene.manager.raceModes = IRDSManager.RaceModes.CaptureTheFlag;
		// The flag holder is still racing and one car without the flag has finished; both still
		// rank by track position.
		track[3].haveTheFlag = true;
		Finish(track[2]);
		EngineHost.Step(Run.Frame);
		AssertRankedByTrack(1, track);
		// Once the flag holder finishes it takes first place, and racePositionFlag reports the
		// same.
		Finish(track[3]);
		EngineHost.Step(Run.Frame);
		Assert.Equal(1, track[3].racePosition);
		Assert.Equal(1, IRDSStatistics.racePositionFlag);
		AssertRankedByTrack(2, track[0], track[1], track[2]);
	}

	[Fact]
	public void Countdown_HeldForAManualStartThenOneTickASecondAndACommonStartTime()
	{
		RaceScene scene = RaceJobsTests.Scene(2, 3);
		// The manual start is set on both the settings and the statistics component.
		scene.settings.startRaceManually = true;
		scene.statistics.startRaceManually = true;
		List<float> ticks = new List<float>();
		float started = -1f;
		// A count of -1 is stored as a negative time so that tick can be found later: with two
		// counts it is ticks[2].
		scene.statistics.onInitialCounting += count => ticks.Add(count == -1 ? -Time.time : Time.time);
		scene.statistics.onRaceStart += () => started = Time.time;

		// Eight seconds pass with no countdown, no initial view and no racing, because nothing has
		// called StartTheRace.
		Run.Seconds(8);
		Assert.False(IRDSCarCamera.GetInitialView());
		Assert.Empty(ticks);
		Assert.False(IRDSStatistics.GetCanRace());

		// With startCounterTime 2, ticks come 1 s and 2 s after the call, the race starts at 3 s
		// and the -1 tick comes a second after the start.
		scene.statistics.startCounterTime = 2;
		float call = Time.time;
		scene.statistics.StartTheRace();
		Run.Until(() => ticks.Count == 3, 5);
		// Rounding to whole seconds absorbs the 0.02 s frame steps.
		Assert.Equal(new[] { 1f, 2f }, ticks.Take(2).Select(t => System.MathF.Round(t - call)));
		Assert.Equal(3f, System.MathF.Round(started - call));
		Assert.Equal(1f, System.MathF.Round(-ticks[2] - started));
		Assert.Equal(started, IRDSStatistics.raceStartTime);
		IRDSCarControllerAI[] cars = scene.statistics.GetAllDrivers();
		// Every car's total time runs from the one common start, to three decimals.
		Assert.All(cars, c => Assert.Equal(Time.time - started, c.GetTotalTime(), 3));
	}

	[Fact]
	public void Laps_TheGridCountsNothingALapNeedsTheHalfwayPointAndWrongWayIsFlagged()
	{
		// The test builds its own track, so it clears the static engine state itself.
		EngineHost.Reset();
		List<Transform> waypoints = new List<Transform>();
		for (int i = 0; i < RaceScene.WaypointCount; i++)
		{
			GameObject point = new GameObject("WP" + i);
			// Waypoint i lies i * TrackLength / WaypointCount along the track from the start line.
			point.transform.position = RaceScene.TrackPoint(RaceScene.StartLine + i * RaceScene.TrackLength / RaceScene.WaypointCount);
			waypoints.Add(point.transform);
		}
		new GameObject("Waypoints").AddComponent<IRDSWPManager>().waypointsSerialized = waypoints;
		GameObject sled = new GameObject("Sled");
		Rigidbody body = sled.AddComponent<Rigidbody>();
		// Without gravity the sled stays exactly where each frame places it.
		body.useGravity = false;
		sled.transform.position = RaceScene.TrackPoint(RaceScene.StartLine - 10f);
		IRDSNavigateTWaypoints navigation = sled.AddComponent<IRDSNavigateTWaypoints>();
		List<int> laps = new List<int>();
		List<bool> wrongWay = new List<bool>();
		navigation.OnLapCompletedValue += laps.Add;
		navigation.OnWrongWay += wrongWay.Add;
		// The closure below reads and moves this shared distance, so each drive starts where the
		// last one stopped.
		float at = RaceScene.StartLine - 10f;
		System.Action<float> driveTo = to =>
		{
			// The sled moves one unit per frame and stops within a unit of the target. From
			// StartLine - 10 to StartLine + 30 that is 40 frames.
			float step = to > at ? 1f : -1f;
			for (; Mathf.Abs(to - at) >= 1f; at += step)
			{
				sled.transform.position = RaceScene.TrackPoint(at);
				// The velocity matches the next one-unit step over one frame, giving navigation
				// the direction of travel.
				body.velocity = (RaceScene.TrackPoint(at + step) - RaceScene.TrackPoint(at)) / Run.Frame;
				EngineHost.Step(Run.Frame);
			}
		};

		// From the grid over the line, back behind it against the track, over it again.
		driveTo(RaceScene.StartLine + 30f);
		driveTo(RaceScene.StartLine - 10f);
		// Driving back behind the line raises wrong way once.
		Assert.Equal(new[] { true }, wrongWay);
		driveTo(RaceScene.StartLine + 30f);
		// Driving forward again clears it with a false value.
		Assert.Equal(new[] { true, false }, wrongWay);
		// Crossing the line from the grid counted no lap, and Lap stays at 1.
		Assert.Empty(laps);
		Assert.Equal(1, navigation.Lap);
		// Round the whole track, past the halfway waypoint.
		driveTo(RaceScene.StartLine + RaceScene.TrackLength + 10f);
		// A full round past the halfway waypoint reports lap 2 once.
		Assert.Equal(new[] { 2 }, laps);
		Assert.Equal(2, navigation.Lap);
	}

	[Fact]
	public void FlipCar_RefusedWhileRespawnIsOffOrWithinTheRespawnTime()
	{
		RaceScene scene = RaceJobsTests.Scene(2, 1);
		EngineHost.Step(Run.Frame);
		IRDSCarControllerAI car = Cars(scene).Single(c => !c.IsPlayer);
		Vector3 grid = car.transform.position;
		IRDSNavigateTWaypoints navigation = car.NavigateTWaypoints;

		car.respawn = false;
		// With respawn off the flip is refused and the car stays on its grid spot.
		Assert.False(car.FlipCar());
		Assert.Equal(grid, car.transform.position);
		car.respawn = true;
		// A nonzero velocity makes the reset to zero observable.
		car.GetComponent<Rigidbody>().velocity = Vector3.forward;
		Assert.True(car.FlipCar());
		Assert.Equal(navigation.waypoints[navigation.currentWaypoint].position + Vector3.up * car.respawnHeight, car.transform.position);
		Assert.Equal(Vector3.zero, car.GetComponent<Rigidbody>().velocity);
		// Half a second short of respawnTime the next flip is refused; 0.1 s past it, allowed.
		Run.Seconds(scene.settings.respawnTime - 0.5f);
		Assert.False(car.FlipCar());
		Run.Seconds(0.6f);
		Assert.True(car.FlipCar());
	}

	[Fact]
	public void GridSlots_AnAddedCarDoesNotLandOnAnotherCarAndNoneIsAddedToAFullGrid()
	{
		// One player and 3 AI cars on 6 slots.
		RaceScene scene = RaceJobsTests.Scene(2, 3, 6);
		IRDSCarControllerAI[] placed = Cars(scene);
		// Each car placed at the start marks its slot as used.
		Assert.All(placed, c => Assert.True(scene.placeCars.usedGridPosition[c.myGridPosition]));

		IRDSCarControllerAI added = scene.placeCars.AddNewAICar(scene.car, new Color(0, 1, 0), "Late", scene.settings.driverSettings);
		Assert.DoesNotContain(added.myGridPosition, placed.Select(c => c.myGridPosition));
		Assert.All(placed, c => Assert.True(Vector3.Distance(c.transform.position, added.transform.position) > 3f));

		// A grid filled at the start takes no more cars.
		scene = RaceJobsTests.Scene(2, 5, 6);
		Assert.Null(scene.placeCars.AddNewAICar(scene.car, new Color(0, 1, 0), "NoRoom", scene.settings.driverSettings));
		Assert.Equal(6, Cars(scene).Length);
	}

	[Fact]
	public void GridSlots_SetSlotsOfDriversAreNotDrawnForTheOtherAICars()
	{
		RaceScene scene = RaceJobsTests.Scene(2, 3);
		scene.settings.randomGrid = false;
		scene.settings.randomGridAI = false;
		// One driver entry holds slot 1 while the grid is not random.
		scene.settings.carsDrivers = new List<AICarsDrivers> { new AICarsDrivers { gridPosNumber = 1 } };
		// The placement is repeated four times so that every draw is checked, each giving four
		// distinct slots.
		for (int i = 0; i < 4; i++)
		{
			scene.placeCars.RestartRaceAutoPositionCarsOnGrid();
			Assert.Equal(4, Cars(scene).Select(c => c.myGridPosition).Distinct().Count());
		}
	}

	[Fact]
	public void CaptureTheFlag_WithPreloadedCarsEveryCarIsACopTheAICarsFromTheCarsPaths()
	{
		RaceScene scene = RaceJobsTests.Scene(2, 3);
		scene.settings.raceModes = IRDSManager.RaceModes.CaptureTheFlag;
		scene.settings.activateCopMode = true;
		scene.settings.flag = new GameObject("Flag");
		scene.settings.preloadCarsEnabled = true;
		IRDSLevelLoadVariables.IRDSCarsPaths paths = new IRDSLevelLoadVariables.IRDSCarsPaths();
		// One path list with a single car path.
		paths.preloadedCarsPath.Add("Cars/Car");
		scene.settings.preloadedCarsPath.Add(paths);
		scene.placeCars.RestartRaceAutoPositionCarsOnGrid();

		IRDSCarControllerAI[] cars = Cars(scene);
		Assert.Equal(4, cars.Length);
		Assert.All(cars, c => Assert.True(c.copMode));
	}

	[Fact]
	public void CarNumbers_AtOrAboveTheMinimumAndDistinctWhenTheRangeIsTooNarrow()
	{
		// Numbers 1 to 3 for five cars.
		RaceScene scene = RaceJobsTests.Scene(2, 4);
		scene.settings.carNumberMin = 1;
		// The range 1 to 3 holds three numbers for five cars; the test requires distinct numbers
		// at or above the minimum and no upper bound.
		scene.settings.carNumberMax = 3;
		scene.placeCars.RestartRaceAutoPositionCarsOnGrid();

		int[] numbers = Cars(scene).Select(c => int.Parse(c.carNumber)).ToArray();
		Assert.Equal(5, numbers.Length);
		Assert.Equal(5, numbers.Distinct().Count());
		Assert.All(numbers, n => Assert.True(n >= 1));
	}

	[Fact]
	public void SetMaxCars_NarrowsToTheGridSlotsTheDriverNamesAndTheRequestedAICars()
	{
		RaceScene scene = RaceJobsTests.Scene(2, 9, 4);
		// Nine AI cars requested on four slots: maxCars is 4, and numberOfAiCars drops to 3,
		// leaving one slot for the player.
		Assert.Equal(4, scene.placeCars.maxCars);
		Assert.Equal(3, scene.settings.numberOfAiCars);
		Assert.Equal(4, Cars(scene).Length);

		string[] names = scene.settings.driversNames;
		scene.settings.driversNames = new[] { "Solo" };
		scene.placeCars.RestartRaceAutoPositionCarsOnGrid();
		// A single driver name allows one AI car, so maxCars becomes 2.
		Assert.Equal(2, scene.placeCars.maxCars);
		Assert.Equal(1, scene.settings.numberOfAiCars);
		Assert.Equal(2, Cars(scene).Length);

		scene.settings.driversNames = names;
		scene.settings.numberOfAiCars = 2;
		scene.placeCars.RestartRaceAutoPositionCarsOnGrid();
		// With the names back, two requested AI cars give maxCars 3.
		Assert.Equal(3, scene.placeCars.maxCars);
		Assert.Equal(3, Cars(scene).Length);
	}

	[Fact]
	public void RemoveCar_ReleasesSlotAndPitOnlyForACarTheOthersRaceAgainst()
	{
		RaceScene scene = RaceJobsTests.Scene(2, 3);
		EngineHost.Step(Run.Frame);
		IRDSPlaceCars place = scene.placeCars;
		IRDSCarControllerAI car = Cars(scene).First(c => !c.IsPlayer);
		int slot = car.myGridPosition, pit = place.pitNumber;

		Assert.True(place.RemoveCar(car));
		Assert.False(place.usedGridPosition[slot]);
		// Removal frees the car's slot and lowers pitNumber by one.
		Assert.Equal(pit - 1, place.pitNumber);
		EngineHost.Step(Run.Frame);
		// The destroyed car compares equal to null through UnityEngine.Object's equality after the
		// step.
		Assert.True(car == null);
		// The next added car reuses the freed slot.
		Assert.Equal(slot, place.AddNewAICar(scene.car, new Color(0, 1, 0), "Next", scene.settings.driverSettings).myGridPosition);

		// A car nobody had as an opponent frees nothing and stays.
		IRDSCarControllerAI stray = Object.Instantiate(scene.car, RaceScene.TrackPoint(0f), Quaternion.identity).GetComponent<IRDSCarControllerAI>();
		EngineHost.Step(Run.Frame);
		// ToArray copies the slot flags so the later compare sees any change.
		bool[] used = place.usedGridPosition.ToArray();
		pit = place.pitNumber;
		Assert.False(place.RemoveCar(stray));
		Assert.Equal(used, place.usedGridPosition);
		Assert.Equal(pit, place.pitNumber);
		EngineHost.Step(Run.Frame);
		// RemoveCar returned false and the stray was not destroyed.
		Assert.True(stray != null);
	}

	[Fact]
	public void CarCamera_TargetByPositionStepsForwardsAndBackwardsWithWrapAround()
	{
		// The cars held on the grid, so the standings hold.
		RaceScene scene = RaceJobsTests.Scene(2, 3);
		scene.settings.startRaceManually = true;
		Run.Until(() => IRDSStatistics.GetCurrentCar() != null, 10);
		EngineHost.Step(Run.Frame);
		int n = scene.statistics.GetAllDrivers().Length;
		int position = IRDSStatistics.GetCurrentCar().racePosition;

		// Taking n + 1 steps passes the wrap once. With n = 4, position 4 steps to 4 % 4 + 1 = 1.
		for (int i = 0; i <= n; i++)
		{
			scene.carCamera.changeTargetbyPosition();
			EngineHost.Step(Run.Frame);
			position = position % n + 1;
			Assert.Equal(position, IRDSStatistics.GetCurrentCar().racePosition);
		}
		for (int i = 0; i <= n; i++)
		{
			scene.carCamera.changeTargetbyPositionBackwards();
			EngineHost.Step(Run.Frame);
			// Backwards, position 1 wraps to n.
			position = position == 1 ? n : position - 1;
			Assert.Equal(position, IRDSStatistics.GetCurrentCar().racePosition);
		}
		Assert.False(IRDSStatistics.GetCanRace());
	}

	[Fact]
	public void CarCamera_ACarWithoutTheViewSlotOnTheRoadCameraAndChangeViewOnACarWithoutViews()
	{
		RaceScene scene = RaceJobsTests.Scene(2, 3);
		IRDSCarCamera camera = scene.carCamera;
		// The player's car has no views: changeView keeps the target during the fly-through.
		IRDSCarControllerAI player = Cars(scene).Single(c => c.IsPlayer);
		// Every camera view of the player's car is removed.
		foreach (IRDSCameraPosition view in player.GetComponentsInChildren<IRDSCameraPosition>()) Object.DestroyImmediate(view.gameObject);
		EngineHost.Step(Run.Frame);
		Assert.Equal("DummyCamTarget", camera.changeView().name);

		// A car added with the chase view only, taken on the road camera from the front view.
		scene = RaceJobsTests.Scene(2, 3);
		camera = scene.carCamera;
		Run.Until(() => IRDSStatistics.GetCurrentCar() != null, 15);
		// The front view is selected first, so the car added below lacks the active view.
		Assert.Equal("ExteriorViewF", camera.changeView("ExteriorViewF").name);
		Object.DestroyImmediate(scene.car.transform.Find("ExteriorViewF").gameObject);
		IRDSCarControllerAI chaseOnly = scene.placeCars.AddNewAICar(scene.car, new Color(0, 1, 0), "ChaseOnly");
		camera.ActivateRoadCamera();
		// Targeting by the inputs' instance id makes the added car the current car and the camera
		// target.
		camera.changeTarget(chaseOnly.GetCarInputs().GetInstanceID());
		Assert.Same(chaseOnly, IRDSStatistics.GetCurrentCar());
		Assert.Same(chaseOnly.transform, camera.GetTarget());
	}

	[Fact]
	public void TotalTimeString_MinutesSecondsHundredthsAndHoursAboveAnHour()
	{
		RaceScene scene = RaceJobsTests.Scene(2, 1);
		EngineHost.Step(Run.Frame);
		IRDSCarControllerAI car = Cars(scene)[0];
		IRDSStatistics.SetCurrentCar(null);
		// With no current car the string is all zeros.
		Assert.Equal("00:00:00", scene.statistics.GetCurrentCarTotalTimeString());

		IRDSStatistics.SetCurrentCar(car);
		IRDSStatistics.SetCanRace(true);
		// 95.505 s is 1 min 35.505 s, shown as minutes, seconds and hundredths: 01:35:50.
		car.SetStartTime(Time.time - 95.505f);
		Assert.Equal("01:35:50", scene.statistics.GetCurrentCarTotalTimeString());
		// 3725.375 s is 1 h 2 min 5.375 s, so an hours field leads: 01:02:05:37.
		car.SetStartTime(Time.time - 3725.375f);
		Assert.Equal("01:02:05:37", scene.statistics.GetCurrentCarTotalTimeString());
	}
}
