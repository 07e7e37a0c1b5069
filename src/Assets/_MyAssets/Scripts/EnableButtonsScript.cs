/*
 * Switches every tk2dButton under this object on or off: the shared event manager's popup events
 * turn them off while popups are shown and back on afterward, and enabling or disabling this
 * component does the same.
 */
using UnityEngine;

public class EnableButtonsScript : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		BRATEVELEventManager.Instance.AddListener (PopupsOnScreen, "PopupsOnScreen");
		BRATEVELEventManager.Instance.AddListener (PopupsOffScreen, "PopupsOffScreen");
	}

	void OnDestroy ()
	{
		BRATEVELEventManager.Instance.DetachListener (PopupsOnScreen, "PopupsOnScreen");
		BRATEVELEventManager.Instance.DetachListener (PopupsOffScreen, "PopupsOffScreen");
	}

	void OnEnable ()
	{
		EnableAllButtons ();
	}

	void OnDisable ()
	{
		DisableAllButtons ();
	}

	bool PopupsOnScreen (System.Object obj)
	{
		// Unity reports a destroyed component as null, so a popup event that arrives after
		// destruction leaves the buttons alone.
		if (this != null) {
			DisableAllButtons ();
		}

		return false;
	}
	protected virtual bool PopupsOffScreen (System.Object obj)
	{
		if (this != null) {
			EnableAllButtons ();
		}
		
		return false;
	}


	private void EnableAllButtons ()
	{
		// Without the include-inactive flag, buttons on inactive children are skipped and keep
		// their current state.
		foreach (tk2dButton btn in GetComponentsInChildren<tk2dButton>()) {
			btn.buttonDeactivated = false;
		}
	}

	private void DisableAllButtons ()
	{
		foreach (tk2dButton btn in GetComponentsInChildren<tk2dButton>()) {
			btn.buttonDeactivated = true;
		}
	}

}
