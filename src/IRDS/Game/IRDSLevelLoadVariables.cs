using UnityEngine;
using System;
using System.Collections.Generic;
using IRDS.Game;

namespace IRDS.Game
{
/// <summary>
/// Race options set before a scene loads and read by the race setup, such as laps, opponents, cops,
/// respawn and start type.
/// </summary>
public class IRDSLevelLoadVariables : IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>
{
	/// <summary>
	/// These fields are marked Obsolete with error true, so reading or writing them fails to
	/// compile. The matching firstPlayerSettings member replaces each one.
	/// </summary>
	[Obsolete("Please use firstPlayerSettings.playerName instead", true)]
	public string playerName;
    [Obsolete("Please use firstPlayerSettings.carNumber instead", true)]
	public string carNumber;
    [Obsolete("Please use firstPlayerSettings.selectedCarColor instead", true)]
	public Color32[] selectedCarColor;
    [Obsolete("Please use firstPlayerSettings.controlDigital instead", true)]
	public bool controlDigital;
    [Obsolete("Please use firstPlayerSettings.automaticGearShifting instead", true)]
    public bool automaticGearShifting;
    [Obsolete("Please use firstPlayerSettings.pitsAutoPilot instead", true)]
    public bool pitsAutoPilot;
    [Obsolete("Please use firstPlayerSettings.autoSteering instead", true)]
    public bool autoSteering;
    [Obsolete("Please use firstPlayerSettings.autoBrake instead", true)]
    public bool autoBrake;
    [Obsolete("Please use firstPlayerSettings.autoThrottle instead", true)]
    public bool autoThrottle;
    [Obsolete("Please use firstPlayerSettings.gridPosNumber instead", true)]
    public int gridPosNumber;
    [Obsolete("Please use firstPlayerSettings.imACop instead", true)]
    public bool imACop;

    [Obsolete("Please use firstPlayerSettings.controlAsigments instead", true)]
    [SerializeField]
    public IRDSControlAsigment controlAsigments;
    /// <summary>
    /// Name of the drivers in the race, this is an array
    ///  
    /// numberOfAiCars - is the size of the array. this drivers are the participants in the race, and should be equal or bigger than the number of opponents
    ///  
    /// </summary>
    public string[] driversNames;
	/// <summary>
    ///  "numberOfRacingParticipants" minimum car - the value must be between 1 and "numberOfRacingParticipants" the first driver its the number 1
    /// </summary>
    public int carNumberMin;
    /// <summary>
    /// Number of participants (For the driver's names path as well as for Pits GUI arrays size)   
    /// </summary>
    public int numberOfAiCars;
    /// <summary>
    ///  1 - 10 , the level of the opponents
    /// </summary>
    public int levelOfAICarsMin;
    /// <summary>
    /// Upper bound of the AI level range. levelOfAICarsMin is the lower bound, and the range is
    /// documented as 1 to 10.
    /// </summary>
    public int levelOfAICarsMax;
	/// <summary>
	/// Color of cars (For pits GUI arrays size)     
	/// </summary>
	public Color32[] carAiColors; //Array with the cars colors, can be changed by code (This can be used in a multiplayer scene, it should have only the number of participants and names) Sizes(same as default scene = 16)
	/// <summary>
	/// Place 3 cars in the starting grid with 3 wide style.    
	/// </summary>
	public bool threeWideStyle;
	/// <summary>
	/// The length of the race in laps.     
	/// </summary>
	public int laps;
	/// <summary>
	/// Race-wide switches for damage and for a race run only by AI cars.
	/// </summary>
	public bool disableDamage;
    public bool AIcarDemo;
	/// <summary>
	/// The car all cars should use (For pits GUI arrays size)  
	/// </summary>
	public Shader[] carShader; //All the cars should be using the same shader   
	/// <summary>
	/// To use if the shader has a different "color" property name
	/// </summary>
	public string[] shaderColorPropertyName;

	/// <summary>
	/// The name folder were the resource cars are placed in the resource folder  
	/// </summary>
	public string [] carsFolders;

	public bool activateNitro;

	public bool  activateCopMode;
	/// <summary>
	/// Number of cops, used when activateCopMode is on.
	/// </summary>
	public int numberOfCops;

	public string [] copCarsFolders;

	public bool useRandomCopCarsColors;
	public bool spawnCopsAtRandomPos;

	[SerializeField]
	public DriversSettings[] driverSettings;

	public bool assignCarsToAIDrivers;
	[SerializeField]
	public List<AICarsDrivers> carsDrivers;

    // IRDS 2.0 //
    public IRDSPlayerSettings firstPlayerSettings;

    [SerializeField]
    public IRDSPlayerSettings[] otherPlayers;

    /// <summary>
    /// The race mode requested for the race. IRDSManager keeps its own raceModes field.
    /// </summary>
    public IRDSManager.RaceModes raceModes = IRDSManager.RaceModes.Circuit;
    public bool lastManStandingIsByTime;

    [Obsolete("Please use firstPlayerSettings.enableTCL instead", true)]
    public bool enableTCL = true;

    [Obsolete("Please use firstPlayerSettings.tcl instead", true)]
    public float tcl = 0.45f;

    [Obsolete("Please use firstPlayerSettings.tclMinSpd instead", true)]
    public float tclMinSpd = 1;

    [Obsolete("Please use firstPlayerSettings.enableABS instead", true)]
    public bool enableABS = true;

    [Obsolete("Please use firstPlayerSettings.abs instead", true)]
    public float abs = 0.4f;

    [Obsolete("Please use firstPlayerSettings.enableESC instead", true)]
    public bool enableESC = true;

    [Obsolete("Please use firstPlayerSettings.esc instead", true)]
    public float esc = 1f;

    [Obsolete("Please use firstPlayerSettings.enableSteerHelp instead", true)]
    public bool enableSteerHelp = true;

    [Obsolete("Please use firstPlayerSettings.steerHelp instead", true)]
    public float steerHelp = 0.01f;

    [Obsolete("Please use firstPlayerSettings.selectedCar instead", true)]
    public string selectedCar = string.Empty;

    [Obsolete("Please use firstPlayerSettings.automaticClutch instead", true)]
    public bool automaticClutch = true;

    [Obsolete("Please use firstPlayerSettings.startEngineOnStart instead", true)]
    public bool startEngineOnStart = true;

    [Obsolete("Please use firstPlayerSettings.preferredCameraView instead", true)]
    public string preferredCameraView = string.Empty;


	public bool initialPreviewOnRace = true;

	/// <summary>
	/// Limits of cars numbers
	/// </summary>
	public int carNumberMax = 100;
	public bool playerRandomCarNumber = true;
	
	public string trackToRace = string.Empty;
	
	/// <summary>
	/// Enables respawning. The timing for it comes from respawnTime and unstuckTime, in seconds.
	/// </summary>
	public bool respwanActive = true;

	/// <summary>
	/// If respawnAtWP is false it will use the respawn point from the track
	/// </summary>
	public bool respawnAtWP = true;
	public float respawnTime = 3;
	public float unstuckTime = 2;
	/// <summary>
	/// This is an integer, so fuel use can only be scaled by whole factors.
	/// </summary>
	public int fuelComsumptionMultiplier = 1;

	/// <summary>
	/// For the race manager
	/// </summary>
	public bool destroy = true;

	public bool randomAIDrivers = true;
	public bool activateNitroForAI = true;
	public bool activateNitroForPlayers = true;
	public float agresivenessMultiplier = 1f;
	public float copBrakeRange = 10f;
	public float copLockOnDistance = 5f;
	public float copPatrolSpeed = 27f;
	/// <summary>
	/// Cop-related tuning. The brake range, lock-on distance and patrol speed default to 10, 5 and
	/// 27.
	/// </summary>
	public bool dontAddCops = true;
	public bool randomGrid = true;
	public bool randomGridAI = true;

	public float initialViewSpeed = 50f;

	public float lastManStandingCounterTime = 25;

	public Quaternion flagRotation = Quaternion.identity;
	/// <summary>
	/// When flagByWaypoint is set, the flag is placed at flagInitialWaypoint. Otherwise
	/// flagInitialPosition and flagRotation are used.
	/// </summary>
	public bool flagByWaypoint = true;
	public Vector3 flagInitialPosition = new Vector3(0, 0, 0);
	public int flagInitialWaypoint = 10;

	public GameObject flag;
	/// <summary>
	/// Used only when the cars are instantiated manually.
	/// </summary>
	public GameObject[] CarsForRace; //This are the cars selected (is the only variable that will be saved and backuped from cars instantiated in the specific lap) (only use when manually instantiating)
 	public GameObject[] copsForRace; //Same as Cars for race but for cops
	public bool enableDAC;
	public bool addDriverNamesOnTopOfCars;
	public Vector3 labelOffset = new Vector3(0, 0.2f, 0);
	public GameObject driverNameslabel;
	public bool uniquePlayersCars = false;
	public bool uniqueAICars = false;
	public bool alwaysRespawnPlayers = false;
	public bool alwaysRespawnAI = false;
	public bool overrideNitroInputPlayer = false;
	public bool overrideNitroInputAI = false;
	public float lapCounterWidth = 50f;
	public bool dnfCarsOnOtherLayer = false;
	public bool instantiateCarsManually = false;
	public float respawnOutOfLimitMaxDistance;
	public float respawnSpeed = 15f;
	public LayerMask dnfLayer;
	public bool preloadCarsEnabled = false;
	/// <summary>
	/// One folder of preloaded cars, with separate switches for AI and for players.
	/// </summary>
	[Serializable]
    public class IRDSCarsPaths
    {
		public string folderName;
		public List<string> preloadedCarsPath = new List<string>();
		public bool enabled = true;
		public bool enabledForAI = true;
		public bool enabledForPlayers = true;
    }
	[SerializeField]
	public List<IRDSCarsPaths> preloadedCarsPath = new List<IRDSCarsPaths>();
	[SerializeField] 
	public List<IRDSCarsPaths> preloadedCopsCarsPath = new List<IRDSCarsPaths>();
	
	public bool startRaceManually;
	public bool disableRacingLine;

	public float captureTheFlagHitStrength = 1;

	/// <summary>
	/// These rolling start values apply when raceStartType is Rolling.
	/// </summary>
	public float rollingStartInitialSpeed = 20;
	public float rollingStartSpeedRestriction = 20;

    public float respawnHeight = 0.5f;

	public RaceStartType raceStartType = RaceStartType.Standing;

    public enum RaceStartType
    {
        Standing,
        Rolling
    }

	/// <summary>
	/// The first instance becomes the singleton, and any later instance leaves _instance unchanged.
	/// This runs in Awake, so the instance is set before other scripts' Start methods read it.
	/// </summary>
	protected override void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
        }

        // Persisting only when destroy is false keeps the chosen race options available to the
        // race scene that loads next. A later instance is not kept: it goes with its scene.
        if (_instance == this)
            SetDontDestroyOnLoad(destroy);
	}

	void SetDontDestroyOnLoad(bool destroyOBJ){
	
		if(!destroyOBJ)
		{
			DontDestroyOnLoad (transform.gameObject);
		}

	}
}
}
