/*
 * Forwards the dialog's OK and Cancel presses as queued events, passing this dialog's GameObject
 * along.
 */
using UnityEngine;

public class PopupDialogScript : MonoBehaviour {

    void OKPressed()
    {
		BRATEVELEventManager.Instance.QueueEvent("OKPopupButtonPressed", this.gameObject);
    }

    void CancelPressed()
    {
		BRATEVELEventManager.Instance.QueueEvent("CancelButtonPressed", this.gameObject);
    }
}
