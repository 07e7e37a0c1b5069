/*
 * Stores a car's name, class and stats; Serialize and Deserialize delegate to the CarStats object,
 * which must be set first.
 */
using System;
using UnityEngine;

[Serializable]
public class CarDataStruct
{
	public string carName;
	public string carClass;
	public CarStats carStats;
	
	public string CarName
	{
		get
		{
			return carName;
		}
	}
	
	public string CarClass
	{
		get
		{
			return carClass;
		}
	}
	
	public CarStats CarStats
	{
		get
		{
			return carStats;
		}
	}
	
	void Start()
	{
		
	}
	
	public string toJSON()
	{
		return "I'm a Car.";
	}
	
	public JSONObject Serialize()
	{
		return carStats.Serialize();
	}
	
	public void Deserialize( JSONObject j )
	{
		carStats.Deserialize( j );
	}
}
