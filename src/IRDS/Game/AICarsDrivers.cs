/*
 * Serializable record pairing an AI driver with a car, name, number, grid slot, colour and its own
 * DriversSettings instance.
 */
using UnityEngine;
using System;

namespace IRDS.Game
{
	[Serializable]
	public class AICarsDrivers
	{
		public string car;
		public string driverName;
		public string carNumber;
		public bool randomCarNumber;
		public int gridPosNumber;
		public bool useOwnSettings;
		public bool showSettings;
		public Color carColor = Color.white;
		public DriversSettings driverSettings = new DriversSettings();
	}
}
