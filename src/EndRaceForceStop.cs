/*
 * Each physics step, finds drivers whose race has ended and whose controller is still enabled,
 * disables that controller and holds the car with zero throttle and full brake and handbrake.
 */
using UnityEngine;
using IRDS.AI;
using IRDS.Game;

public class EndRaceForceStop : MonoBehaviour {

    IRDSStatistics statistics;
    IRDSWPManager manager;
    IRDSManager mainManager;

    public float lapCountWidth = 20;

    void Start()
    {
        mainManager = FindObjectOfType(typeof(IRDSManager)) as IRDSManager;
        // Start also overwrites the manager's road width with lapCountWidth.
        mainManager.roadWidth = lapCountWidth;
        statistics = FindObjectOfType(typeof(IRDSStatistics)) as IRDSStatistics;
    }


    void FixedUpdate()
    {
        foreach (IRDSCarControllerAI driver in statistics.GetAllDrivers())
        {
            if (driver.GetEndRace() && driver.enabled)
            {
                IRDSCarControllInput input = driver.GetCarInputs();
                driver.enabled = false;
                input.setThrottleInput(0);
                input.setBrakeInput(1);
                input.setHandBrakeInput(1);
            }
        }
    }
}
