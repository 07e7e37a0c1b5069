/*
 * Confirmation popup: OK or Cancel fires its matching event name, if set, with this popup's
 * GameObject as sender, then destroys the popup.
 */
using UnityEngine;
using Com.BRATEVEL.TouchCore;
using Com.BRATEVEL.UI;

public class GenericConfirmationPopup : BasePopupScript {
	
	public string okMessage = string.Empty;
	public string cancelMessage = string.Empty;
	
	void OKPressed() {
		if(!string.IsNullOrEmpty(okMessage)) {
			BRATEVELEventManager.Instance.TriggerEvent(okMessage, gameObject);
		}
		Destroy(gameObject);
	}
	
	void CancelPressed() {
		if(!string.IsNullOrEmpty(cancelMessage)) {
			BRATEVELEventManager.Instance.TriggerEvent(cancelMessage, gameObject);
		}
		Destroy(gameObject);
	}
}
