/*
 * Groups CarPart children under one named list and moves them to and from a car_part_list_entry
 * JSON object. Both directions include inactive children, so disabled parts are saved and restored
 * too.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarPartList : MonoBehaviour {
    public string ListName{
        get{
            return name;
        }
    }
    //serialize to car_part_list_entry json object
    public JSONObject Serialize(){
        JSONObject jBasic = new JSONObject(JSONObject.Type.OBJECT);
        jBasic.AddField(DRWProtocol.CAR_PART_LIST_NAME, this.name);
        JSONObject jList = new JSONObject(JSONObject.Type.ARRAY);
        List<CarPart> l = new List<CarPart>();
        l.AddRange(this.GetComponentsInChildren<CarPart>(true));
        foreach(CarPart p in l){
            jList.Add(p.Serialize());
        }
        jBasic.AddField(DRWProtocol.CAR_PART_LIST, jList);
        
        return jBasic;
    }
    
    //deserialize from car_part_list_entry json object
    public void Deserialize(JSONObject j){
        JSONObject jParts = j.GetField(DRWProtocol.CAR_PART_LIST);
        List<CarPart> l = new List<CarPart>();
        l.AddRange(this.GetComponentsInChildren<CarPart>(true));
        // Each JSON entry goes to the first child with the same name. Entries with no matching
        // child are skipped, and parts missing from the JSON keep their state.
        foreach(JSONObject jPart in jParts.list){
            string partName = JSONObject.GetString(jPart.GetField(DRWProtocol.CAR_PART_NAME));
            foreach(CarPart p in l){
                if(p.name.Equals(partName)){
                    p.Deserialize(jPart);
                    break;
                }
            }
        }
    }
}
