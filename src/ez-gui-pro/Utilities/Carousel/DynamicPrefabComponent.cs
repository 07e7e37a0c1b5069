/*
 * Creates a copy of prefabObject as a child while enabled and destroys it on disable; Hide does
 * both, and OnEnable and OnDisable call it.
 */
using UnityEngine;

[System.Serializable]
public class DynamicPrefabComponent : MonoBehaviour {
	public GameObject	prefabObject;
	public bool			applyTransform		= true;
	public Vector3		loadedTransform		= new Vector3( 0f, 0f, 0f );
	public Vector3		loadedScale			= new Vector3( 0.8f, 0.8f, 1f );
	
	private GameObject	prefabInstance;
	
	private bool hasStarted = false;
	void Start() {
		hasStarted = true;
	}
	
	public void Hide(bool hide) {
		// Returns early if already in the requested state, so repeated calls never duplicate or
		// re-destroy the copy.
		if(!hide && prefabInstance != null || hide && prefabInstance == null)
			return;
			
		if(hide) {
			GameObject.Destroy(prefabInstance);
			prefabInstance = null;
		}else{
			prefabInstance = GameObject.Instantiate(prefabObject, Vector3.zero, Quaternion.identity) as GameObject;
			prefabInstance.transform.parent = this.transform;
			if( applyTransform ) {
				prefabInstance.transform.localPosition	= loadedTransform;
				prefabInstance.transform.localScale		= loadedScale;
			}
		}
	}
	
	void OnEnable() {
		// OnEnable runs before Start on first activation, so only later re-enables create a copy.
		if(!hasStarted)
			return;
		
		Hide(false);
	}
	
	void OnDisable() {
		Hide(true);
	}
}
