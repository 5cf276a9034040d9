/*
 * Builds the race field from the level-load settings and keeps it in sync afterwards. Awake, or a
 * restart, first checks that the level-load, manager and waypoint-manager singletons exist. It
 * then pushes settings into them and into the camera and statistics, caps the car count, and
 * orders the grid slots in randomPos. Finally it instantiates the players' cars, then the AI and
 * cop cars, and registers each one in IRDSManager.OpponentsVar. The runtime methods share the
 * usedGridPosition flags, pitNumber, playerCounts and lastGridPosition; they add, register or
 * remove single cars and update the manager, each car's opponent list, the camera and the
 * statistics together.
 */
using System.Collections.Generic;
using UnityEngine;
using IRDS.AI;
using IRDS.Camara;
using System.Linq;

namespace IRDS.Game
{
    /// <summary>
    /// Singleton component whose Awake override does the whole placement. The level-load, manager
    /// and waypoint-manager singletons must already be reachable when this object wakes, or
    /// placement stops after a warning.
    /// </summary>
    public class IRDSPlaceCars : IRDSMonobehaviorSingleton<IRDSPlaceCars>
    {
        /// <summary>
        /// Number of human players placed so far. During the spawn loop it doubles as the index of
        /// the next player slot, and it is clamped to the last player index once all players are
        /// placed. The AddNewPlayerCar overloads hand out its current value as playerNumber and
        /// then increment it.
        /// </summary>
        public int playerCounts { get; private set; }
        /// <summary>
        /// Pit index given to the next car. It is set from initalPitNumber_ only in SetMaxCars, and
        /// only when pits are active. Each spawned or added car takes the current value and
        /// advances it, and RemoveCar steps it back.
        /// </summary>
        public int pitNumber { get; private set; }
        /// <summary>
        /// Upper bound on cars in the race, players included. InitializeLocalProperties resets it
        /// to 100, and SetMaxCars narrows it by drivers, pits, grid slots and the requested AI
        /// count.
        /// </summary>
        public int maxCars { get; private set; }
        /// <summary>
        /// Index of the last spawn-loop iteration. AddNewCar reuses it for the slot it has just
        /// taken and leaves it one past that slot.
        /// </summary>
        public int lastGridPosition { get; private set; } = 0;
        /// <summary>
        /// One flag per grid slot, with the parent transform left out, so flag k stands for
        /// gridPositions[k + 1]. A flag is set when a car takes the slot, and it is cleared by
        /// RemoveCar or by a failed AddNewCar.
        /// </summary>
        public bool[] usedGridPosition { get; private set; }
        /// <summary>
        /// Resource paths for cops, players and AI, built by CreateCarsList from the level-load
        /// path groups. The spawn code reads these instead of the object lists when
        /// preloadCarsEnabled is on.
        /// </summary>
        public List<string> copCarsList { get; private set; }
        public List<string> carsList { get; private set; }
        public List<string> aiCarsList { get; private set; }
        /// <summary>
        /// Parent whose child transforms are the standing-start grid slots. AddNewCar always reads
        /// this set, even for rolling starts.
        /// </summary>
        public Transform gridPositionsCars;
        /// <summary>
        /// Optional parent for rolling-start slots. GetGridPositions uses it only when the race
        /// starts rolling and the parent has at least one child.
        /// </summary>
        public Transform gridPositionsCarsRollingStart;
        /// <summary>
        /// Spawn slots, resolved by GetGridPositions on first read and cached. Later reads,
        /// including those after a restart, return the same array. Index 0 is the parent transform
        /// itself, because GetComponentsInChildren includes the object it is called on.
        /// </summary>
        public Transform[] gridPositions
        {
            get
            {
                if (_gridPositions == null)
                {
                    _gridPositions = GetGridPositions();
                }
                return _gridPositions;
            }
            private set
            {
                _gridPositions = value;
            }
        }
        private Transform[] _gridPositions;
        /// <summary>
        /// Grid-slot order for the spawn loop, filled by GetOtherPlayersPositions. The first
        /// entries are the players' slots in player order, and entry otherPlayers.Length + 1 + n is
        /// the slot of the n-th AI car. Values index usedGridPosition, so the spawn transform is
        /// gridPositions[value + 1].
        /// </summary>
        List<int> randomPos = new List<int>();
        #region LoadCars
        /// <summary>
        /// Prefab lists filled by LoadCarObjects. The player list gathers every source, while the
        /// cop and AI lists hold only their own. uniqueAICars and uniquePlayersCars remove entries
        /// from the AI list as cars are used.
        /// </summary>
        List<Object> playersCarObjectList = new List<Object>();
        List<Object> copsCarObjectList = new List<Object>();
        List<Object> aiCarObjectList = new List<Object>();

        /// <summary>
        /// This method is useful to rebuild the race from start, but keeping the scene and it's WPs and cameras setup intact.
        /// This means the WP's position or rotations, script settings or cameras settings that were done when the race played
        /// won't be affected by this call. Only the cars on the race will be respawned
        /// </summary>
        public void RestartRaceAutoPositionCarsOnGrid()
        {
            // The camera view is reset and every car is destroyed before the counters and the
            // manager are reset, so placement starts from an empty field. Statistics are
            // initialized last, after the new cars exist.
            IRDSCarCamera.SetInitialView(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.initialPreviewOnRace);
            IRDSStatistics.DestroyAllCars();
            InitializeLocalProperties();
            IRDSMonobehaviorSingleton<IRDSManager>.Instance.Initialize();
            PlaceCarsAutomatically();
            IRDSStatistics.Initialize();
        }
        /// <summary>
        /// Copies the race mode and the last-man-standing timing into IRDSManager.
        /// SetIRDSStatisticsSettings may later switch the mode to Sprint and write it to the
        /// manager again.
        /// </summary>
        void SetIRDSManagerSettings()
        {
            IRDSMonobehaviorSingleton<IRDSManager>.Instance.raceModes = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes;
            IRDSMonobehaviorSingleton<IRDSManager>.Instance.lastManStandingIsByTime = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lastManStandingIsByTime;
            IRDSMonobehaviorSingleton<IRDSManager>.Instance.lastManStandingCounterTime = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lastManStandingCounterTime;
        }
        void SetCameraSettings()
        {
            IRDSCarCamera.SetInitialView(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.initialPreviewOnRace);
        }
        /// <summary>
        /// Pushes DNF layer handling and cop mode into the waypoint manager. The spawn loop decides
        /// which AI slots become cops from the copModeActive value written here.
        /// </summary>
        void SetIRDSWPManagerSettings()
        {
            IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.dnfCarsOnOtherLayer = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.dnfCarsOnOtherLayer;
            IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.dnfLayer = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.dnfLayer;
            IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.copModeActive = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateCopMode;
        }
        /// <summary>
        /// When the racing line is disabled, the IRDSraceLineRenderer under this root is switched
        /// off. If there is none, GetComponentInChildren returns null, and the empty catch absorbs
        /// the exception from reading its gameObject, so a missing renderer passes silently.
        /// </summary>
        void SetActiveRacingLine()
        {
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableRacingLine)
            {
                try
                {
                    transform.root.GetComponentInChildren<IRDSraceLineRenderer>().gameObject.SetActive(false);
                }
                catch { }
            }
        }
        /// <summary>
        /// Acts only in CaptureTheFlag mode, turning every car into a cop. The cop sources are
        /// pointed at the AI folders, prefabs and paths, the cop count is set to the AI count, and
        /// every human player is flagged as a cop. A flag prefab is then placed on the configured
        /// waypoint. The copCarsList field becomes the same List instance as aiCarsList, so a
        /// removal from either list shows in both.
        /// </summary>
        void SetCaptureTheFlagMode(List<string> copCarsList, List<string> aiCarsList)
        {
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes == IRDSManager.RaceModes.CaptureTheFlag)
            {
                IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateCopMode = true;
                // Rewriting the cop folders and prefabs in the level-load settings makes
                // LoadCarObjects read the AI sources as cop sources.
                IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copCarsFolders = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsFolders;
                IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copsForRace = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.CarsForRace;
                IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadedCopsCarsPath = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadedCarsPath;
                IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copPatrolSpeed = float.MaxValue;
                IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.dontAddCops = false;
                // The cops come from the AI cars' paths.
                this.copCarsList = aiCarsList;

                // Cops start on grid slots rather than on waypoints, so they take slot flags and
                // randomPos entries like any other AI car.
                IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.spawnCopsAtRandomPos = false;
                // With numberOfCops equal to numberOfAiCars, the spawn loop's cop test stays true
                // for every AI slot, as long as the waypoint manager has cop mode on.
                IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars;

                // The first player and each other player are flagged as cops too.
                IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.imACop = true;
                for (int i = 0; i < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length; i++)
                {
                    IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[i].imACop = true;
                }

                // The flag is raised by half its renderer height above the waypoint, so it stands
                // on the waypoint instead of sinking into it. ObjectSize supplies the height.
                // flagInitialWaypoint must be a valid index into waypointsSerialized.
                GameObject flag = Instantiate(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.flag, IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.waypointsSerialized[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.flagInitialWaypoint].position +
                    new Vector3(0f, ObjectSize(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.flag).y / 2, 0f), IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.waypointsSerialized[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.flagInitialWaypoint].rotation) as GameObject;
                // An IRDSObstacle already on the flag is reused, otherwise one is added. Either
                // way, hitObject is switched on.
                IRDSObstacle flagObstacle = flag.GetComponent<IRDSObstacle>();
                if (flagObstacle == null)
                {
                    flagObstacle = flag.AddComponent<IRDSObstacle>();
                }
                flagObstacle.hitObject = true;
            }
        }
        /// <summary>
        /// Applies race length and related switches to IRDSStatistics. It does nothing when no
        /// statistics instance exists.
        /// </summary>
        void SetIRDSStatisticsSettings()
        {
            if (IRDSStatistics.Instance != null)
            {
                IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.startRaceManually = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.startRaceManually;
                // Laps count only for a mode other than Sprint on a waypoint circuit that
                // AutoClose closes. In that case totalLaps is the configured lap count.
                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes != IRDSManager.RaceModes.Sprint && IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.AutoClose)
                {
                    IRDSStatistics.totalLaps = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.laps;
                    // Last man standing replaces the lap count with a count of cars.
                    if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes == IRDSManager.RaceModes.LastManStanding)
                    {
                        bool dontSpawnCops = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateCopMode && IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.dontAddCops;
                        // Example: 6 AI cars, 2 cops under cop mode with dontAddCops, and 1 other
                        // player give 6 - 2 + 1 = 5. Without that cop setting the cops are not
                        // subtracted, and the result is 7.
                        IRDSStatistics.totalLaps = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars - (dontSpawnCops ? IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops : 0) + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length;
                    }
                }
                else
                {
                    // On a sprint or an open track, ShowRoom and LastManStanding are switched to
                    // Sprint. The manager's mode is then written again, because
                    // SetIRDSManagerSettings already copied the old value.
                    if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes == IRDSManager.RaceModes.ShowRoom || IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes == IRDSManager.RaceModes.LastManStanding)
                    {
                        IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes = IRDSManager.RaceModes.Sprint;
                    }
                    IRDSMonobehaviorSingleton<IRDSManager>.Instance.raceModes = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes;
                    IRDSStatistics.totalLaps = 1;
                }

                IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.dontAddCops = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.dontAddCops;
            }
        }
        /// <summary>
        /// Returns false only when the drivers-names list is null or empty, AI cars are requested,
        /// and cars are not assigned to drivers. With assignment on, carsDrivers supplies the
        /// names, so an empty list passes.
        /// </summary>
        bool ValidateDriversNamesLength()
        {
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames == null || IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames.Length == 0)
            {
                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars > 0)
                {
                    if (!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers)
                    {
                        Debug.LogWarning("You are trying to spawn " + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars + "AI cars, but the drivers names list is empty, no car would be spawned if the drivers names list is empty");
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Returns false when any of the three required singletons is missing. The warning names
        /// each missing one in turn.
        /// </summary>
        bool ValidateNeededInstances()
        {
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance == null || IRDSMonobehaviorSingleton<IRDSManager>.Instance == null || IRDSMonobehaviorSingleton<IRDSWPManager>.Instance == null)
            {
                Debug.LogWarning("You are trying to use the AI system without " + (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance == null ? "IRDSLevelLoadVariables " : "") + (IRDSMonobehaviorSingleton<IRDSManager>.Instance == null ? "IRDSManager " : "") + (IRDSMonobehaviorSingleton<IRDSWPManager>.Instance == null ? "IRDSWPManager " : "") + "classes instances, this is not allowed! please add iRDSManager from iRDS menu!");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Placement runs in Awake, so the cars are built as soon as this object loads.
        /// </summary>
        protected override void Awake()
        {
            PlaceCarsAutomatically();
        }

        /// <summary>
        /// Index 0 of each returned array is the container itself, so a rolling set needs Length
        /// &gt; 1 to have any real slot. Inactive children are left out, because the default
        /// GetComponentsInChildren skips inactive objects.
        /// </summary>
        public Transform[] GetGridPositions()
        {
            Transform[] gridPositions = gridPositionsCars.GetComponentsInChildren<Transform>();
            // The standing-start set is read first and kept as the fallback when the rolling set
            // is missing or has no children.
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling && gridPositionsCarsRollingStart != null)
            {
                Transform[] gridPositionsRolling = gridPositionsCarsRollingStart.GetComponentsInChildren<Transform>();
                if (gridPositionsRolling.Length > 1)
                {
                    gridPositions = gridPositionsRolling;
                }
            }
            return gridPositions;
        }
        /// <summary>
        /// Narrows maxCars step by step: to assigned drivers plus players, to free pits, to grid
        /// slots, and to names plus players. If numberOfAiCars does not fit, it is lowered in the
        /// level-load settings. Finally maxCars shrinks to the AI count plus the players.
        /// </summary>
        void SetMaxCars(Transform[] gridPositions)
        {
            // With assigned drivers, the cap becomes one car per carsDrivers entry, plus the first
            // player (the + 1), plus the other players. Example: 5 drivers and 2 other players
            // give 5 + 1 + 2 = 8.
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers && maxCars > IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers.Count)
            {
                maxCars = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers.Count + 1 + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length;
            }
            if (IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.pitsActive)
            {
                // With pits active, pit numbering starts at initalPitNumber_, and the inclusive
                // range up to finalPitNumber_ caps the cars. Example: pits 3 to 10 allow 10 - 3 +
                // 1 = 8 cars.
                pitNumber = IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.initalPitNumber_;
                if (maxCars > IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.finalPitNumber_ - pitNumber + 1)
                {
                    maxCars = IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.finalPitNumber_ - pitNumber + 1;
                }
            }
            // The - 1 drops the parent transform. Example: 10 grid children give 11 transforms, so
            // at most 10 cars. With 20 names, 4 AI cars and 1 other player, the next checks pass,
            // and the last one sets maxCars to 4 + 1 + 1 = 6.
            if (maxCars > gridPositions.Length - 1)
            {
                maxCars = gridPositions.Length - 1;
            }
            if (maxCars > IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames.Length + 1)
            {
                // When names run short, the cap becomes the names plus all players. Example: 3
                // names and 1 other player give 3 + 1 + 1 = 5.
                maxCars = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames.Length + 1 + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length;
            }
            // When too many AI cars are requested, numberOfAiCars in the level-load settings is
            // lowered to what fits after the players. In AI demo mode the first player's car is
            // not subtracted.
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars > maxCars)
            {
                if (!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.AIcarDemo)
                {
                    IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars = maxCars - 1 - IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length;
                }
                else
                {
                    IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars = maxCars - IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length;
                }
            }
            // When there are fewer AI cars than room, maxCars shrinks to the cars actually wanted:
            // the AI plus every player.
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars + 1 < maxCars)
            {
                maxCars = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars + 1 + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length;
            }
            // A cap of 0 means the spawn loop in PlaceCarsAutomatically runs no iterations.
            if (maxCars == 0)
            {
                Debug.LogWarning("Tha maximum cars is equal to 0, this means that either there is no Grid positions setup or if the pits stop is active, there is not enough pits stops defined for all the cars");
            }
        }
        /// <summary>
        /// count is gridPositions.Length, which gives one flag per slot with the parent entry left
        /// out. count must be at least 1.
        /// </summary>
        void InitializeUsedGridPositions(int count)
        {
            usedGridPosition = new bool[count - 1];
            for (int i = 0; i < usedGridPosition.Length; i++)
            {
                usedGridPosition[i] = false;
            }
        }
        /// <summary>
        /// Counters go back to their start values before each placement. randomPos is emptied
        /// because GetOtherPlayersPositions appends to it.
        /// </summary>
        void InitializeLocalProperties()
        {
            playerCounts = 0;
            lastGridPosition = 0;
            maxCars = 100;
            randomPos.Clear();
        }
        /// <summary>
        /// The order of calls matters. Settings are pushed before the car lists are built.
        /// SetCaptureTheFlagMode must follow CreateCarsList because it replaces copCarsList.
        /// SetMaxCars runs last, so it sees the final drivers, pits and AI count.
        /// </summary>
        void InitializeAllFromLevelloadObjectSettings()
        {
            InitializeLocalProperties();
            // Active cars already in the scene are added to the manager's list alongside the ones
            // spawned later. FindObjectsOfType does not return inactive objects.
            IRDSCarControllerAI[] cars = (IRDSCarControllerAI[])FindObjectsOfType(typeof(IRDSCarControllerAI));
            for (int i = 0; i < cars.Length; i++)
            {
                IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(cars[i]);
            }
            // The first read of gridPositions resolves and caches the slot array, which fixes the
            // choice between the rolling and standing sets from then on.
            InitializeUsedGridPositions(gridPositions.Length);
            SetIRDSWPManagerSettings();
            SetCameraSettings();
            SetIRDSManagerSettings();
            SetActiveRacingLine();
            SetIRDSStatisticsSettings();
            // The cop list takes every enabled group and ignores the per-group player and AI
            // switches. The player and AI lists need enabledForPlayers or enabledForAI on the
            // group.
            copCarsList = CreateCarsList(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadedCopsCarsPath, false, false, true);
            carsList = CreateCarsList(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadedCarsPath,true,false,false);
            aiCarsList = CreateCarsList(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadedCarsPath, false, true, false);
            SetCaptureTheFlagMode(copCarsList, aiCarsList);            
            SetMaxCars(gridPositions);
        }

        /// <summary>
        /// Fills the three prefab lists. Without preloading, each list starts as its own copy of
        /// every GameObject under the Resources folder named Cars. Configured cop folders or
        /// prefabs then replace the cop list, and configured AI folders or prefabs replace the AI
        /// list. In both cases the same objects are also appended to the player list, so a prefab
        /// can appear in it more than once.
        /// </summary>
        void LoadCarObjects(out List<Object> playersCarObjectList,out List<Object> copsCarObjectList,out List<Object> aiCarObjectList)
        {
            copsCarObjectList = new List<Object>();
            playersCarObjectList = new List<Object>();
            aiCarObjectList = new List<Object>();
            if (!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled)
            {
                Object[] carResources = Resources.LoadAll("Cars", typeof(GameObject));
                copsCarObjectList = new List<Object>(carResources);
                playersCarObjectList = new List<Object>(carResources);
                aiCarObjectList = new List<Object>(carResources);
            }

            // With preloading on, the lists start empty and only these configured sources fill
            // them.
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copCarsFolders.Length > 0 || IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copsForRace.Length > 0)
            {
                copsCarObjectList.Clear();
                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copCarsFolders.Length > 0)
                {
                    for (int i = 0; i < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copCarsFolders.Length; i++)
                    {
                        // Each cop folder's prefabs go into both the cop list and the player list,
                        // so players can pick a cop car.
                        string carsFolder = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copCarsFolders[i];
                        Object[] carResources = Resources.LoadAll(carsFolder, typeof(GameObject));
                        copsCarObjectList.AddRange(carResources);
                        playersCarObjectList.AddRange(carResources);
                    }
                }
                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copsForRace.Length > 0)
                {
                    for (int i = 0; i < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copsForRace.Length; i++)
                    {
                        copsCarObjectList.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copsForRace[i]);
                        playersCarObjectList.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copsForRace[i]);
                    }
                }
            }
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsFolders.Length > 0 || IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.CarsForRace.Length > 0)
            {
                aiCarObjectList.Clear();
                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsFolders.Length > 0)
                {
                    foreach (string carsFolder in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsFolders)
                    {
                        Object[] carResources = Resources.LoadAll(carsFolder, typeof(GameObject));
                        for (int i = 0; i < carResources.Length; i++)
                        {
                            aiCarObjectList.Add(carResources[i]);
                            playersCarObjectList.Add(carResources[i]);
                        }
                    }
                }
                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.CarsForRace.Length > 0)
                {
                    for (int i = 0; i < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.CarsForRace.Length; i++)
                    {
                        aiCarObjectList.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.CarsForRace[i]);
                        playersCarObjectList.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.CarsForRace[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Runs from Awake and from RestartRaceAutoPositionCarsOnGrid. Once the needed instances
        /// are there, settings are read first, because SetMaxCars and the cop-mode overrides must
        /// be final before randomPos and the spawn loop use them.
        /// </summary>
        void PlaceCarsAutomatically()
        {
            // Everything below reads the three singletons, so the check comes before any of it.
            if (!ValidateNeededInstances()) { return; }
            InitializeAllFromLevelloadObjectSettings();

            // Names are checked after the settings have been applied, so a failed check still
            // leaves the manager and statistics configured but spawns nothing.
            if (!ValidateDriversNamesLength()) { return; }
            // Manual instantiation keeps the applied settings but returns before spawning. This
            // also skips the asset unload and InitializeDriverList at the end.
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.instantiateCarsManually) { return; }

            playersCarObjectList = new List<Object>();
            copsCarObjectList = new List<Object>();
            aiCarObjectList = new List<Object>();
            // LoadCarObjects assigns fresh lists through its out parameters, replacing the ones
            // just created.
            LoadCarObjects(out playersCarObjectList, out copsCarObjectList, out aiCarObjectList);

            // Counts the human players: the first player plus otherPlayers, so the value is at
            // least 1.
            int numberOfPlayers = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1;
            if (numberOfPlayers >= 1)
            {
                // Fills randomPos with one slot per car, players first and then AI.
                GetOtherPlayersPositions(ref randomPos, numberOfPlayers, maxCars, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.randomGrid);
            }
            int numberOfCops = 0;
            // Waypoint list used to spread cops along the track when they spawn at random
            // positions.
            List<Transform> waypoints = IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.waypointsSerialized;
            int limitCopPass = 0;
            int numberOfLoadedCops = 0;
            int numberOfLoadedAi = 0;
            // desiredDriverOrder advances once for each cop built from carsDrivers. The
            // random-position cop branch picks its carsDrivers entry with it.
            int desiredDriverOrder = 0;
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.dontAddCops)
            {
                numberOfCops += IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops;
            }
            // Random car numbers are drawn once, after maxCars is final.
            List<int> randomCarsNumbers = GetRandomCarsNumbers();
            // Position in randomCarsNumbers of the next unused number. Players and AI that ask for
            // a random number share it.
            int carsNumberIndexer = 0;
            // Counts AI cars placed so far, clamped to the last name index. It selects the AI
            // car's randomPos entry, its name or carsDrivers entry, and its color.
            int specificAIIndex = 0;
            // && binds tighter than ||, so spawning needs player prefabs, or preloading together
            // with at least one player path.
            if (playersCarObjectList.Count > 0 || IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled && carsList.Count > 0)
            {
                // One iteration per car, up to maxCars. The only early exit is the break taken
                // when no AI car source is left.
                for (int i = 0; i < maxCars; i++)
                {

                    // Players take the first iterations. After the last player, playerCounts is
                    // clamped to numberOfPlayers - 1, so i grows past it and every later iteration
                    // goes to AI. Example with one other player: i = 0 and i = 1 are players,
                    // playerCounts stays at 1, and from i = 2 on the cars are AI.
                    if (i == playerCounts)
                    {
                        // Claims the player's slot flag. GetPlayerCar spawns the car at the
                        // transform one past that slot index.
                        usedGridPosition[randomPos[playerCounts]] = true;
                        GameObject car = null;
                        if (playerCounts == 0)
                        {
                            // The first player comes from firstPlayerSettings, and player n (for n
                            // of 1 or more) comes from otherPlayers[n - 1].
                            car = GetPlayerCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.selectedCar);
                        }
                        else
                        {
                            car = GetPlayerCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].selectedCar);
                        }
                        // Activated explicitly, whatever active state the prefab was saved with.
                        car.SetActive(true);
                        AddDriverNameLabel(car);
                        IRDSCarControllerAI opi = car.GetComponent<IRDSCarControllerAI>();
                        opi.SetRollingStartSettings();
                        opi.SetGeneralSettings();
                        IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(opi);
                        // Waypoint navigation is enabled on every spawned car, player or AI, with
                        // the shared lap-counter width.
                        IRDSNavigateTWaypoints nw = car.GetComponent<IRDSNavigateTWaypoints>();
                        nw.enabled = true;
                        nw.lapCounterWidth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lapCounterWidth;
                        IRDSCarControllInput ci = car.GetComponent<IRDSCarControllInput>();
                        IRDSPlayerControls pc = car.GetComponent<IRDSPlayerControls>();
                        // The car is marked as human-driven by default.
                        ci.carPilot = true;
                        opi.IsPlayer = true;
                        opi.pitNumber = pitNumber;
                        opi.myGridPosition = randomPos[playerCounts];
                        opi.playerNumber = playerCounts;
                        opi.enabled = true;
                        // In AI demo mode the player's car is handed to the AI: the pilot and
                        // player flags go off. The player's settings, number and color below still
                        // apply.
                        if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.AIcarDemo)
                        {
                            ci.carPilot = false;
                            opi.IsPlayer = false;
                        }

                        if (playerCounts == 0)
                        {
                            // The first player gets the whole settings object on both the input
                            // and AI components. The other players get their fields copied one by
                            // one in the branch below.
                            ci.SetPlayerSettings(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings);
                            opi.SetPlayerSettings(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings);
                            // When playerRandomCarNumber is true, the next random number is taken.
                            // Otherwise the player's own carNumber string is used.
                            AssignCarNumber(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.playerRandomCarNumber, ref opi, ref carsNumberIndexer, randomCarsNumbers, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.carNumber);
                            // The settings' bindings replace the car's own only when the car has
                            // IRDSPlayerControls and useCarInputControls is off.
                            if (pc && !IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.controlAsigments.useCarInputControls)
                            {
                                PlayerControlsAsigment(ref pc, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.controlAsigments);
                            }
                            // loadAI sets driverName as well, so the player's name is applied
                            // here, together with driving parameters drawn from the global driver
                            // settings.
                            loadAI(ref opi, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.playerName, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings);
                            SetPlayerCarShaderColors(car, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings);
                        }
                        else
                        {
                            ci.SetPlayerSettings(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1]);
                            opi.driverName = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].playerName;
                            AssignCarNumber(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.playerRandomCarNumber, ref opi, ref carsNumberIndexer, randomCarsNumbers, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].carNumber);
                            opi.pitsAutopilot = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].pitsAutoPilot;
                            opi.autoBrake = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].autoBrake;
                            opi.autoSteering = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].autoSteering;
                            opi.autoThrottle = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].autoThrottle;
                            opi.copMode = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].imACop;
                            // Damage and drivetrain are touched only when isExternalCarPhysics is
                            // false.
                            if (!opi.isExternalCarPhysics)
                            {
                                car.GetComponent<IRDSCarDamage>().disableDamage = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableDamage;
                                ci.Drivetrain.automatic = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].automaticGearShifting;
                                ci.Drivetrain.automaticClucth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].automaticClutch;
                            }

                            if (pc && !IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].controlAsigments.useCarInputControls)
                            {
                                PlayerControlsAsigment(ref pc, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].controlAsigments);
                            }
                            loadAI(ref opi, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].playerName, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings);
                            SetPlayerCarShaderColors(car, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1]);
                        }
                        createDepthPointForCamera(car.transform);
                        // The clamp ensures that, once all players are placed, i can no longer
                        // match playerCounts.
                        playerCounts++;
                        if (playerCounts >= numberOfPlayers)
                        {
                            playerCounts = numberOfPlayers - 1;
                        }
                    }
                    else
                    {
                        // Random prefab indexes are drawn from both object lists first. With
                        // preloading, draws from the path lists replace them.
                        int aiCarIndex = Random.Range(0, aiCarObjectList.Count);
                        int copCarIndex = Random.Range(0, copsCarObjectList.Count);
                        if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled)
                        {
                            copCarIndex = Random.Range(0, copCarsList.Count);
                            aiCarIndex = Random.Range(0, aiCarsList.Count);
                        }
                        // When cops spawn on grid slots, this AI car's slot from randomPos is
                        // flagged. With spawnCopsAtRandomPos on, no AI car flags a slot here.
                        if (!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.spawnCopsAtRandomPos)
                        {
                            usedGridPosition[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex]] = true;
                        }
                        GameObject tempObj;
                        IRDSCarControllerAI tmObjAI;
                        IRDSCarControllInput tempCtrl;
                        // Cops fill the first AI iterations until numberOfCops have been loaded,
                        // and only while the waypoint manager has cop mode on. Example: 5 AI cars
                        // with 2 cops give two cops followed by three plain AI cars.
                        if (IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.copModeActive && numberOfLoadedCops < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops)
                        {
                            numberOfLoadedCops++;
                            if (!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.spawnCopsAtRandomPos)
                            {
                                // With assigned drivers, the cop's prefab is the car name from the
                                // carsDrivers entry, looked up in the cop sources. The lookup
                                // falls back to the first entry when nothing matches.
                                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers)
                                {
                                    if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled)
                                    {
                                        // The spawn transform is randomPos[otherPlayers.Length + 1
                                        // + specificAIIndex] + 1, which is the same entry flagged
                                        // above, shifted past the parent.
                                        tempObj = Instantiate(GetCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].car, copCarsList), gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
                                    }
                                    else
                                    {
                                        tempObj = Instantiate(GetCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].car, copsCarObjectList), gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
                                    }
                                    desiredDriverOrder++;
                                }
                                else
                                {
                                    if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled)
                                    {
                                        // Backslashes are turned into forward slashes before
                                        // Resources.Load, which takes forward-slash paths.
                                        tempObj = Instantiate((GameObject)Resources.Load(copCarsList[copCarIndex].Replace("\\", "/")), gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
                                    }
                                    else
                                    {
                                        tempObj = Instantiate(copsCarObjectList[copCarIndex], gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
                                    }
                                }
                            }
                            else
                            {
                                // Random-position cops are spread over the first half of the
                                // waypoint list, using integer division. Example: 100 waypoints
                                // and 2 cops give a step of 100 / 4 = 25. numberOfLoadedCops has
                                // already been incremented, so the cops land on waypoints 25 and
                                // 50. numberOfCops is at least 1 here, because this branch needs
                                // numberOfLoadedCops < numberOfCops.
                                int offset = numberOfLoadedCops * (waypoints.Count / (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops * 2));
                                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers)
                                {
                                    if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled)
                                    {
                                        // This branch picks its carsDrivers entry by
                                        // desiredDriverOrder rather than by specificAIIndex.
                                        tempObj = Instantiate(GetCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[desiredDriverOrder].car, copCarsList), waypoints[offset].position, waypoints[offset].rotation) as GameObject;
                                    }
                                    else
                                    {
                                        tempObj = Instantiate(GetCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[desiredDriverOrder].car, copsCarObjectList), waypoints[offset].position, waypoints[offset].rotation) as GameObject;
                                    }
                                    desiredDriverOrder++;
                                }
                                else
                                {
                                    if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled)
                                    {
                                        tempObj = (GameObject)Instantiate(Resources.Load(copCarsList[copCarIndex].Replace("\\", "/")), waypoints[offset].position, waypoints[offset].rotation);
                                    }
                                    else
                                    {
                                        tempObj = Instantiate(copsCarObjectList[copCarIndex], waypoints[offset].position, waypoints[offset].rotation) as GameObject;
                                    }
                                }
                                limitCopPass--;
                            }
                            tempObj.SetActive(true);

                            tmObjAI = tempObj.GetComponent<IRDSCarControllerAI>();
                            tempCtrl = tempObj.GetComponent<IRDSCarControllInput>();
                            // The cop flag is set on the AI controller right after activation,
                            // before the setup shared by all AI cars.
                            tmObjAI.SetCopSettings(true);
                        }
                        else
                        {
                            numberOfLoadedAi++;
                            // Assigned drivers get the prefab named in their carsDrivers entry,
                            // looked up in the AI sources with the same first-entry fallback.
                            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers)
                            {
                                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled)
                                {
                                    tempObj = Instantiate(GetCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].car, aiCarsList), gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
                                }
                                else
                                {
                                    tempObj = Instantiate(GetCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].car, aiCarObjectList), gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
                                }
                                numberOfCops++;
                            }
                            else
                            {
                                // Here too && binds before ||. When no AI source is left, for
                                // example after uniqueAICars has removed every entry, the break
                                // ends the whole spawn loop and no further car is placed.
                                if (aiCarObjectList.Count > 0 || IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled && aiCarsList.Count > 0)
                                {
                                    if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled)
                                    {
                                        tempObj = (GameObject)Instantiate(Resources.Load(aiCarsList[aiCarIndex].Replace("\\", "/")), gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation);
                                        // uniqueAICars removes the used path, so later AI cars
                                        // draw among the remaining ones.
                                        if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.uniqueAICars)
                                        {
                                            aiCarsList.Remove(aiCarsList[aiCarIndex]);
                                        }
                                    }
                                    else
                                    {
                                        tempObj = Instantiate(aiCarObjectList[aiCarIndex], gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
                                        if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.uniqueAICars)
                                        {
                                            // Same removal for the object list. The index was
                                            // drawn from this list, which holds at least one item
                                            // in this branch, so the index is in range.
                                            aiCarObjectList.Remove(aiCarObjectList[aiCarIndex]);
                                        }
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            tempObj.SetActive(true);

                            tmObjAI = tempObj.GetComponent<IRDSCarControllerAI>();
                            tempCtrl = tempObj.GetComponent<IRDSCarControllInput>();
                            tmObjAI.SetCopSettings(false);
                        }
                        // Setup shared by every AI car, cop or not, follows.
                        tmObjAI.SetRollingStartSettings();
                        AddDriverNameLabel(tempObj);
                        tempObj.SetActive(true);

                        IRDSNavigateTWaypoints nw = tempObj.GetComponent<IRDSNavigateTWaypoints>();
                        nw.enabled = true;
                        nw.lapCounterWidth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lapCounterWidth;
                        // Every non-player car has carPilot and IsPlayer switched off, unlike the
                        // player branch.
                        tempCtrl.carPilot = false;



                        tmObjAI.IsPlayer = false;

                        if (!tmObjAI.isExternalCarPhysics)
                        {
                            // AI cars keep their nitro only when nitro is on both globally and for
                            // AI. Otherwise their nitro fuel is set to 0; this applies only with
                            // built-in physics.
                            if (!(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateNitro && IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateNitroForAI))
                            {
                                tempCtrl.Drivetrain.nitroFuel = 0;
                            }
                        }

                        tmObjAI.overrideNitroInput = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.overrideNitroInputAI;
                        tmObjAI.respawnHeight = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnHeight;
                        tmObjAI.respawnOutOfLimitMaxDistance = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnOutOfLimitMaxDistance;
                        tmObjAI.enabled = true;
                        tmObjAI.pitNumber = pitNumber;
                        // myGridPosition stores the usedGridPosition index, which RemoveCar later
                        // clears.
                        tmObjAI.myGridPosition = randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex];
                        tmObjAI.threeWideStyle = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.threeWideStyle;
                        tmObjAI.captureTheFlagHitStrength = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.captureTheFlagHitStrength;
                        tmObjAI.pitsAutopilot = false;
                        tempCtrl.controllerInputDigital = false;
                        if (!tmObjAI.isExternalCarPhysics)
                        {
                            // The fuel multiplier and damage switch apply only when
                            // isExternalCarPhysics is false.
                            tempCtrl.Drivetrain.fuelConsumptionMultiplier = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.fuelComsumptionMultiplier;
                            tempObj.GetComponent<IRDSCarDamage>().disableDamage = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableDamage;
                        }

                        tmObjAI.SetRespawnTimer(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnTime);
                        tmObjAI.SetUnstuckTime(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.unstuckTime);
                        tmObjAI.alwaysRespawn = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.alwaysRespawnAI;
                        tmObjAI.respawnSpeed = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnSpeed;
                        // The car is registered with the manager after configuration, in spawn
                        // order.
                        IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(tmObjAI);
                        if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnAtWP)
                        { tmObjAI.respawnAtWP = true; }
                        else
                        { tmObjAI.respawnAtWP = false; }
                        if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respwanActive)
                        { tmObjAI.respawn = true; }
                        else
                        { tmObjAI.respawn = false; }
                        // Assigned drivers take their name and number from their carsDrivers
                        // entry. useOwnSettings swaps the global skill table for that driver's
                        // single settings entry.
                        if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers)
                        {
                            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].useOwnSettings)
                            {
                                // A single DriversSettings goes through the wrapper overload, so
                                // loadAI's clamping leaves the skill index at 0.
                                loadAI(ref tmObjAI, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].driverName, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].driverSettings);
                            }
                            else
                            {
                                loadAI(ref tmObjAI, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].driverName, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings);
                            }
                            AssignCarNumber(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].randomCarNumber, ref tmObjAI, ref carsNumberIndexer, randomCarsNumbers, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].carNumber);
                        }
                        else
                        {
                            // Unassigned AI cars take the name at specificAIIndex and always get a
                            // random number. The string argument is ignored because random is
                            // true.
                            loadAI(ref tmObjAI, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames[specificAIIndex], IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings);
                            AssignCarNumber(true, ref tmObjAI, ref carsNumberIndexer, randomCarsNumbers, "0");
                        }
                        createDepthPointForCamera(tempObj.transform);
                        // The color is picked by specificAIIndex before it advances.
                        // numberOfLoadedCops tells SetAICarColor whether this car counts among the
                        // cops.
                        SetAICarColor(tempObj, specificAIIndex, numberOfLoadedCops);
                        specificAIIndex = IncreaseSpecificAIIndex(specificAIIndex);
                    }
                    // Per-iteration counters: each car, player or AI, gets the next pit index, and
                    // lastGridPosition ends up as the index of the last iteration.
                    limitCopPass++;
                    pitNumber++;
                    lastGridPosition = i;
                }
            }
            // Loaded car assets that no spawned car references can now be unloaded.
            Resources.UnloadUnusedAssets();
            // The statistics driver list is built only after every car has been registered.
            IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.InitializeDriverList();
        }
        /// <summary>
        /// Advances the AI index, but clamps it to the last drivers-names index. Example: 3 names
        /// and 5 AI cars give indices 0, 1, 2, 2, 2, so the later cars reuse the last name's
        /// entries.
        /// </summary>
        int IncreaseSpecificAIIndex(int specificAIIndex)
        {
            specificAIIndex++;
            if (specificAIIndex >= IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames.Length)
            {
                specificAIIndex = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames.Length - 1;
            }
            return specificAIIndex;
        }
        /// <summary>
        /// Colors an AI car unless it is a cop under cop mode without useRandomCopCarsColors. A
        /// numberOfCopsInstantiated value at or above numberOfCops counts as a plain AI car.
        /// </summary>
        void SetAICarColor(GameObject car, int specificAIDriverIndex, int numberOfCopsInstantiated)
        {
            if (!IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.copModeActive || numberOfCopsInstantiated >= IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops ||
                    IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.copModeActive && numberOfCopsInstantiated < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops && IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.useRandomCopCarsColors)
            {
                // Only renderers whose material shader name matches a configured car shader are
                // recolored. With no configured shaders, nothing changes.
                MeshRenderer[] meshRenderers = car.GetComponentsInChildren<MeshRenderer>();
                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader.Length > 0)
                {
                    foreach (MeshRenderer MR in meshRenderers)
                    {
                        int materialIndex = 0;
                        // sharedMaterials is walked to test the shaders, while materialIndex keeps
                        // the same position in renderer.materials. The color goes to those
                        // per-renderer copies, so the prefab's shared material stays untouched.
                        foreach (Material mt in MR.sharedMaterials)
                        {
                            foreach (Shader shadr in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader)
                            {
                                if (shadr != null && mt.shader.name.ToString() == shadr.name.ToString())
                                {
                                    // Every configured color property gets the same color. With
                                    // none configured, the standard _Color property is set.
                                    if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName.Length > 0)
                                    {
                                        foreach (string colorString in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName)
                                        {
                                            // The color comes from the carsDrivers entry when
                                            // drivers are assigned, and otherwise from carAiColors
                                            // at the same index. An index past the end of
                                            // carAiColors leaves the car uncolored.
                                            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers)
                                            {
                                                MR.materials[materialIndex].SetColor(colorString, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIDriverIndex].carColor);
                                            }
                                            else
                                            {
                                                if (specificAIDriverIndex < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carAiColors.Length)
                                                    MR.materials[materialIndex].SetColor(colorString, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carAiColors[specificAIDriverIndex]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers)
                                        {
                                            MR.materials[materialIndex].SetColor("_Color", IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIDriverIndex].carColor);
                                        }
                                        else
                                        {
                                            if (specificAIDriverIndex < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carAiColors.Length)
                                                MR.materials[materialIndex].SetColor("_Color", IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carAiColors[specificAIDriverIndex]);
                                        }
                                    }
                                }
                            }
                            materialIndex++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same shader matching as SetAICarColor, with the first selectedCarColor entry.
        /// An empty selection leaves the car as it is.
        /// </summary>
        private void SetPlayerCarShaderColors(GameObject car, IRDSPlayerSettings settings)
        {
            MeshRenderer[] meshRenderers = car.GetComponentsInChildren<MeshRenderer>();
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader.Length > 0)
            {
                foreach (MeshRenderer MR in meshRenderers)
                {
                    int materialIndex = 0;
                    foreach (Material mt in MR.sharedMaterials)
                    {
                        foreach (Shader shadr in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader)
                        {
                            if (shadr != null)
                            {
                                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName.Length > 0)
                                {
                                    foreach (string colorString in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName)
                                    {
                                        if (settings.selectedCarColor.Length > 0 && mt.shader.name.ToString() == shadr.name.ToString())
                                        {
                                            MR.materials[materialIndex].SetColor(colorString, settings.selectedCarColor[0]);
                                        }
                                    }
                                }
                                else
                                {
                                    if (settings.selectedCarColor.Length > 0 && mt.shader.name.ToString() == shadr.name.ToString())
                                    {
                                        MR.materials[materialIndex].SetColor("_Color", settings.selectedCarColor[0]);
                                    }
                                }
                            }
                        }

                        materialIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Instantiates a player's chosen car on the slot at randomPos[playerCounts] + 1. With
        /// uniquePlayersCars, the chosen car is first taken out of the AI pool, so no AI car is
        /// built from it.
        /// </summary>
        GameObject GetPlayerCar(string selectedCar)
        {
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled)
            {
                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.uniquePlayersCars)
                {
                    // Preloaded paths match by substring: the first path in carsList that contains
                    // selectedCar wins, and the first path is the fallback.
                    aiCarsList.Remove(GetCarItem(selectedCar, carsList));
                }
                return Instantiate(GetCar(selectedCar, carsList), gridPositions[randomPos[playerCounts] + 1].position, gridPositions[randomPos[playerCounts] + 1].rotation) as GameObject;
            }
            else
            {
                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.uniquePlayersCars)
                {
                    // Object lists match by exact name, with the first object as fallback. Remove
                    // does nothing when the object is not in the AI list.
                    aiCarObjectList.Remove(GetCar(selectedCar, playersCarObjectList));
                }
                return Instantiate(GetCar(selectedCar, playersCarObjectList), gridPositions[randomPos[playerCounts] + 1].position, gridPositions[randomPos[playerCounts] + 1].rotation) as GameObject;
            }
        }

        /// <summary>
        /// Random numbers are consumed in order from the shared list. carNumbersIndexer must stay
        /// below the list's count, so the list has to hold a number for every random request.
        /// </summary>
        void AssignCarNumber(bool random, ref IRDSCarControllerAI AI, ref int carNumbersIndexer, List<int> randomCarNumbers, string carNumber)
        {
            if (random)
            {
                AI.carNumber = randomCarNumbers[carNumbersIndexer].ToString();
                carNumbersIndexer++;
            }
            else
            {
                AI.carNumber = carNumber;
            }
        }

        /// <summary>
        /// Collects the fixed numbers from carsDrivers entries and from players that don't use
        /// random numbers. It then widens the range so that enough unused numbers remain, and draws
        /// them. int.TryParse leaves 0 for text that is not a number, so such entries reserve 0.
        /// </summary>
        List<int> GetRandomCarsNumbers()
        {
            List<int> usedNumbers = new List<int>();
            int usedRandomizedNumbers = 0;
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers)
            {
                for (int i = 0; i < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers.Count; i++)
                {
                    if (!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[i].randomCarNumber)
                    {
                        int convertedID = 0;
                        int.TryParse(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[i].carNumber, out convertedID);
                        usedNumbers.Add(convertedID);
                        // usedRandomizedNumbers counts the fixed numbers of AI drivers and other
                        // players. The first player's fixed number is reserved but not counted.
                        usedRandomizedNumbers++;
                    }
                }
            }
            if (!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.playerRandomCarNumber)
            {
                for (int i = 0; i < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length; i++)
                {
                    int convertedID = 0;
                    int.TryParse(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[i].carNumber, out convertedID);
                    usedNumbers.Add(convertedID);
                    usedRandomizedNumbers++;
                }
                int convertedIDHumanPlayer = 0;
                int.TryParse(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.carNumber, out convertedIDHumanPlayer);
                usedNumbers.Add(convertedIDHumanPlayer);
            }
            int Max = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carNumberMax;
            // Example: carNumberMin 1, carNumberMax 5, maxCars 8 and 2 fixed numbers. 5 - 1 = 4 is
            // below 8 - 2 = 6, so Max becomes 5 + 2 = 7.
            if ((IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carNumberMax - IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carNumberMin) < (maxCars - usedRandomizedNumbers))
            {
                Max += (maxCars - usedRandomizedNumbers) - (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carNumberMax - IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carNumberMin);
            }
            // maxCars numbers are requested, with the fixed ones kept out of the draw.
            return GetRandomUniqueNumbers(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carNumberMin, Max, maxCars, usedNumbers);

        }
        /// <summary>
        /// Measures an object's renderer bounds in a neutral pose. Rotation and position are set to
        /// zero first, so the box is axis-aligned. This changes the object's transform, so callers
        /// that need the old pose must save and restore it, as AddDriverNameLabel does.
        /// </summary>
        Vector3 ObjectSize(GameObject obj)
        {
            obj.transform.rotation = Quaternion.Euler(Vector3.zero);
            obj.transform.position = Vector3.zero;

            // The box starts as a zero-size point at the origin, so the result always contains the
            // origin. Encapsulate then grows it over each child renderer's world bounds.
            Bounds bounds = new Bounds(obj.transform.position, Vector3.zero);
            Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();

            foreach (Renderer render in renderers)
            {
                bounds.Encapsulate(render.bounds);
            }
            return bounds.size;

        }

        /// <summary>
        /// Ascending integer comparison, in the form that List.Sort accepts.
        /// </summary>
        int compareOppPosition(int x, int y) { return x.CompareTo(y); }

        /// <summary>
        /// Adds a name label above a car when the option is on and a label prefab exists. The car's
        /// pose is saved first because ObjectSize zeroes it. The pose is restored at the end
        /// whether or not a label was made.
        /// </summary>
        void AddDriverNameLabel(GameObject tempObj)
        {
            Vector3 lastPOsition = tempObj.transform.position;
            Quaternion lastrotation = tempObj.transform.rotation;
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.addDriverNamesOnTopOfCars && IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverNameslabel != null)
            {
                GameObject nameTag = Instantiate(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverNameslabel, Vector3.zero, tempObj.transform.rotation) as GameObject;
                // The height is measured in the origin pose. The label sits that high plus
                // labelOffset in the car's local space, with no local rotation.
                float yOffset = ObjectSize(tempObj).y;
                nameTag.transform.parent = tempObj.transform;
                nameTag.transform.localPosition = new Vector3(0, yOffset, 0) + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.labelOffset;
                nameTag.transform.localRotation = Quaternion.identity;
            }
            tempObj.transform.position = lastPOsition;
            tempObj.transform.rotation = lastrotation;
        }
        /// <summary>
        /// Builds randomPos with one grid slot per car, players first and then AI. The AI count is
        /// limited to what fits beside the players under maxCars. When cops spawn at random
        /// positions and the AI outnumber them, the slot range shrinks by the cop count, because
        /// those cops start on waypoints.
        /// </summary>
        void GetOtherPlayersPositions(ref List<int> randomPositions, int numberOfPlayers, int maxCars, bool randomGrid)
        {
            // Example: 8 AI cars requested, maxCars 6 and 2 players. 8 > 4, so 4 AI cars are
            // placed, making 6 cars and 6 slot entries.
            int numberOfAiCarsOnTrack = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars > (maxCars - numberOfPlayers) ? (maxCars - numberOfPlayers) : IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars;
            int numberOfLocalPlayers = numberOfPlayers;
            numberOfPlayers += numberOfAiCarsOnTrack;
            int totalGridPos = numberOfPlayers;
            int[] tmpList = new int[numberOfPlayers];
            bool copsIterfares = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateCopMode && IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.spawnCopsAtRandomPos;
            if (copsIterfares && IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars > 0 && IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars > IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops)
            {
                totalGridPos -= IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops;
            }

            // Random grid: AI slots are chosen first, and then the players take random free slots.
            // Fixed AI slots come from carsDrivers gridPosNumber when randomGridAI is off and
            // drivers are assigned. Otherwise a random free slot is drawn, and a collision retries
            // the same index through i--.
            if (randomGrid)
            {
                int randomChecks = 0;
                bool[] desiredRandomFlag = new bool[totalGridPos];
                // When cops spawn on waypoints, desiredDriverPriority starts past the cops'
                // carsDrivers entries.
                int desiredDriverPriority = copsIterfares ? IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops : 0;
                for (int i = 0; i < numberOfPlayers; i++)
                {
                    // Indices up to otherPlayers.Length, plus the cops when they spawn on
                    // waypoints, are skipped here. The player entries are filled by the loop
                    // below, and the cop entries stay 0.
                    if (i > (copsIterfares ? IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops : IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length))
                    {
                        if (!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.randomGridAI && IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers)
                        {
                            desiredRandomFlag[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[desiredDriverPriority].gridPosNumber] = true;
                            tmpList[i] = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[desiredDriverPriority].gridPosNumber;
                            desiredDriverPriority++;
                        }
                        else
                        {
                            int randomPosDrivers = Random.Range(0, totalGridPos);
                            if (!desiredRandomFlag[randomPosDrivers])
                            {
                                tmpList[i] = randomPosDrivers;
                                desiredRandomFlag[randomPosDrivers] = true;
                                desiredDriverPriority++;
                            }
                            else
                            {
                                i--;
                            }
                        }
                    }
                }
                // Each local player draws random slots until it gets a free one.
                while (randomChecks < numberOfLocalPlayers)
                {
                    int randomNumber = Random.Range(0, totalGridPos);
                    if (!desiredRandomFlag[randomNumber])
                    {
                        tmpList[randomChecks] = randomNumber;
                        desiredRandomFlag[randomNumber] = true;
                        randomChecks += 1;
                    }
                }

                foreach (int i in tmpList)
                {
                    randomPositions.Add(i);
                }
            }
            else
            {
                // Manual grid, filled in this order: the first player's gridPosNumber, then the
                // other players' own numbers, then carsDrivers numbers while randomGridAI is off,
                // and random slots for the rest.
                int i = 0, iterations = 0;
                bool[] desiredRandomFlag = new bool[totalGridPos];

                //Manual settings
                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.gridPosNumber >= totalGridPos)
                {
                    // An out-of-range first-player slot is reset to 0 in the shared settings, so
                    // later reads see 0 too.
                    IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.gridPosNumber = 0;
                }
                desiredRandomFlag[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.gridPosNumber] = true;
                randomPositions.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.gridPosNumber);
                while (i < (numberOfPlayers - 1))
                {
                    // i counts entries added after the first player, so the first
                    // otherPlayers.Length entries belong to the other players.
                    if (i < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length)
                    {
                        randomPositions.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[i].gridPosNumber);
                        desiredRandomFlag[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[i].gridPosNumber] = true;
                        i = i + 1;
                    }
                    else if (!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.randomGridAI && iterations < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers.Count)
                    {
                        if (iterations < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers.Count)
                        {
                            randomPositions.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[iterations].gridPosNumber);
                            // A driver's slot is reserved only when it is inside the range, but an
                            // out-of-range number is still added to the list.
                            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[iterations].gridPosNumber < totalGridPos)
                                desiredRandomFlag[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[iterations].gridPosNumber] = true;
                        }
                        iterations++;
                        i++;
                    }
                    else
                    {
                        int randomPosDrivers = Random.Range(0, totalGridPos);
                        if (!desiredRandomFlag[randomPosDrivers])
                        {
                            // In this branch i is at least otherPlayers.Length, which equals
                            // numberOfLocalPlayers - 1, so without waypoint cops the slot is
                            // always reserved. With waypoint cops, the slot is reserved when
                            // dontAddCops is off, or from i = totalGridPos - 1 on.
                            if ((IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateCopMode && !IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.dontAddCops) || i >= (copsIterfares ? totalGridPos - 1 : numberOfLocalPlayers - 1))
                            {
                                desiredRandomFlag[randomPosDrivers] = true;
                            }
                            randomPositions.Add(randomPosDrivers);
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds a prefab by exact name. With no match it falls back to the first prefab, and it
        /// returns null only for an empty list.
        /// </summary>
        Object GetCar(string carName, List<Object> cars)
        {
            for (int i = 0; i < cars.Count; i++)
            {
                if (cars[i].name == carName)
                {
                    return cars[i];
                }
            }
            if (cars != null && cars.Count > 0)
            {
                return cars[0];
            }
            return null;
        }
        /// <summary>
        /// Path version: the first path that contains carName as a substring wins, so a short name
        /// can match a longer one listed earlier. The path is loaded with forward slashes. The
        /// first path is the fallback, and an empty list gives null.
        /// </summary>
        Object GetCar(string carName, List<string> cars)
        {
            for (int i = 0; i < cars.Count; i++)
            {
                if (cars[i].Contains(carName))
                {
                    return Resources.Load(cars[i].Replace("\\", "/"));
                }
            }
            if (cars != null && cars.Count > 0)
            {
                return Resources.Load(cars[0].Replace("\\", "/"));
            }
            return null;
        }
        /// <summary>
        /// Uses the same matching as the path version of GetCar, but returns the path string
        /// instead of loading it, so callers can remove it from a path list.
        /// </summary>
        string GetCarItem(string carName, List<string> cars)
        {
            for (int i = 0; i < cars.Count; i++)
            {
                if (cars[i].Contains(carName))
                {
                    return cars[i];
                }
            }
            if (cars != null && cars.Count > 0)
            {
                return cars[0];
            }
            return null;
        }
        /// <summary>
        /// Flattens the path groups into one list in group order, keeping duplicates. Disabled
        /// groups are skipped. Cop lists take every enabled group, while player and AI lists take
        /// only the groups enabled for them.
        /// </summary>
        List<string> CreateCarsList(List<IRDSLevelLoadVariables.IRDSCarsPaths> list, bool isForPlayer, bool isForAI,bool isForCops)
        {
            List<string> carPaths = new List<string>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].enabled)
                {
                    if ((isForPlayer && list[i].enabledForPlayers) || isForCops || (isForAI && list[i].enabledForAI))
                    {
                        for (int j = 0; j < list[i].preloadedCarsPath.Count; j++)
                        {
                            carPaths.Add(list[i].preloadedCarsPath[j]);
                        }
                    }
                }
            }
            return carPaths;
        }
        /// <summary>
        /// Adds a child marker named Depth that carries an IRDSObjectDepthPointFinder. Because it
        /// is parented to the car, it moves with the car.
        /// </summary>
        void createDepthPointForCamera(Transform myTransform)
        {

            GameObject depthAux = new GameObject();

            depthAux.transform.parent = myTransform;
            // Local offset of 2 units up and 25 units ahead along the car's forward axis.
            depthAux.transform.localPosition = new Vector3(0.0f, 2.0f, 25.0f);
            depthAux.transform.localEulerAngles = Vector3.zero;
            depthAux.name = "Depth";

            depthAux.AddComponent<IRDSObjectDepthPointFinder>();
        }
        /// <summary>
        /// Wraps a single settings entry into a one-element array for the main overload. The level
        /// range then clamps to 0, so that entry is always used.
        /// </summary>
        void loadAI(ref IRDSCarControllerAI AIDriver, string name, DriversSettings driverSettings)
		{
            DriversSettings[] driversettings = new DriversSettings[1];
            driversettings[0] = driverSettings;
            loadAI(ref AIDriver, name, driversettings);
        }
        /// <summary>
        /// Sets the name, clamps the skill-level range to the table, picks one level, and draws
        /// every parameter within that level's min and max. The clamps write into the shared
        /// IRDSLevelLoadVariables, so a short table narrows the range for every later call.
        /// Example: 3 levels with min 1 and max 5; max becomes 2, and the level drawn is 1 or 2.
        /// </summary>
        void loadAI(ref IRDSCarControllerAI AIDriver, string name, DriversSettings[] driverSettings)
        {
            AIDriver.driverName = name;

            // A minimum past the last level resets to 0 rather than to the last level.
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMin > driverSettings.Length - 1)
            {
                IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMin = 0;
            }
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMax > driverSettings.Length - 1)
            {
                IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMax = driverSettings.Length - 1;
            }

            // Integer Random.Range excludes its upper bound, hence the + 1: both levels can be
            // drawn. Per-field float ranges below include both ends.
            int driverRandomSkill = Random.Range(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMin, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMax + 1);
            AIDriver.AggressivenessOnBrake = Random.Range(driverSettings[driverRandomSkill].AggressivenessOnBrakeMin, driverSettings[driverRandomSkill].AggressivenessOnBrakeMax);
            AIDriver.speedSteeringFactor = Random.Range(driverSettings[driverRandomSkill].speedSteeringFactorMin, driverSettings[driverRandomSkill].speedSteeringFactorMax);
            AIDriver.LOOKAHEAD_FACTOR = Random.Range(driverSettings[driverRandomSkill].LOOKAHEAD_FACTORMin, driverSettings[driverRandomSkill].LOOKAHEAD_FACTORMax);
            AIDriver.CorneringSpeedFactor = Random.Range(driverSettings[driverRandomSkill].CorneringSpeedFactorMin, driverSettings[driverRandomSkill].CorneringSpeedFactorMax);
            // Only a warning; the car is still configured.
            if (AIDriver.CorneringSpeedFactor == 0)
            {
                Debug.LogWarning("The cornering speed factor on the AI settings is 0, this makes the AI cars to not move, please use a higher value than zero");
            }
            AIDriver.maxDriftAngle = Random.Range(driverSettings[driverRandomSkill].maxDriftAngleMin, driverSettings[driverRandomSkill].maxDriftAngleMax);
            AIDriver.steeringDriftFactor = Random.Range(driverSettings[driverRandomSkill].steeringDriftFactorMin, driverSettings[driverRandomSkill].steeringDriftFactorMax);
            AIDriver.sideAvoidingFactor = Random.Range(driverSettings[driverRandomSkill].sideAvoidingFactorMin, driverSettings[driverRandomSkill].sideAvoidingFactorMax);
            AIDriver.collisionSideFactor = Random.Range(driverSettings[driverRandomSkill].collisionSideFactorMin, driverSettings[driverRandomSkill].collisionSideFactorMax);
            AIDriver.overtakeFactor = Random.Range(driverSettings[driverRandomSkill].overtakeFactorMin, driverSettings[driverRandomSkill].overtakeFactorMax);
            AIDriver.humanError = Random.Range(driverSettings[driverRandomSkill].humanErrorMin, driverSettings[driverRandomSkill].humanErrorMax);
            AIDriver.overtakeSpeedDiference = Random.Range(driverSettings[driverRandomSkill].overtakeSpeedDiferenceMin, driverSettings[driverRandomSkill].overtakeSpeedDiferenceMax);
            AIDriver.overtakeOffsetIncrementMax = Random.Range(driverSettings[driverRandomSkill].overtakeOffsetIncrementMaxMin, driverSettings[driverRandomSkill].overtakeOffsetIncrementMaxMax);
            AIDriver.overtakeOffsetIncrementMin = Random.Range(driverSettings[driverRandomSkill].overtakeOffsetIncrementMinMin, driverSettings[driverRandomSkill].overtakeOffsetIncrementMinMax);
            AIDriver.shifFactor = Random.Range(driverSettings[driverRandomSkill].shifFactorMin, driverSettings[driverRandomSkill].shifFactorMax);
            AIDriver.shiftUpFactor = Random.Range(driverSettings[driverRandomSkill].shiftUpFactorMin, driverSettings[driverRandomSkill].shiftUpFactorMax);
            AIDriver.tyrechangePorcentage = Random.Range(driverSettings[driverRandomSkill].tyrechangePorcentageMin, driverSettings[driverRandomSkill].tyrechangePorcentageMax);
            AIDriver.fuelloadPorcentage = Random.Range(driverSettings[driverRandomSkill].fuelloadPorcentageMin, driverSettings[driverRandomSkill].fuelloadPorcentageMax);
            AIDriver.FullAccelMaring = Random.Range(driverSettings[driverRandomSkill].FullAccelMaringMin, driverSettings[driverRandomSkill].FullAccelMaringMax);
            AIDriver.frontCollDist = Random.Range(driverSettings[driverRandomSkill].frontCollDistMin, driverSettings[driverRandomSkill].frontCollDistMax);
            AIDriver.backCollDist = Random.Range(driverSettings[driverRandomSkill].backCollDistMin, driverSettings[driverRandomSkill].backCollDistMax);
            AIDriver.sideMargin = Random.Range(driverSettings[driverRandomSkill].sideMarginMin, driverSettings[driverRandomSkill].sideMarginMax);
            AIDriver.heightMargin = Random.Range(driverSettings[driverRandomSkill].heightMarginMin, driverSettings[driverRandomSkill].heightMarginMax);
            AIDriver.LENGTH_MARGIN = Random.Range(driverSettings[driverRandomSkill].LENGTH_MARGINMin, driverSettings[driverRandomSkill].LENGTH_MARGINMax);
            AIDriver.SIDE_MARGIN = Random.Range(driverSettings[driverRandomSkill].SIDE_MARGINMin, driverSettings[driverRandomSkill].SIDE_MARGINMax);
            AIDriver.driftingThrotleFactor = Random.Range(driverSettings[driverRandomSkill].driftingThrotleFactorMin, driverSettings[driverRandomSkill].driftingThrotleFactorMax);
            AIDriver.backToLineIncrement = Random.Range(driverSettings[driverRandomSkill].backToLineIncrementMin, driverSettings[driverRandomSkill].backToLineIncrementMax);
            // The sub-track mode and look-ahead constant are copied from the chosen level as they
            // are, not randomized.
            AIDriver.subTrackChoosedMode = driverSettings[driverRandomSkill].subTrackChoosedMode;
            AIDriver.LookAheadConst = driverSettings[driverRandomSkill].LookAheadConst;
            AIDriver.offTrackThrottleMulpilier = Random.Range(driverSettings[driverRandomSkill].offTrackThrottleMulpilierMin, driverSettings[driverRandomSkill].offTrackThrottleMulpilierMax);
            AIDriver.jumpThrottleMulpilier = Random.Range(driverSettings[driverRandomSkill].jumpThrottleMulpilierMin, driverSettings[driverRandomSkill].jumpThrottleMulpilierMax);
            AIDriver.jumpThrottleTime = Random.Range(driverSettings[driverRandomSkill].jumpThrottleTimeMin, driverSettings[driverRandomSkill].jumpThrottleTimeMax);
            AIDriver.targetDistanceFromPlayer = Random.Range(driverSettings[driverRandomSkill].trgtDistFromPlayerMin, driverSettings[driverRandomSkill].trgtDistFromPlayerMax);
            AIDriver.targetDistanceFromPlayerThreshold = Random.Range(driverSettings[driverRandomSkill].trgtDistPlayerThresholdMin, driverSettings[driverRandomSkill].trgtDistPlayerThresholdMax);


            AIDriver.maxAgressivenesOnBrakeDAC = Random.Range(driverSettings[driverRandomSkill].maxAgressOnBrkDACMin, driverSettings[driverRandomSkill].maxAgressOnBrkDACMax);
            AIDriver.minAgressivenesOnBrakeDAC = Random.Range(driverSettings[driverRandomSkill].minAgressOnBrkDACMin, driverSettings[driverRandomSkill].minAgressOnBrkDACMax);
            AIDriver.maxCorneringSpeedFactorDAC = Random.Range(driverSettings[driverRandomSkill].maxCornerSpdFctrDACMin, driverSettings[driverRandomSkill].maxCornerSpdFctrDACMax);
            AIDriver.minCorneringSpeedFactorDAC = Random.Range(driverSettings[driverRandomSkill].minCornerSpdFctrDACMin, driverSettings[driverRandomSkill].minCornerSpdFctrDACMax);

            // enableDAC is a single global switch, not a per-level one.
            AIDriver.enableDAC = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.enableDAC;
        }

        #endregion
        #region AddNewCar
        /// <summary>
        /// Adds a new player car to the race
        /// </summary>
        /// <param name="car">The game object that represents the car</param>
        /// <param name="controls">The controls that are going to be used to move the car</param>
        /// <returns></returns>
        public IRDSCarControllerAI AddNewPlayerCar(Object car, IRDSPlayerSettings controls, string driverName)
        {
            // AddNewCar does the slot, pit and registration work. Null means there was no free
            // slot, no free pit, or the prefab has no IRDSCarControllerAI.
            IRDSCarControllerAI carControllerAI = AddNewCar(car, false);
            if (carControllerAI == null)
            {
                return null;
            }
            IRDSCarControllInput ctrlCar = carControllerAI.GetComponent<IRDSCarControllInput>();
            IRDSPlayerControls playerControls = carControllerAI.GetComponent<IRDSPlayerControls>();
            ctrlCar.carPilot = true;
            carControllerAI.IsPlayer = true;

            // Rolling start: the car gets the speed restriction and a starting velocity along its
            // forward axis. Otherwise the rolling flag is cleared.
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling)
            {
                carControllerAI.rollingStart = true;
                carControllerAI.speedOverride = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartSpeedRestriction;
                carControllerAI.GetComponent<Rigidbody>().velocity = carControllerAI.transform.forward * IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartInitialSpeed;
            }
            else
            {
                carControllerAI.rollingStart = false;
            }

            // playerNumber takes the current playerCounts, which then advances for the next added
            // player.
            carControllerAI.playerNumber = playerCounts;
            carControllerAI.respawnHeight = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnHeight;
            carControllerAI.respawnOutOfLimitMaxDistance = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnOutOfLimitMaxDistance;
            playerCounts += 1;
            carControllerAI.enabled = true;
            if (!carControllerAI.isExternalCarPhysics)
            {
                ctrlCar.Drivetrain.fuelConsumptionMultiplier = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.fuelComsumptionMultiplier;
                carControllerAI.GetComponent<IRDSCarDamage>().disableDamage = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableDamage;
                ctrlCar.Drivetrain.automatic = controls.automaticGearShifting;
                ctrlCar.Drivetrain.automaticClucth = controls.automaticClutch;
            }
            carControllerAI.SetRespawnTimer(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnTime);
            carControllerAI.SetUnstuckTime(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.unstuckTime);
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnAtWP)
            { carControllerAI.respawnAtWP = true; }
            else
            { carControllerAI.respawnAtWP = false; }
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respwanActive)
            { carControllerAI.respawn = true; }
            else
            { carControllerAI.respawn = false; }
            if (controls.controlDigital)
            {
                ctrlCar.controllerInputDigital = true;
            }
            else
            {
                ctrlCar.controllerInputDigital = false;
            }
            // driverName is set here from the player settings, but loadAI sets it again from the
            // driverName argument, so the argument is the name that remains.
            carControllerAI.driverName = controls.playerName;
            carControllerAI.pitsAutopilot = controls.pitsAutoPilot;
            carControllerAI.autoBrake = controls.autoBrake;
            carControllerAI.autoSteering = controls.autoSteering;
            carControllerAI.autoThrottle = controls.autoThrottle;
            carControllerAI.overrideNitroInput = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.overrideNitroInputPlayer;
            ctrlCar.startEngine = controls.startEngineOnStart;
            if (playerControls && !controls.controlAsigments.useCarInputControls)
            {
                PlayerControlsAsigment(ref playerControls, controls.controlAsigments);
            }

            loadAI(ref carControllerAI, driverName, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings);
            // Unlike SetPlayerCarShaderColors, this walks renderer.materials directly. That gives
            // the renderer its own material copies, and those that match a car shader are colored.
            MeshRenderer[] meshRenderers = carControllerAI.GetComponentsInChildren<MeshRenderer>();

            foreach (MeshRenderer MR in meshRenderers)
            {
                foreach (Material mt in MR.materials)
                {
                    foreach (Shader shadr in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader)
                    {
                        if (shadr != null)
                        {
                            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName.Length > 0)
                            {
                                foreach (string colorString in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName)
                                {
                                    if (controls.selectedCarColor.Length > 0 && mt.shader.name.ToString() == shadr.name.ToString())
                                    {
                                        mt.SetColor(colorString, controls.selectedCarColor[0]);
                                    }
                                }
                            }
                            else
                            {
                                if (controls.selectedCarColor.Length > 0 && mt.shader.name.ToString() == shadr.name.ToString())
                                {
                                    mt.SetColor("_Color", controls.selectedCarColor[0]);
                                }
                            }
                        }
                    }
                }
            }
            IRDSNavigateTWaypoints nw = carControllerAI.GetComponent<IRDSNavigateTWaypoints>();
            nw.enabled = true;
            nw.lapCounterWidth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lapCounterWidth;
            return carControllerAI;
        }
        /// <summary>
        /// Replaces the AI controller for the player controller
        /// </summary>
        /// <param name="player">The reference to the AI controller</param>
        /// <param name="controls">The controls that are going to be used to move the car</param>
        /// <returns></returns>
        public IRDSCarControllerAI AddNewPlayerCar(IRDSCarControllerAI player, IRDSPlayerSettings controls, string driverName)
        {
            // Turns an existing car into a player car. Nothing is instantiated, and no grid slot
            // or flag is taken.
            if (player == null)
            {
                return null;
            }
            // The list is copied before the car is added, so the loop below updates the cars
            // already registered. Each car that lacks the new car adds it and recounts its
            // opponents.
            IRDSCarControllerAI[] AIs = IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.ToArray();
            if (!IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Contains(player))
            {
                IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(player);
            }
            foreach (var a in AIs)
            {
                if (!a.OpponentsVar.Contains(player))
                {
                    a.OpponentsVar.Add(player);
                    a.UpdateOppQuantity();
                }
            }

            IRDSCarCamera mainCamera = transform.root.GetComponentInChildren<IRDSCarCamera>();
            IRDSCarControllInput ctrlCar = player.GetComponent<IRDSCarControllInput>();
            ctrlCar.carPilot = true;

            player.IsPlayer = true;

            // Statistics and camera are updated only when they exist.
            if (IRDSStatistics.Instance)
            {
                IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.AddOpponent(player);
            }
            if (mainCamera)
            {
                mainCamera.AddOpponent(player.GetComponent<IRDSCarControllInput>());
            }
            player.respawnHeight = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnHeight;
            player.respawnOutOfLimitMaxDistance = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnOutOfLimitMaxDistance;
            // Takes the current pit index and advances it, as a spawned car would.
            player.pitNumber = pitNumber;

            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling)
            {
                player.rollingStart = true;
                player.speedOverride = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartSpeedRestriction;
                player.GetComponent<Rigidbody>().velocity = player.transform.forward * IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartInitialSpeed;
            }
            else
            {
                player.rollingStart = false;
            }
            pitNumber++;

            player.SetStartTime(IRDSStatistics.raceStartTime);
            IRDSPlayerControls pc = player.GetComponent<IRDSPlayerControls>();
            player.playerNumber = playerCounts;
            playerCounts += 1;

            player.enabled = true;
            if (!player.isExternalCarPhysics)
            {
                ctrlCar.Drivetrain.fuelConsumptionMultiplier = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.fuelComsumptionMultiplier;
                player.GetComponent<IRDSCarDamage>().disableDamage = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableDamage;
                ctrlCar.Drivetrain.automatic = controls.automaticGearShifting;
                ctrlCar.Drivetrain.automaticClucth = controls.automaticClutch;
            }
            player.SetRespawnTimer(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnTime);
            player.SetUnstuckTime(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.unstuckTime);
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnAtWP)
            { player.respawnAtWP = true; }
            else
            { player.respawnAtWP = false; }
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respwanActive)
            { player.respawn = true; }
            else
            { player.respawn = false; }
            if (controls.controlDigital)
            {
                ctrlCar.controllerInputDigital = true;
            }
            else
            {
                ctrlCar.controllerInputDigital = false;
            }
            player.driverName = controls.playerName;
            player.pitsAutopilot = controls.pitsAutoPilot;
            player.autoBrake = controls.autoBrake;
            player.autoSteering = controls.autoSteering;
            player.autoThrottle = controls.autoThrottle;
            player.overrideNitroInput = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.overrideNitroInputPlayer;
            ctrlCar.startEngine = controls.startEngineOnStart;
            if (pc && !controls.controlAsigments.useCarInputControls)
            {
                PlayerControlsAsigment(ref pc, controls.controlAsigments);
            }
            // As in the other overload, the name from loadAI replaces the controls.playerName set
            // above.
            loadAI(ref player, driverName, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings);
            MeshRenderer[] meshRenderers = player.GetComponentsInChildren<MeshRenderer>();

            foreach (MeshRenderer MR in meshRenderers)
            {
                foreach (Material mt in MR.materials)
                {
                    foreach (Shader shadr in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader)
                    {
                        if (shadr != null)
                        {
                            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName.Length > 0)
                            {
                                foreach (string colorString in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName)
                                {
                                    if (controls.selectedCarColor.Length > 0 && mt.shader.name.ToString() == shadr.name.ToString())
                                    {
                                        mt.SetColor(colorString, controls.selectedCarColor[0]);
                                    }
                                }
                            }
                            else
                            {
                                if (controls.selectedCarColor.Length > 0 && mt.shader.name.ToString() == shadr.name.ToString())
                                {
                                    mt.SetColor("_Color", controls.selectedCarColor[0]);
                                }
                            }
                        }
                    }
                }
            }
            IRDSNavigateTWaypoints nw = player.GetComponent<IRDSNavigateTWaypoints>();
            nw.enabled = true;
            nw.lapCounterWidth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lapCounterWidth;
            return player;
        }
        /// <summary>
        /// Copies every axis, button, key, raw-input switch, timing and control-type setting from
        /// the assignment onto the car's player controls, overwriting what the car had.
        /// </summary>
        public static void PlayerControlsAsigment(ref IRDSPlayerControls playercontrols, IRDSControlAsigment controlAsigments)
        {
            playercontrols.steeringAxis = controlAsigments.steeringAxis;
            playercontrols.throttleAxis = controlAsigments.throttleAxis;
            playercontrols.brakeAxis = controlAsigments.brakeAxis;
            playercontrols.overrideBrakeAxis = controlAsigments.overrideBrakeAxis;
            playercontrols.combinedAxisPedals = controlAsigments.combinedAxisPedals;
            playercontrols.overrideThrottleAxis = controlAsigments.overrideThrottleAxis;
            playercontrols.steeringButtonLeft = controlAsigments.steeringButtonLeft;
            playercontrols.steeringButtonRight = controlAsigments.steeringButtonRight;
            playercontrols.throttleButton = controlAsigments.throttleButton;
            playercontrols.brakeButton = controlAsigments.brakeButton;
            playercontrols.shiftUpButton = controlAsigments.shiftUpButton;
            playercontrols.shiftDownButton = controlAsigments.shiftDownButton;
            playercontrols.handbrakeButton = controlAsigments.handbrakeButton;
            playercontrols.clutchAxis = controlAsigments.clutchAxis;
            playercontrols.startEngineButton = controlAsigments.startEngineButton;
            playercontrols.nitroButton = controlAsigments.nitroButton;
            playercontrols.activateSirenButton = controlAsigments.activateSirenButton;

            playercontrols.activateSirenKey = controlAsigments.activateSirenKey;
            playercontrols.nitroKey = controlAsigments.nitroKey;
            playercontrols.throttleKey = controlAsigments.throttleKey;
            playercontrols.altThrottleKey = controlAsigments.altThrottleKey;
            playercontrols.brakesKey = controlAsigments.brakesKey;
            playercontrols.leftKey = controlAsigments.leftKey;
            playercontrols.rightKey = controlAsigments.rightKey;
            playercontrols.handbrakeKey = controlAsigments.handbrakeKey;
            playercontrols.shiftUpKey = controlAsigments.shiftUpKey;
            playercontrols.shiftDownKey = controlAsigments.shiftDownKey;
            playercontrols.clutchKey = controlAsigments.clutchKey;
            playercontrols.startEngineKey = controlAsigments.startEngineKey;

            playercontrols.brakeRawInput = controlAsigments.brakeRawInput;
            playercontrols.steerRawInput = controlAsigments.steerRawInput;
            playercontrols.throttleRawInput = controlAsigments.throttleRawInput;
            playercontrols.clutchRawInput = controlAsigments.clutchRawInput;

            playercontrols.steerCorrectionFactor = controlAsigments.steerCorrectionFactor;
            playercontrols.steerReleaseTime = controlAsigments.steerReleaseTime;
            playercontrols.steerTime = controlAsigments.steerTime;
            playercontrols.veloSteerReleaseTime = controlAsigments.veloSteerReleaseTime;
            playercontrols.veloSteerTime = controlAsigments.veloSteerTime;
            playercontrols.throttleReleaseTime = controlAsigments.throttleReleaseTime;
            playercontrols.throttleTime = controlAsigments.throttleTime;
            playercontrols.throttleTimeTraction = controlAsigments.throttleTimeTraction;
            playercontrols.throttleReleaseTimeTraction = controlAsigments.throttleReleaseTimeTraction;
            playercontrols.clutchTime = controlAsigments.clutchTime;
            playercontrols.clutchReleaseTime = controlAsigments.clutchReleaseTime;
            playercontrols.handbrakeTime = controlAsigments.handbrakeTime;
            playercontrols.handbrakeReleaseTime = controlAsigments.handbrakeReleaseTime;

            playercontrols.controlType = controlAsigments.controlType;
            playercontrols.mobileControlSelected = controlAsigments.mobileControlSelected;
            playercontrols.gearShifterButtons = controlAsigments.gearShifterButtons;
            playercontrols.useGearShifter = controlAsigments.useGearShifter;
        }
        /// <summary>
        /// Adds a new AI car to the race
        /// </summary>
        /// <param name="car">The game object that represents the car</param>
        /// <param name="carColor">The main color of the car</param>
        /// <returns></returns>
        public IRDSCarControllerAI AddNewAICar(Object car, Color carColor, string driverName, params DriversSettings[] specificDriverSetting)
        {
            
            // AddNewCar with isAI true already switches off carPilot and IsPlayer and registers
            // the car. Null means the car could not be placed.
            IRDSCarControllerAI carControllerAI = AddNewCar(car, true);
            if (carControllerAI == null)
            {
                return null;
            }
            IRDSCarControllInput ctrlCar = carControllerAI.GetComponent<IRDSCarControllInput>();
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling)
            {
                carControllerAI.rollingStart = true;
                carControllerAI.speedOverride = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartSpeedRestriction;
                carControllerAI.GetComponent<Rigidbody>().velocity = carControllerAI.transform.forward * IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartInitialSpeed;
            }
            else
            {
                carControllerAI.rollingStart = false;
            }
            ctrlCar.carPilot = false;
            carControllerAI.IsPlayer = false;
            // Damage is set here without an external-physics check, so the car needs an
            // IRDSCarDamage component.
            carControllerAI.GetComponent<IRDSCarDamage>().disableDamage = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableDamage;
            carControllerAI.enabled = true;
            carControllerAI.threeWideStyle = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.threeWideStyle;
            carControllerAI.pitsAutopilot = false;
            carControllerAI.respawnHeight = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnHeight;
            carControllerAI.respawnOutOfLimitMaxDistance = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnOutOfLimitMaxDistance;
            ctrlCar.controllerInputDigital = false;
            if (!carControllerAI.isExternalCarPhysics)
            {
                ctrlCar.Drivetrain.fuelConsumptionMultiplier = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.fuelComsumptionMultiplier;
                // With built-in physics the car starts in gear 2, which is set both as the current
                // gear and as the wanted gear.
                ctrlCar.Drivetrain.SetGear(2);
                ctrlCar.Drivetrain.gearWanted = 2;
            }
            carControllerAI.SetRespawnTimer(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnTime);
            carControllerAI.SetUnstuckTime(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.unstuckTime);
            carControllerAI.overrideNitroInput = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.overrideNitroInputAI;
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnAtWP)
            { carControllerAI.respawnAtWP = true; }
            else
            { carControllerAI.respawnAtWP = false; }
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respwanActive)
            { carControllerAI.respawn = true; }
            else
            { carControllerAI.respawn = false; }
            MeshRenderer[] meshRenderers = carControllerAI.GetComponentsInChildren<MeshRenderer>();
            // An empty params array counts as no specific settings, so calls without that argument
            // use the global skill table.
            if (specificDriverSetting != null && specificDriverSetting.Length > 0)
            {
                loadAI(ref carControllerAI, driverName, specificDriverSetting);
            }
            else { loadAI(ref carControllerAI, driverName, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings); }
            createDepthPointForCamera(carControllerAI.transform);
            // Every material whose shader matches a car shader gets carColor on each configured
            // color property, or on _Color when none are listed.
            foreach (MeshRenderer MR in meshRenderers)
            {
                foreach (Material mt in MR.materials)
                {
                    foreach (Shader shadr in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader)
                    {
                        if (shadr != null && mt.shader.name.ToString() == shadr.name.ToString())
                        {
                            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName.Length > 0)
                            {
                                foreach (string colorString in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName)
                                {
                                    mt.SetColor(colorString, carColor);
                                }
                            }
                            else
                            {
                                mt.SetColor("_Color", carColor);
                            }
                        }
                    }
                }
            }
            IRDSNavigateTWaypoints nw = carControllerAI.GetComponent<IRDSNavigateTWaypoints>();
            nw.enabled = true;
            nw.lapCounterWidth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lapCounterWidth;

            return carControllerAI;
        }
        /// <summary>
        /// Replaces the player controller for the AI controller
        /// </summary>
        /// <param name="AI">The reference to the AI controller</param>
        /// <param name="carColor">The main color of the car</param>
        /// <returns></returns>
        public IRDSCarControllerAI AddNewAICar(IRDSCarControllerAI AI, Color carColor, string driverName, params DriversSettings[] specificDriverSetting)
        {
            // Turns an existing car into an AI car. No grid slot or flag is taken.
            if (AI == null)
            {
                return null;
            }
            // The list is copied before the car is added, so only cars already registered gain it
            // as an opponent.
            IRDSCarControllerAI[] AIs = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();
            if (!IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Contains(AI))
            {
                IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(AI);
            }
            foreach (var a in AIs)
            {
                if (!a.OpponentsVar.Contains(AI))
                {
                    a.OpponentsVar.Add(AI);
                    a.UpdateOppQuantity();
                }
            }

            IRDSCarCamera mainCamera = transform.root.GetComponentInChildren<IRDSCarCamera>();
            IRDSCarControllInput ctrlCar = AI.GetComponent<IRDSCarControllInput>();
            ctrlCar.carPilot = false;
            AI.IsPlayer = false;
            if (IRDSStatistics.Instance)
            {
                IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.AddOpponent(AI);
            }
            if (mainCamera)
            {
                mainCamera.AddOpponent(AI.GetComponent<IRDSCarControllInput>());
            }
            AI.respawnHeight = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnHeight;
            AI.respawnOutOfLimitMaxDistance = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnOutOfLimitMaxDistance;
            // Takes the current pit index and advances it.
            AI.pitNumber = pitNumber;
            pitNumber++;

            AI.SetStartTime(IRDSStatistics.raceStartTime);
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling)
            {
                AI.rollingStart = true;
                AI.speedOverride = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartSpeedRestriction;
                AI.GetComponent<Rigidbody>().velocity = AI.transform.forward * IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartInitialSpeed;
            }
            else
            {
                AI.rollingStart = false;
            }

            AI.overrideNitroInput = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.overrideNitroInputAI;
            if (!AI.isExternalCarPhysics)
            {
                ctrlCar.Drivetrain.SetGear(2);
                ctrlCar.Drivetrain.gearWanted = 2;
                AI.GetComponent<IRDSCarDamage>().disableDamage = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableDamage;
                ctrlCar.Drivetrain.fuelConsumptionMultiplier = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.fuelComsumptionMultiplier;
            }
            AI.enabled = true;
            AI.threeWideStyle = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.threeWideStyle;
            AI.pitsAutopilot = false;
            ctrlCar.controllerInputDigital = false;
            AI.SetRespawnTimer(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnTime);
            AI.SetUnstuckTime(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.unstuckTime);
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnAtWP)
            { AI.respawnAtWP = true; }
            else
            { AI.respawnAtWP = false; }
            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respwanActive)
            { AI.respawn = true; }
            else
            { AI.respawn = false; }
            MeshRenderer[] meshRenderers = AI.GetComponentsInChildren<MeshRenderer>();
            if (specificDriverSetting != null && specificDriverSetting.Length > 0)
            {
                loadAI(ref AI, driverName, specificDriverSetting);
            }
            else { loadAI(ref AI, driverName, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings); }

            createDepthPointForCamera(AI.transform);
            foreach (MeshRenderer MR in meshRenderers)
            {
                foreach (Material mt in MR.materials)
                {
                    foreach (Shader shadr in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader)
                    {
                        if (shadr != null && mt.shader.name.ToString() == shadr.name.ToString())
                        {
                            if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName.Length > 0)
                            {
                                foreach (string colorString in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName)
                                {
                                    mt.SetColor(colorString, carColor);
                                }
                            }
                            else
                            {
                                mt.SetColor("_Color", carColor);
                            }
                        }
                    }
                }
            }
            IRDSNavigateTWaypoints nw = AI.GetComponent<IRDSNavigateTWaypoints>();
            nw.enabled = true;
            nw.lapCounterWidth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lapCounterWidth;
            return AI;
        }
        /// <summary>
        /// Adds the obstacle object and the ai script to it (this should be deprecated, the same can be achieved using the obstacle script that the obstacle prefab already has)
        /// </summary>
        /// <param name="car">Prefab of the object to add</param>
        /// <param name="position">The position where the object should spawn</param>
        /// <param name="hitMe">Determines if the AI should react to this collision</param>
        [System.Obsolete("Not needed anymore, you can simply add the obstacles directly",true)]
        public IRDSCarControllerAI AddNewObstacle(Object car, bool hitMe, Vector3 position, Quaternion rotation)
        {
            // Both overloads are marked obsolete as errors, so only other obsolete members can
            // call them, as this one does.
            return AddNewObstacle(car, hitMe, position, rotation.eulerAngles);
        }
        /// <summary>
        /// Adds the obstacle object and the ai script to it
        /// </summary>
        /// <param name="car">Prefab of the object to add</param>
        /// <param name="position">The position where the object should spawn</param>
        /// <param name="hitMe">Determines if the AI should react to this collision</param>
        [System.Obsolete("Not needed anymore, you can simply add the obstacles directly", true)]
        public IRDSCarControllerAI AddNewObstacle(Object car, bool hitMe, Vector3 position, Vector3 rotation)
        {
            // Spawns the object as a non-player car with navigation enabled.
            IRDSCarControllerAI carControllerAI = AddObstacle(car, position, rotation);
            if (carControllerAI == null)
            {
                return null;
            }
            IRDSCarControllInput ctrlCar = carControllerAI.GetComponent<IRDSCarControllInput>();
            ctrlCar.GetComponent<IRDSNavigateTWaypoints>().enabled = true;
            ctrlCar.carPilot = false;
            carControllerAI.IsPlayer = false;
            carControllerAI.enabled = true;
            IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(carControllerAI);
            IRDSNavigateTWaypoints nw = carControllerAI.GetComponent<IRDSNavigateTWaypoints>();
            nw.enabled = true;
            return carControllerAI;
        }

        [System.Obsolete("Not needed anymore, you can simply add the obstacles directly", true)]
        IRDSCarControllerAI AddObstacle(Object car, Vector3 position, Vector3 rotation)
        {
            // Instantiates the object at the given pose, and adds an IRDSCarControllerAI if the
            // prefab has none. The controller is then registered with the manager, and every car
            // from the earlier snapshot recounts its opponents.
            GameObject tempObj = Instantiate(car, position, Quaternion.Euler(rotation)) as GameObject;
            IRDSCarControllerAI[] AIs = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();
            tempObj.SetActive(true);

            IRDSCarControllerAI AI = tempObj.GetComponent<IRDSCarControllerAI>();
            if (!AI)
            {
                AI = tempObj.AddComponent<IRDSCarControllerAI>();
            }
            IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(AI);

            foreach (IRDSCarControllerAI a in AIs)
            {
                a.UpdateOppQuantity();
            }
            return AI;
        }

        /// <summary>
        /// Takes the first free grid flag and spawns at that slot + 1, skipping the grid parent;
        /// with no free flag it fails. When pits are active, it fails once pitNumber passes
        /// finalPitNumber_. If the prefab has no IRDSCarControllerAI, the instance is destroyed and
        /// null is returned. A failed add gives its flag back.
        /// </summary>
        public IRDSCarControllerAI AddNewCar(Object car, bool isAI)
        {
            // Reads the standing-start container directly rather than the cached gridPositions.
            Transform[] gridPositions = gridPositionsCars.GetComponentsInChildren<Transform>();
            IRDSCarControllerAI[] AIs = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();
            // With no free flag, lastGridPosition stays at usedGridPosition.Length. When the flags
            // were sized from the standing set, lastGridPosition + 1 then equals the array length,
            // so the check below fails.
            lastGridPosition = usedGridPosition.Length;
            for (int i = 0; i < usedGridPosition.Length; i++)
            {
                if (!usedGridPosition[i])
                {
                    lastGridPosition = i;
                    usedGridPosition[i] = true;
                    break;
                }
            }
            if (lastGridPosition + 1 < gridPositions.Length)
            {
                if (!IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.pitsActive || (IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.pitsActive && pitNumber <= IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.finalPitNumber_))
                {
                    // Spawns at the slot's transform, one past the flag index, because index 0 is
                    // the container.
                    GameObject tempObj = Instantiate(car, gridPositions[lastGridPosition + 1].position, gridPositions[lastGridPosition + 1].rotation) as GameObject;
                    tempObj.SetActive(true);

                    IRDSCarControllerAI AI = tempObj.GetComponent<IRDSCarControllerAI>();
                    if (AI)
                    {
                        IRDSManager manager = transform.root.GetComponentInChildren<IRDSManager>();
                        if (!manager.OpponentsVar.Contains(AI))
                        {
                            manager.OpponentsVar.Add(AI);
                        }

                        foreach (var a in AIs)
                        {
                            if (!a.OpponentsVar.Contains(AI))
                            {
                                a.OpponentsVar.Add(AI);
                                a.UpdateOppQuantity();
                            }
                        }
                        IRDSCarCamera mainCamera = transform.root.GetComponentInChildren<IRDSCarCamera>();
                        // isAI decides carPilot and IsPlayer: both are false for an AI car and
                        // true for a player car.
                        AI.GetCarInputs().carPilot = !isAI;
                        AI.IsPlayer = !isAI;
                        if (IRDSStatistics.Instance)
                        {
                            IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.AddOpponent(AI);
                        }
                        if (mainCamera)
                        {
                            mainCamera.AddOpponent(AI.GetComponent<IRDSCarControllInput>());
                        }
                        // The car takes the current pit index and the slot just claimed, after
                        // which lastGridPosition and pitNumber move one past them.
                        AI.pitNumber = pitNumber;
                        AI.myGridPosition = lastGridPosition;
                        lastGridPosition++;
                        pitNumber++;
                        AI.SetStartTime(IRDSStatistics.raceStartTime);
                        return AI;
                    }
                    else
                    {
                        // A prefab without the controller is destroyed at once and its flag is
                        // cleared.
                        Destroy(tempObj);
                        usedGridPosition[lastGridPosition] = false;
                        return null;
                    }
                }
                usedGridPosition[lastGridPosition] = false;
            }
            return null;
        }

		/// <summary>
		/// The car is removed from the manager and from every other car's opponent list. Grid, pit
		/// and slot counters are released only if the manager or some other car had it.
		/// </summary>
		public bool RemoveCar(IRDSCarControllerAI car)
		{
            bool isOpponent = IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Remove(car);
            IRDSCarControllerAI[] AIs = IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.ToArray();
            foreach (var a in AIs)
			{
				// Instance IDs keep the car itself out of the loop. Every other car recounts its
				// opponents, even if it did not list the removed car.
				if (car.GetInstanceID() != a.GetInstanceID())
				{
                    isOpponent |= a.OpponentsVar.Remove(car);
                    a.UpdateOppQuantity();
                }
            }
            // The camera and the statistics forget the car whether or not it was registered.
            IRDSCarCamera mainCamera = transform.root.GetComponentInChildren<IRDSCarCamera>();
            if (mainCamera)
            {
                mainCamera.RemoveOpponent(car.GetComponent<IRDSCarControllInput>());
            }
            if (IRDSStatistics.Instance)
            {
                IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.RemoveOpponent(car);
            }
            if (isOpponent)
			{
				lastGridPosition--;
				pitNumber--;
				// Clears the flag at the slot stored in myGridPosition. Destroy removes the object
				// at the end of the frame.
				usedGridPosition[car.myGridPosition] = false;
                Destroy(car.gameObject);
				return true;
            }
			return false;
        }
        /// <summary>
        /// Same as RemoveCar, but with destroy false the GameObject stays in the scene after it is
        /// unregistered.
        /// </summary>
        public bool RemoveCar(IRDSCarControllerAI car, bool destroy)
        {
            bool isOpponent = IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Remove(car);
            IRDSCarControllerAI[] AIs = IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.ToArray();
            foreach (var a in AIs)
            {
                if (car.GetInstanceID() != a.GetInstanceID())
                {
                    isOpponent |= a.OpponentsVar.Remove(car);
                    a.UpdateOppQuantity();
                }
            }
            IRDSCarCamera mainCamera = transform.root.GetComponentInChildren<IRDSCarCamera>();
            if (mainCamera)
            {
                mainCamera.RemoveOpponent(car.GetComponent<IRDSCarControllInput>());
            }
            if (IRDSStatistics.Instance)
            {
                IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.RemoveOpponent(car);
            }
            if (isOpponent)
            {
                lastGridPosition--;
                pitNumber--;
                usedGridPosition[car.myGridPosition] = false;
                if(destroy)
                    Destroy(car.gameObject);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Registers an existing car without placing it, so no slot, flag or pit index is assigned.
        /// Returns false only for null.
        /// </summary>
        public bool RegisterNewCar(IRDSCarControllerAI car, bool isNetworkCar)
        {
            if(car == null)
            {
                Debug.LogWarning("Early exit, the IRDSCarControllerAI reference is null");
                return false;
            }
            car.isNetworkCar = isNetworkCar;
            // The list is copied before the car is added, so only cars already registered gain it.
            // Each of them that lacks the car adds it and recounts its opponents.
            IRDSCarControllerAI[] AIs = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();
            if(!IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Contains(car))
            {
                IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(car);
                Debug.Log("Adding car to the main manager car list");
            }
            foreach (var a in AIs)
            {
                if (!a.OpponentsVar.Contains(car))
                {
                    a.OpponentsVar.Add(car);
                    a.UpdateOppQuantity();
                    Debug.Log("Adding car to the other cars that are already on the scene");
                }
            }
            IRDSCarCamera mainCamera = transform.root.GetComponentInChildren<IRDSCarCamera>();
            if (IRDSStatistics.Instance)
            {
                IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.AddOpponent(car);
                Debug.Log("Adding the car instance to the IRDSStatistics list");
            }
            else
                Debug.LogWarning("IRDSStatistics instance not found, car not added to IRDSStatistics.Instance list");
            if (mainCamera)
            {
                mainCamera.AddOpponent(car.GetComponent<IRDSCarControllInput>());
                Debug.Log("Adding the car instance to the IRDSCarCamera list");
            }
            else
                Debug.LogWarning("IRDSCarCamera instance not found, car not added to camera list");
            return true;
        }

        /// <summary>
        /// Draws count distinct integers from min to max inclusive. Each step draws from min up to
        /// i - 1, because integer Random.Range excludes its top, and takes i instead on a repeat. i
        /// cannot have been taken yet, since every earlier value is below it. Example: min 1, max 7
        /// and count 3 draw from 1–4, then 1–5, then 1–6, giving 3 distinct numbers between 1 and
        /// 7.
        /// </summary>
        List<int> GetRandomUniqueNumbers(int min,int max,int count)
        {
            HashSet<int> numbers = new HashSet<int>();
            for(int i=max-count+1;i<max+1;i++)
            {
                int rand = Random.Range(min, i);
                if (!numbers.Contains(rand))
                {
                    numbers.Add(rand);
                }
                else
                {
                    numbers.Add(i);
                }
            }
            return new List<int>(numbers);
        }

        /// <summary>
        /// Uses the same draw, but the set starts with the reserved numbers so they are not drawn,
        /// and they are removed at the end, leaving only new numbers. Each step adds at most one
        /// number, so at most count numbers come back. The list follows the set's enumeration
        /// order.
        /// </summary>
        List<int> GetRandomUniqueNumbers(int min, int max, int count,List<int> usedNumbers)
        {
            HashSet<int> numbers = new HashSet<int>(usedNumbers);
            for (int i = max - count + 1; i < max + 1; i++)
            {
                int rand = Random.Range(min, i);
                if (!numbers.Contains(rand))
                {
                    numbers.Add(rand);
                }
                else
                {
                    numbers.Add(i);
                }
            }
            foreach (int number in usedNumbers)
            {
                numbers.Remove(number);
            }
            return new List<int>(numbers);
        }
        #endregion
    }
}
