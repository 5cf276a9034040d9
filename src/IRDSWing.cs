using UnityEngine;

public class IRDSWing : MonoBehaviour {
	//how effective this wing is at generating lift, being perpendicular to flow.
	public float liftCoefficient;
	//how effective this wing is parallel to the flow, the more it "cuts" through the wind the less it slows car down.
	public float dragCoefficient;
	public float area = 1f;
	public float angle = 1f;
	public float airDensity = 1.23f;
	Rigidbody body;
	public float GetLiftCoefficient() {
		return liftCoefficient;
	}
	public void SetLiftCoefficient(float Value) {
		liftCoefficient = Value;
	}
	void Start() {
		Transform mCTransform = transform;
		// Walk up the hierarchy to the nearest Rigidbody; if none is found, body stays null and no
		// force is ever applied.
		while (mCTransform != null && mCTransform.GetComponent<Rigidbody>() == null)
			mCTransform = mCTransform.parent;
		
		if (mCTransform != null) {
			body = mCTransform.GetComponent<Rigidbody>();
		}
		// Overwrites any inspector value with drag derived from lift: lift 1 and angle 2 give 4/π
		// ≈ 1.27.
		dragCoefficient = Mathf.Abs(liftCoefficient * liftCoefficient * angle * angle) / Mathf.PI;
	}
	void FixedUpdate () {
		// Skipped while paused or without a body.
		if (Time.timeScale != 0 && body != null) {
			var sqrVel = body.velocity.sqrMagnitude;

			var drag = .5f * area * airDensity * dragCoefficient * sqrVel;
			var lift = angle * .5f * area * airDensity * liftCoefficient * sqrVel;

			if(!body.isKinematic)
				body.AddForceAtPosition(lift * transform.up, transform.position);

			if(!body.isKinematic)
				body.AddForce(drag * -body.velocity.normalized);
		}

	}
	public float GetDownforceCoefficient() {
		return airDensity * area * Mathf.Sin(Mathf.Deg2Rad * angle);
	}

}
