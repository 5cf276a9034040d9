/*
 * Keeps this object's world position on the root of its hierarchy each frame, using its starting
 * local height as a vertical offset, but only while distance is nonzero. Of the tuning values, the
 * per-frame update reads only distance.
 */
using UnityEngine;

public class IRDSCameraPosition : MonoBehaviour {
	public float height;
	public float heightDamping;
	public float rotationDamping;
	public float distance;
	public int fieldOfView = 50;
	public int minFieldOfView = 55;
	public int maxFieldOfView = 72;
	public float fieldOfViewChangeSpeedMultiplier = 1.0f;
	private Vector3 originalPos;
	
	private Transform rootTransform;
	private Transform myTransform;
	public Vector3 distanceSides = Vector3.zero;
	public float sidesDamping;
	public bool getRotationFromWaypoints;

	public float Height {
		get {
			return height;
		}
		set {
			height = value;
		}
	}
	public float HeightDamping {
		get {
			return heightDamping;
		}
		set {
			heightDamping = value;
		}
	}
	public float RotationDamping {
		get {
			return rotationDamping;
		}
		set {
			rotationDamping = value;
		}
	}
	public float Distance {
		get {
			return distance;
		}
		set {
			distance = value;
		}
	}

	// Use this for initialization
	void Start () {
		// Read once, so later local moves are not picked up; only its y is used afterwards.
		originalPos = transform.localPosition;
		
		rootTransform = transform.root;
		myTransform = transform;
		

	}
	
	// Update is called once per frame
	void Update () {
		// With distance 0 the object keeps whatever position it has. Otherwise x and z follow the
		// root exactly: local y 2 with root at (10,0,5) gives (10,2,5).
		if(distance != 0) {
			myTransform.position = new Vector3(rootTransform.position.x, rootTransform.position.y + originalPos.y, rootTransform.position.z);
	
			
		}
      
	}
}
