/*
 * Draws a yellow wire sphere the size of the sibling wheel's radius.
 */
using UnityEngine;

public class IRDSWheelSize : MonoBehaviour {
	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, transform.GetComponent<IRDSWheel>().radius);
	}
}
