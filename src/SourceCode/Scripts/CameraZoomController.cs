/*
 * Shakes and zooms the background camera when NOS is pressed. The nosPressed event starts a
 * position shake on rootObject and sets the zoom-in flag. Update eases the orthographic size
 * toward cameraZoomSize each frame and moves the camera left by as much as the size has shrunk.
 * Once close to that size and the racer's NOS has run out, it switches to zooming back toward the
 * size recorded in Start. The flags are the only state shared between the event handler and
 * Update.
 */
using UnityEngine;
using System.Collections;

public class CameraZoomController : MonoBehaviour {


	public GameObject rootObject;
	public float cameraZoomSize;
	public float cameraZoomInterval;
	public float cameraShakeAmount;
	public float cameraShakeInterval;
	float originalCameraSize;
	bool triggerZoomInCamera = false;
	
	bool triggerZoomOutCamera = false;

	Camera backgroundCamera;
	GameObject playerSprite;
	
	RacerScript racerScript;
	
	Vector3 originalCamPosition; 
	
	// Use this for initialization
	void Start () {
		racerScript = GameObject.FindWithTag("playerSprite").GetComponentInChildren<RacerScript>() ;
		backgroundCamera = transform.GetComponent<Camera>();
		// Original position and size are the base that both zoom directions measure from.
		originalCamPosition = backgroundCamera.transform.position;
		originalCameraSize = backgroundCamera.orthographicSize;
		BRATEVELEventManager.Instance.AddListener(nosPressed, "nosPressed");
	}
	
	void OnDestroy(){
		BRATEVELEventManager.Instance.DetachListener(nosPressed, "nosPressed");
	}
	// Update is called once per frame
	void Update () {
		
		if(triggerZoomInCamera){
			zoomInCamera();
		}
		if(triggerZoomOutCamera){
			zoomOutCamera();
		}
	}
	
	
	
	bool nosPressed(object sender){
		shakeCamera();
		triggerZoomInCamera = true;
		return false;
	}
	
	void shakeCamera(){
		Hashtable ht = new Hashtable();
		// iTween reads its options by these string keys; the same amount shakes both axes.
		ht.Add("x", cameraShakeAmount); ht.Add("y", cameraShakeAmount);
		ht.Add("time", cameraShakeInterval);
		iTween.ShakePosition(rootObject, ht);
	}
	
	void zoomInCamera(){
		// Lerp with t = 2 × deltaTime closes a fixed fraction of the gap each frame (about 3% at
		// 60 fps), so the size only nears the target; the 3-unit margins below are what end each
		// phase.
		backgroundCamera.orthographicSize = Mathf.Lerp(backgroundCamera.orthographicSize , cameraZoomSize,Time.deltaTime/0.5f); 
		float newX = originalCamPosition.x-(originalCameraSize-backgroundCamera.orthographicSize);
		Vector3 newCamPosition = backgroundCamera.transform.position;
		newCamPosition.x = newX;
		backgroundCamera.transform.position = newCamPosition;
		
		// Example: original 10, zoom 5; the switch happens once the size is at or below 8 and NOS
		// is 0, so if NOS is still left it stays zoomed in.
		if(backgroundCamera.orthographicSize <= cameraZoomSize+3 && racerScript.NOS <= 0)
		{
			triggerZoomInCamera = false;
			triggerZoomOutCamera = true;
		}
	}
	
	void zoomOutCamera(){
			backgroundCamera.orthographicSize = Mathf.Lerp(backgroundCamera.orthographicSize , originalCameraSize,Time.deltaTime/0.5f);   
		float newX = originalCamPosition.x-(originalCameraSize-backgroundCamera.orthographicSize);
		Vector3 newCamPosition = backgroundCamera.transform.position;
		newCamPosition.x = newX;
		backgroundCamera.transform.position = newCamPosition;
		// Stops within 3 units of the original size and does not snap back, so size and x stay
		// slightly off the originals.
		if(backgroundCamera.orthographicSize >= originalCameraSize-3){
			triggerZoomOutCamera = false;
		}
	}
	
	
}
