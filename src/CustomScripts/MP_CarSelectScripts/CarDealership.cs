/*
 * Gives a dealership car its name and stats by copying a CarDataModel, creating CarStats when none
 * is assigned, without touching any model visuals.
 */
using UnityEngine;

public class CarDealershipData : MonoBehaviour
{
	[SerializeField] CarStats carStats;

	string carName;

	public CarStats CarStats
	{
		get
		{
			return carStats;
		}
	}
	
	public string FakeName { get { return carName; } set { carName = value; } }

	public void CopyData( CarDataModel carDataModel )
	{
		FakeName = carDataModel.CarName;

		if( carStats == null )
		{
			carStats = new CarStats();
		}

		carStats.CopyStats( carDataModel.carStats );
	}
}
