using UnityEngine;

public class IRDSCarDamage : MonoBehaviour {
	public bool disableDamage;
	// Layers whose hits do no damage.
	public LayerMask ignoreLayer;
}
