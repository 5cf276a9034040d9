/*
 * Builds the race's pickups or obstacles once in Awake, chosen by GameManager's race mode, and
 * parents everything under a new "Obstacles" object. Obstacle mode spawns prefabs at random
 * waypoints. Coins mode fills alternating coin blocks with coin prefabs and keeps them in a list.
 * LapCompleted turns those coins back on until RaceEnd sets the ended flag and deactivates the
 * shared parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstaclesManager : MonoBehaviour {

	GameObject obstaclesParent;
	GameObject trackCenter;
	CoinsBlockManager[] coinsBlocks;
	Transform[] wayPoints;
	List<GameObject> _coins = new List<GameObject>();
	bool isRaceEnded = false;
	bool coinsFlag;
	public int margin = 2;
	void Awake() {
		obstaclesParent = new GameObject("Obstacles");
		AddObstacles();
	}



	void AddObstacles() {
		if(GameManager.Instance.RaceMode == RaceModes.Obstacles) {
			trackCenter = GameObject.Find("Waypoints");
			if(trackCenter) {
				wayPoints = trackCenter.GetComponentsInChildren<Transform>();
				// Index 0 is the Waypoints object itself, because GetComponentsInChildren includes
				// the root. Starting at 2 also leaves out the next entry, and the bound leaves out
				// the last two.
				for(int i = 2; i < wayPoints.Length - 2; i++) {
					// Each eligible waypoint has about an 80% chance of getting an obstacle.
					if(Random.value >= 0.2f) {
						GameObject obstacle = Instantiate(Resources.Load("Obstacle"), wayPoints[i].position, Quaternion.identity) as GameObject;
						obstacle.transform.position += new Vector3(0.0f, 0.5f, 0.0f);
						obstacle.transform.parent = obstaclesParent.transform;
						obstacle.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
						obstacle.name = wayPoints[i].name;
						// Integer Random.Range excludes the max, so margin 2 shifts the obstacle
						// by -2, -1, 0 or 1 units. The obstacle has identity rotation, so this
						// shift is along world x.
						obstacle.transform.position += obstacle.transform.right * Random.Range(-margin, margin);
						obstacle = null;
					}
				}
			}
			else {
				Debug.LogError("Waypoints tag not setted");
			}
		}
		else if(GameManager.Instance.RaceMode == RaceModes.Coins) {
			trackCenter = GameObject.Find("Waypoints_coins");
			// Decides at random whether the first coin block gets coins.
			if(Random.value >= 0.5) {
				coinsFlag = true;
			}
			else {
				coinsFlag = false;
			}
			if(trackCenter) {
				coinsBlocks = trackCenter.GetComponentsInChildren<CoinsBlockManager>();
				foreach(CoinsBlockManager coinsBlock in coinsBlocks) {
					// Blocks alternate: a filled block clears the flag and a skipped block sets
					// it. Starting true gives filled, empty, filled, and so on.
					if(coinsFlag) {
						wayPoints = coinsBlock.GetComponentsInChildren<Transform>();
						// j starts at 1 to skip the block's own transform. The first child becomes
						// "CoinCollider" and the rest become "Coin".
						for(int j = 1; j < wayPoints.Length; j++) {
							coinsFlag = false;
							string coin = string.Empty;
							if(j == 1) {
								coin = "CoinCollider";
							}
							else {
								coin = "Coin";
							}
							GameObject cObstacle = Instantiate(Resources.Load(coin), wayPoints[j].position, Quaternion.identity) as GameObject;
							cObstacle.transform.position += new Vector3(0.0f, 0.5f, 0.0f);
							cObstacle.transform.parent = obstaclesParent.transform;
							cObstacle.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
							cObstacle.name = wayPoints[j].name;
							// Only coins are tracked, so that LapCompleted can reactivate them.
							_coins.Add(cObstacle);
							cObstacle = null;
						}
					}
					else {
						coinsFlag = true;
					}
				}
			}
			else {
				Debug.LogError("TrackCenter tag not setted");
			}
		}
	}

	/// <summary>
	/// Sets every stored coin active again, so any coin deactivated during the lap reappears.
	/// </summary>
	void LapCompleted() {
		if(isRaceEnded) {
			return;
		}
		foreach(GameObject coin in _coins) {
			coin.SetActive(true);
		}
	}

	/// <summary>
	/// Deactivating the shared parent hides every spawned object at once. The flag makes later
	/// LapCompleted calls return early.
	/// </summary>
	void RaceEnd() {
		isRaceEnded = true;
		obstaclesParent.SetActive(false);
	}

}
