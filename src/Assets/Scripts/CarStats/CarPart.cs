/*
 * A MonoBehaviour for one optional car part, whose isEnabled flag decides whether its GameObject
 * is active. Start and OnEnable push the flag onto the GameObject. Serialize and Deserialize move
 * the name, the enabled and purchased flags and, when a tk2dSprite is attached, its RGB color to
 * and from a car_part_entry JSON object.
 */
using UnityEngine;

public class CarPart : MonoBehaviour {
    
    public bool isEnabled;
    bool isPurchased;
    public Color partColor = new Color(1.0f, 1.0f, 1.0f);
	
	public bool IsEnabled{
        get{
            return isEnabled;
        } 
        // Setting true activates the object and its children. Setting false only stores the flag;
        // the object goes inactive at the next Start or OnEnable.
        set{
            this.isEnabled = value;
            if(isEnabled){
                gameObject.SetActiveRecursively(true);
            }
        }
    }
	// Use this for initialization
	void Start () {
        gameObject.active = isEnabled;
	}
    /// <summary>
    /// If isEnabled is false, enabling the object switches it straight back off.
    /// </summary>
    void OnEnable(){
        gameObject.active = isEnabled;
    }
    
    //serialize to car_part_entry json object
    public JSONObject Serialize(){
        JSONObject jBasic = new JSONObject(JSONObject.Type.OBJECT);
        jBasic.AddField(DRWProtocol.CAR_PART_NAME, this.name);
        jBasic.AddField(DRWProtocol.CAR_PART_ENABLED, this.IsEnabled);
        jBasic.AddField(DRWProtocol.CAR_PART_PURCHASED, this.isPurchased);
        // Color is written only when a sprite exists, and the sprite's current color is cached
        // into partColor first.
        tk2dSprite sprite = gameObject.GetComponent(typeof(tk2dSprite)) as tk2dSprite;
        if(sprite){
            this.partColor = sprite.color;
            jBasic.AddField(DRWProtocol.CAR_PART_COLOR_R, this.partColor.r);
            jBasic.AddField(DRWProtocol.CAR_PART_COLOR_G, this.partColor.g);
            jBasic.AddField(DRWProtocol.CAR_PART_COLOR_B, this.partColor.b);
        }
        return jBasic;
    }
    public void Deserialize(JSONObject j){
        this.isEnabled = JSONObject.GetBoolean(j.GetField(DRWProtocol.CAR_PART_ENABLED));
        this.gameObject.active = this.isEnabled;
        this.isPurchased = JSONObject.GetBoolean(j.GetField(DRWProtocol.CAR_PART_PURCHASED));
        tk2dSprite sprite = gameObject.GetComponent(typeof(tk2dSprite)) as tk2dSprite;
        // The color fields are read only when a sprite exists, and alpha is left unchanged.
        if(sprite){
            this.partColor.r = (float)JSONObject.GetNumber(j.GetField(DRWProtocol.CAR_PART_COLOR_R));
            this.partColor.g = (float)JSONObject.GetNumber(j.GetField(DRWProtocol.CAR_PART_COLOR_G));
            this.partColor.b = (float)JSONObject.GetNumber(j.GetField(DRWProtocol.CAR_PART_COLOR_B));
            sprite.color = this.partColor;
        }
    }
}
