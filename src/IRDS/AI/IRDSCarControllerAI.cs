using System;
using System.Collections.Generic;
using UnityEngine;
using IRDS.Game;

namespace IRDS.AI
{
    /// <summary>
    /// The driver of a car, AI or player. A car that is not piloted (carPilot false) is driven
    /// along the waypoints; on a piloted car only the player's aids (autoSteering, autoThrottle,
    /// autoBrake) are driven. It also keeps the car's race: start and end, times, position.
    /// </summary>
    [RequireComponent(typeof(IRDSCarControllInput), typeof(IRDSNavigateTWaypoints))]
    public class IRDSCarControllerAI : MonoBehaviour
    {
        public enum SubTrackChooseModes
        {
            Fastest
        }

        public event Action onRaceStart;
        public event Action onRaceEnd;
        public event Action onPositionChanged;

        // Race.
        public int racePosition;
        public int myGridPosition;
        public int playerNumber;
        public int pitNumber;
        public string carNumber;
        public string driverName;
        public bool IsPlayer;
        public bool isExternalCarPhysics;
        public bool isNetworkCar;
        public int speedTrapPoints;
        public bool haveTheFlag;
        public float captureTheFlagHitStrength = 1f;
        public List<IRDSCarControllerAI> OpponentsVar = new List<IRDSCarControllerAI>();
        public int oppQuantity;

        // Cops.
        public bool copMode;
        public float copBrakeRange;
        public float copLockOnDistance;
        public float copPatrolSpeed;

        // Player aids.
        public bool pitsAutopilot;
        public bool autoSteering;
        public bool autoThrottle;
        public bool autoBrake;
        public bool overrideNitroInput;

        // Start, speed in m/s kept under during a rolling start.
        public bool rollingStart;
        public float speedOverride;
        public bool threeWideStyle;

        // Respawn.
        public bool respawn = true;
        public bool respawnAtWP = true;
        public bool alwaysRespawn;
        public float respawnHeight = 0.5f;
        public float respawnOutOfLimitMaxDistance;
        public float respawnSpeed = 15f;

        // Driving: these four are used, the other rolled values are kept.
        public float AggressivenessOnBrake = 1f;
        public float LOOKAHEAD_FACTOR = 1f;
        public float LookAheadConst = 10f;
        public float CorneringSpeedFactor = 1.5f;
        public float speedSteeringFactor;
        public float maxDriftAngle;
        public float steeringDriftFactor;
        public float sideAvoidingFactor;
        public float collisionSideFactor;
        public float overtakeFactor;
        public float humanError;
        public float overtakeSpeedDiference;
        public float overtakeOffsetIncrementMax;
        public float overtakeOffsetIncrementMin;
        public float shifFactor;
        public float shiftUpFactor;
        public float tyrechangePorcentage;
        public float fuelloadPorcentage;
        public float FullAccelMaring;
        public float frontCollDist;
        public float backCollDist;
        public float sideMargin;
        public float heightMargin;
        public float LENGTH_MARGIN;
        public float SIDE_MARGIN;
        public float driftingThrotleFactor;
        public float backToLineIncrement;
        public SubTrackChooseModes subTrackChoosedMode = SubTrackChooseModes.Fastest;
        public float offTrackThrottleMulpilier;
        public float jumpThrottleMulpilier;
        public float jumpThrottleTime;
        public float targetDistanceFromPlayer;
        public float targetDistanceFromPlayerThreshold;
        public float maxAgressivenesOnBrakeDAC;
        public float minAgressivenesOnBrakeDAC;
        public float maxCorneringSpeedFactorDAC;
        public float minCorneringSpeedFactorDAC;
        public bool enableDAC;

        // Heading error (degrees) that asks for full steer.
        const float fullSteerAngle = 40f;
        // Speed (m/s) at which a car facing away from the track turns round.
        const float turnAroundSpeed = 8f;
        // Deceleration (m/s^2) the driver plans its braking with, times AggressivenessOnBrake.
        const float plannedBrake = 6f;

        float respawnTime;
        float unstuckTime;
        float lastFlipTime = float.NegativeInfinity;
        float startTime;
        bool startTimeSet;
        float totalTime;
        bool endRace;
        bool raceStarted;
        float lastSteer;
        bool holding;
        IRDSStatistics statistics;
        IRDSNavigateTWaypoints navigation;
        IRDSCarControllInput carInputs;

        /// <summary>
        /// The car's navigation, also before this component's Awake.
        /// </summary>
        public IRDSNavigateTWaypoints NavigateTWaypoints
        {
            get
            {
                if (navigation == null) navigation = GetComponent<IRDSNavigateTWaypoints>();
                return navigation;
            }
        }

        public IRDSCarControllInput GetCarInputs()
        {
            if (carInputs == null) carInputs = GetComponent<IRDSCarControllInput>();
            return carInputs;
        }

        public int CurrentWaypointS
        {
            get { return NavigateTWaypoints != null ? NavigateTWaypoints.currentWaypoint : 0; }
        }

        /// <summary>
        /// Lower for the car further ahead: minus its laps and distance along the track.
        /// </summary>
        public float Position
        {
            get { return NavigateTWaypoints != null ? -NavigateTWaypoints.Progress : 0f; }
        }

        void Start()
        {
            IRDSManager manager = IRDSMonobehaviorSingleton<IRDSManager>.Instance;
            if (manager != null)
            {
                foreach (IRDSCarControllerAI car in manager.OpponentsVar)
                {
                    if (car != this && !OpponentsVar.Contains(car)) OpponentsVar.Add(car);
                }
            }
            UpdateOppQuantity();
            statistics = IRDSMonobehaviorSingleton<IRDSStatistics>.Instance;
            if (statistics != null) statistics.onRaceStart += RaceStarted;
            if (NavigateTWaypoints != null) NavigateTWaypoints.OnLapCompletedValue += LapCompleted;
        }

        void OnDestroy()
        {
            if ((object)statistics != null) statistics.onRaceStart -= RaceStarted;
            if ((object)navigation != null) navigation.OnLapCompletedValue -= LapCompleted;
        }

        void RaceStarted()
        {
            if (raceStarted) return;
            raceStarted = true;
            if (onRaceStart != null) onRaceStart();
        }

        void LapCompleted(int lap)
        {
            CheckEndRace();
        }

        // Ends the car's race once it has completed the race's laps: the AI takes the wheel, the
        // time stops, onRaceEnd is raised and the message RaceEnd sent to the car's object.
        void CheckEndRace()
        {
            if (endRace || NavigateTWaypoints == null) return;
            if (NavigateTWaypoints.Lap - 1 < IRDSStatistics.totalLaps) return;
            totalTime = GetTotalTime();
            endRace = true;
            if (GetCarInputs() != null) GetCarInputs().SetCarPilot(false);
            if (onRaceEnd != null) onRaceEnd();
            gameObject.SendMessage("RaceEnd", SendMessageOptions.DontRequireReceiver);
        }

        public bool GetEndRace()
        {
            return endRace;
        }

        public void SetStartTime(float time)
        {
            startTime = time;
            startTimeSet = true;
        }

        /// <summary>
        /// Seconds since the start time: 0 before the start, frozen at the car's race end.
        /// </summary>
        public float GetTotalTime()
        {
            if (endRace) return totalTime;
            if (!startTimeSet || !IRDSStatistics.GetCanRace()) return 0f;
            return Mathf.Max(Time.time - startTime, 0f);
        }

        public string GetCarName()
        {
            return driverName;
        }

        public bool GetWrongWay()
        {
            return NavigateTWaypoints != null && NavigateTWaypoints.WrongWay;
        }

        public void UpdateOppQuantity()
        {
            oppQuantity = OpponentsVar.Count;
        }

        public void TriggerOnPositionChanged()
        {
            if (onPositionChanged != null) onPositionChanged();
        }

        /// <summary>
        /// Back to the state before the start, for a restart.
        /// </summary>
        public void Initialize()
        {
            endRace = false;
            raceStarted = false;
            startTimeSet = false;
            startTime = 0f;
            totalTime = 0f;
            lastFlipTime = float.NegativeInfinity;
            if (NavigateTWaypoints != null) NavigateTWaypoints.Restart();
        }

        public void SetRespawnTimer(float time)
        {
            respawnTime = time;
        }

        public void SetUnstuckTime(float time)
        {
            unstuckTime = time;
        }

        /// <summary>
        /// Puts the car back on its current waypoint, respawnHeight above it, facing along the
        /// track and standing still. False while respawn is off or the last flip is too recent.
        /// </summary>
        public bool FlipCar()
        {
            if (!respawn || Time.time - lastFlipTime < respawnTime) return false;
            IRDSNavigateTWaypoints nav = NavigateTWaypoints;
            List<Transform> waypoints = nav != null ? nav.waypoints : null;
            if (waypoints == null || waypoints.Count < 2) return false;
            int current = nav.currentWaypoint % waypoints.Count;
            Vector3 point = waypoints[current].position;
            Vector3 direction = waypoints[(current + 1) % waypoints.Count].position - point;
            direction.y = 0f;
            transform.position = point + Vector3.up * respawnHeight;
            if (direction.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(direction);
            Rigidbody body = GetComponent<Rigidbody>();
            if (body != null)
            {
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
            lastFlipTime = Time.time;
            return true;
        }

        public void SetCopSettings(bool cop)
        {
            copMode = cop;
            IRDSLevelLoadVariables level = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance;
            if (level != null)
            {
                copBrakeRange = level.copBrakeRange;
                copLockOnDistance = level.copLockOnDistance;
                copPatrolSpeed = level.copPatrolSpeed;
            }
        }

        public void SetRollingStartSettings()
        {
            IRDSLevelLoadVariables level = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance;
            if (level != null && level.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling)
            {
                rollingStart = true;
                speedOverride = level.rollingStartSpeedRestriction;
                GetComponent<Rigidbody>().velocity = transform.forward * level.rollingStartInitialSpeed;
            }
            else
            {
                rollingStart = false;
            }
        }

        /// <summary>
        /// The level's respawn, nitro, damage and fuel settings, for a player's car.
        /// </summary>
        public void SetGeneralSettings()
        {
            IRDSLevelLoadVariables level = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance;
            if (level == null) return;
            respawnHeight = level.respawnHeight;
            respawnOutOfLimitMaxDistance = level.respawnOutOfLimitMaxDistance;
            SetRespawnTimer(level.respawnTime);
            SetUnstuckTime(level.unstuckTime);
            alwaysRespawn = level.alwaysRespawnPlayers;
            respawnSpeed = level.respawnSpeed;
            respawnAtWP = level.respawnAtWP;
            respawn = level.respwanActive;
            overrideNitroInput = level.overrideNitroInputPlayer;
            if (!isExternalCarPhysics)
            {
                IRDSCarControllInput input = GetCarInputs();
                if (!(level.activateNitro && level.activateNitroForPlayers)) input.Drivetrain.nitroFuel = 0;
                input.Drivetrain.fuelConsumptionMultiplier = level.fuelComsumptionMultiplier;
                GetComponent<IRDSCarDamage>().disableDamage = level.disableDamage;
            }
        }

        public void SetPlayerSettings(IRDSPlayerSettings settings)
        {
            driverName = settings.playerName;
            pitsAutopilot = settings.pitsAutoPilot;
            autoBrake = settings.autoBrake;
            autoSteering = settings.autoSteering;
            autoThrottle = settings.autoThrottle;
            copMode = settings.imACop;
            if (!isExternalCarPhysics && GetCarInputs().Drivetrain != null)
            {
                GetCarInputs().Drivetrain.automatic = settings.automaticGearShifting;
                GetCarInputs().Drivetrain.automaticClucth = settings.automaticClutch;
            }
        }

        void FixedUpdate()
        {
            IRDSCarControllInput input = GetCarInputs();
            IRDSNavigateTWaypoints nav = NavigateTWaypoints;
            List<Transform> waypoints = nav != null ? nav.waypoints : null;
            if (input == null || waypoints == null || waypoints.Count < 2) return;
            CheckEndRace();

            bool piloted = input.GetCarPilot();
            float speed = input.body != null ? input.body.velocity.magnitude : 0f;
            bool canRace = IRDSStatistics.GetCanRace();
            if (!canRace && !rollingStart)
            {
                // Standing start: every car is held until the race goes.
                if (!piloted)
                {
                    input.setThrottleInput(0f);
                    input.setSteerInput(0f);
                }
                input.setBrakeInput(1f);
                holding = true;
                return;
            }
            if (holding)
            {
                // The start: the brake is let go, also on a piloted car without autoBrake.
                holding = false;
                input.setBrakeInput(0f);
            }

            float heading = HeadingError(nav, speed);
            float steer = Mathf.Clamp(heading / fullSteerAngle, -1f, 1f);
            float targetSpeed = TargetSpeed(nav, speed);
            // Facing away from the track (after a spin): slowly round.
            if (Mathf.Abs(heading) > 60f) targetSpeed = Mathf.Min(targetSpeed, turnAroundSpeed);
            if (!canRace) targetSpeed = Mathf.Min(targetSpeed, speedOverride);
            float throttle = Mathf.Clamp01((targetSpeed - speed) * 0.5f);
            float brake = targetSpeed <= 0f ? 1f : Mathf.Clamp01((speed - targetSpeed) * 0.2f * AggressivenessOnBrake);

            if (!piloted)
            {
                input.setSteerInput(steer);
                input.setThrottleInput(throttle);
                input.setBrakeInput(brake);
                input.setHandBrakeInput(0f);
            }
            else
            {
                if (autoSteering) input.setSteerInput(steer);
                if (autoThrottle) input.setThrottleInput(throttle);
                if (autoBrake) input.setBrakeInput(brake);
                if (!canRace && speed > speedOverride)
                {
                    // Rolling start: the player's car too stays under the speed.
                    input.setThrottleInput(0f);
                    input.setBrakeInput(Mathf.Max(brake, input.GetBrakeInput()));
                }
            }
            lastSteer = steer;

            // Out of neutral or reverse when the driver asks for throttle.
            IRDSDrivetrain drivetrain = input.Drivetrain;
            if (drivetrain != null && (!piloted || autoThrottle) && throttle > 0f && drivetrain.GetGear() < 2)
            {
                drivetrain.gearWanted = 2;
            }
        }

        void LateUpdate()
        {
            // The aid's steer wins over a steer that another script set in its Update.
            IRDSCarControllInput input = GetCarInputs();
            if (input != null && input.GetCarPilot() && autoSteering && (IRDSStatistics.GetCanRace() || rollingStart))
            {
                input.setSteerInput(lastSteer);
            }
        }

        // Angle in degrees, positive to the right, to the track point LookAheadConst +
        // LOOKAHEAD_FACTOR x speed ahead, the point the car steers towards.
        float HeadingError(IRDSNavigateTWaypoints nav, float speed)
        {
            Vector3 target = nav.PointAhead(LookAheadConst + LOOKAHEAD_FACTOR * speed);
            Vector3 local = transform.InverseTransformPoint(target);
            return Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
        }

        // The speed (m/s) the car may have now to take the corners ahead: each corner's speed is
        // CorneringSpeedFactor x sqrt(g x radius), reached by braking before it.
        float TargetSpeed(IRDSNavigateTWaypoints nav, float speed)
        {
            if (CorneringSpeedFactor <= 0f) return 0f;
            List<Transform> waypoints = nav.waypoints;
            int n = waypoints.Count;
            bool closed = nav.Closed;
            float decel = plannedBrake * Mathf.Max(AggressivenessOnBrake, 0.1f);
            float horizon = speed * speed / (2f * decel) + LookAheadConst + 20f;
            int segment = nav.currentWaypoint;
            float distance = -nav.segmentFraction * Vector3.Distance(waypoints[segment].position, waypoints[(segment + 1) % n].position);
            float limit = float.MaxValue;
            for (int k = 0; k < n && distance < horizon; k++)
            {
                int i = segment + k;
                if (!closed && i >= n - 1) break;
                Vector3 corner = waypoints[i % n].position;
                Vector3 next = waypoints[(i + 1) % n].position;
                if (closed || i > 0)
                {
                    Vector3 previous = waypoints[(i - 1 + n) % n].position;
                    float cornerSpeed = CorneringSpeedFactor * Mathf.Sqrt(9.81f * CornerRadius(previous, corner, next));
                    float allowed = Mathf.Sqrt(cornerSpeed * cornerSpeed + 2f * decel * Mathf.Max(distance, 0f));
                    limit = Mathf.Min(limit, allowed);
                }
                distance += Vector3.Distance(corner, next);
            }
            return limit;
        }

        // Radius of the turn at b, from the angle between the segments and their length.
        static float CornerRadius(Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 first = b - a;
            Vector3 second = c - b;
            first.y = 0f;
            second.y = 0f;
            float turn = Mathf.Atan2(Mathf.Abs(Vector3.Cross(first, second).y), Vector3.Dot(first, second));
            if (turn < 0.001f) return float.MaxValue;
            return (first.magnitude + second.magnitude) * 0.5f / (2f * Mathf.Sin(turn * 0.5f));
        }
    }
}
