using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Intro fly-around: orbits each point in turn, then gives the camera back for the race.
/// </summary>
public class CameraControll : MonoBehaviour {
    private IRDS.Camara.IRDSCarCamera carCamera;
    private int pointIndex = 0;

    Transform[] waypoints;
    public List<Transform> points;
    // The target we are following
    private Transform target;
    // POV distance
    public float distance = 10.0f;
    // PoV height
    public float height = 5.0f;
    // Height damping
    public float heightDamping = 2.0f;
    // Rotation damping
    public float rotationDamping = 3.0f;
    // Seconds spent on each point
    public float timePerPoint = 5.0f;


    private int panningDir = 1;
    void Start()
    {
        carCamera = GetComponent<IRDS.Camara.IRDSCarCamera>() ;
        carCamera.DeactivateRoadCamera();
    
        SetTarget();
        InvokeRepeating("SetTarget", timePerPoint, timePerPoint);
    }

    void SetTarget()
    {
        // Each call moves to the next point; after the last one the race starts.
        if(points.Count > pointIndex)
        {
            GetComponent<BeautifulTransitions.Scripts.Transitions.Components.Screen.WipeScreen>().TransitionIn();
            target = points[pointIndex];

            pointIndex++;
        }else
        {
            StartCoroutine(StartRace());
        }
        
    }

    IEnumerator StartRace()
    {
        target = null;
        yield return new WaitForSeconds(0.1f);
        CancelInvoke();
        GetComponent<BeautifulTransitions.Scripts.Transitions.Components.Screen.WipeScreen>().TransitionIn();
        carCamera.forceFreeCamera = false;
    }

    void Update()
    {
        // Orbits only while the car camera is forced free and a point is set; otherwise the target is dropped.
        if(!carCamera.forceFreeCamera || !target)
        {
            target = null;
            return;
        }
        CameraPanning();
    }

    void CameraPanning()
    {
        
        float wantedRotationAngle = target.eulerAngles.y;
        float wantedHeight = target.position.y + height;
        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;
        // Damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
        // Damp the height
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

        // Convert the angle into a rotation
        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
        
        // Set the position of the camera on the x-z plane to:
        // distance meters behind the target
        transform.position = target.position;
        // Puts the camera distance units behind the target along the damped yaw.
        transform.position -= currentRotation * Vector3.forward * distance;


        // Set the height of the camera
        transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);


        // Always look at the target
        transform.LookAt(target);

        // height moves at 5 units per second and turns around at 20 and 40; the default of 5 first
        // climbs to 40, then swings between 20 and 40.
        if (height <= 20 && panningDir == 1)
        {
            panningDir = -1;
        }else if(height >= 40 && panningDir == -1)
        {
            panningDir = 1;
        }

        
        height -= Time.deltaTime * 5 * panningDir;

        // Rotating the point itself makes the camera orbit at 10 degrees per second, and the point
        // keeps that rotation.
        target.Rotate(0, 10 * Time.deltaTime, 0);
    }



}
