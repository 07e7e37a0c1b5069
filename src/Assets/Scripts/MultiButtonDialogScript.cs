/*
 * Three-button dialog built on TextDialogScript. SetText fills the title, body and button labels,
 * and SetMessages stores one event name per button. Each button fires its stored event with this
 * GameObject, then destroys the dialog.
 */
using UnityEngine;
using Com.BRATEVEL.UI;

/// <summary>
/// This is a confirmation dialog class.
/// </summary>
public class MultiButtonDialogScript : TextDialogScript {
	public tk2dTextMesh butt1Mesh;
	public tk2dTextMesh butt2Mesh;
	public tk2dTextMesh butt3Mesh;
	string button1Msg;
	string button2Msg;
	string button3Msg;
	
	public void SetText(string title, string message, string butt1Text, string butt2Text, string butt3Text) {
		SetText(title, message);
		SetText(butt1Text, butt1Mesh);
		SetText(butt2Text, butt2Mesh);
		SetText(butt3Text, butt3Mesh);
	}
	
	public void SetMessages(string btn1Msg, string btn2Msg, string btn3Msg) {
		button1Msg = btn1Msg;
		button2Msg = btn2Msg;
		button3Msg = btn3Msg;
	}
	
	/// <summary>
	/// Null or empty labels leave the mesh's existing text untouched; others wrap at width 9.
	/// </summary>
	void SetText(string str, tk2dTextMesh mesh) {
		if(!string.IsNullOrEmpty(str)) {
			mesh.text = TextWrapper.Wrap(str, 9);
			mesh.Commit();
		}
	}
	
	void Button1Pressed() {
		SendEventAndDestroy(button1Msg);
	}
	
	void Button2Pressed() {
		SendEventAndDestroy(button2Msg);
	}
	
	void Button3Pressed() {
		SendEventAndDestroy(button3Msg);
	}
	
	void CancelPressed() {
		Destroy(gameObject);
	}
	
	/// <summary>
	/// A button whose message was never set through SetMessages fires nothing and only closes the
	/// dialog.
	/// </summary>
	void SendEventAndDestroy(string msg) {
		if(!string.IsNullOrEmpty(msg)) {
			BRATEVELEventManager.Instance.TriggerEvent(msg, gameObject);
		}
		Destroy(gameObject);
	}
}
