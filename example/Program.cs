using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using IRDS.AI;
using IRDS.Game;

/// <summary>
/// Starts the example race: dotnet run --project example [laps] [AI cars] [Race|Obstacles|Coins] [seed].
/// At a terminal the keys go to the engine's Input and frames run in real time (any key skips the
/// intro; R restarts, Y moves the cars back to the grid, Space lists the drivers, F flips, E ends);
/// otherwise the race runs unattended in simulated time until every car has finished.
/// </summary>
public static class Program
{
	const float FrameTime = 0.02f;
	const float MaxRaceSeconds = 900f;

	public static int Main(string[] args)
	{
		int laps = args.Length > 0 ? int.Parse(args[0]) : 2;
		int aiCars = args.Length > 1 ? int.Parse(args[1]) : 3;
		RaceModes mode = args.Length > 2 ? (RaceModes)Enum.Parse(typeof(RaceModes), args[2], true) : RaceModes.Race;
		int seed = args.Length > 3 ? int.Parse(args[3]) : 1;
		bool interactive = !Console.IsInputRedirected;

		UnityEngine.Random.InitState(seed);
		RaceScene scene = RaceScene.Build(laps, aiCars, mode);
		Report(scene.statistics);
		Console.WriteLine("Race: " + laps + " laps, " + aiCars + " AI cars, mode " + mode + (interactive ? " (keys: any key skips the intro, R Y Space F E, Q quits)" : " (unattended)"));

		Stopwatch clock = Stopwatch.StartNew();
		double last = 0;
		List<KeyCode> released = new List<KeyCode>();
		while (!AllFinished(scene.statistics) && Time.time < MaxRaceSeconds)
		{
			if (interactive)
			{
				foreach (KeyCode key in released) EngineHost.KeyUp(key);
				released.Clear();
				while (Console.KeyAvailable)
				{
					ConsoleKeyInfo typed = Console.ReadKey(true);
					if (typed.Key == ConsoleKey.Q) return 0;
					KeyCode key = ToKeyCode(typed.Key);
					EngineHost.KeyDown(key);
					released.Add(key);
				}
				double now = clock.Elapsed.TotalSeconds;
				EngineHost.Step((float)(now - last));
				last = now;
				Thread.Sleep(20);
			}
			else
			{
				EngineHost.Step(FrameTime);
			}
		}
		PrintStandings(scene.statistics);
		return 0;
	}

	static KeyCode ToKeyCode(ConsoleKey key)
	{
		switch (key)
		{
			case ConsoleKey.R: return KeyCode.R;
			case ConsoleKey.Y: return KeyCode.Y;
			case ConsoleKey.F: return KeyCode.F;
			case ConsoleKey.E: return KeyCode.E;
			case ConsoleKey.Spacebar: return KeyCode.Space;
			default: return KeyCode.Return;
		}
	}

	static bool AllFinished(IRDSStatistics statistics)
	{
		IRDSCarControllerAI[] drivers = statistics.GetAllDrivers();
		foreach (IRDSCarControllerAI driver in drivers)
		{
			if (!driver.GetEndRace()) return false;
		}
		return drivers.Length > 0;
	}

	/// <summary>
	/// What a player would see: the countdown, the start, the current car's laps, wrong-way
	/// warnings and position changes.
	/// </summary>
	static void Report(IRDSStatistics statistics)
	{
		statistics.onStartingInitialCount += () => Console.WriteLine("Get ready...");
		statistics.onInitialCounting += count => Console.WriteLine(count == -1 ? "GO!" : count.ToString());
		statistics.onRaceStart += () => Console.WriteLine("Race started");
		statistics.onCurrentCarLapCompleted += lap => Console.WriteLine(Stamp() + "Lap " + Math.Min(lap, IRDSStatistics.totalLaps) + "/" + IRDSStatistics.totalLaps);
		statistics.onCurrentCarWrongWay += wrongWay => Console.WriteLine(Stamp() + (wrongWay ? "WRONG WAY!" : "Right way again"));
		statistics.onCurrentCarPositionChange += position => Console.WriteLine(Stamp() + "Position " + position);
	}

	static string Stamp()
	{
		return "[" + Time.time.ToString("0.0") + " s] ";
	}

	/// <summary>
	/// The standings, each driver's total time in IRDSStatistics' own format.
	/// </summary>
	static void PrintStandings(IRDSStatistics statistics)
	{
		IRDSStatistics.ForceStandingsUpdate();
		IRDSCarControllerAI current = IRDSStatistics.GetCurrentCar();
		Console.WriteLine("Standings after " + Time.time.ToString("0.0") + " s:");
		foreach (IRDSCarControllerAI driver in statistics.GetAllDriversList())
		{
			IRDSStatistics.SetCurrentCar(driver);
			Console.WriteLine(driver.racePosition + ". " + driver.GetCarName() + " #" + driver.carNumber + "  " + statistics.GetCurrentCarTotalTimeString() + (driver.GetEndRace() ? "" : "  (not finished)"));
		}
		IRDSStatistics.SetCurrentCar(current);
	}
}
