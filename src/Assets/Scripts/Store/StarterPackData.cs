/*
 * Holds the car catalogue as four inspector lists for classes C, I, M and R. At Start each list is
 * wrapped in a CarInfo, which drops excluded cars, closes the gaps in listOrder and builds
 * parallel real-name and fake-name lists indexed by listOrder. The lookups use these to translate
 * between real and fake names, find a car's class or CarDataModel, and filter by unlock level or
 * rank. UpdateCarInfo runs after initCarsInfo, which fills carsTable, and again on every
 * ItemsConfigurationUpdated. It overwrites car stats and the per-class min and max rank thresholds
 * that CalculateCarRankIndex and GetMin/GetMaxRValue read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class CarDatabase : MonoBehaviour
{
	/// <summary>
	/// The constructor edits the passed list in place, so the inspector list and carStructList are
	/// the same object and lose their excluded cars. carList and fakeCarList are parallel, with
	/// both indexed by listOrder.
	/// </summary>
	internal class CarInfo
	{
		public string carClass;

		public List<CarMapperStruct> carStructList;

		public List<string> carList;

		public List<string> fakeCarList;

		public CarInfo(string carClass, List<CarMapperStruct> carStructList)
		{
			this.carClass = carClass;
			this.carStructList = carStructList;
			CarDatabase.DeleteExcludedCarsFromList(this.carStructList);
			carList = CarDatabase.GetRealCarList(this.carStructList);
			fakeCarList = CarDatabase.GetFakeCarList(this.carStructList);
			foreach (CarDatabase.CarMapperStruct carStruct in this.carStructList)
			{
				// Each model takes its fake name, which is also the key UpdateCarInfo uses to
				// fetch its config.
				carStruct.carDataModel.CarName = carStruct.fakeName;
			}
		}
	}

	/// <summary>
	/// This is a class, so a listOrder or carDataModel change made through one list shows through
	/// every list holding the same entry.
	/// </summary>
	[Serializable]
	public class CarMapperStruct
	{
		public string realName;

		public string fakeName;

		public int listOrder;

		public bool isExcluded;

		public CarDataModel carDataModel;
	}

	private List<string> carClasses;

	private System.Collections.ArrayList carsTable = new System.Collections.ArrayList();

	private System.Collections.ArrayList carNamesList = new System.Collections.ArrayList();

	public List<CarMapperStruct> C_Class_CarList = new List<CarMapperStruct>();

	public List<CarMapperStruct> I_Class_CarList = new List<CarMapperStruct>();

	public List<CarMapperStruct> M_Class_CarList = new List<CarMapperStruct>();

	public List<CarMapperStruct> R_Class_CarList = new List<CarMapperStruct>();

	public List<float> C_Class_Min_Rank_RValues = new List<float>();

	public List<float> I_Class_Min_Rank_RValues = new List<float>();

	public List<float> M_Class_Min_Rank_RValues = new List<float>();

	public List<float> R_Class_Min_Rank_RValues = new List<float>();

	public List<float> C_Class_Max_Rank_RValues = new List<float>();

	public List<float> I_Class_Max_Rank_RValues = new List<float>();

	public List<float> M_Class_Max_Rank_RValues = new List<float>();

	public List<float> R_Class_Max_Rank_RValues = new List<float>();

	private System.Collections.ArrayList wheelList = new System.Collections.ArrayList();

	public List<string> CarClasses
	{
		get
		{
			return carClasses;
		}
	}

	public System.Collections.ArrayList CarNamesList
	{
		get
		{
			return carNamesList;
		}
	}

	private void Start()
	{
		initCarsInfo();
		initWheelInfo();
		AnalyticsManager.ItemsConfigurationUpdated += UpdateCarInfo;
		UpdateCarInfo();
	}

	private static void DeleteExcludedCarsFromList(List<CarMapperStruct> structList)
	{
		List<CarMapperStruct> toRemove = new List<CarMapperStruct>();
		foreach (CarMapperStruct carMapperStruct in structList)
		{
			if (carMapperStruct.isExcluded)
			{
				toRemove.Add(carMapperStruct);
				// Each excluded car pulls every car ordered after it down by one, so orders
				// 0,1,2,3 with 1 excluded leave the kept cars at 0,1,2. With 1 and 3 excluded, the
				// first pass moves 3 to 2, and the second exclusion is then compared at 2, leaving
				// the kept cars at 0 and 1.
				for (int i = 0; i < structList.Count; i++)
				{
					CarMapperStruct replacementCarStruct = structList[i];
					if (replacementCarStruct.listOrder > carMapperStruct.listOrder)
					{
						replacementCarStruct.listOrder--;
					}
				}
			}
		}
		// Removal waits until after the loop because removing from a List while foreach enumerates
		// it throws InvalidOperationException.
		foreach (CarMapperStruct carStruct in toRemove)
		{
			structList.Remove(carStruct);
		}
	}

	private static List<string> GetRealCarList(List<CarMapperStruct> structList)
	{
		// Need to use ToList otherwise we won't be able to replace elements by index.
		List<string> listToReturn = new string[structList.Count].ToList();
		// Once excluded cars are gone, listOrder values must be exactly 0 to Count-1. A larger
		// value throws ArgumentOutOfRangeException, and a repeated one leaves some slot null. For
		// example, orders 2,0,1 for cars A,B,C give B,C,A.
		for (int i = 0; i < structList.Count; i++)
		{
			// Kind of tricky, at least for the current design, to use a Dictionary<int, string> because the car panels
			// are created regardless of this order and if wrong, we'll get a Key not found exception.
			listToReturn[structList[i].listOrder] = structList[i].realName;
		}
		return listToReturn;
	}

	private static List<string> GetFakeCarList(List<CarMapperStruct> structList)
	{
		// Need to use ToList otherwise we won't be able to replace elements by index.
		List<string> listToReturn = new string[structList.Count].ToList();
		// Placement matches GetRealCarList, so index i names the same car in both lists.
		for (int i = 0; i < structList.Count; i++)
		{
			// Kind of tricky, at least for the current design, to use a Dictionary<int, string> because the car panels
			// are created regardless of this order and if wrong, we'll get a Key not found exception.
			listToReturn[structList[i].listOrder] = structList[i].fakeName;
		}
		return listToReturn;
	}

	private void initCarsInfo()
	{
		// The order of these calls sets the order of carClasses and the search order of every
		// lookup: C, I, M, R.
		carsTable.Add(new CarInfo("C", C_Class_CarList));
		carsTable.Add(new CarInfo("I", I_Class_CarList));
		carsTable.Add(new CarInfo("M", M_Class_CarList));
		carsTable.Add(new CarInfo("R", R_Class_CarList));

		// Populate carNamesList with all car entries.
		carNamesList.AddRange(C_Class_CarList);
		carNamesList.AddRange(I_Class_CarList);
		carNamesList.AddRange(M_Class_CarList);
		carNamesList.AddRange(R_Class_CarList);

		// Get all Classes of Cars in order.
		carClasses = new List<string>();
		foreach (CarInfo carInfo in carsTable)
		{
			carClasses.Add(carInfo.carClass);
		}
	}

	private void initWheelInfo()
	{
		wheelList.Add("BasicWheel");
	}

	private void UpdateCarInfo()
	{
		// Update all cars in all lists
		foreach (CarInfo carInfo in carsTable)
		{
			// Config items are keyed by fake name, and both parallel lists have the same length,
			// so either Count bounds the loop.
			for (int i = 0; i < carInfo.carList.Count; i++)
			{
				string carName = carInfo.fakeCarList[i];
				JSONObject data = AnalyticsManager.GetItemParams(carName);
				UpdateCarCallback(carName, data);
			}
		}

		// Update all the rank parameters for each class

		// C Class
		UpdateCarRanks(C_Class_Min_Rank_RValues, "Config.C_class.min_ranks");
		UpdateCarRanks(C_Class_Max_Rank_RValues, "Config.C_class.max_ranks");

		// I Class
		UpdateCarRanks(I_Class_Min_Rank_RValues, "Config.I_class.min_ranks");
		UpdateCarRanks(I_Class_Max_Rank_RValues, "Config.I_class.max_ranks");

		// M Class
		UpdateCarRanks(M_Class_Min_Rank_RValues, "Config.M_class.min_ranks");
		UpdateCarRanks(M_Class_Max_Rank_RValues, "Config.M_class.max_ranks");

		// R Class
		UpdateCarRanks(R_Class_Min_Rank_RValues, "Config.R_class.min_ranks");
		UpdateCarRanks(R_Class_Max_Rank_RValues, "Config.R_class.max_ranks");
	}

	private void UpdateCarRanks(List<float> ranksList, string configObjName)
	{
		JSONObject data = AnalyticsManager.GetItemParams(configObjName);

		if (data != null)
		{
			// Only as many ranks as the list already holds are read, so the inspector sets the
			// count. A list of 3 reads rank_0 to rank_2 and ignores any further fields.
			for (int i = 0; i < ranksList.Count; i++)
			{
				JSONObject rankObject = data.GetField("rank_" + i);

				if (rankObject.type == JSONObject.Type.STRING)
				{
					ranksList[i] = (float) JSONObject.GetNumber(data.GetField("rank_" + i));
				}
				else
				{
					ranksList[i] = (float)JSONObject.GetNumber(data.GetField("rank_" + i));
				}
			}
		}
		else
		{
			Debug.LogWarning("RANKS LIST " + configObjName + " IS NULL");
		}
	}

	private void UpdateCarCallback(string carName, JSONObject data)
	{
		if (data == null || data.type == JSONObject.Type.NULL)
		{
			return;
		}

		JSONObject item_field = data.GetField("item_class");
		// Data whose item_class is not the string Car is rejected with a warning and leaves the
		// stats untouched.
		if (item_field == null || item_field.type != JSONObject.Type.STRING || !JSONObject.GetString(item_field).Equals("Car"))
		{
			Debug.LogWarning("Problems applying Swrve parameters on car '" + carName + "'.");
			return;
		}
		Debug.Log("Updating car '" + carName + "' with data " + data.print());

		CarDataModel carDataModelToUpdate = GetCarDataModelByFakeName(carName);
		// Matching JSON fields are written into the live carStats of the model found by fake name.
		JSONMapper.SetObjectFields(carDataModelToUpdate.carStats, data);
	}

	public List<string> getCarList(string classFilter)
	{
		foreach (CarInfo carInfo in carsTable)
		{
			if (classFilter.Equals(carInfo.carClass))
			{
				// The stored list itself is returned, so a caller's edits change the table, while
				// getCarArrayList hands out a copy.
				return carInfo.carList;
			}
		}
		Debug.Log("CAR LIST WASN'T FOUND");
		return null;
	}

	public System.Collections.ArrayList getCarArrayList(string classFilter)
	{
		return new System.Collections.ArrayList(getCarList(classFilter));
	}

	public System.Collections.ArrayList getWheelList()
	{
		return wheelList;
	}

	public string getCarClass(string carName)
	{
		foreach (CarInfo carInfo in carsTable)
		{
			foreach (string fakeName in carInfo.fakeCarList)
			{
				if (carName.Equals(fakeName))
				{
					return carInfo.carClass;
				}
			}
		}
		Debug.Log("CAR Class WASN'T FOUND with car name: " + carName);
		return null;
	}

	public string getCarClassByRealName(string realName)
	{
		foreach (CarInfo carInfo in carsTable)
		{
			// The real name is first turned into its fake name, which is then matched against each
			// class's fake names.
			string fakeName = GetFakeName(realName);
			foreach (string carNameInTable in carInfo.fakeCarList)
			{
				if (fakeName.Equals(carNameInTable))
				{
					return carInfo.carClass;
				}
			}
		}
		Debug.Log("CAR WASN'T FOUND");
		return null;
	}

	public string GetFakeName(string realName)
	{
		foreach (CarInfo carInfo in carsTable)
		{
			for (int i = 0; i < carInfo.carList.Count; i++)
			{
				// This depends on the shared indexes: the fake name at the matched real name's
				// position is returned.
				if (realName.Equals(carInfo.carList[i]))
				{
					return carInfo.fakeCarList[i];
				}
			}
		}
		Debug.Log("No Real Car Name Found with real name: " + realName);
		return null;
	}

	public string GetRealName(string fakeName)
	{
		foreach (CarInfo carInfo in carsTable)
		{
			for (int i = 0; i < carInfo.carList.Count; i++)
			{
				if (fakeName.Equals(carInfo.fakeCarList[i]))
				{
					return carInfo.carList[i];
				}
			}
		}
		Debug.Log("No Fake Car Name Found with fake name: " + fakeName);
		return null;
	}

	public CarDataModel GetCarDataModelByRealName(string realName)
	{
		foreach (CarInfo carInfo in carsTable)
		{
			foreach (CarMapperStruct carStruct in carInfo.carStructList)
			{
				if (realName.Equals(carStruct.realName))
				{
					return carStruct.carDataModel;
				}
			}
		}
		Debug.Log("CarDataModel for " + realName + " wasn't found");
		return null;
	}

	public CarDataModel GetCarDataModelByFakeName(string fakeName)
	{
		foreach (CarInfo carInfo in carsTable)
		{
			foreach (CarMapperStruct carStruct in carInfo.carStructList)
			{
				if (fakeName.Equals(carStruct.fakeName))
				{
					return carStruct.carDataModel;
				}
			}
		}
		Debug.Log("CarDataModel for " + fakeName + " wasn't found");
		return null;
	}

	public System.Collections.ArrayList getCarListByLevel(int level)
	{
		System.Collections.ArrayList carList = new System.Collections.ArrayList();
		foreach (CarInfo carInfo in carsTable)
		{
			foreach (CarMapperStruct carStruct in carInfo.carStructList)
			{
				// Only an exact match counts, so a car unlocked at level 3 is returned for 3 but
				// not for 4. The result holds fake names.
				if (level == carStruct.carDataModel.carStats.levelUnlocked)
				{
					carList.Add(carStruct.fakeName);
				}
			}
		}
		return carList;
	}

	/*
	 * CarRank: returns the cars of the class whose rank is at most 3 below
	 * and no higher than the given carRank.
	 */
	public List<string> getCarListByRank(string classFilter, int carRank)
	{
		List<string> carList = new List<string>();

		// carRank 0 becomes 1 and 7 or more becomes 6. Cars whose rank index lies in
		// carRank-3..carRank are then taken, so 9 becomes 6 and selects ranks 3 to 6.
		if(carRank == 0)
		{
			carRank = 1;
		}
		if(carRank >= 7)
		{
			carRank = 6;
		}
		foreach (CarInfo carInfo in carsTable)
		{
			if (carInfo.carClass.Equals(classFilter))
			{
				foreach (CarMapperStruct carStruct in carInfo.carStructList)
				{
					int carsRank = carStruct.carDataModel.CarStats.CarRankIndex(true, classFilter);
					if(carsRank >= carRank-3 && carsRank <= carRank)
					{
						carList.Add(carStruct.realName);
					}
				}
				//if no cars are in carRank range, subtract carRank by 1 and try again (this case should be EXTREMELY rare)
				if (carList.Count == 0 && carRank > 1)
				{
					// Each retry lowers the window by one and stops at carRank 1, whose range is
					// -2..1, so the result can still be empty.
					carRank = carRank - 1;
					carList = getCarListByRank(classFilter, carRank);
				}
			}
		}

		return carList;
	}

    public float GetMinRValue(string carClass, int carRankIndex)
    {
        // An unknown class gives 0, and an index outside the class list throws
        // ArgumentOutOfRangeException.
        if (carClass.Equals("C"))
        {
            return C_Class_Min_Rank_RValues[carRankIndex];
        }
        else if (carClass.Equals("I"))
        {
            return I_Class_Min_Rank_RValues[carRankIndex];
        }
        else if (carClass.Equals("M"))
        {
            return M_Class_Min_Rank_RValues[carRankIndex];
        }
        else if (carClass.Equals("R"))
        {
            return R_Class_Min_Rank_RValues[carRankIndex];
        }

        return 0;
    }

	public float GetMaxRValue(string carClass, int carRankIndex)
	{
		if (carClass.Equals("C"))
		{
			return C_Class_Max_Rank_RValues[carRankIndex];
		}
		else if (carClass.Equals("I"))
		{
			return I_Class_Max_Rank_RValues[carRankIndex];
		}
		else if (carClass.Equals("M"))
		{
			return M_Class_Max_Rank_RValues[carRankIndex];
		}
		else if (carClass.Equals("R"))
		{
			return R_Class_Max_Rank_RValues[carRankIndex];
		}

		return 0;
	}

	public int CalculateCarRankIndex(float rValue, string carClass)
	{
		List<float> carClassMinRankList;

		if (carClass.Equals("C"))
		{
			carClassMinRankList = C_Class_Min_Rank_RValues;
		}
		else if (carClass.Equals("I"))
		{
			carClassMinRankList = I_Class_Min_Rank_RValues;
		}
		else if (carClass.Equals("M"))
		{
			carClassMinRankList = M_Class_Min_Rank_RValues;
		}
		else if (carClass.Equals("R"))
		{
			carClassMinRankList = R_Class_Min_Rank_RValues;
		}
		else
		{
			return 0;
		}

		// The first index whose threshold rValue reaches is returned, so with thresholds 10, 5, 0
		// an rValue of 7 gives 1. No match or an unknown class also gives 0, the same as the first
		// index.
		for (int i = 0; i < carClassMinRankList.Count; i++)
		{
			if (rValue >= carClassMinRankList[i])
			{
				return i;
			}
		}

		return 0;
	}
}
