/*
 * Finds the player's car among the manager's opponents and logs a message when that car's race-end
 * event fires.
 */
using UnityEngine;
using IRDS.AI;
using IRDS.Game;

public class FinishRaceEventGlobal : MonoBehaviour
{
    public IRDSCarControllerAI car;

    void Start()
    {
        foreach (IRDSCarControllerAI driver in IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar)
        {

            // If several drivers are players, the last one found is kept.
            if (driver.IsPlayer)
            {
                car = driver;

            }
        }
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
