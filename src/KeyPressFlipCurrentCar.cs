/*
 * While the key is held, flips the current car each frame; if FlipCar returns false, the flip is
 * retried every frame until it returns true.
 */
using UnityEngine;
using IRDS.Game;

public class KeyPressFlipCurrentCar : MonoBehaviour {

    public KeyCode key = KeyCode.R;
    /// <summary>
    /// Starts true so no retry happens before the first key press.
    /// </summary>
    bool fliped = true;

	// Update is called once per frame
	void Update () {

        if(Input.GetKey(key))
        {
            if (IRDSStatistics.GetCurrentCar() != null)
            {
                fliped = IRDSStatistics.GetCurrentCar().FlipCar();
            }
        }

        if(!fliped)
        {
            if (IRDSStatistics.GetCurrentCar() != null)
                fliped = IRDSStatistics.GetCurrentCar().FlipCar();
        }

    }
}
