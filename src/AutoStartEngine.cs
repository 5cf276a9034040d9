using UnityEngine;

public class AutoStartEngine : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Needs an IRDSDrivetrain on the same object; the engine starts on the first frame.
		GetComponent<IRDSDrivetrain>().startEngine = true;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
