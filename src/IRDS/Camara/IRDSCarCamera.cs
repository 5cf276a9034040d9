/*
 * Runs a racing chase camera that follows one car from a list of candidate cars, each carrying
 * several camera-position children. Start collects the candidates, builds a grid of their camera
 * positions and picks the player car. While the static initialView flag is set, a coroutine flies
 * a gravity-free dummy rigidbody along the track waypoints and the camera follows it; when the
 * flag clears, the race may start. Every frame LateUpdateCall (called from LateUpdate or
 * FixedUpdate) places the camera in one of four modes: road-point cuts, chase, side offset, or a
 * fixed copy of a camera position. The target-switching methods cycle indices into the shared grid
 * and briefly mute the audio listener.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using IRDS.Game;
using IRDS.AI;

namespace IRDS.Camara
{
	/// 
	/// IRDSCarCamera is a simple third person chase camera.
	/// 
	public class IRDSCarCamera : MonoBehaviour
	{
        /// <summary>
        /// Children of the "RoadCamera_Pos" object, filled by getRoadPoints; it stays null when
        /// that object is absent, and then NavigateToRoadpoints does nothing.
        /// </summary>
        private List<Transform> roadpointsList;
		/// <summary>
		/// Where the camera aims: the dummy during the initial view, otherwise a camera-position
		/// transform on the car or, in road mode and exterior views, the car itself.
		/// </summary>
		public Transform target;
		/// <summary>
		/// Car chosen in Start; FixedUpdate copies it into target once the initial view has ended.
		/// </summary>
		private Transform startTarget;
		public Transform roadPoints;
		public bool roadCamera;
		/// <summary>
		/// Row index shared by potentialTarget and cameraViewsTransform; both stay aligned because
		/// initializeViews builds one row per list entry, in list order.
		/// </summary>
		private int targetIndex;
		private int currentRoadpoint;
		private int currentWaypoint;
		private int previousRoadpoint;
		/// <summary>
		/// Dummy followed during the fly-through; it is kept and reused when Initialize reruns
		/// Start.
		/// </summary>
		private GameObject cameraToFollow;
		Vector3 prevVelocity = Vector3.zero;
		Vector3 currentVelocity = Vector3.zero;
		Vector3 velocity;
		/// <summary>
		/// Set once FixedUpdate has assigned the first real target; LateUpdateCall only recovers a
		/// lost target with changeTarget after this.
		/// </summary>
		bool justOnce;
		List<IRDSCarControllInput> potentialTarget = new List<IRDSCarControllInput>();
		Vector3 RelativeWaypointPosition = new Vector3(0,0,0);
		Vector3 prevVelocityTarget;
		/// <summary>
		/// Static, so every instance shares it; while true FixedUpdate returns early and
		/// initialRaceView keeps running.
		/// </summary>
		public static bool initialView = true;
		public GUIText initalCounter;
		IRDSLevelLoadVariables loadedSettings;
		[SerializeField]
		int viewIndex = 0;
		/// <summary>
		/// One row per candidate car and as many columns as the car with the most camera positions
		/// has; shorter rows are padded with null.
		/// </summary>
		IRDSCameraPosition[,] cameraViewsTransform;
		Transform[] depthObject;

		/// <summary>
		/// In road mode the field of view runs from zoomFactorMin at zoomingDistance or more to
		/// zoomFactorMax at zero distance; at 40 m with the defaults 1 - 40/100 = 0.6 gives 5 +
		/// 0.6*20 = 17.
		/// </summary>
		public int zoomFactorMin = 5;
		public int zoomFactorMax = 25;
		public int zoomingDistance = 100;
		/// <summary>
		/// freeCamera is cleared once this many seconds pass after lastDelayTime, unless
		/// forceFreeCamera is set.
		/// </summary>
		public float delayStartTime;
		float lastDelayTime;
		public bool freeCamera;
		public bool forceFreeCamera;
		public bool isColliding;
		/// <summary>
		/// Accumulates time while the line from target to camera is blocked; reset to zero as soon
		/// as it is clear.
		/// </summary>
		float collisionTime;
		/// <summary>
		/// Any non-zero value selects side view: an offset in the target's local space that
		/// replaces the chase distance and rotation.
		/// </summary>
		public Vector3 distanceSides = Vector3.zero;
		public float initialViewSpeed = 50;
		public float height = 1.0f;
		public float heightDamping = 3.0f;
		public float rotationDamping = 3.0f;
		public float distance = 4.0f;
		private bool wasOnRoadMode;
		public bool overrideRotation;
		public bool overrideLookAt;
		public bool overridePosition;
		public bool overrideFieldOfView;
		public bool overrideCollisionCorrection;
		public float sidesDamping;


		public bool activateDampingSpeed;
		public float currentDampingSpeedMultiplier;
		public float dampingSpeedMultiplierMin = 0.1f;
		public float dampingSpeedMultiplierMax = 1f;
		public float dampingMinSpeed = 5f;
		public float dampingMaxSpeed = 20f;

		public Vector3 externalRotation = Vector3.zero;

		public bool audioAtenuationOn = true;
		public float timeToFadeAudio = 0.1f;
		public float audioAugmentRatio = 0.01f;


		/// <summary>
		/// Last smoothed yaw when the rotation is taken from the current car's waypoints; LerpAngle
		/// starts from it each frame.
		/// </summary>
		float lastRotation;
		public bool useTargetUpVector;

		/// <summary>
		/// Exactly one of FixedUpdate and LateUpdate runs LateUpdateCall, chosen by this flag.
		/// </summary>
		public bool runCameraInFixedUpdate;
		public bool ignoreTimeScale;

		Rigidbody targetRigidbody;


		Camera myCamera;

		public LayerMask ignoreLayers = -1;

		/// <summary>
		/// Setting false ends the initialRaceView loop at its next physics step, which then may
		/// start the race.
		/// </summary>
		public static void SetInitialView(bool flag){
			initialView = flag;
		}

		public static bool GetInitialView(){
			return initialView;
		}

		public Transform GetTarget(){
			return target;
		}


		/// <summary>
		/// The switch takes effect in the next LateUpdateCall, which swaps the target between the
		/// car and its view by way of wasOnRoadMode.
		/// </summary>
		public void ActivateRoadCamera(){
			AudioAtenuation ();
		    roadCamera = true;
		}
		
		public void DeactivateRoadCamera(){
			AudioAtenuation ();
			roadCamera = false;
		}

		/// <summary>
		/// Adds the opponent.
		/// </summary>
		/// <param name="newOpp">New opp.</param>
		public void AddOpponent(IRDSCarControllInput newOpp){
			// Accepts a car that has a drivetrain or an AI controller with external physics;
			// duplicates are ignored, and views are rebuilt so the grid rows match the list again.
			IRDSCarControllerAI AIController = newOpp.GetComponent<IRDSCarControllerAI>();

			if (newOpp.Drivetrain || (AIController != null && AIController.isExternalCarPhysics)) {
		        if (!potentialTarget.Contains(newOpp)) {
			        potentialTarget.Add (newOpp);
		        }
	        }


            initializeViews();
        }

		/// <summary>
		/// Remove Opponents from the Camera Controller. Returns true if destroyed.
		/// </summary>
		/// <param name="Opp">Opp.</param>
		public bool RemoveOpponent(IRDSCarControllInput Opp){
			// Removal shifts later list indices, so targetIndex is recomputed from the target's
			// root; when there is no target, the next car is selected.
			bool destroyed = potentialTarget.Remove(Opp);
		initializeViews();
		if (target == null) {
			changeTarget();
		}
		else {
		targetIndex = FindTargetIndex();
		}
        return destroyed;

		}

		public float GetHeight() {
            return height;
		}

		public void SetHeight(float val) {
            height = val;
		}


		/// <summary>
		/// <para>The higher the value -the more damping the camera will have as it tries to follow the target at the determined height.</para>
		/// 
		/// </summary>
		/// <param name="val"></param>
		/// <summary>
		/// <para>controls how fast the camera keeps up with the vehicles relative to its rotation damping </para>
		/// </summary>
		/// <returns>The height damping.</returns>


		public float GetHeightDamping() {
			return heightDamping;
		}
        
		public void SetHeightDamping(float val) {
			heightDamping = val;
		}

		/// <summary>
		/// <para>The higher the value -the faster the camera will rotate aiming at the target.</para>
		/// 
		/// </summary>
		/// <param name="val"></param>
		/// <summary>
		/// <para>controls how fast the camera tries to rotate to keep up with the vehicle</para>
		/// </summary>
		/// <returns>The rotation damping.</returns>


        public float GetRotationDamping() {
            return rotationDamping;
		}
        
		public void SetRotationDamping(float val) {
			rotationDamping = val;
		}
		/// <summary>
		/// <para>The lower the value - the closer the camera will get towards the target</para>
		/// 
		/// </summary>
		/// <param name="val"></param>

		/// <summary>
		/// how far the camera will persue the vehicle
		/// </summary>
		/// <returns>The distance.</returns>


        public float GetDistance() {
			return distance;
		}
        
		public void SetDistance(float val) {
			distance = val;
		}

		/// <summary>
		/// Invoked after changeTarget, changeTarget(int) and ChangeToPlayerCar set a new car.
		/// </summary>
		public delegate void OnTargetChanged();

		public OnTargetChanged onTargetChanged; 

		/// <summary>
		/// Resets all per-race state and reruns Start, so target is null when Start copies it and
		/// the player search repeats; initialView is left as it is. OnEnable registers it for race
		/// restarts.
		/// </summary>
		public void Initialize(){
			currentRoadpoint = 0;
			currentWaypoint = 0;
			potentialTarget.Clear ();
			roadCamera = false;
			wasOnRoadMode = false;
		    justOnce = false;
			targetIndex = 0;
			previousRoadpoint = 0;
			target = null;
			Start();
		}

		void OnEnable(){
			IRDSStatistics.onRaceRestarted += Initialize;
		}

		void OnDisable(){
			IRDSStatistics.onRaceRestarted -= Initialize;
		}

		/// <summary>
		/// initialization. The target vehicle at the start is the car driven by the player
		/// </summary>
		void Start()
		{
			// A target assigned before Start becomes startTarget and skips the player search
			// below.
			myCamera = GetComponent<Camera> ();

			if (FindObjectOfType (typeof(IRDSLevelLoadVariables))) {
				loadedSettings = FindObjectOfType (typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
			}

		    startTarget = target;

			if (loadedSettings) {
				initialViewSpeed = loadedSettings.initialViewSpeed;
			}


			//populate a list of potential target with all the carControllInput in the scene. then look for the primary player
			IRDSCarControllInput[] controllersList = FindObjectsOfType (typeof(IRDSCarControllInput)) as IRDSCarControllInput[];
			foreach (IRDSCarControllInput iList in controllersList) {

				IRDSCarControllerAI AIController = iList.GetComponent<IRDSCarControllerAI>();

				// A car qualifies with a drivetrain and an AI controller not already listed, or
				// with an AI controller using external physics.
				if ( (iList.Drivetrain && AIController != null && !potentialTarget.Contains(iList)) || (AIController != null && AIController.isExternalCarPhysics)) {
			        potentialTarget.Add (iList);
				}

		    }
		    
			
			// i follows the list index; the loop does not break, so the last player car wins, e.g.
			// players at 1 and 3 give targetIndex 3.
			int i = 0;

			if(!startTarget){
			foreach (IRDSCarControllInput iTarget in potentialTarget)
            {
				IRDSCarControllerAI AIController = iTarget.GetComponent<IRDSCarControllerAI>();
			if (iTarget.GetComponent<IRDSCarControllInput>().carPilot || (AIController != null && AIController.IsPlayer)) {
				startTarget = iTarget.transform;
				targetIndex = i;
            }

				i++;
            }
			    // With no player car the first candidate is used.
			    if (!startTarget && potentialTarget.Count>0) {
				    startTarget = potentialTarget[0].transform;
			    }
		    }


			if (potentialTarget.Count >0) {
				int k = 0;
			depthObject = new Transform[potentialTarget.Count];
            foreach (IRDSCarControllInput iDepth in potentialTarget)
            {
			if(iDepth.transform.GetComponentInChildren<IRDSObjectDepthPointFinder>()){
			depthObject[k] = iDepth.GetComponentInChildren<IRDSObjectDepthPointFinder>().transform;
            }
				k++;
            }
		    }

			// Must run before any changeView or changeTarget call, since these index
			// cameraViewsTransform.
			initializeViews ();

			//set road points at first car

			getRoadPoints ();

         
			// The dummy starts at waypoint 0 and becomes the target; without waypoints the target
			// is left unchanged here and the coroutine clears initialView on its first step.
			if (initialView) {
				

				if (cameraToFollow == null) {
				cameraToFollow = new GameObject ();
				cameraToFollow.AddComponent<Rigidbody> ();
				}

				cameraToFollow.GetComponent<Rigidbody> ().useGravity = false;
				cameraToFollow.name = "DummyCamTarget";
				if (IRDSWPManager.waypoints!=null) {
					cameraToFollow.transform.position = IRDSWPManager.waypoints[0].position;
				target = cameraToFollow.transform;

				prevVelocityTarget = Vector3.zero;

				velocity = Vector3.Slerp (prevVelocityTarget, target.InverseTransformPoint (IRDSWPManager.waypoints[currentWaypoint].position), Time.deltaTime) * 50;
				targetRigidbody = target.root.GetComponent<Rigidbody> ();

				}

			}



			if (initalCounter!=null) {
				initalCounter.enabled = false;
			}
				

			// Without a fly-through the race starts here unless it is set to start manually;
			// otherwise initialRaceView starts it when it ends.
			if (!initialView) {
				lastDelayTime = Time.time;

				if (IRDSLevelLoadVariables.Instance != null && !IRDSLevelLoadVariables.Instance.startRaceManually) {
					IRDSStatistics.Instance.StartTheRace ();
				}
			}
			else {
				StartCoroutine (initialRaceView ());
			}


		}

		/// <summary>
		/// camera logic on fixed update - allows for smoother movement
		/// </summary>
		void FixedUpdate()
		{

			if (IRDSStatistics.CurrentCar != null && activateDampingSpeed) {
				// Speed damping uses the speed, offset by dampingMinSpeed and divided by
				// dampingMaxSpeed, and Lerp clamps the result to the min..max multiplier. With the
				// defaults, a speed of 15 m/s gives (15-5)/20 = 0.5, so the multiplier is 0.55.
				currentDampingSpeedMultiplier = Mathf.Lerp (dampingSpeedMultiplierMin, dampingSpeedMultiplierMax, (IRDSStatistics.CurrentCar.GetCarInputs().body.velocity.magnitude - dampingMinSpeed) / dampingMaxSpeed);
			} else {
				currentDampingSpeedMultiplier = 1f;
			}

			// During the fly-through the first target is not assigned, and with
			// runCameraInFixedUpdate the camera does not move here; LateUpdate still follows the
			// dummy otherwise.
			if (initialView) {
				

				return;

			}

			// Runs once after the fly-through: it assigns the start car, registers it as the
			// current car and applies the preferred view. With no candidates, target stays null
			// every step until cars are added.
			if (!justOnce && !freeCamera){
					if (potentialTarget.Count > 0) {

						if (!startTarget) {
							startTarget = potentialTarget [0].transform;
						}


						target = startTarget;
						targetRigidbody = target.root.GetComponent<Rigidbody> ();

					IRDSStatistics.CurrentCar = target.GetComponent<IRDSCarControllerAI> ();
					justOnce = true;

					if (loadedSettings) {
						changeView (loadedSettings.firstPlayerSettings.preferredCameraView);
					}

					} else {
						target = null;
					}

			}

			// Ends free-camera mode after the delay; forceFreeCamera keeps it on.
			if (freeCamera && Time.time - lastDelayTime > delayStartTime && !forceFreeCamera)
			{

				freeCamera = false;
			}

			if (runCameraInFixedUpdate) {
				LateUpdateCall ();
			}

		}

		void LateUpdate() {
			if (!runCameraInFixedUpdate) {
				LateUpdateCall ();
			}

		}

		void LateUpdateCall()
		{
			// In free mode the camera is not positioned, and only a lost target is replaced.
			if (freeCamera && !initialView)
			{
				if (justOnce && target == null)
				{
					changeTarget();
				}
				return;
			}

			// Early out if we don't have a target
			if (target == null)
			{
				if (justOnce)
				{
					changeTarget();
				}
				return;
			}

			if (targetRigidbody == null)
			{
				return;
			}

			currentVelocity = Vector3.Lerp(prevVelocity, targetRigidbody.velocity, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
			currentVelocity.y = 0; //does not follow y axis - to render a smoother looking camera movement
			prevVelocity = currentVelocity;

			// With the game paused nothing is positioned, unless ignoreTimeScale is set.
			if (Time.timeScale != 0 || ignoreTimeScale)
			{
			    //if camera mode is on waypoints
			    if (roadCamera)
			    {
				// On entering road mode, a target that is the car's camera position is replaced by
				// the car itself, and the flag is cleared so the other branch reselects the view
				// when road mode ends.
				if (wasOnRoadMode)
				{

					if (target == cameraViewsTransform[targetIndex, viewIndex].transform)
					{
						
						target = IRDSStatistics.CurrentCar.transform;
						targetRigidbody = target.root.GetComponent<Rigidbody>();
					}
						wasOnRoadMode = false;
				}
				


				float currentCameraDist = 1 - Mathf.Clamp01(target.transform.InverseTransformPoint(myCamera.transform.position).magnitude / zoomingDistance);
				myCamera.fieldOfView = Mathf.Lerp(zoomFactorMin, zoomFactorMax, currentCameraDist);


				// Cuts the camera to the nearest road point first; LookAt then turns it to the car
				// from there.
				NavigateToRoadpoints ();
				if (useTargetUpVector)
				{
					transform.LookAt(target,target.up);
				}
				else
				{
					transform.LookAt(target);
				}

			    }
			    else
			    {

				// Leaving road mode sets the target back to the current view once; the Length
				// check guards the zero-column grid used when no car has camera positions.
				if (!wasOnRoadMode && !initialView && cameraViewsTransform.Length > 0)
				{
					if (target != cameraViewsTransform[targetIndex, viewIndex].transform)
					{
						target = cameraViewsTransform[targetIndex, viewIndex].transform;
						targetRigidbody = target.root.GetComponent<Rigidbody>();
					}
						wasOnRoadMode = true;
				}


				bool sideView = distanceSides.sqrMagnitude != 0;
				// With zero distance and no side offset, the else branch copies the
				// camera-position pose instead of chasing.
				if (distance != 0 || sideView)
				{

					if (!overrideFieldOfView)
					{
						if (!initialView && cameraViewsTransform.Length > 0)
						{
							// With multiplier 1, 35 m/s gives 35/70 = 0.5, a target halfway
							// between min and max field of view; the next line moves 5% of the
							// remaining gap each frame.
							float speedFraction = Mathf.Clamp01(targetRigidbody.velocity.magnitude * (cameraViewsTransform[targetIndex, viewIndex].fieldOfViewChangeSpeedMultiplier) / 70);

							myCamera.fieldOfView = myCamera.fieldOfView + ((Mathf.Lerp(cameraViewsTransform[targetIndex, viewIndex].minFieldOfView, cameraViewsTransform[targetIndex, viewIndex].maxFieldOfView, speedFraction) - myCamera.fieldOfView) * 0.05f);
							}
					}

					float wantedRotationAngle = target.eulerAngles.y;


					bool overriden = false;
					// Yaw then comes from the current car's waypoint, or its pit waypoint while in
					// the pits, smoothed from lastRotation, rather than from the target's own
					// heading.
					if (IRDSStatistics.GetCurrentCar() != null && cameraViewsTransform [targetIndex, viewIndex].getRotationFromWaypoints) {

						overriden = true;
						if (IRDSStatistics.GetCurrentCar ().NavigateTWaypoints.onPits) {
							wantedRotationAngle = Mathf.LerpAngle (lastRotation, IRDSWPManager.waypointsPits [IRDSStatistics.GetCurrentCar ().CurrentWaypointS].eulerAngles.y, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
						} else {
							wantedRotationAngle = Mathf.LerpAngle (lastRotation, IRDSStatistics.GetCurrentCar ().NavigateTWaypoints.waypoints [IRDSStatistics.GetCurrentCar ().CurrentWaypointS].eulerAngles.y, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
					
						}

						lastRotation = wantedRotationAngle;
						
					}

					float currentRotationAngle = transform.eulerAngles.y;
					

					// Example: rotationDamping 3, deltaTime 0.02 and multiplier 1 give t = 0.06,
					// closing 6% of the yaw gap per frame.
					if (!overrideRotation && !sideView)
					{
						currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
					}

					// Convert the angle into a rotation
					Quaternion currentRotation = Quaternion.Euler(0, externalRotation.y + currentRotationAngle, 0);

					// Set the position of the camera on the x-z plane to:
					// distance meters behind the target
					if (!overridePosition && !sideView)
					{
						// Calculate the current height
						var wantedHeight = target.position.y + height;
						// Only the height is damped; x and z snap every frame to distance behind
						// the target along the smoothed yaw, e.g. yaw 0 and distance 4 place the
						// camera at target minus (0,0,4).
						var currentHeight = transform.position.y;
						currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime * currentDampingSpeedMultiplier);
						transform.position = target.position;
						transform.position -= currentRotation * (Vector3.forward * distance);

						var position = transform.position;
						position.y = currentHeight;
						transform.position = position;
					}

					if (sideView)
					{
						var sideWantedHeight = target.position.y + distanceSides.y;
						var sideCurrentHeight = transform.position.y;
						sideCurrentHeight = Mathf.Lerp(sideCurrentHeight, sideWantedHeight, sidesDamping * Time.deltaTime * currentDampingSpeedMultiplier);
						
						// The target is turned to the waypoint orientation for the transform calls
						// below and set back afterwards, so the side offset follows the track
						// instead of the car.
						Vector3 oldRotation = target.eulerAngles;
					
						if (overriden) {
						if (IRDSStatistics.GetCurrentCar ().NavigateTWaypoints.onPits) {
							target.eulerAngles = IRDSWPManager.waypointsPits [IRDSStatistics.GetCurrentCar ().CurrentWaypointS].eulerAngles;
						} else {
							target.eulerAngles = IRDSStatistics.GetCurrentCar ().NavigateTWaypoints.waypoints [IRDSStatistics.GetCurrentCar ().CurrentWaypointS].eulerAngles;
						}
						}
						Vector3 relativePosition = target.InverseTransformPoint(transform.position);

						// The offset moves toward distanceSides by sidesDamping*deltaTime of the
						// gap; height is then overwritten with its own damped value.
						Vector3 relativePositionDist = Vector3.Lerp(relativePosition, distanceSides, sidesDamping * Time.deltaTime * currentDampingSpeedMultiplier);
						transform.position = target.TransformPoint(relativePositionDist);

						var positionSideView = transform.position;
						positionSideView.y = sideCurrentHeight;
						transform.position = positionSideView;

						if (overriden) {
							target.eulerAngles = oldRotation;
						}
					}

					if (!overrideLookAt) {
					if (useTargetUpVector) {
						transform.LookAt(target, target.up);
					} else {
						transform.LookAt(target);
					}
					}

					// Yaw from externalRotation is already in currentRotation; its x and z are
					// added after LookAt so that LookAt does not undo them.
					transform.localEulerAngles = transform.localEulerAngles + new Vector3 (externalRotation.x, 0, externalRotation.z);

					// Runs after the camera is placed, so a correction overrides the chase
					// position of this frame.
					CollisionDetection(currentRotation);
			    }
				else
				{
					// Fixed view: the camera takes the pose and field of view of the camera
					// position directly.
					if (!overrideFieldOfView)
					{
						myCamera.fieldOfView = cameraViewsTransform[targetIndex, viewIndex].fieldOfView;
					}

						if (!overridePosition)
						{
						transform.position = cameraViewsTransform[targetIndex, viewIndex].transform.position;
						}

						if (!overrideRotation)
					{
						transform.rotation = cameraViewsTransform[targetIndex, viewIndex].transform.rotation;
					}
				}


			    }
			}
		}

		/// <summary>
		/// The line starts height above the target, since subtracting (0,-height) adds it; hits on
		/// the target's own hierarchy are ignored. After more than 0.01 s blocked, the camera moves
		/// to the hit distance minus 0.28 behind the target and height up, e.g. a hit 3 m away
		/// gives 2.72.
		/// </summary>
		void CollisionDetection(Quaternion currentRotation)
		{
			if (!overrideCollisionCorrection) {

				RaycastHit hit;
				Vector3 verticalTarget = target.transform.position - new Vector3 (0, -height);
				if (Physics.Linecast (verticalTarget, this.transform.position, out hit) && hit.transform != null &&
				    hit.transform.root != target.root) {
					collisionTime += Time.deltaTime;
					if (collisionTime > 0.01f) {
						float distanceCorrection = Vector3.Distance (verticalTarget, hit.point) - 0.28f;
						transform.position = target.position - (currentRotation * Vector3.forward * (distanceCorrection) + new Vector3 (0, -height));
					}
				}
			
				else {
					collisionTime = 0f;
				}
				
			}



		}


        /// <summary>
        /// Moves to the next car, wrapping to 0; if that car has no camera at the current view
        /// column, changeView picks another before the view parameters are copied.
        /// </summary>
        public void changeTarget(){
			AudioAtenuation ();
			if (potentialTarget.Count > 0) {

			if (targetIndex < (potentialTarget.Count - 1)) {
				targetIndex += 1;

			} else {

				targetIndex = 0;
			}

				if (!cameraViewsTransform [targetIndex, viewIndex]) {
					changeView ();
				}

			height = cameraViewsTransform[targetIndex, viewIndex].height;
			heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
			distance = cameraViewsTransform[targetIndex, viewIndex].distance;
			rotationDamping = cameraViewsTransform[targetIndex, viewIndex].rotationDamping;
			heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;

			IRDSStatistics.CurrentCar = potentialTarget [targetIndex].GetComponent<IRDSCarControllerAI>();

				if (!roadCamera) {
				target = cameraViewsTransform[targetIndex, viewIndex].transform;
				} else {

				target = IRDSStatistics.CurrentCar.transform;
				}
				targetRigidbody = target.root.GetComponent<Rigidbody>();

				if (onTargetChanged != null) {
					onTargetChanged();
				}

			}
		}

		/// <summary>
		/// Each call starts its own coroutine, so overlapping calls each drop the volume to zero
		/// again.
		/// </summary>
		public void AudioAtenuation(){
			if (audioAtenuationOn) {
				StartCoroutine (AudioTempAtenuation(timeToFadeAudio));
			}

		}

		/// <summary>
		/// After the wait the volume rises by audioAugmentRatio per frame; with 0.01 it takes 100
		/// frames to reach 1.
		/// </summary>
		IEnumerator AudioTempAtenuation(float time){

			AudioListener.volume = 0;
			yield return new WaitForSeconds (time);
			while (AudioListener.volume < 1) {
				AudioListener.volume += audioAugmentRatio;
				yield return null;
			}
		}



        /// <summary>
        /// Checks at most Count cars starting after the current one; with no player car, Count
        /// wrapped increments bring targetIndex back to where it started.
        /// </summary>
        public void ChangeToPlayerCar()
        {
			AudioAtenuation ();
            if (potentialTarget.Count > 0)
            {

                for (int i = 0; i < potentialTarget.Count; i++)
                {
                    targetIndex = IncreaseIndex(targetIndex, potentialTarget.Count);
                    IRDSCarControllerAI AIController = potentialTarget[targetIndex].GetComponent<IRDSCarControllerAI>();

					if (potentialTarget[targetIndex].GetCarPilot() || (AIController != null && AIController.IsPlayer))
                    {

							if (!cameraViewsTransform [targetIndex, viewIndex]) {
								changeView ();
						   }

                        height = cameraViewsTransform[targetIndex, viewIndex].height;
                        heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
                        distance = cameraViewsTransform[targetIndex, viewIndex].distance;
                        rotationDamping = cameraViewsTransform[targetIndex, viewIndex].rotationDamping;
                        heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;

                        IRDSStatistics.CurrentCar = AIController;

						if (!roadCamera) {
							target = cameraViewsTransform[targetIndex, viewIndex].transform;
						} else {

							target = IRDSStatistics.CurrentCar.transform;
						}


						targetRigidbody = target.root.GetComponent<Rigidbody>();

                        if (onTargetChanged != null) {
                            onTargetChanged();
                        }

                        break;
                    }
                }
            }
        }



        /// <summary>
        /// Matches the instance ID of the car's input component; without a match, the full loop
        /// leaves targetIndex unchanged.
        /// </summary>
        public void changeTarget(int instanceID){
			AudioAtenuation ();
			if (potentialTarget.Count > 0) {

				for (int i = 0; i < potentialTarget.Count; i++) {
					targetIndex = IncreaseIndex (targetIndex, potentialTarget.Count);

					if ((potentialTarget [targetIndex]).GetInstanceID () == instanceID) {

						if (!cameraViewsTransform [targetIndex, viewIndex]) {
							changeView ();
						}
						height = cameraViewsTransform [targetIndex, viewIndex].height;
						heightDamping = cameraViewsTransform [targetIndex, viewIndex].heightDamping;
						distance = cameraViewsTransform [targetIndex, viewIndex].distance;
						rotationDamping = cameraViewsTransform [targetIndex, viewIndex].rotationDamping;
						heightDamping = cameraViewsTransform [targetIndex, viewIndex].heightDamping;

						IRDSStatistics.CurrentCar = potentialTarget [targetIndex].GetComponent<IRDSCarControllerAI> ();

						if (!roadCamera) {
							target = cameraViewsTransform [targetIndex, viewIndex].transform;
						} else {

							target = IRDSStatistics.CurrentCar.transform;
						}
						targetRigidbody = target.root.GetComponent<Rigidbody> ();

						if (onTargetChanged != null) {
							onTargetChanged ();
						}

						break;
					}

				}
			}
		}

		/// <summary>
		/// The value of GetCurrentCarPosition is used as an index into GetAllDrivers and wraps to 0
		/// past the end; the car is then selected through changeTarget(int).
		/// </summary>
		public void changeTargetbyPosition(){
			AudioAtenuation ();
			if (potentialTarget.Count > 0 && IRDSMonobehaviorSingleton<IRDSStatistics>.Instance!= null) {

				int currentPos = IRDSMonobehaviorSingleton<IRDSStatistics> .Instance.GetCurrentCarPosition();

				if (currentPos > IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.GetAllDrivers().Length-1) {
				
					currentPos = 0;
			
				}

			changeTarget (IRDSMonobehaviorSingleton<IRDSStatistics> .Instance.GetAllDrivers () [currentPos].GetCarInputs().GetInstanceID());

			
			} else {
				changeTarget ();
			}

		}

		/// <summary>
		/// Subtracts 2 from the position value and wraps below zero to the last driver, e.g. 1
		/// gives -1 and so the last driver.
		/// </summary>
		public void changeTargetbyPositionBackwards(){
			AudioAtenuation ();
			if (potentialTarget.Count > 0) {

				IRDSStatistics instance = FindObjectOfType (typeof(IRDSStatistics)) as IRDSStatistics;

				int currentPos = instance.GetCurrentCarPosition() - 2;

				if (currentPos < 0) {

					currentPos = instance.GetAllDrivers().Length - 1;

				}

				changeTarget (instance.GetAllDrivers () [currentPos].GetCarInputs().GetInstanceID());


			}
		}

		/// <summary>
		/// Gets the road points from an empty transform.
		/// </summary>
		private void getRoadPoints(){

			// GetComponentsInChildren lists the parent's own transform first, so the loop starts
			// at 1 to keep only its children.
			if (GameObject.Find ("RoadCamera_Pos")) {
				Transform[] roadPoints = GameObject.Find ("RoadCamera_Pos").GetComponentsInChildren<Transform> ();
				roadpointsList = new List<Transform> ();

				for (int i = 1; i < roadPoints.Length; i++) {

					roadpointsList.Add (roadPoints [i].transform);

				}
			}

		}

		/// <summary>
		/// this method moves the camera around waypoints which give a street view
		/// camera type
		/// </summary>
		private void NavigateToRoadpoints(){
			// Nearest point is measured in the target's local space; the camera cuts, with an
			// audio dip, only when that point changes, and otherwise stays put.
			if (roadpointsList == null) {
				return;
			}
			var currentWP = 0.0f;
			var closestWP = float.MaxValue;
			for (int i = 0; i < roadpointsList.Count; i++)
			{
				currentWP = target.InverseTransformPoint(roadpointsList[i].position).magnitude;
				if (currentWP < closestWP)
				{
					closestWP = currentWP;
					currentRoadpoint = i;
				}
			}

			if (previousRoadpoint != currentRoadpoint) {
				AudioAtenuation ();
				transform.position = roadpointsList [currentRoadpoint].position;
			}

			previousRoadpoint = currentRoadpoint;

		}
		/// <summary>
		/// camera controlled by the player at the start of the race. This prevents the game from starting.
		/// </summary>


		IEnumerator initialRaceView(){

			// Advances once per physics step until initialView is cleared by a key, by
			// SetInitialView or by missing waypoints.
			while (initialView){

				// Any key ends the fly-through.
				if (Input.anyKey) {
					initialView = false;
				}

				if (IRDSWPManager.waypoints != null) {
				// Dummy position in the waypoint's frame; its length is the distance that sets the
				// Slerp rate and the 15 m advance, e.g. 50 m gives a rate of 2*deltaTime.
				RelativeWaypointPosition = IRDSWPManager.waypoints[currentWaypoint].InverseTransformPoint (target.position);


				// The dummy steers toward the current waypoint every step. Closer distances raise
				// the Slerp rate via 100/distance, and the upward term initialViewSpeed/5 adds
				// lift. Within 15 m of the waypoint it advances to the next one, wrapping at the end.
					velocity = Vector3.Slerp (prevVelocityTarget, target.InverseTransformPoint (IRDSWPManager.waypoints[currentWaypoint].position),  (100/RelativeWaypointPosition.magnitude ) * Time.deltaTime) * initialViewSpeed;
					// The velocity is computed in the dummy's local frame, turned into world
					// space, with a constant upward part.
					targetRigidbody.velocity = target.TransformDirection (new Vector3 (velocity.x, (velocity.y + (initialViewSpeed / 5)), velocity.z));
					if (useTargetUpVector) {
						target.LookAt (IRDSWPManager.waypoints[currentWaypoint].position, IRDSWPManager.waypoints[currentWaypoint].up);
					} else {
						target.LookAt (IRDSWPManager.waypoints[currentWaypoint].position);
					}
				if (RelativeWaypointPosition.magnitude <= 15) {
						currentWaypoint = IncreaseIndex(currentWaypoint ,IRDSWPManager.waypoints.Count);


				
				}
				} else {
					initialView = false;
				}

				yield return new WaitForFixedUpdate ();
			}

			// The fly-through has ended, by a key or from outside (SetInitialView): unless the race
			// starts manually or the camera is free, the race starts.
			//the camera has been skip at the beginning
			lastDelayTime = Time.time;
			if (!freeCamera && IRDSLevelLoadVariables.Instance != null && !IRDSLevelLoadVariables.Instance.startRaceManually) {
				IRDSStatistics.Instance.StartTheRace ();
			}
		}


		/// <summary>
		/// Changes the view.
		/// </summary>
		public Transform changeView(){
			AudioAtenuation ();
			if (potentialTarget.Count > 0) {

			// In road mode the view is kept, unless the car has no camera at this slot.
			if (roadCamera && cameraViewsTransform [targetIndex, viewIndex]) {
				return target;
			}

			viewIndex = IncreaseIndex (viewIndex,cameraViewsTransform.GetLength (1));



			// Slots past a car's own view count stay null in the shared array, so they are
			// skipped. A car without views at all keeps the target after one round.
			int checkedViews = 0;
			while (!cameraViewsTransform [targetIndex, viewIndex]) {
				
				viewIndex = IncreaseIndex(viewIndex, cameraViewsTransform.GetLength (1));
				if (++checkedViews >= cameraViewsTransform.GetLength (1)) {
					return target;
				}

			}
			//if it's an exterior cam the target is the car
			if (cameraViewsTransform[targetIndex, viewIndex].transform.name == "ExteriorViewFar" || cameraViewsTransform[targetIndex, viewIndex].transform.name == "ExteriorViewNear") {
				target = potentialTarget[targetIndex].transform;
			}
			
			
			
			else {
				target = cameraViewsTransform[targetIndex, viewIndex].transform;
				}
				targetRigidbody = target.root.GetComponent<Rigidbody>();
			
				height = cameraViewsTransform [targetIndex, viewIndex].height;
				heightDamping = cameraViewsTransform [targetIndex, viewIndex].heightDamping;
				distance = cameraViewsTransform [targetIndex, viewIndex].distance;
				rotationDamping = cameraViewsTransform [targetIndex, viewIndex].rotationDamping;
				heightDamping = cameraViewsTransform [targetIndex, viewIndex].heightDamping;
				distanceSides = cameraViewsTransform [targetIndex, viewIndex].distanceSides;
				sidesDamping = cameraViewsTransform [targetIndex, viewIndex].sidesDamping;

				myCamera.fieldOfView = cameraViewsTransform[targetIndex, viewIndex].fieldOfView;
		}

		return target;

		}
		/// <summary>
		/// Increases the index.
		/// </summary>
		/// <returns>The index.</returns>
		/// <param name="currentIndex">Current index.</param>
		/// <param name="maxIndex">Max index.</param>
		int IncreaseIndex(int currentIndex, int maxIndex){

			currentIndex += 1;

			if (currentIndex >= maxIndex) {

				currentIndex = 0;
			}

			return currentIndex;

		}

		/// <summary>
		/// Changes the view to a preferred selected.
		/// </summary>
		/// <param name="preferred">Preferred.</param>
		public Transform changeView(string preferred){
			AudioAtenuation ();
			if (potentialTarget.Count > 0) {

				if (roadCamera) {
					return target;
				}

				viewIndex =0;
				int i = 0;

				IRDSCameraPosition[] camPos = potentialTarget[targetIndex].transform.GetComponentsInChildren<IRDSCameraPosition>();

				foreach (IRDSCameraPosition ipos in camPos) {
					if(ipos.transform.name == preferred)
					viewIndex = i;

					i++;

				}


				height = cameraViewsTransform [targetIndex, viewIndex].height;
				heightDamping = cameraViewsTransform [targetIndex, viewIndex].heightDamping;
				distance = cameraViewsTransform [targetIndex, viewIndex].distance;
				rotationDamping = cameraViewsTransform [targetIndex, viewIndex].rotationDamping;
				heightDamping = cameraViewsTransform [targetIndex, viewIndex].heightDamping;
				distanceSides = cameraViewsTransform [targetIndex, viewIndex].distanceSides;
				sidesDamping = cameraViewsTransform [targetIndex, viewIndex].sidesDamping;

				if (cameraViewsTransform[targetIndex, viewIndex].transform.name == "ExteriorViewFar" || cameraViewsTransform[targetIndex, viewIndex].transform.name == "ExteriorViewNear") {

					target = potentialTarget[targetIndex].transform;
					targetRigidbody = target.root.GetComponent<Rigidbody> ();
				return target;
				} else {
					target = cameraViewsTransform [targetIndex, viewIndex].transform;
					targetRigidbody = target.root.GetComponent<Rigidbody> ();
			return target;
				}
		}

			return target;
	}

		//the list will be compose of all children which contain the IRDSCameraPosition script
		private void initializeViews(){
			// Two passes: the first finds the largest camera count, the second fills each row;
			// cars with 3 and 5 positions give a 2x5 grid whose row 0 has nulls in columns 3 and
			// 4.
			int i = 0;
			int k = 0;
			int maxCameras = 0;
			
			foreach (IRDSCarControllInput icarCInput in potentialTarget) {

				k = 0;

				IRDSCameraPosition[] camPos = icarCInput.transform.GetComponentsInChildren<IRDSCameraPosition>();
				for (int j = 0; j < camPos.Length; j++)
				{

					k++;

					if( k > maxCameras)
						maxCameras = k;
				}

				i++;
			}

			cameraViewsTransform = new IRDSCameraPosition[potentialTarget.Count, maxCameras];

			i = 0;
			k = 0;
			foreach (IRDSCarControllInput icarCInput in potentialTarget) {

				k = 0;

				IRDSCameraPosition[] camPos = icarCInput.transform.GetComponentsInChildren<IRDSCameraPosition>();
				foreach (IRDSCameraPosition icpos in camPos) {
				cameraViewsTransform[i,k] = icpos;
					k++;

				}

				i++;
			}
		}


		/// <summary>
		/// Finds the index of the target.
		/// </summary>
		/// <returns>The target index.</returns>
		private int FindTargetIndex() {

			for (int i = 0; i < potentialTarget.Count; i++)
			{
				// Compare if current target is same as transform parameter
				if (potentialTarget[i].gameObject == target.root.gameObject)
				{
					// Return the current index so cycling will work properly
					return i;

				}
			}
			// Return default int 0 to account for null
			return 0;
		}
	}
}
