/*
 * Pairs a car name with its CarStats, used as the catalog entry copied into cars.
 */
using UnityEngine;
using System;

[Serializable]
public class CarDataModel
{
	string carName;
	
	public CarStats carStats;
	
	public string CarName
	{
		get
		{
			return carName;
		}
		set
		{
			carName = value;
		}
	}
	
	public CarStats CarStats
	{
		get
		{
			return carStats;
		}
	}
}
