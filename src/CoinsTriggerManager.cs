using UnityEngine;

/// <summary>
/// On a car's trigger box: a coin the box touches is picked up, i.e. switched off. Coins are the
/// objects that ObstaclesManager places under its "Obstacles" object, their collider on the coin itself.
/// </summary>
public class CoinsTriggerManager : MonoBehaviour {

	public bool isPlayer;

	void OnTriggerEnter(Collider other) {
		Transform parent = other.transform.parent;
		if (parent && parent.name == "Obstacles") {
			other.gameObject.SetActive(false);
		}
	}
}
