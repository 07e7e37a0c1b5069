/*
 * Holds one owned car's identity (id, real and fake names) together with its saved JSON data and
 * the CarStats rebuilt from it. Stats are built in two steps: the car's base stats are copied from
 * the car database by real name, then the saved tuning, upgrade levels, bonuses and custom parts
 * are applied on top. Saved data may come in an older form, a JSON string holding quoted JSON,
 * which cleanUpOldJSONData unwraps to the same CAR_DATA object that the newer form carries.
 * Serialize and Deserialize write and read the car_data_entry object.
 */
using UnityEngine;

public class CarListEntry{
    private string id;
    private string nameReal;
    private string nameFake;
    private string carInfo;
    private CarStats carStats;
    
    public CarListEntry(){
        
    }

    public CarListEntry(string id, string nameReal, string nameFake, string serializedData){
        this.id = id;
        this.nameReal = nameReal;
        this.nameFake = nameFake;
        this.carInfo = serializedData;
        JSONObject carDataJSONObject = new JSONObject(serializedData);
        // The type is checked before cleanup, because cleanup turns an old-format string into the
        // inner CAR_DATA object and the original type would be lost.
        bool isOldFormat = carDataJSONObject.type == JSONObject.Type.STRING;
        carDataJSONObject = CarListEntry.cleanUpOldJSONData(carDataJSONObject);
        // For the old format, cleanup has already returned the CAR_DATA object; the new format
        // still needs CAR_DATA looked up.
        JSONObject data = isOldFormat ? carDataJSONObject : carDataJSONObject.GetField(DRWProtocol.CAR_DATA);
        this.carStats = new CarStats();
        // Base and max values must be in place first, because Deserialize recomputes the current
        // hp, tq, wt and accelCoefficient from them and from the saved upgrade levels.
        this.carStats.CopyStats(ManagerFactory.Instance.CarDatabase.GetCarDataModelByRealName(nameReal).carStats);
        this.carStats.Deserialize(data);
    }
    
    public string Id{
        get{
            return this.id;
        }
        set{
            this.id = value;
        }
    }
    public string NameReal{
        get{
            return this.nameReal;
        }
        set{
            this.nameReal = value;
        }
    }
    public string NameFake{
        get{
            return this.nameFake;
        }
        set{
            this.nameFake = value;
        }
    }
    //full json string of car upgrades and parts
    public string CarInfo{
        get{
            return this.carInfo;
        }
        set{
            // Setting the raw JSON re-reads the stats and then recomputes them from the base
            // values and upgrade levels.
            this.carInfo = value;
            DeserializeCarInfo(new JSONObject(value));
            this.carStats.DeserializeUpgrades();
        }
    }
    //letter class A, B, C
    public string CarClass{
        get{
            return ManagerFactory.Instance.CarDatabase.getCarClassByRealName(this.nameReal);

        }
    }
    public CarStats CarStats{
        get{
            return this.carStats;
        }
        set{
            this.carStats = value;
        }
    }
    
    public JSONObject Serialize(){
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField(DRWProtocol.CAR_ID, this.id);
        json.AddField(DRWProtocol.CAR_NAME_REAL, this.nameReal);
        json.AddField(DRWProtocol.CAR_NAME_FAKE, this.nameFake);
        // Strips the surrounding quote characters from the stored string itself, so carInfo stays
        // unquoted afterwards. It is then parsed so that CAR_INFO is written as a nested object
        // rather than a string.
        this.carInfo = this.carInfo.TrimStart('"').TrimEnd('"');
        json.AddField(DRWProtocol.CAR_INFO, new JSONObject(this.carInfo));        
        return json;
    }
    
    //deserialize from car_data_entry json object
    public void Deserialize(JSONObject jCarObj){
        this.id = JSONObject.GetString(jCarObj.GetField(DRWProtocol.CAR_ID));
        this.nameReal = JSONObject.GetString(jCarObj.GetField(DRWProtocol.CAR_NAME_REAL));
        this.nameFake = JSONObject.GetString(jCarObj.GetField(DRWProtocol.CAR_NAME_FAKE));
        JSONObject carInfoObj = jCarObj.GetField(DRWProtocol.CAR_INFO);
        // Keeps the text form of CAR_INFO so that CarInfo and Serialize can hand it back later.
        this.carInfo = carInfoObj.ToString();
        DeserializeCarInfo(carInfoObj);
    }
    //read the car's stats from its car info json object, old or new format
    private void DeserializeCarInfo(JSONObject carInfoObj){
        // New format: an object with a CAR_DATA field. Old format: a string, unwrapped by
        // cleanUpOldJSONData. If neither yields data, the stats keep whatever they already hold.
        JSONObject data = carInfoObj.GetField(DRWProtocol.CAR_DATA);
        if(data==null && carInfoObj.type == JSONObject.Type.STRING){
            data = cleanUpOldJSONData(carInfoObj);
            Debug.Log("Parsed car data new = " + data.print());
        }
        // Existing stats are reused. Base stats come from the database only when none exist yet,
        // for example after the parameterless constructor.
        if(carStats==null){
            carStats = new CarStats();
            carStats.CopyStats(ManagerFactory.Instance.CarDatabase.GetCarDataModelByRealName(this.nameReal).carStats);
        }
        if(data!=null){
            this.carStats.Deserialize(data);
        }
    }
    /// <summary>
    /// A STRING value is unquoted, parsed and reduced to its CAR_DATA field, which is null if the
    /// inner object lacks that field. Any other type is returned unchanged.
    /// </summary>
    public static JSONObject cleanUpOldJSONData(JSONObject old){
        if(old.type == JSONObject.Type.STRING){
            string fixed1 = JSONObject.GetString(old);
            fixed1 = fixed1.TrimStart('"').TrimEnd('"');
            JSONObject cleanCarObject = new JSONObject(fixed1);
            //after clean up, data should be in same format as new system that saves entire contents of JSON object CarStats
            JSONObject carDataObject = cleanCarObject.GetField(DRWProtocol.CAR_DATA);
            return carDataObject;
        }
        return old;
    }
}
