using UnityEngine;

public class RootPopupOK : MonoBehaviour
{
    /// <summary>
    /// Event that we will send when the user presses an OK button.
    /// </summary>
    void OkPressed()
    {
		// Listeners hear ProfilePopupClosed before the popup is destroyed.
		BRATEVELEventManager.Instance.TriggerEvent("ProfilePopupClosed");
        // Destroy this object
        Destroy(gameObject);
    }
}
