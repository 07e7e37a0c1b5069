/*
 * Reads the "Config.GameParameters" item from AnalyticsManager once at Start and again whenever
 * ItemsConfigurationUpdated fires. It skips missing data, warns when item_class is not the string
 * "Config", and otherwise hands the data to JSONMapper.SetObjectFields with a new GameParameters
 * object.
 */
using UnityEngine;

public class GameParametersManager : MonoBehaviour 
{
    void Start()
    {
        AnalyticsManager.ItemsConfigurationUpdated += UpdateParametersCallback;
        UpdateParametersCallback();
    }

    public void UpdateParametersCallback()
    {
		string itemName = "Config.GameParameters";
		JSONObject data = AnalyticsManager.GetItemParams(itemName);
		if (data == null || data.type == JSONObject.Type.NULL)
		{
			return;
		}
		JSONObject item_field = data.GetField("item_class");
		// A missing or non-string item_class counts as bad data, the same as a wrong value.
		if (item_field == null || item_field.type != JSONObject.Type.STRING || !JSONObject.GetString(item_field).Equals("Config"))
		{
			Debug.LogWarning("Problems applying Swrve parameters for GameParameters.");
			return;
		}
		Debug.Log("Updating game parameters with data " + data.print());

		GameParameters gameParametersToUpdate = new GameParameters();
		JSONMapper.SetObjectFields(gameParametersToUpdate, data);
	}
}
