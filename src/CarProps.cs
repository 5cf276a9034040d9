using UnityEngine;

/// <summary>
/// Garage data of a car: its price, its upgrade levels, their max levels and the price of each level.
/// </summary>
public class CarProps : MonoBehaviour {

	public int price;

	public int speedFactor;
	public int accelFactor;
	public int nitroFactor;
	public int stabiFactor;

	public int maxSpeedFactor;
	public int maxAccelFactor;
	public int maxNitroFactor;
	public int maxStabiFactor;

	public int[] speedPrice;
	public int[] accelPrice;
	public int[] nitroPrice;
	public int[] stabiPrice;
}
