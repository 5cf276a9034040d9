/*
 * Keeps a player-piloted car at full throttle, easing off by the brake input, and pulls it out of
 * gear 0 once racing is allowed; on a car that is not player-piloted, the component disables
 * itself at start.
 */
using UnityEngine;

public class AutoThrottle : MonoBehaviour {

	public IRDSCarControllInput carInput;
	bool once = false;

	void Start () {
		carInput = GetComponent<IRDSCarControllInput>();
		if (! carInput.GetCarPilot()) {
			this.enabled = false;
		}
	}

	void LateUpdate () {
		if (IRDS.Game.IRDSStatistics.GetCanRace()) {


			if (carInput.GetThrottleInput() == 0 && carInput.GetBrakeInput() == 0 && carInput.Drivetrain.GetGear() == 0) {
				if (carInput.GetCarSpeed() < 1) {
					carInput.Drivetrain.gearWanted = 2;
				}
				else {
					carInput.setHandBrakeInput(1);
				}
			}

			// Throttle mirrors the brake input, so a brake input of 0.3 gives a throttle of 0.7.
			carInput.setThrottleInput(1 - carInput.GetBrakeInput());
		
		
		
			if (!once) {
				once = true;
				carInput.shiftUp();
			}
		}
		else {
			carInput.setThrottleInput(1);
		}
	}


}
