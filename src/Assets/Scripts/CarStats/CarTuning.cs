/*
 * Holds a car's tuning settings: four sliders that default to 0.5 and a ratio per gear, defaulting
 * to GameParameters values. ApplyTuning copies another instance's values in. Serialize and
 * Deserialize move the values to and from the tuning JSON object that CarStats nests under
 * CAR_TUNING.
 */
using UnityEngine;

[System.Serializable]
public class CarTuning : JSONSerializable {    
    public float boostPressure = 0.5f;
    public float downForce = 0.5f;
    public float stabilizer = 0.5f;
    public float tireCompound = 0.5f;
    public float[] gearRatios;
    
    public CarTuning() {
        InitTuningValues();
    }

    public void InitTuningValues()
    {
        // Also usable as a reset. It builds a new six-entry gear array, so any array reference
        // taken before the call no longer points at the one in use.
        boostPressure = 0.5f;
        downForce = 0.5f;
        stabilizer = 0.5f;
        tireCompound = 0.5f;
        gearRatios = new float[]{
            GameParameters.GEAR1_RATIO,
            GameParameters.GEAR2_RATIO,
            GameParameters.GEAR3_RATIO,
            GameParameters.GEAR4_RATIO,
            GameParameters.GEAR5_RATIO,
            GameParameters.GEAR6_RATIO
        };
    }
	
	/// <summary>
	/// Copies values into this instance's own gear array instead of taking the other array, so the
	/// two stay separate.
	/// </summary>
	public void ApplyTuning (CarTuning newTuning) {
		this.boostPressure = newTuning.boostPressure;
        this.downForce = newTuning.downForce;
        this.stabilizer = newTuning.stabilizer;
        this.tireCompound = newTuning.tireCompound;
		for(int i=0; i<GameParameters.NUM_GEARS; i++){
			this.gearRatios[i] = newTuning.gearRatios[i];
		}
	}
    public JSONObject Serialize(){
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField(DRWProtocol.CAR_BOOST_PRESSURE, boostPressure);
        json.AddField(DRWProtocol.CAR_DOWN_FORCE, downForce);
        json.AddField(DRWProtocol.CAR_STABILIZER, stabilizer);
        json.AddField(DRWProtocol.CAR_TIRE_COMPOUND, tireCompound);
        JSONObject jGearRatios = new JSONObject(JSONObject.Type.ARRAY);
        for(int i=0; i<GameParameters.NUM_GEARS; i++){
            jGearRatios.Add(gearRatios[i]);
        }
        json.AddField(DRWProtocol.CAR_GEAR_RATIOS, jGearRatios);
        return json;
    }
    public void Deserialize(JSONObject jCarTuning){
        boostPressure = (float)JSONObject.GetNumber(jCarTuning.GetField(DRWProtocol.CAR_BOOST_PRESSURE));
        downForce = (float)JSONObject.GetNumber(jCarTuning.GetField(DRWProtocol.CAR_DOWN_FORCE));
        stabilizer = (float)JSONObject.GetNumber(jCarTuning.GetField(DRWProtocol.CAR_STABILIZER));
        tireCompound = (float)JSONObject.GetNumber(jCarTuning.GetField(DRWProtocol.CAR_TIRE_COMPOUND));
        JSONObject jGearRatios = jCarTuning.GetField(DRWProtocol.CAR_GEAR_RATIOS);
        int i=0;
        // Ratios are written in order into the existing array, each clamped to 0.01..1.0; for
        // example, 1.4 becomes 1.0. Entries beyond those in the JSON keep their values. The four
        // sliders are read without clamping.
        foreach(JSONObject gr in jGearRatios.list){
            gearRatios[i] = Mathf.Clamp((float) JSONObject.GetNumber(gr), 0.01f, 1.0f);
            i++;
        }
    }
}
