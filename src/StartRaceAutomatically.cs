/*
 * Waits until the car camera comes within minDistanceToStartRace of this object, then calls
 * SetInitialView(false) once and disables itself.
 */
using UnityEngine;
using IRDS.Camara;

public class StartRaceAutomatically : MonoBehaviour {
    public IRDSCarCamera carCamera;
    Transform cameraTransform;
    Transform myTransform;

    public float minDistanceToStartRace = 10;
    // Use this for initialization
    void Start()
    {
        // Falls back to the first IRDSCarCamera found in the scene when none is assigned.
        if (carCamera == null) { 
            carCamera = FindObjectOfType(typeof(IRDSCarCamera)) as IRDSCarCamera;
        }
        cameraTransform = carCamera.transform;
        myTransform = transform;

    }

    // Update is called once per frame
    void Update()
    {
        if ((cameraTransform.position - myTransform.position).magnitude < minDistanceToStartRace)
        {
            IRDSCarCamera.SetInitialView(false);
            this.enabled = false;

        }

    }
}
