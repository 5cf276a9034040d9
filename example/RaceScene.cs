using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IRDS.AI;
using IRDS.Game;
using IRDS.Camara;

/// <summary>
/// The example race scene, built from the project's own classes as a scene file would hold it: a
/// closed track, its grid, the race manager objects, the camera, the HUD object and the prefabs
/// (a car, obstacles, coins, pool effects, sounds) registered as Resources assets. Art is blank.
/// </summary>
public class RaceScene
{
	// Track: two straights joined by two half circles; the start line (waypoint 0) is on the first
	// straight, the grid behind it.
	public const float StraightLength = 120f;
	public const float CornerRadius = 40f;
	public const float StartLine = 60f;
	public const int WaypointCount = 36;

	public IRDSLevelLoadVariables settings;
	public GameManager gameManager;
	public IRDSManager manager;
	public IRDSWPManager waypointsManager;
	public IRDSStatistics statistics;
	public IRDSPlaceCars placeCars;
	public IRDSCarCamera carCamera;
	public GameObject guiManager;
	public GameObject car;
	public Transform grid;

	/// <summary>
	/// Builds the scene on a fresh engine stand-in. The race manager objects wake last, once the
	/// settings, the track and the prefabs are in place, so IRDSPlaceCars.Awake places the cars.
	/// </summary>
	public static RaceScene Build(int laps, int aiCars, RaceModes mode, int gridSlots = 8)
	{
		RaceScene scene = new RaceScene();
		EngineHost.Reset();
		scene.RegisterPrefabs();

		GameObject levelLoad = Inactive("IRDSLevelLoadVariables");
		scene.settings = levelLoad.AddComponent<IRDSLevelLoadVariables>();
		scene.settings.laps = laps;
		scene.settings.numberOfAiCars = aiCars;
		scene.settings.driversNames = new string[] { "Alba", "Bruno", "Chen", "Dara", "Emil", "Farah", "Goran", "Hana", "Ivo" };
		scene.settings.carAiColors = new Color32[] { new Color32(0, 0, 255, 255), new Color32(0, 255, 0, 255), new Color32(255, 255, 0, 255), new Color32(255, 0, 255, 255) };
		scene.settings.driverSettings = new DriversSettings[] { new DriversSettings() };
		scene.settings.carShader = new Shader[] { CarShader };
		scene.settings.shaderColorPropertyName = new string[] { "_Color" };
		IRDSPlayerSettings player = scene.settings.firstPlayerSettings;
		player.playerName = "Player";
		player.carNumber = "7";
		player.selectedCarColor = new Color32[] { new Color32(255, 0, 0, 255) };
		player.selectedCar = "Car";
		player.controlDigital = true;
		player.automaticGearShifting = true;
		// The player's driving aids drive the car when nobody is at the keys.
		player.autoSteering = true;
		player.autoThrottle = true;
		player.autoBrake = true;
		player.controlAsigments = new IRDSControlAsigment();
		levelLoad.SetActive(true);

		GameObject game = Inactive("GameManager");
		scene.gameManager = game.AddComponent<GameManager>();
		scene.gameManager.RaceMode = mode;
		game.AddComponent<SV>();
		game.SetActive(true);

		List<Transform> waypoints = BuildTrack();
		BuildCoinBlocks(waypoints);
		scene.grid = BuildGrid(gridSlots);

		scene.guiManager = Inactive("GUIManager");
		scene.guiManager.tag = "EPM";
		GUIManager hud = scene.guiManager.AddComponent<GUIManager>();
		hud.panels.gui = Panel("gui", scene.guiManager, false);
		hud.panels.finish = Panel("finish", scene.guiManager, false);
		hud.panels.finish.AddComponent<Image>();
		hud.panels.finish.AddComponent<ImageAlpha>();
		hud.panels.countdown = Panel("countdown", scene.guiManager, true);
		scene.guiManager.AddComponent<ObstaclesManager>();
		scene.guiManager.SetActive(true);

		GameObject root = Inactive("IRDSManager");
		scene.manager = root.AddComponent<IRDSManager>();
		scene.waypointsManager = root.AddComponent<IRDSWPManager>();
		scene.waypointsManager.waypointsSerialized = waypoints;
		scene.statistics = root.AddComponent<IRDSStatistics>();
		scene.statistics.StartRace = new AudioClip { name = "StartRace" };
		scene.statistics.StartRace2 = new AudioClip { name = "StartRace2" };
		scene.placeCars = root.AddComponent<IRDSPlaceCars>();
		scene.placeCars.gridPositionsCars = scene.grid;
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.transform.parent = root.transform;
		cameraObject.transform.position = new Vector3(-30f, 20f, StartLine - 40f);
		cameraObject.AddComponent<Camera>();
		scene.carCamera = cameraObject.AddComponent<IRDSCarCamera>();
		// The initial fly-through along the waypoints ends by itself once the camera nears the end of
		// its lap.
		GameObject startLine = new GameObject("StartRaceAutomatically");
		startLine.transform.position = waypoints[WaypointCount - 6].position;
		StartRaceAutomatically startAutomatically = startLine.AddComponent<StartRaceAutomatically>();
		startAutomatically.carCamera = scene.carCamera;
		startAutomatically.minDistanceToStartRace = 30f;
		root.SetActive(true);

		GameObject raceScripts = new GameObject("RaceScripts");
		raceScripts.AddComponent<RestartRace>();
		raceScripts.AddComponent<KeyPressFlipCurrentCar>();
		raceScripts.AddComponent<FinishRaceEventGlobal>();
		raceScripts.AddComponent<EndRaceForceStop>();
		return scene;
	}

	static readonly Shader CarShader = new Shader { name = "Car/Paint" };

	static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static GameObject Child(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		go.transform.localRotation = Quaternion.identity;
		return go;
	}

	static GameObject Panel(string name, GameObject parent, bool active)
	{
		GameObject panel = Child(name, parent, Vector3.zero);
		panel.SetActive(active);
		return panel;
	}

	/// <summary>
	/// The point at distance s along the track, from the start of the first straight.
	/// </summary>
	public static Vector3 TrackPoint(float s)
	{
		float arc = Mathf.PI * CornerRadius;
		s = Mathf.Repeat(s, 2f * StraightLength + 2f * arc);
		if (s < StraightLength) return new Vector3(0f, 0f, s);
		s -= StraightLength;
		if (s < arc) return new Vector3(CornerRadius - CornerRadius * Mathf.Cos(s / CornerRadius), 0f, StraightLength + CornerRadius * Mathf.Sin(s / CornerRadius));
		s -= arc;
		if (s < StraightLength) return new Vector3(2f * CornerRadius, 0f, StraightLength - s);
		s -= StraightLength;
		return new Vector3(CornerRadius + CornerRadius * Mathf.Cos(s / CornerRadius), 0f, -CornerRadius * Mathf.Sin(s / CornerRadius));
	}

	public static float TrackLength { get { return 2f * StraightLength + 2f * Mathf.PI * CornerRadius; } }

	/// <summary>
	/// The waypoints, children of "Waypoints" in driving order, each facing along the track.
	/// </summary>
	static List<Transform> BuildTrack()
	{
		GameObject track = new GameObject("Waypoints");
		List<Transform> waypoints = new List<Transform>();
		float step = TrackLength / WaypointCount;
		for (int i = 0; i < WaypointCount; i++)
		{
			float s = StartLine + i * step;
			GameObject wp = Child("WP" + i, track, TrackPoint(s));
			wp.transform.rotation = Quaternion.LookRotation(TrackPoint(s + 1f) - TrackPoint(s - 1f));
			waypoints.Add(wp.transform);
		}
		return waypoints;
	}

	/// <summary>
	/// Coin blocks under "Waypoints_coins": a row of coin places across the track every few
	/// waypoints.
	/// </summary>
	static void BuildCoinBlocks(List<Transform> waypoints)
	{
		GameObject coins = new GameObject("Waypoints_coins");
		for (int i = 2; i < waypoints.Count; i += 4)
		{
			GameObject block = Child("CoinsBlock" + i, coins, waypoints[i].position);
			block.transform.rotation = waypoints[i].rotation;
			block.AddComponent<CoinsBlockManager>();
			for (int j = -1; j <= 1; j++)
			{
				Child("Coin" + i + "_" + (j + 1), block, new Vector3(j * 2.5f, 0f, 0f));
			}
		}
	}

	/// <summary>
	/// The grid behind the start line, two cars a row.
	/// </summary>
	static Transform BuildGrid(int slots)
	{
		GameObject grid = new GameObject("GridPositions");
		for (int i = 0; i < slots; i++)
		{
			Child("Grid" + i, grid, new Vector3(i % 2 == 0 ? -2.5f : 2.5f, 0f, StartLine - 10f - 7f * (i / 2)));
		}
		return grid.transform;
	}

	void RegisterPrefabs()
	{
		car = BuildCar();
		EngineHost.AddAsset("Cars/Car", car);
		car.SetActive(true);
		EngineHost.AddAsset("Obstacle", Prop("Obstacle", false, "PAT"));
		EngineHost.AddAsset("Coin", Prop("Coin", true, "Untagged"));
		EngineHost.AddAsset("CoinCollider", Prop("CoinCollider", true, "Untagged"));
		foreach (string effect in new string[] { "CycloneLight", "CartoonHit", "SparksHit" })
		{
			GameObject particles = Inactive(effect);
			particles.AddComponent<ParticleSystem>();
			EngineHost.AddAsset(effect, particles);
			particles.SetActive(true);
		}
		foreach (string sound in new string[] { "Respawn", "Nitro" })
		{
			EngineHost.AddAsset(sound, new AudioClip { name = sound });
		}
	}

	static GameObject Prop(string name, bool trigger, string tag)
	{
		GameObject prop = Inactive(name);
		prop.tag = tag;
		BoxCollider box = prop.AddComponent<BoxCollider>();
		box.isTrigger = trigger;
		prop.AddComponent<MeshRenderer>();
		prop.SetActive(true);
		return prop;
	}

	/// <summary>
	/// The car prefab with every part the scripts look for.
	/// </summary>
	static GameObject BuildCar()
	{
		GameObject car = Inactive("Car");
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.mass = 1200f;
		BoxCollider box = car.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 0.6f, 0f);
		box.size = new Vector3(1.8f, 1.2f, 4f);
		car.AddComponent<IRDSCarControllInput>();
		car.AddComponent<IRDSDrivetrain>();
		car.AddComponent<IRDSCarControllerAI>();
		car.AddComponent<IRDSNavigateTWaypoints>();
		car.AddComponent<IRDSCarDamage>();
		car.AddComponent<IRDSSoundController>();
		car.AddComponent<IRDSPlayerControls>();
		IRDSDriftHelper helper = car.AddComponent<IRDSDriftHelper>();
		GameObject nitro = Child("Nitro", car, new Vector3(0f, 0.5f, -2.2f));
		Child("Flame", nitro, Vector3.zero).AddComponent<ParticleSystem>();
		helper.nitroEffect = nitro;
		Child("CoG", car, new Vector3(0f, 0.5f, 0f));
		car.AddComponent<AutoThrottle>();
		car.AddComponent<AutoStartEngine>();
		car.AddComponent<GiveBackCarControl>();
		car.AddComponent<FinishRaceEventTest>();
		car.AddComponent<IRDSDriftAssistant>();
		car.AddComponent<CarProps>();
		// The wing sits on the body's centre: the plain physics has no suspension to take a pitch.
		IRDSWing wing = Child("Wing", car, Vector3.zero).AddComponent<IRDSWing>();
		wing.liftCoefficient = -0.3f;
		foreach (Vector3 place in new Vector3[] { new Vector3(-0.8f, 0.35f, 1.3f), new Vector3(0.8f, 0.35f, 1.3f), new Vector3(-0.8f, 0.35f, -1.3f), new Vector3(0.8f, 0.35f, -1.3f) })
		{
			GameObject wheel = Child("Wheel", car, place);
			wheel.AddComponent<IRDSWheel>();
			wheel.AddComponent<IRDSWheelSize>();
		}
		IRDSCameraPosition chase = Child("ExteriorViewB", car, new Vector3(0f, 2.5f, -6f)).AddComponent<IRDSCameraPosition>();
		chase.height = 2.5f;
		chase.distance = 6f;
		chase.heightDamping = 3f;
		chase.rotationDamping = 3f;
		IRDSCameraPosition front = Child("ExteriorViewF", car, new Vector3(0f, 1.5f, 3f)).AddComponent<IRDSCameraPosition>();
		front.height = 1.5f;
		front.distance = 3f;
		// IRDSDriftHelper makes this anchor a side view; the camera follows its offset at this rate.
		front.sidesDamping = 3f;
		MeshRenderer paint = Child("Body", car, new Vector3(0f, 0.6f, 0f)).AddComponent<MeshRenderer>();
		paint.sharedMaterials = new Material[] { new Material(CarShader) };
		return car;
	}
}
