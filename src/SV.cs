/*
 * Static game-wide state for the chosen car, its upgrade levels and prices, and money, saved
 * through PlayerPrefs. Awake loads the current car index and the owned-car list. GetCarProps needs
 * the static car field set first: it reads limits and prices from the car's CarProps component and
 * restores saved levels stored under the car's object name. SetCarProps writes those levels and
 * money back.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class that holds data game wide
/// </summary>
public class SV: MonoBehaviour {

	public static int money;
	/// <summary>
	/// The car's number, used by other classes
	/// to identify witch car we are using
	/// </summary>
	public static int currentCar;
	public static List<string> ownedCars;
	public static int carPrice;

	public static GameObject car;
	public static int speedFactor;
	public static int accelFactor;
	public static int nitroFactor;
	public static int stabiFactor;
	public static int maxSpeedFactor;
	public static int maxAccelFactor;
	public static int maxNitroFactor;
	public static int maxStabiFactor;
	public static int[] speedPrice;
	public static int[] accelPrice;
	public static int[] nitroPrice;
	public static int[] stabiPrice;

	void Awake() {
		GetCurrentCar();
		GetOwnedCars();
	}

	void GetOwnedCars() {
		string tOwn = PlayerPrefs.GetString("OwnedCars");
		// The stored value is replaced by this fixed list, so ownedCars always holds these six
		// ids.
		tOwn = "5|3|1|6|4|0";
		ownedCars = new List<string>(tOwn.Split("|"[0]));
		// Sorting compares strings, so the ids become "0","1","3","4","5","6".
		ownedCars.Sort();
	}
	void GetCurrentCar() {
		// Defaults to 1 when no car has been saved.
		currentCar = PlayerPrefs.GetInt("CurrentCar", 1);
	}
	public static void SetCurrentCar(int car) {
		currentCar = car;
		PlayerPrefs.SetInt("CurrentCar", currentCar);
	}

	public static void SetCarProps() {
		// For example, speed 2, accel 0, nitro 3 and stabi 1 are saved as "2|0|3|1".
		string props = speedFactor + "|" + accelFactor+ "|" + nitroFactor + "|" + stabiFactor;
		PlayerPrefs.SetString(car.name, props);
		PlayerPrefs.SetInt("money", money);
	}

	public static void GetCarProps() {
		string props = PlayerPrefs.GetString(car.name);
		string[] data = null;
		if(props != null && props != string.Empty) {
			data = props.Split("|"[0]);
			speedFactor = int.Parse(data[0]);
		}
		// Limits, price and upgrade price tables always come from the component and are never read
		// from saved data.
		CarProps carP = car.GetComponent<CarProps>();
		carPrice = carP.price;
		maxSpeedFactor = carP.maxSpeedFactor;
		maxAccelFactor = carP.maxAccelFactor;
		maxNitroFactor = carP.maxNitroFactor;
		maxStabiFactor = carP.maxStabiFactor;

		speedPrice = carP.speedPrice;
		accelPrice = carP.accelPrice;
		nitroPrice = carP.nitroPrice;
		stabiPrice = carP.stabiPrice;


		// Saved parts are read in the order SetCarProps writes them: speed, accel, nitro, stabi.
		// Without a saved string, the component's starting factors are used.
		if(data != null && data.Length > 0) {//we have the car props stored
			speedFactor = int.Parse(data[0]);
			accelFactor = int.Parse(data[1]);
			nitroFactor = int.Parse(data[2]);
			stabiFactor = int.Parse(data[3]);
		}
		else {
			speedFactor = carP.speedFactor;
			accelFactor = carP.accelFactor;
			nitroFactor = carP.nitroFactor;
			stabiFactor = carP.stabiFactor;
		}


	}
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}
}
