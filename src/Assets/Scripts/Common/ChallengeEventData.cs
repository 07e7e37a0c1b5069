/*
 * Records one timed event in a challenge run (time, gear, distance, shift type and event type) and
 * converts it to and from JSON with short keys. Serialize writes every value as a string, with
 * time to four decimals and distance to two; for example, 12.34567 becomes "12.3457".
 */
using UnityEngine;
public struct ChallengeEventData{
    public float time;
    public int gear;
    public float distance;
    public string shiftType;
    public string eventType;
    public static readonly string CHALLENGE_EVENT_TIME_PARAM = "t";
    public static readonly string CHALLENGE_EVENT_GEAR_PARAM = "g";
    public static readonly string CHALLENGE_EVENT_DISTANCE_PARAM = "d";
    public static readonly string CHALLENGE_EVENT_SHIFT_TYPE_PARAM = "st";
    public static readonly string CHALLENGE_EVENT_EVENT_TYPE_PARAM = "et";
    
    public JSONObject Serialize(){
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField(CHALLENGE_EVENT_TIME_PARAM, time.ToString("F4"));
        json.AddField(CHALLENGE_EVENT_GEAR_PARAM, gear.ToString());
        json.AddField(CHALLENGE_EVENT_EVENT_TYPE_PARAM, eventType);
        json.AddField(CHALLENGE_EVENT_DISTANCE_PARAM, distance.ToString("F2"));
        json.AddField(CHALLENGE_EVENT_SHIFT_TYPE_PARAM, shiftType);
        return json;
    }
    
    //specified by game version
    public void Deserialize(JSONObject data, string version){
        // Version "1.0" data uses the long key names; any other version string uses the short
        // keys. Because this is a struct, the call fills only the variable it is made on, not
        // copies taken earlier.
        if(version.Equals("1.0")){
            time = (float)JSONObject.GetNumber(data.GetField("time"));
            gear = (int)JSONObject.GetNumber(data.GetField("gear"));
            distance = (float)JSONObject.GetNumber(data.GetField("distance"));
            eventType = JSONObject.GetString(data.GetField("type"));
            shiftType = JSONObject.GetString(data.GetField("shiftType"));
        } else {
            time = (float)JSONObject.GetNumber(data.GetField(CHALLENGE_EVENT_TIME_PARAM));
            gear = (int)JSONObject.GetNumber(data.GetField(CHALLENGE_EVENT_GEAR_PARAM));
            distance = (float)JSONObject.GetNumber(data.GetField(CHALLENGE_EVENT_DISTANCE_PARAM));
            eventType = JSONObject.GetString(data.GetField(CHALLENGE_EVENT_EVENT_TYPE_PARAM));
            shiftType = JSONObject.GetString(data.GetField(CHALLENGE_EVENT_SHIFT_TYPE_PARAM));
        }
    }
}
