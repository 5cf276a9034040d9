using System;
using System.Collections.Generic;
using IRDS;
using IRDS.AI;
using IRDS.Game;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine.Events;

namespace IRDS.Game
{
public class IRDSManager : IRDSMonobehaviorSingleton<IRDSManager>
{
	public bool showToolTips = true;
	public float roadWidth;
	public IRDSWPManager waypointsManager; //For track 1 (main) will be this variable.
	public UnityEngine.Object[] logos;
	public IRDSPlaceMarkers script;
	public BoxCollider[] pitEntranceExit;
	public IRDSStatistics stadistics;

	public GUIText initialCounter;
	[Obsolete("Deprecated class, no longer used and replaced by the new UI class IRDSStatsGUI", true)]
	public IRDSInitialCounter initialCounterVars;

	public int selected = 100;
	public int selectedPoints = 100;
	public int selectedSubSettings = 100;
	public bool showGUI;
	public bool hideGUI = true;
	public bool editMode;
	public bool addTrackLimitAndRacingLine;
	public GameObject markersContainer;
	[SerializeField]
	public List<IRDSSubTrackData> mainManager = new List<IRDSSubTrackData>();

	/// <summary>
	/// Track that is currently being edited
	/// </summary>
	public int currentTrackEdited;

	public int subtrackOptions = 100;
	public float markersRefreshrate = 0.2f;

	public bool showSplineControlPoints = true;
	public bool showMoveRotateHandles = true;
	public bool showHandlesForSelected = true;
    public RaceModes raceModes = RaceModes.Circuit;
    public bool lastManStandingIsByTime;
	public float lastManStandingCounterTime = 25;

	[Serializable]
	public class IRDSSubTrackData
	{
		public GameObject trackCenterContainer;
		public GameObject racingLine;
		public GameObject trackCenter;
		public GameObject waypointContainer;
		public GameObject trackRightContainer;
		public GameObject trackLeftContainer;
		public GameObject subTrackContainer;
		public GameObject checkPointsContainer;
		public int numSegments = 1000;
		public float[] SegmentDistanceFromStart1;
		public float[] radius1;
		public float[] radiusHill1;
		public float[] radiusPit1;
		public float[] bankedAngle1;
		public int[] currentWaypointLeft1;
		public int[] currentWaypointRight1;
		public bool dataNotProcessed = true;
		public Color redLineColor = Color.red;
		public Color trackLimitsColor = Color.yellow;
		public bool isOpen = true;
		public bool processAllData;
		public List<Transform> waypointsSerialized;
		public List<Transform> waypointsRightSerialized;
		public List<Transform> waypointsLeftSerialized;
		public List<Transform> waypointsPitsSerialized;
		public int mainTrackInitialWaypoint;
		public int mainTrackEndWaypoint;
		public bool isMainTrack;
		public int myMainTrackInitial;
		public int myMainTrackEnd;
		public float totalSubTrackDisance;
		public float avarageRadiusForSpeedSubTrack;
		public float avarageRadiusForSpeedMainTrack;
		public List<IRDSCheckPoints> checkPoints = new List<IRDSCheckPoints>();
		public int myRealMainTrackInitialWaypoint;
		public int myRealMainTrackEndWaypoint;
		public float myTotalDistance;
		public BoxCollider myEntrance;
		public int myEntrancePlace;
		public int copEntranceWP;//Only for Cops;
		public int myEntranceWP;
	}

	private List<IRDS.AI.IRDSCarControllerAI> opponentsVar = new List<IRDS.AI.IRDSCarControllerAI>();

	public List<IRDS.AI.IRDSCarControllerAI> OpponentsVar {
		get {
			return opponentsVar;
		}
	}
	public enum RaceModes 
    {
		Circuit,
        LastManStanding,
        CheckPoints,
        CaptureTheFlag,
		SpeedTrap,
		Sprint,
		ShowRoom
    }

	public float checkPointStartTime = 50;

    protected override void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        if (raceModes != RaceModes.LastManStanding)
        {
            lastManStandingIsByTime = false;
        }
        if (raceModes != RaceModes.CheckPoints)
        {
            checkPointStartTime = -1;
        }
    }

	public void Initialize()
    {

        opponentsVar.Clear();

    }
}
}
