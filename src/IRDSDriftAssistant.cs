/*
 * Adds yaw torque to the car's rigidbody each physics step to hold or damp a slide, using state
 * from the IRDSCarControllInput on the same object, which Start fetches.
 */
using UnityEngine;

public class IRDSDriftAssistant : MonoBehaviour
{
    
    IRDSCarControllInput carInput;
    public float driftAssistanFactor = 1f;
    public float maxAllowedAngularRotaionSteer = 3f;
    public float driftingMinAngle = 1f;
    public float maxAllowedAngularRotaion = 1f;
    public float minSpeed = 15f;
    void Start ()
    {
        carInput = GetComponent<IRDSCarControllInput>();
    }

    void FixedUpdate ()
    {
        // Skips airborne cars and those whose forward body speed is below minSpeed.
        if ( carInput.allTiresOffGround || carInput.bodyVelocity.z < minSpeed ) return;
        if ( carInput.inputSteer == 0) {
            // With no steering, the damping threshold is a quarter of maxAllowedAngularRotaion,
            // for example 1 gives 0.25 rad/s.
            if ( Mathf.Abs(carInput.body.angularVelocity.y) > maxAllowedAngularRotaion / 4f ) {
                // Torque opposes the current yaw rate, so spin decays.
                carInput.body.AddTorque( Vector3.up * -carInput.body.angularVelocity.y * driftAssistanFactor, ForceMode.Acceleration );

            }
        } 
        else
        if ( carInput.inputSteer < 0) {
            // Steering adds yaw toward its side until the rate passes
            // maxAllowedAngularRotaionSteer that way.
            if ( carInput.body.angularVelocity.y > -maxAllowedAngularRotaionSteer ) {
                carInput.body.AddTorque( Vector3.up * carInput.inputSteer * driftAssistanFactor, ForceMode.Acceleration );
            }
        } 
        else
        if ( carInput.inputSteer > 0) {
            if ( carInput.body.angularVelocity.y < maxAllowedAngularRotaionSteer ) {
                carInput.body.AddTorque( Vector3.up * carInput.inputSteer * driftAssistanFactor, ForceMode.Acceleration );
            }
        }
    }
}
