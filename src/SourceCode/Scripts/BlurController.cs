/*
 * Swaps the texture on a material to a blur texture while NOS is held and puts the original back
 * on release or when the object is destroyed.
 */
using UnityEngine;

public class BlurController : BRATEVELComponent {
	
	public Texture2D blurTexture;
	public Material regularMaterial;
	private Texture2D regularTexture;
	
	// Use this for initialization
	void Start () {
		BRATEVELEventManager.Instance.AddListener(nosPressed, "nosPressed");
		BRATEVELEventManager.Instance.AddListener(nosReleased, "nosReleased");
		// Captured once so that release and OnDestroy can restore it.
		regularTexture = (Texture2D)regularMaterial.mainTexture;
	}
	
	void OnDestroy(){
		// The material is changed in place, so it is reset here to avoid keeping the blur texture
		// after this object is gone.
		regularMaterial.SetTexture("_MainTex", regularTexture);
		BRATEVELEventManager.Instance.DetachListener(nosPressed,"nosPressed");
		BRATEVELEventManager.Instance.DetachListener(nosReleased, "nosReleased");
	}
	
	bool nosPressed(object player){
		regularMaterial.SetTexture("_MainTex", blurTexture);
		return false;
	}
	
	bool nosReleased(object player){
		regularMaterial.SetTexture("_MainTex", regularTexture);
		return false;
	}
}
