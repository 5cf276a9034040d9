/*
 * Logs a message when the race-end event fires on the car controller attached to the same object.
 */
using UnityEngine;
using IRDS.AI;
using IRDS.Game;

public class FinishRaceEventTest : MonoBehaviour
{
    public IRDSCarControllerAI car;

    void Start()
    {
        car = GetComponent<IRDSCarControllerAI>();
        car.onRaceEnd += OnRaceEnd;
    }

   void OnDestroy()
    {
        car.onRaceEnd -= OnRaceEnd;
    }

    void OnRaceEnd()
    {
        Debug.Log("FINISHED!");
    }

}
