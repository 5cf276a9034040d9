/*
 * Ranks every registered car each frame and runs the race start count, publishing standings, lap,
 * wrong-way and start events to listeners. InitializeDriverList or AddOpponent fills the driver
 * list. Update then sorts it with a comparer chosen by the manager's race mode, and
 * UpdateDriversPositions writes 1-based positions back onto the cars, firing change events.
 * StartRaceCounter, launched by StartTheRace, counts seconds with sounds, then sets the shared
 * canRace flag and stamps one start time on every listed driver. Static CurrentCar, canRace and
 * raceStartTime are shared through static accessors, and Initialize reruns Awake and Start to
 * reset race state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IRDS.Game
{
    /// <summary>
    /// The static methods act on the inherited _instance, so they need an instance that has run
    /// Awake or InitializeDriverList.
    /// </summary>
    public class IRDSStatistics : IRDSMonobehaviorSingleton<IRDSStatistics>
    {

        public delegate void OnRaceRestarted();
        public delegate void OnInitialCounting(int count);
        public delegate void OnStartingInitialCount();
        public delegate void OnCurrentCarWrongWay(bool wrongWay);
        public delegate void OnCurrentCarLapCompleted(int currentLap);
        public delegate void OnCurrentCarChanged();
        public delegate void OnCurrentCarPositionChange(int newPosition);
        public delegate void OnRacePositionChanged(int oldRacePosition, int newRacePosition);
        public delegate void OnRacePositionChangedAnyCar();
        public delegate void OnRaceStart();

        public event OnRaceStart onRaceStart;
        public event OnCurrentCarLapCompleted onCurrentCarLapCompleted;
        public event OnCurrentCarWrongWay onCurrentCarWrongWay;
        public event OnCurrentCarPositionChange onCurrentCarPositionChange;
        public event OnStartingInitialCount onStartingInitialCount;
        public event OnInitialCounting onInitialCounting;
        public event OnRacePositionChanged onRacePositionChanged;
        public event OnRacePositionChangedAnyCar onRacePositionChangedAnyCar;
        public event OnCurrentCarChanged onCurrentCarChanged;
        /// <summary>
        /// Static, so subscribers stay attached whichever instance is current; it fires at the end
        /// of Initialize.
        /// </summary>
        public static event OnRaceRestarted onRaceRestarted;

        /// <summary>
        /// While true, StartRaceCounter idles a frame at a time instead of counting; StartTheRace
        /// clears it before starting the count.
        /// </summary>
        public bool startRaceManually = false;

        public AudioClip StartRace;
        public AudioClip StartRace2;

        /// <summary>
        /// Read by InitializeDriverList: when true, cars in cop mode are left out unless their
        /// inputs have a carPilot.
        /// </summary>
        public bool dontAddCops = true;
        public static int totalLaps = 5;
        /// <summary>
        /// Number of counted seconds; 3 gives counts 1, 2, 3 after a one-second lead-in.
        /// </summary>
        public int startCounterTime = 3;

        public IRDSManager manager;

        /// <summary>
        /// Cleared in Awake and set by StartRaceCounter once the count ends; Update only rewires
        /// current-car events while it is true.
        /// </summary>
        public static bool canRace;

        /// <summary>
        /// In CaptureTheFlag mode, the position of the flag holder, written only when that car's
        /// position changes.
        /// </summary>
        public static int racePositionFlag;
        /// <summary>
        /// The same Time.time value each driver receives through SetStartTime when the count ends.
        /// </summary>
        public static float raceStartTime;

        private int day;
        private int hour;
        private int min;
        private int sec;
        private int fraction;
        private int currentCarPosition;
        private string timeCounter;

        /// <summary>
        /// Car whose position, lap and wrong-way events this class reports; Update detects a new
        /// value by comparing it with lastCurrentCar.
        /// </summary>
        public static IRDS.AI.IRDSCarControllerAI CurrentCar;
        private AudioSource stratRaceSource;
        private AudioSource stratRace2Source;
        private IRDS.AI.IRDSCarControllerAI lastCurrentCar;
        /// <summary>
        /// Standings list, sorted in place every unpaused frame so index i holds the car in
        /// position i+1.
        /// </summary>
        private List<IRDS.AI.IRDSCarControllerAI> OpponentsVar = new List<AI.IRDSCarControllerAI>();

        public static bool GetCanRace()
        {
            return canRace;
        }

        public static void SetCanRace(bool flag)
        {
            canRace = flag;
        }

        public static IRDS.AI.IRDSCarControllerAI GetCurrentCar()
        {
            return CurrentCar;
        }

        public static void SetCurrentCar(IRDS.AI.IRDSCarControllerAI car)
        {
            CurrentCar = car;
        }

        /// <summary>
        /// The error flag makes any call to this method a compile error.
        /// </summary>
        [System.Obsolete("IRDSCarCamera is no longer forced to be used, so is no longer referenced on IRDSStatisticsClass", true) ]
        public IRDS.Camara.IRDSCarCamera GetCarCamera()
        {
            return null;
        }

        /// <summary>
        /// Returns a copy, so later sorting does not reorder the caller's array.
        /// </summary>
        public IRDS.AI.IRDSCarControllerAI[] GetAllDrivers()
        {
            return OpponentsVar.ToArray();
        }

        /// <summary>
        /// Returns the live list, which Update reorders each frame and InitializeDriverList
        /// replaces with a new list object.
        /// </summary>
        public List<IRDS.AI.IRDSCarControllerAI> GetAllDriversList()
        {
           
            return OpponentsVar;
        }

        public void AddOpponent(IRDS.AI.IRDSCarControllerAI newOpp)
        {
            // Only cars with a drivetrain or external physics are ranked, and duplicates are
            // ignored; unlike InitializeDriverList, no cop filter applies here.
            if (newOpp.GetComponent<IRDSCarControllInput>().Drivetrain || newOpp.isExternalCarPhysics)
            {
                if (!OpponentsVar.Contains(newOpp))
                {
                    OpponentsVar.Add(newOpp);
                }
            }
        }

        public bool RemoveOpponent(IRDS.AI.IRDSCarControllerAI Opp)
        {
            return OpponentsVar.Remove(Opp);
        }

        /// <summary>
        /// Reads the value written by UpdateDriversPositions, so it reflects the last Update or
        /// ForceStandingsUpdate.
        /// </summary>
        public int GetCarPosition(IRDS.AI.IRDSCarControllerAI carToFind)
        {
            return carToFind.racePosition;
        }

        /// <summary>
        /// Relies on Start having created the audio sources the count plays.
        /// </summary>
        public void StartTheRace()
        {
            startRaceManually = false;
            StartCoroutine(StartRaceCounter());
        }

        /// <summary>
        /// Refills the IRDSManager's list, not this class's, with every car in the scene and
        /// reinitializes each car before resetting this component.
        /// </summary>
        public static void RestartRaceWithoutDestroyingCars()
        {
            var cars = GameObject.FindObjectsOfType(typeof(IRDS.AI.IRDSCarControllerAI)) as IRDS.AI.IRDSCarControllerAI[];

            _instance.manager.OpponentsVar.Clear();
            for (int i = 0; i < cars.Length; i++)
            {
                _instance.manager.OpponentsVar.Add(cars[i]);
                cars[i].Initialize();
            }

            Initialize();
        }
        public static void DestroyAllCars()
        {

            // Destroys each car's whole root object, then empties the list.
            foreach (IRDS.AI.IRDSCarControllerAI controller in _instance.OpponentsVar)
            {
                DestroyImmediate(controller.transform.root.gameObject);
            }
            _instance.OpponentsVar.Clear();

        }
        /// <summary>
        /// Awake resets canRace to false and refreshes manager; Start keeps the existing audio
        /// sources because they are no longer null.
        /// </summary>
        public static void Initialize()
        {
         
            _instance.Awake();
            _instance.Start();
            
            if (onRaceRestarted != null)
                onRaceRestarted();
        }

        protected override void Awake()
        {
            _instance = this;
            manager = IRDSMonobehaviorSingleton<IRDSManager>.Instance;
            canRace = false;

        }

        private void Start()
        {


            // The null checks stop repeated Start calls from Initialize adding more audio child
            // objects.
            if (stratRace2Source == null)
            {
                stratRace2Source = CreateAudioSource(StartRace2, false, 1, false);
            }
            if (stratRaceSource == null)
            {
                stratRaceSource = CreateAudioSource(StartRace, false, 1, false);
            }
            // With linear rolloff and the 150000 maxDistance set in CreateAudioSource, the volume
            // only reaches zero at 150000 units.
            stratRace2Source.rolloffMode = AudioRolloffMode.Linear;
            stratRaceSource.rolloffMode = AudioRolloffMode.Linear;

        }
  
        public void InitializeDriverList()
        {
            // Replaces rather than clears the list, so lists taken earlier from GetAllDriversList
            // keep the old contents.
            OpponentsVar = new List<AI.IRDSCarControllerAI>();

            if(_instance == null) { _instance = this; }

            foreach (IRDS.AI.IRDSCarControllerAI item in IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar)
            {
                if (item.GetCarInputs().Drivetrain || item.isExternalCarPhysics)
                {
                    // Passes when cops are allowed, when the car is not a cop, or when it has a
                    // carPilot; with dontAddCops true, a cop without carPilot is skipped.
                    if (!dontAddCops ||
                        ((dontAddCops) && !item.copMode) ||
                        item.GetCarInputs().carPilot)
                    {
                        if (!OpponentsVar.Contains(item))
                        {
                            OpponentsVar.Add(item);
                        }
              
                    }
                }
            }
        }

        /// <summary>
        /// Runs the whole per-frame pass at once, including the pause check, so standings do not
        /// change while timeScale is 0.
        /// </summary>
        public static void ForceStandingsUpdate() {
        
            _instance.Update();
        }
        private void Update()
        {
            if (CurrentCar != null && CurrentCar.GetCarInputs() != null && CurrentCar.GetCarInputs().soundController != null)
            {
                CurrentCar.GetCarInputs().soundController.currentCar = true;
            }

            // Standings freeze while time is paused.
            if (Time.timeScale != 0)
            {
                // List.Sort is not stable, so cars the comparer rates equal may swap between
                // frames and raise position events.
                OpponentsVar.Sort(compareOppPosition);
                GetPosition();
                if(canRace && CurrentCar != null)
                {
                    // Listeners are only moved once the race has started; a change made before
                    // that is handled on the first frame canRace is true.
                    bool changeCurrentDriver = lastCurrentCar != CurrentCar;
                    if(changeCurrentDriver)
                    {
                        if (onCurrentCarChanged != null) onCurrentCarChanged();
                        if (lastCurrentCar != null)
                        {
                            // Unsubscribes the previous car so its lap and wrong-way events stop
                            // reaching this class's listeners.
                            lastCurrentCar.NavigateTWaypoints.OnLapCompletedValue -= TriggerCurrentCarLapCompletedEvent;
                            lastCurrentCar.NavigateTWaypoints.OnWrongWay -= TriggerWrongWayEvent;
						}
                        CurrentCar.NavigateTWaypoints.OnLapCompletedValue += TriggerCurrentCarLapCompletedEvent;
                        CurrentCar.NavigateTWaypoints.OnWrongWay += TriggerWrongWayEvent;
						// Sends the new car's current lap at once so lap listeners match the
						// switch.
						TriggerCurrentCarLapCompletedEvent(CurrentCar.NavigateTWaypoints.Lap);
						lastCurrentCar = CurrentCar;
                    }

                }
            }
        }

        private void TriggerWrongWayEvent(bool wrongWay)
        {
            if (onCurrentCarWrongWay != null) onCurrentCarWrongWay(wrongWay);
        }

        private void TriggerCurrentCarLapCompletedEvent(int lap)
        {
            if (onCurrentCarLapCompleted != null) onCurrentCarLapCompleted(lap);
        }

        /// <summary>
        /// Counts up: with startCounterTime 3 it waits 1 s, reports 1, 2, 3 a second apart with the
        /// start clip, plays the second clip, sets canRace, stamps Time.time on every driver, fires
        /// onRaceStart, and a second later reports -1. If canRace is already true, only
        /// onStartingInitialCount fires.
        /// </summary>
        IEnumerator StartRaceCounter()
        {
            if (onStartingInitialCount != null)
                onStartingInitialCount();
            // While startRaceManually is true, each pass just yields one frame until the flag is
            // cleared or canRace is set elsewhere.
            while (!canRace)
            {
                if (!canRace)
                    if (!startRaceManually)
                    {
                        yield return new WaitForSeconds(1);
                        int sec = 1;
                        while (sec < startCounterTime + 1)
                        {
                            if (onInitialCounting != null)
                                onInitialCounting(sec);
                            stratRaceSource.Play();
                            yield return new WaitForSeconds(1);
                            sec += 1;
                        }
                        if (!stratRace2Source.isPlaying)
                            stratRace2Source.Play();
                        canRace = true;
                        // One shared timestamp, so every driver's total time starts from the same
                        // instant.
                        float startTime = Time.time;
                        raceStartTime = startTime;
                        foreach (IRDS.AI.IRDSCarControllerAI driver in OpponentsVar)
                        {
                            driver.SetStartTime(startTime);
                        }
                        if (onRaceStart != null)
                            onRaceStart();
                        yield return new WaitForSeconds(1);
                        if (onInitialCounting != null)
                            onInitialCounting(-1);
                    }

                yield return null;

            }

        }

        /// <summary>
        /// Positions are written first, so the current car's position read afterwards belongs to
        /// this frame.
        /// </summary>
        void GetPosition()
        {
            UpdateDriversPositions();
            int oldPosition = currentCarPosition;
            searchMyPosition();
            if (oldPosition != currentCarPosition)
                if (onCurrentCarPositionChange != null) onCurrentCarPositionChange(currentCarPosition);
        }

        public int GetCurrentCarPosition()
        {
            return currentCarPosition;
        }

        public float GetCurrentCarTotalTime()
        {
            if (CurrentCar != null)
            {
                return CurrentCar.GetTotalTime();
            }
            return 0;
        }

        public string GetCurrentCarTotalTimeString()
        {
            if (CurrentCar != null)
            {
                timeFormat(CurrentCar.GetTotalTime(), out timeCounter);
                return timeCounter;

            }
            // With no current car the result is "00:00:00".
            timeFormat(0, out timeCounter);
            return timeCounter;

        }

        public bool GetCurrentCarEndRace()
        {
            if (CurrentCar != null)
            {
                return CurrentCar.GetEndRace();
            }
            return false;
        }


        /// <summary>
        /// Standings comparer; a negative result puts x ahead of y.
        /// </summary>
        int compareOppPosition(IRDS.AI.IRDSCarControllerAI x, IRDS.AI.IRDSCarControllerAI y)
        {

            // Once both cars have finished, their existing positions are kept, so the finished
            // order stays fixed.
            if (manager.raceModes == IRDSManager.RaceModes.LastManStanding)
            {
                if (x.GetEndRace() && y.GetEndRace()) { return x.racePosition.CompareTo(y.racePosition); }
                else { return x.Position.CompareTo(y.Position); }
            }           
            else if (manager.raceModes == IRDSManager.RaceModes.SpeedTrap)
            {
                // Higher speed trap points rank first: x with 5 and y with 3 gives 3.CompareTo(5)
                // = -1, putting x ahead. When both cars have zero points, the comparer falls back
                // to Position.
                if ((y.speedTrapPoints == 0) && (x.speedTrapPoints == 0)) { return x.Position.CompareTo(y.Position); }
                else {return y.speedTrapPoints.CompareTo(x.speedTrapPoints); }
            }
            else if (manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag)
            {
                // A finished car holding the flag ranks ahead of the car it is compared with.
                if (x.GetEndRace() && x.haveTheFlag) { return -1; }
                else if (y.GetEndRace() && y.haveTheFlag) { return 1; }
                else { return x.Position.CompareTo(y.Position); }
            }
            else
            {
                // Finished cars rank ahead of unfinished ones, and among finished cars the lower
                // total time wins.
                if (x.GetEndRace() && y.GetEndRace()) { return x.GetTotalTime().CompareTo(y.GetTotalTime()); }
                else if (x.GetEndRace()) { return -1; }
                else if (y.GetEndRace()) { return 1; }
               else { return x.Position.CompareTo(y.Position); }
            }
        }

        int compareOppTotalTime(IRDS.AI.IRDSCarControllerAI x, IRDS.AI.IRDSCarControllerAI y)
        {
            return x.GetTotalTime().CompareTo(y.GetTotalTime());
        }

        /// <summary>
        /// Gives index i position i+1. Only cars whose position differs are updated, and
        /// onRacePositionChangedAnyCar fires at most once per pass.
        /// </summary>
        void UpdateDriversPositions()
        {
           bool changed = false;
            for (int i = 0; i < OpponentsVar.Count; i++)
            {
                int pos = i + 1;

                if (OpponentsVar[i].racePosition != pos)
                {
                    changed = true;
                    if (onRacePositionChanged != null)
                        onRacePositionChanged(OpponentsVar[i].racePosition, pos);
                    OpponentsVar[i].racePosition = pos;
                    if (manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && OpponentsVar[i].haveTheFlag)
                    {
                        racePositionFlag = pos;

                    }
                    if (OpponentsVar[i] != null)
                        if (OpponentsVar[i].GetCarInputs() != null)
                            if (OpponentsVar[i].GetCarInputs().soundController != null)
                            {
                                // Keeps the sound controller's position in step with the new
                                // standing.
                                OpponentsVar[i].GetCarInputs().soundController.racePosition = OpponentsVar[i].racePosition;
                            }

                    // Lets the car raise its own per-car position event after its new value is
                    // stored.
                    OpponentsVar[i].TriggerOnPositionChanged();
                }
            }
            if(changed && onRacePositionChangedAnyCar != null)
                onRacePositionChangedAnyCar();
        }

        /// <summary>
        /// Splits seconds into hours, minutes, seconds and hundredths: 3725.5 gives 1, 2, 5, 50 and
        /// "01:02:05:50", while 75.25 has no hour and gives "01:15:25". Each call overwrites the
        /// numeric fields.
        /// </summary>
        private void timeFormat(float ellapsedTime, out string timeCounter)
        {
            hour = Mathf.FloorToInt(ellapsedTime / 3600f);
            min = Mathf.FloorToInt((ellapsedTime - hour * 3600) / 60f);
            sec = Mathf.FloorToInt(ellapsedTime - (hour * 3600) - min * 60);
            fraction = Mathf.FloorToInt((ellapsedTime - (hour * 3600) - min * 60 - sec) * 100);
            if (hour == 0)
                timeCounter = string.Format("{0:00}:{1:00}:{2:00}", min, sec, fraction);
            else if (day == 0)
                timeCounter = string.Format("{0:00}:{1:00}:{2:00}:{3:00}", hour, min, sec, fraction);
            else
                timeCounter = string.Format("{0:00}:{1:00}:{2:00}:{3:00}:{4:00}", day, hour, min, sec, fraction);
        }

        private float TimerStart()
        {
            return Time.time;
        }

        private float getEllapsedTime(float startTime)
        {
            return Time.time - startTime;
        }


        void searchMyPosition()
        {
            if (CurrentCar != null)
            {
                currentCarPosition = CurrentCar.racePosition;
            }

        }

        /// <summary>
        /// Creates a child object at this component's origin carrying the source; play decides
        /// whether it starts at once or stays stopped.
        /// </summary>
        private AudioSource CreateAudioSource(AudioClip clip, bool loop, float volume, bool play)
        {
            GameObject audioObject = new GameObject("audio");
            audioObject.transform.parent = transform;
            audioObject.transform.localPosition = Vector3.zero;
            audioObject.transform.localRotation = Quaternion.identity;
            audioObject.AddComponent(typeof(AudioSource));
            audioObject.GetComponent<AudioSource>().clip = clip;
            audioObject.GetComponent<AudioSource>().loop = loop;
            audioObject.GetComponent<AudioSource>().volume = volume; ;
            audioObject.GetComponent<AudioSource>().maxDistance = 150000;
            if (play == true)
                audioObject.GetComponent<AudioSource>().Play();
            else
                audioObject.GetComponent<AudioSource>().Stop();
            return audioObject.GetComponent<AudioSource>();
        }
    }
}
