/*
 * Each test builds a fresh example race with RaceScene.Build, or resets the EngineHost, and moves
 * simulated time forward with EngineHost.Step, Run.Seconds and Run.Until before checking scene
 * state. Random.InitState comes before each build that needs repeatable coin placement. SV,
 * IRDSDriftHelper.steer, SteeringWheel2.steerValue and Input.acceleration are static, so the
 * steering test puts the last two statics back to zero in a finally block. BlocksWithCoins and
 * StartedPlayerWithoutPedalAids are shared by several tests.
 */
using System.Collections.Generic;
using UnityEngine;
using IRDS.AI;
using IRDS.Game;
using Xunit;

/// <summary>
/// The rules the game's own jobs rest on: SV's saved string, ObstaclesManager's coin blocks,
/// IRDSDriftHelper's steering and respawn, AutoThrottle's reverse handling and the messages that
/// reach the "GUIManager" object.
/// </summary>
public class GameRulesTests
{
	[Fact]
	public void Rules_SV_SavedStringOverridesTheCarPropsLevelsAndSetCarPropsWritesItWithTheMoney()
	{
		EngineHost.Reset();
		// The object's name is the PlayerPrefs key: the saved string below is written and read
		// under "Car5".
		GameObject car = new GameObject("Car5");
		CarProps props = car.AddComponent<CarProps>();
		props.price = 300;
		props.speedFactor = 1;
		props.accelFactor = 2;
		props.nitroFactor = 0;
		props.stabiFactor = 1;
		props.maxSpeedFactor = 5;
		props.maxStabiFactor = 6;
		props.speedPrice = new[] { 10, 20 };
		SV.car = car;

		// With no string saved under the car's name, GetCarProps copies the four levels and the
		// price straight from CarProps.
		SV.GetCarProps();
		Assert.Equal(new[] { 1, 2, 0, 1 }, new[] { SV.speedFactor, SV.accelFactor, SV.nitroFactor, SV.stabiFactor });
		Assert.Equal(300, SV.carPrice);

		// The saved string holds the speed, accel, nitro and stabi levels in that order, split by
		// '|'. It replaces only those four levels: the max factors and the price array still come
		// from CarProps.
		PlayerPrefs.SetString("Car5", "4|3|2|1");
		SV.GetCarProps();
		Assert.Equal(new[] { 4, 3, 2, 1 }, new[] { SV.speedFactor, SV.accelFactor, SV.nitroFactor, SV.stabiFactor });
		Assert.Equal(5, SV.maxSpeedFactor);
		Assert.Equal(6, SV.maxStabiFactor);
		Assert.Same(props.speedPrice, SV.speedPrice);

		SV.speedFactor = 5;
		SV.money = 1234;
		// SetCarProps writes the four current levels back in the same '|' format, so speed 5 with
		// the loaded 3, 2, 1 gives "5|3|2|1". It also saves SV.money under "money".
		SV.SetCarProps();
		Assert.Equal("5|3|2|1", PlayerPrefs.GetString("Car5"));
		Assert.Equal(1234, PlayerPrefs.GetInt("money"));
	}

	// The coin blocks, in the track's order, that got coins; each of those gets all its coins.
	static List<int> BlocksWithCoins(out List<GameObject> coins)
	{
		coins = new List<GameObject>();
		List<int> filled = new List<int>();
		CoinsBlockManager[] blocks = GameObject.Find("Waypoints_coins").GetComponentsInChildren<CoinsBlockManager>();
		// This includes the Obstacles transform itself, but no coin place has that name at that
		// position, so it never matches.
		Transform[] placed = GameObject.Find("Obstacles").GetComponentsInChildren<Transform>();
		for (int b = 0; b < blocks.Length; b++)
		{
			// GetComponentsInChildren returns the block's own transform first, so the coin places
			// start at index 1.
			Transform[] places = blocks[b].GetComponentsInChildren<Transform>();
			int found = 0;
			for (int j = 1; j < places.Length; j++)
				foreach (Transform coin in placed)
					if (coin.name == places[j].name && Vector3.Distance(coin.position, places[j].position + new Vector3(0f, 0.5f, 0f)) < 0.01f)
					{
						found++;
						coins.Add(coin.gameObject);
					}
			// A block is all or nothing. For example, a block with four places (five transforms)
			// must hold 0 or 4 coins.
			Assert.True(found == 0 || found == places.Length - 1, "block " + b + " has " + found + " coins");
			if (found > 0) filled.Add(b);
		}
		return filled;
	}

	[Fact]
	public void Rules_ObstaclesManager_CoinsOnEveryOtherBlockAndNoneShownAgainAfterRaceEnd()
	{
		List<GameObject> coins;
		// Seed 1 fills the odd blocks and seed 2 the even ones, so at least nine blocks exist and
		// filled blocks alternate.
		Random.InitState(1);
		RaceScene.Build(1, 1, RaceModes.Coins);
		Assert.Equal(new List<int> { 1, 3, 5, 7 }, BlocksWithCoins(out coins));

		Random.InitState(2);
		RaceScene scene = RaceScene.Build(1, 1, RaceModes.Coins);
		Assert.Equal(new List<int> { 0, 2, 4, 6, 8 }, BlocksWithCoins(out coins));
		GameObject obstacles = GameObject.Find("Obstacles");
		IRDSCarControllerAI player = GameJobsTests.PlayerOf(scene);
		Run.Until(() => IRDSStatistics.GetCanRace(), 10f);
		Run.Press(KeyCode.E);
		Assert.False(obstacles.activeSelf);
		// The coins are switched off by hand, as if picked up. The run to the player's finish must
		// not switch any of them back on.
		foreach (GameObject coin in coins) coin.SetActive(false);
		Run.Until(() => player.GetEndRace(), 60f);
		Assert.True(coins.TrueForAll(coin => !coin.activeSelf), "the player's last lap shows no coin after RaceEnd");
	}

	[Fact]
	public void Rules_DriftHelper_SteeringRateByControlTypeAndSensitivity()
	{
		RaceScene scene = RaceScene.Build(1, 1, RaceModes.Race);
		IRDSCarControllerAI player = GameJobsTests.PlayerOf(scene);
		IRDSDriftHelper helper = player.GetComponent<IRDSDriftHelper>();
		IRDSCarControllInput input = player.GetCarInputs();
		GameManager game = scene.gameManager;
		EngineHost.Step(Run.Frame);
		// Before the start, at rest: one frame towards full steer moves the steer by dt / steerTime.
		System.Func<ControlTypes, float, float> steerAfterOneFrame = (type, sensitivity) =>
		{
			game.ControlType = type;
			game.ButtonsSens = game.AccelSens = game.WheelSens = sensitivity;
			helper.Steering = 0f;
			EngineHost.Step(Run.Frame);
			return input.inputSteer;
		};
		try
		{
			// A steer of 1 stands for full button steer. The accelerometer case clears it and
			// tilts the input instead.
			IRDSDriftHelper.steer = 1;
			// The expected rates follow steerTime = 2.25 - 1.5 * sensitivity for both buttons and
			// accelerometer: 1 gives 0.75, 0 gives 2.25, 0.75 gives 1.125 and 0.2 gives 1.95.
			Assert.Equal(Run.Frame / 0.75f, steerAfterOneFrame(ControlTypes.Buttons, 1f), 5);
			Assert.Equal(Run.Frame / 2.25f, steerAfterOneFrame(ControlTypes.Buttons, 0f), 5);
			IRDSDriftHelper.steer = 0;
			Input.acceleration = new Vector3(1f, 0f, 0f);
			Assert.Equal(Run.Frame / 1.125f, steerAfterOneFrame(ControlTypes.Accelerometer, 0.75f), 5);
			Assert.Equal(Run.Frame / 1.95f, steerAfterOneFrame(ControlTypes.Accelerometer, 0.2f), 5);
			// The wheel sets the steer directly, scaled by 0.75 +- (sensitivity - 0.5) / 2.
			SteeringWheel2.steerValue = 0.8f;
			Assert.Equal(0.8f * 1f, steerAfterOneFrame(ControlTypes.Wheel, 1f), 5);
			Assert.Equal(0.8f * 0.6f, steerAfterOneFrame(ControlTypes.Wheel, 0.2f), 5);
		}
		finally
		{
			IRDSDriftHelper.steer = 0;
			SteeringWheel2.steerValue = 0f;
		}
	}

	// A one-lap race whose player works the pedals himself, run to the start.
	static IRDSCarControllerAI StartedPlayerWithoutPedalAids()
	{
		RaceScene scene = RaceScene.Build(1, 1, RaceModes.Race);
		IRDSCarControllerAI player = GameJobsTests.PlayerOf(scene);
		// With both aids off, the inputs the tests set stay as set.
		player.autoThrottle = false;
		player.autoBrake = false;
		Run.Until(() => IRDSStatistics.GetCanRace(), 10f);
		return player;
	}

	[Fact]
	public void Rules_DriftHelper_RespawnAfterOneSecondBelowSpeedOneAndAFasterCheckResetsTheCount()
	{
		IRDSCarControllerAI player = StartedPlayerWithoutPedalAids();
		IRDSCarControllInput input = player.GetCarInputs();
		Run.Seconds(1f);
		input.setBrakeInput(1f);
		Run.Until(() => input.GetCarSpeed() < 1f, 2f);
		// Half a second below speed 1 is counted before the kick to 6 m/s. If the faster check did
		// not reset the count, the respawn would come about 0.5 s after slowSince and fail the
		// 0.75 lower bound.
		Run.Seconds(0.5f);
		input.body.velocity = player.transform.forward * 6f;
		Run.Until(() => input.GetCarSpeed() < 1f, 2f);
		float slowSince = Time.time;
		// The respawn is seen through the "CycloneLight(Clone)" effect, which must appear at the
		// car.
		Run.Until(() => GameObject.Find("CycloneLight(Clone)") != null, 2f);
		float waited = Time.time - slowSince;
		Assert.True(waited > 0.75f && waited < 1.25f, "respawned after " + waited + " s slow");
		Assert.True(Vector3.Distance(GameObject.Find("CycloneLight(Clone)").transform.position, player.transform.position) < 0.5f);
	}

	[Fact]
	public void Rules_AutoThrottle_InReverseWithoutPedalsStoppedCarGetsGearTwoMovingCarTheHandbrake()
	{
		IRDSCarControllerAI player = StartedPlayerWithoutPedalAids();
		IRDSCarControllInput input = player.GetCarInputs();
		Run.Seconds(0.3f);
		System.Action reverseWithoutPedals = () =>
		{
			input.setThrottleInput(0f);
			input.setBrakeInput(0f);
			// Gear 0 is the reverse gear here. With no pedal and the car at rest, the wanted gear
			// becomes 2.
			input.Drivetrain.SetGear(0);
			EngineHost.Step(Run.Frame);
		};

		input.body.velocity = Vector3.zero;
		reverseWithoutPedals();
		Assert.Equal(2, input.Drivetrain.gearWanted);

		// Rolling forwards at 3 m/s in reverse gear: the engine alone takes 5 m/s^2 off, the
		// handbrake 6 more.
		input.body.velocity = player.transform.forward * 3f;
		reverseWithoutPedals();
		// After 0.18 s the handbrake leaves 3 - 11 * 0.18 = 1.02 m/s, under 1.5. The engine alone
		// would leave 3 - 5 * 0.18 = 2.1, so the check needs the handbrake.
		Run.Seconds(0.18f);
		Assert.True(GameJobsTests.ForwardSpeed(player) < 1.5f, "speed " + GameJobsTests.ForwardSpeed(player));
	}

	[Fact]
	public void Rules_SendMessageReceivers_RaceStartRaceEndLapCompletedReachTheGUIManagerObject()
	{
		// Seed 1 puts the coins on blocks 1, 3, 5 and 7, as in the coin test.
		Random.InitState(1);
		RaceScene scene = RaceScene.Build(1, 1, RaceModes.Coins);
		List<string> errors = GameJobsTests.Errors();
		List<GameObject> coins;
		BlocksWithCoins(out coins);
		GameObject obstacles = GameObject.Find("Obstacles");
		HudPanels panels = scene.guiManager.GetComponent<GUIManager>().panels;
		IRDSCarControllerAI player = GameJobsTests.PlayerOf(scene);
		Run.Until(() => IRDSStatistics.GetCanRace(), 10f);
		Assert.True(panels.gui.activeSelf);
		// The player's car picks a coin by driving through it.
		Run.Until(() => coins.Exists(coin => !coin.activeSelf), 30f);
		// The first coin switched off lies within 2 of the car, which ties the pickup to the
		// player driving through it.
		Assert.True(Vector3.Distance(coins.Find(coin => !coin.activeSelf).transform.position, player.transform.position) < 2f);

		// The player's last lap: LapCompleted shows the coins again, then RaceEnd hides them all
		// and shows the finish panel.
		Run.Until(() => player.GetEndRace(), 60f);
		Assert.True(coins.TrueForAll(coin => coin.activeSelf));
		Assert.False(obstacles.activeSelf);
		Assert.True(panels.finish.activeSelf);
		// No error may have been logged during the whole race.
		Assert.Empty(errors);
	}
}
