/*
 * Debug keys for a race: R restarts with cars auto-placed on the grid, Space logs each driver's
 * name, grid and race position, and Y moves every car onto grid slots and restarts the statistics
 * without destroying cars.
 */
using UnityEngine;
using IRDS.Game;
using IRDS.AI;
using IRDS.Camara;

public class RestartRace : MonoBehaviour {
    IRDSPlaceCars placeCars;
	// Use this for initialization
	void Start () {
        placeCars = FindObjectOfType(typeof(IRDSPlaceCars)) as IRDSPlaceCars;
    }
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyUp(KeyCode.R)) {
            placeCars.RestartRaceAutoPositionCarsOnGrid();
            IRDSCarCamera.SetInitialView(true);
        }
        if (Input.GetKeyUp(KeyCode.Space))
        {
            foreach (IRDSCarControllerAI carAI in IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.GetAllDriversList())
            {
                Debug.Log(carAI.GetCarName() + "  " + carAI.myGridPosition + " " + carAI.racePosition);
            }
        }

        if(Input.GetKeyUp(KeyCode.Y))
        {
            IRDSCarControllerAI[] cars = FindObjectsOfType(typeof(IRDSCarControllerAI)) as IRDSCarControllerAI[];
            Transform[] positions = placeCars.GetGridPositions();
            // Slots are taken from index 1 onward, so with three cars they land on grid positions
            // 1, 2 and 3.
            int i = 1;
            foreach (IRDSCarControllerAI car in cars) {
                car.transform.position = positions[i].position;
                car.transform.rotation = positions[i].rotation;
                // Zeroing both velocities stops a moved car from keeping its old motion.
                car.GetComponent<Rigidbody>().velocity = Vector3.zero;
                car.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                i++;
            }
             
            
            IRDSStatistics.RestartRaceWithoutDestroyingCars();
        
        }
	}
}
