/*
 * Component holding a checkpoint's number, collider, model, waypoint index and extra time, 25 by
 * default.
 */
using IRDS;
using UnityEngine;
using UnityEngine.UI;

public class IRDSCheckPoints : MonoBehaviour
{
    public int myCheckPointNumber;
    public BoxCollider thisCollider;
    public GameObject checkPointModel;
    public int myCheckPointWaypoint;
	public float checkPointExtraTime = 25;

	public IRDSCheckPoints(){}
}
