/*
 * Stores one integer upgrade level per UpgradeType, all starting at 0. It moves them to and from a
 * JSON object holding a CAR_UPGRADE_LEVELS array.
 */
using UnityEngine;

[System.Serializable]
public class UpgradeLevels : JSONSerializable {
    private int[] levelsList;

    public UpgradeLevels()
    {
        levelsList = new int[CarUpgrade.GetUpgradeCount()];
        for (int i = 0; i < levelsList.Length; i++ )
        {
            levelsList[i] = 0;
        }
    }

    public int[] LevelsList
    {
        // Returns the stored array itself, so changes made through it change the levels.
        get
        {
            return levelsList;
        }
    }

    public void SetValue(int index, int val)
    {
        levelsList[index] = val;
    }

    public int GetValue(int index)
    {
        return levelsList[index];
    }
    public void ApplyLevels(UpgradeLevels newLevels)
    {
        for( int i=0; i<CarUpgrade.GetUpgradeCount(); i++){
            levelsList[i] = newLevels.levelsList[i];
        }
    }
    public JSONObject Serialize(){
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject jUpgradeLevels = new JSONObject(JSONObject.Type.ARRAY);
        for( int i=0; i<CarUpgrade.GetUpgradeCount(); i++){
            jUpgradeLevels.Add(levelsList[i]);
        }
        json.AddField(DRWProtocol.CAR_UPGRADE_LEVELS, jUpgradeLevels);
        return json;
    }
    public void Deserialize(JSONObject jUpgradeLevelsContainer){
        JSONObject jUpgradeLevels = jUpgradeLevelsContainer.GetField(DRWProtocol.CAR_UPGRADE_LEVELS);
        // Values fill the array in order from index 0, and a shorter JSON array leaves the
        // remaining levels untouched. Numbers are truncated to int.
        int i=0;
        foreach(JSONObject levelObj in jUpgradeLevels.list){
            levelsList[i] = (int)JSONObject.GetNumber(levelObj);
            i++;
        }
    }
}
