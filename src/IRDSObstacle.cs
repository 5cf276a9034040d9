/*
 * A component that carries a single public boolean, hitObject.
 */
using UnityEngine;

public class IRDSObstacle : MonoBehaviour {
	public bool hitObject;
}
