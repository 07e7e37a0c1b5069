/*
 * Keeps an ordered list of popup GameObjects, builds popups from Resources prefabs (text, button
 * targets, camera) and passes most of them to AddPopup for queuing. Showing a popup always goes
 * through AnimateAndActivatePopup, which hides the previously active popup, activates the new one,
 * restarts its animation and queues a "PopupsOnScreen" event. When the shown popup is removed, the
 * entry at index 0 is promoted, and once the list is empty "PopupsOffScreen" is queued. While
 * DoNotDisplayPopups is true, added popups are queued but kept inactive. Popups marked MenuPopup
 * are destroyed as a group before another menu popup or the multi-button dialog is built.
 */
using UnityEngine;
using System.Collections;
using Com.BRATEVEL.BRATEVELLib.Networking;
using System.Collections.Generic;

public class PopupManager : MonoBehaviour
{
	/// <summary>
	/// The popup currently shown, or null; only AnimateAndActivatePopup, RemovePopupFromList and
	/// DestroyMenuPopups change it.
	/// </summary>
	private GameObject activePopup;
	private bool doNotDisplayPopups = false;
	public bool DoNotDisplayPopups
	{
		get
		{
			return doNotDisplayPopups;
		}
		// Clearing the flag shows the entry at index 0, because AddPopup left every popup added
		// while the flag was set inactive. Setting it to true hides nothing that is already on
		// screen.
		set
		{
			doNotDisplayPopups = value;
			if (doNotDisplayPopups == false && popupList.Count > 0)
			{
				GameObject popup = popupList[0] as GameObject;
				AnimateAndActivatePopup(popup);
				if(HasPopups) BRATEVELEventManager.Instance.QueueEvent ("PopupsOnScreen", popup.GetComponent<BasePopupScript>().popupType);
			}
		}
	}
	
	/// <summary>
	/// Every tracked popup in queue order. New popups are appended, while re-added and
	/// bottom-inserted popups go to index 0, the entry promoted when the shown one is removed.
	/// </summary>
	private ArrayList popupList = new ArrayList();
	/// <summary>
	/// Holds only the last popup from CreateNoButtonPopup or CreateArrowPopup; those popups are
	/// never queued.
	/// </summary>
	private GameObject curPopup;
	public GameObject ActivePopup
	{
		get
		{
			return activePopup;
		}
	}
	
	// Raycast camera for UI messages
	public Camera popupCamera;
	
	// String names
	private string popupTitleObjectName = "MessageBoxTitle";
	/// <summary>
	/// These values are matched against GameObject tags, not object names, by FindChildByTag and
	/// CreateNoButtonPopup.
	/// </summary>
	private string popupMessageObjectName = "MessageBoxMessage";
	private string popupOkText = "MessageBoxOkText";
	private string popupCancelText = "MessageBoxCancelText";
	
	/// <summary>
	/// The "leveledUp" listener added here is detached in OnDestroy, so the event manager keeps no
	/// reference to a destroyed manager.
	/// </summary>
	void Start()
	{
		BRATEVELEventManager.Instance.AddListener(LevelUp, "leveledUp");
	}

	void OnDestroy()
	{
		BRATEVELEventManager.Instance.DetachListener(LevelUp, "leveledUp");
	}
	
	public bool HasPopups
	{
		get
		{
			return popupList.Count > 0;
		}
	}
	
	/// <summary>
	/// False while display is suppressed, even if popups are queued.
	/// </summary>
	public bool HasVisiblePopups
	{
		get
		{
			return HasPopups && !DoNotDisplayPopups;
		}
	}

	/// <summary>
	/// Event handler for "leveledUp": queues the level-up popup and, from player level 5 upward,
	/// also asks for a store review on every level gained.
	/// </summary>
	public bool LevelUp (object sender)
	{
		this.CreateLevelUpPopup ();
		if (PlayerManager.ActiveProfile.PlayerLevel >= 5) {
			Debug.Log ("Prompt for review");
			EtceteraAndroid.askForReviewNow ("Please Rate DRW!", "Please rate Drag Racer World and keep the free updates coming!", GameParameters.APP_ID);
		}
		return false;
	}

	/// <summary>
	/// Reads the type from the shown popup's BasePopupScript, and returns None when nothing is
	/// shown.
	/// </summary>
	public ePopupType ActivePopupType
	{
		get
		{
			if(activePopup)
			{
				return activePopup.GetComponent<BasePopupScript>().PopupType;
			}
			else
			{
				return ePopupType.None;
			}
		}
	}
	
	/// <summary>
	/// Removing a popup that is not in the list still clears activePopup if it matched, and still
	/// queues "PopupsOffScreen" when the list is empty. The caller keeps ownership of the
	/// GameObject; nothing is destroyed here.
	/// </summary>
	public void RemovePopupFromList(GameObject popup)
	{
		if(activePopup == popup)
		{
			activePopup = null;
		}
		
		if(popupList.Contains(popup))
		{
			popupList.Remove(popup);
			
			if(popupList.Count > 0)
			{
				activePopup = popupList[0] as GameObject;
				
				AnimateAndActivatePopup(activePopup);
			}
		}
		
		if(!HasPopups) BRATEVELEventManager.Instance.QueueEvent ("PopupsOffScreen");
	}
	
	/// <summary>
	/// Callers must pass a popup carrying BasePopupScript. The previous popup is deactivated before
	/// activePopup is replaced, so at most one popup shown through here is active at a time.
	/// </summary>
	private void AnimateAndActivatePopup(GameObject popup)
	{
		if(activePopup != null)
		{
		    activePopup.SetActiveRecursively(false);
		}
		activePopup = popup;
		activePopup.SetActiveRecursively(true);
		AnimatedPopupScript scr = activePopup.GetComponentInChildren<AnimatedPopupScript>();
		if(scr)
		{
			scr.ResetAnimation();
			scr.PlayAnimation();
		}
		if(HasPopups) BRATEVELEventManager.Instance.QueueEvent ("PopupsOnScreen", popup.GetComponent<BasePopupScript>().popupType);
	}
	
	/// <summary>
	/// Only popups that contain a tk2dButton named "Close popup button" can be closed this way; any
	/// other popup is left untouched.
	/// </summary>
	public void CloseActivePopup()
	{
		if(activePopup == null)
		{
			return;
		}
		
		bool hasSaveButton = false;
		foreach(tk2dButton g in activePopup.GetComponentsInChildren<tk2dButton>())
		{
			if(g.name.Equals("Close popup button"))
			{
				hasSaveButton = true;
				break;
			}
		}
		
		if(hasSaveButton)
		{
			CloseButtonPressed();
		}
	}
	
	/// <summary>
	/// The first queued popup is shown immediately, and later ones wait inactive until the ones in
	/// front are removed. For example, adding A and then B shows A and hides B; removing A then
	/// promotes and shows B.
	/// </summary>
	public void AddPopup(GameObject popup, bool destroyCurrent)
	{	
		Debug.Log ("~~~~~~ ADDING POPUP: " + popup.name);
		
		if (popupList.Contains(popup))
		{
			popupList.Remove(popup);
			popupList.Insert(0, popup);
		}
		else
		{
			popupList.Add (popup);
		}
		
		// The popup stays queued, so clearing DoNotDisplayPopups later can bring it up.
		if(DoNotDisplayPopups)
		{
			Debug.Log("popup not being shown because DoNotDisplayPopups is true");
			popup.SetActiveRecursively(false);
			return;
		}
		
		if(popupList.Count == 1)
		{
			AnimateAndActivatePopup(popup);
		}
		else
		{
			popup.SetActiveRecursively(false);
		}
		
		
		if(HasPopups) BRATEVELEventManager.Instance.QueueEvent ("PopupsOnScreen", popup.GetComponent<BasePopupScript>().popupType);
	}
	
	/// <summary>
	/// A new popup goes to index 0 and is shown at once over the current one. A popup already in
	/// the list keeps its position but is reactivated with its animation reset before being shown.
	/// </summary>
	public void InsertPopupAtBottom(GameObject popup)
	{
		if (popupList.Contains(popup))
		{
			popup.SetActiveRecursively(true);
			popup.GetComponentInChildren<AnimatedPopupScript>().ResetAnimation();
		}
		else
		{
			popupList.Insert(0, popup);
		}
		
		AnimateAndActivatePopup(popup);
		if(HasPopups) BRATEVELEventManager.Instance.QueueEvent ("PopupsOnScreen", popup.GetComponent<BasePopupScript>().popupType);
	}
	
	/// <summary>
	/// The reference is saved first because RemovePopupFromList nulls or replaces activePopup
	/// before the object is destroyed.
	/// </summary>
	public void DestroyActivePopup()
	{
		GameObject tempActivePopup = activePopup;
		RemovePopupFromList(activePopup);
		Object.DestroyObject(tempActivePopup);
	}
	
	/// <summary>
	/// Every queued popup must carry BasePopupScript, since each non-null entry's type is read.
	/// </summary>
	public void DestroyMenuPopups()
	{
		// Matches are collected first so that popupList is not shrunk while it is walked by index.
		ArrayList listOfPopupsToDestroy = new ArrayList();
		
		for(int i = 0; i < popupList.Count; ++i)
		{
			GameObject popup = (GameObject)popupList[i];
			if(popup != null && popup.GetComponent<BasePopupScript>().PopupType == ePopupType.MenuPopup)
			{
				listOfPopupsToDestroy.Add(popup);
			}
		}
		
		foreach(GameObject g in listOfPopupsToDestroy)
		{
			if(popupList.Contains(g))
			{
				// Each destroyed menu popup is reactivated and moved under this manager before
				// Destroy.
				g.SetActiveRecursively(true);
				g.transform.parent = this.transform;
				popupList.Remove(g);
				if(activePopup == g)
				{
					activePopup = null;
				}
				
				Debug.Log("DESTROYED POPUP: " + g);
				Destroy(g);
			}
		}
		// Promotes the next queued popup only if the shown one was among those destroyed and
		// display is not suppressed.
		if(activePopup == null && popupList.Count > 0 && !DoNotDisplayPopups)
		{
			AnimateAndActivatePopup(popupList[0] as GameObject);
		}
		
		if(!HasPopups) BRATEVELEventManager.Instance.QueueEvent ("PopupsOffScreen");
	}
	
	/// <summary>
	/// Clears all menu popups, then instantiates the prefab under delegateObj and queues it as a
	/// MenuPopup, so the next call to DestroyMenuPopups removes it.
	/// </summary>
	public GameObject CreateMenuPopup(string popupLocation, GameObject delegateObj)
	{
		DestroyMenuPopups();
		
		// Instantiated objects get "(Clone)" appended to their name, so "UI/StorePopup" is matched
		// against a popup named "StorePopup(Clone)".
		string newPopupName = popupLocation.Replace("UI/", string.Empty);
		foreach (GameObject g in popupList)
		{
		    if (g != null && g.name == (newPopupName + "(Clone)"))
		    {
			    Destroy(g);
			    break;
		    }
		}
		
		GameObject tutorialPopup = (GameObject)(Instantiate(Resources.Load(popupLocation)));
		tutorialPopup.transform.parent = delegateObj.transform;
		
		tutorialPopup.GetComponent<BasePopupScript>().PopupType = ePopupType.MenuPopup;
		// Every button targets the new popup itself, except "Close popup button", which targets
		// this manager's GameObject instead.
		tk2dButton[] buttons = tutorialPopup.GetComponentsInChildren<tk2dButton>();
		foreach(tk2dButton b in buttons)
		{
			b.targetObject = tutorialPopup;
			if(b.name.Equals("Close popup button"))
			{
				b.targetObject = gameObject;
			}
		}
		
		AddPopup(tutorialPopup, false);
		
		return tutorialPopup;
	}
	
	public GameObject CreateGenericPopup(string titleText, string messageText)
	{
		// The four-string call resolves to the overload that takes event messages, so "OK" and
		// "Cancel" become the ok and cancel event messages and the labels fall back to "OK" and
		// "Cancel".
		return CreateGenericPopup(titleText, messageText, "OK", "Cancel");
	}
	
	public GameObject CreateGenericPopupCustomButtons(string titleText, string messageText, string okButtonText, string cancelButtonText)
	{
		return CreateGenericPopup(titleText, messageText, okButtonText, cancelButtonText, null, null);
	}
	
	public GameObject CreateGenericPopup(string titleText, string messageText, string okEventMessage, string cancelEventMessage)
	{
		return CreateGenericPopup(titleText, messageText, "OK", "Cancel", okEventMessage, cancelEventMessage);
	}
	
	public GameObject CreateGenericPopupNoCancel(string titleText, string messageText)
	{
		return CreateGenericPopup(titleText, messageText, "OK", null, null, null);
	}
	
	public GameObject CreateGenericPopupNoCancel(string titleText, string messageText, string okEventMEssage)
	{
		return CreateGenericPopup(titleText, messageText, "OK", null, okEventMEssage, null);
	}
	
	/// <summary>
	/// A null or empty cancelButtonText selects the prefab without a cancel button. Null event
	/// messages are passed through unchanged to GenericConfirmationPopup.
	/// </summary>
	public GameObject CreateGenericPopup(string titleText, string messageText, string okButtonText, string cancelButtonText, string okEventMessage, string cancelEventMessage)
	{
		GameObject popup;
		if (string.IsNullOrEmpty(cancelButtonText))
		{
			popup =  (GameObject)(Instantiate(Resources.Load("UI/PopupDialogNoCancel")));
		}
		else
		{
		    popup =  (GameObject)(Instantiate(Resources.Load("UI/PopupDialog")));
			// FindChildByTag only finds active objects, so all text lookups here must happen
			// before AddPopup, which may deactivate the popup.
			tk2dTextMesh cancelText = FindChildByTag(popup, popupCancelText).GetComponent<tk2dTextMesh>();
			cancelText.text = cancelButtonText;
			// Commit is needed after each tk2dTextMesh text change for the new text to be applied.
			cancelText.Commit();
        }
		
		SetPopupCamera(popup);
		
		tk2dTextMesh okText = FindChildByTag(popup, popupOkText).GetComponent<tk2dTextMesh>();
		okText.text = okButtonText;
		okText.Commit();
		
		popup.transform.parent = this.gameObject.transform;
		
		GenericConfirmationPopup gcpScript = popup.GetComponentInChildren<GenericConfirmationPopup>();
		gcpScript.okMessage = okEventMessage;
		gcpScript.cancelMessage = cancelEventMessage;
		
		SpriteText title = FindChildByTag(popup, popupTitleObjectName).GetComponent<SpriteText>();
		SpriteText message = FindChildByTag(popup, popupMessageObjectName).GetComponent<SpriteText>();
		
		title.Text = titleText;
		message.Text = messageText;
		
		AddPopup(popup, false); 
        
        return popup;
	}

	// This popup is used when the version of the game being updated is outdated
	// Sends us off to wherever we need to go to update the game
	public GameObject CreateUpdatePopup()
	{
		// Uses the event-message overload with an empty cancel event. The default "Cancel" label
		// is non-empty, so the two-button dialog is used.
		return CreateGenericPopup("Update Version", GameParameters.VERSION_UPDATE_MESSAGE, "UpdateGameVersion", string.Empty);
	}
	
	public GameObject CreateDailyChallengePopup(eDailyChallengePopupType popupType, DailyChallenge dailyChallenge, string challengeDescription, string okTitle, string cancelTitle, string okPressed, string cancelPressed)
	{
		string popupLocation = "UI/";
		// An unlisted popupType leaves the path as "UI/" alone.
		switch (popupType) 
		{
			case eDailyChallengePopupType.START:
				popupLocation += "Daily Challenge time standard Popup Green surround";
				break;
			case eDailyChallengePopupType.WIN:
				popupLocation += "Daily Challenge Popup Green surround";
				break;
			case eDailyChallengePopupType.LOSE:
				popupLocation += "Daily Challenge Popup Green surround lose";
				break;
			case eDailyChallengePopupType.REMINDER:
				popupLocation += "Daily Challenge time running out Popup Green surround";
				break;
			case eDailyChallengePopupType.MISSED:
				popupLocation += "Daily Challenge Popup Green Day Reset";
				break;
			case eDailyChallengePopupType.PURCHASE:
				popupLocation += "Daily Challenge Popup";
				break;
		}
		
	    GameObject popup =  (GameObject)(Instantiate(Resources.Load(popupLocation)));
		
		GenericConfirmationPopup gcpScript = popup.GetComponentInChildren<GenericConfirmationPopup>();
		gcpScript.okMessage = okPressed;
		gcpScript.cancelMessage = cancelPressed;
		
		DailyChallengePopup dcpScript = popup.GetComponentInChildren<DailyChallengePopup>();
		
		SpriteText title = FindChildByTag(popup, popupTitleObjectName).GetComponent<SpriteText>();
		title.Text = challengeDescription;
		
		GameObject message = FindChildByTag(popup, popupMessageObjectName);
		// The message child is optional, so prefabs without one only get the title.
		if(message != null)
		{
			message.GetComponent<SpriteText>().Text = "Race a " + dailyChallenge.CarName + " and win!";
		}
		
		CarManager carManager = ManagerFactory.Instance.CarManager;
		
		// The car is placed at the popup's car anchor with zero local offset and scaled to 0.8 on
		// x and y.
		GameObject carObject = carManager.LoadCarByFakeName(dailyChallenge.CarName);
		carObject.transform.parent = dcpScript.CarPositionTransform;
		carObject.transform.localPosition = Vector3.zero;
		carObject.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
		carManager.PaintCar(carObject, dailyChallenge.CarColor);
		
		Transform[] transforms = carObject.GetComponentsInChildren<Transform>();
		
		// GetComponentsInChildren includes the car's root, so the whole car hierarchy is moved to
		// "PopupLayer".
		foreach (Transform t in transforms)
		{
			t.gameObject.layer = LayerMask.NameToLayer("PopupLayer");
		}
		
		SetPopupCamera(popup);
		
		popup.transform.parent = this.gameObject.transform;
		
		tk2dButton[] buttons = popup.GetComponentsInChildren<tk2dButton>();
		foreach(tk2dButton b in buttons)
		{
			b.targetObject = popup;
			if(b.name.Equals("Close popup button"))
			{
				b.targetObject = gameObject;
			}
		}
		
		AddPopup(popup, true); 
        
        return popup;
	}
	
	public GameObject CreateQuitPopup()
	{
		return CreateGenericPopup("Quit Drag Racer World?", "Are you sure you want to quit?", "QuitOKButtonPressed", string.Empty);
	}
	
	public GameObject CreateInfoPopup(string titleText, string messageText)
	{
		// Unlike the generic dialogs, this popup is not parented under the manager.
		GameObject popup = (GameObject)(Instantiate(Resources.Load("UI/PopupInfoDialog")));
		popup.GetComponentInChildren<TextDialogScript>().SetText(titleText, messageText);
		
		SetPopupCamera(popup);
		
		AddPopup(popup, false);
		
		return popup;
	}
	
	/// <summary>
	/// The dialog is built and wired but never queued, so the caller must show and remove it.
	/// </summary>
	public GameObject CreateMultiButtonPopup(string titleText, string messageText, string btn1Text, string btn2Text, string btn3Text, string btn1Msg, string btn2Msg, string btn3Msg)
	{
		DestroyMenuPopups();
		
		GameObject popup = (GameObject)(Instantiate(Resources.Load("UI/PopupMultiButtonDialog")));
		MultiButtonDialogScript mCtrl = popup.GetComponentInChildren<MultiButtonDialogScript>();
		mCtrl.SetText(titleText, messageText, btn1Text, btn2Text, btn3Text);
		mCtrl.SetMessages(btn1Msg, btn2Msg, btn3Msg);
		
		SetPopupCamera(popup);
		
		return popup;
	}
	
	/// <summary>
	/// Neither queued nor given the popup camera. Tags are checked on each SpriteText directly, so
	/// no global lookup is involved.
	/// </summary>
	public GameObject CreateNoButtonPopup (string titleText, string messageText)
	{
		curPopup =  (GameObject)(Instantiate(Resources.Load("UI/SimplePopup")));
			
		SpriteText[] textComps = curPopup.GetComponentsInChildren<SpriteText>();
		
		foreach (SpriteText s in textComps)
		{
			if (s.gameObject.tag == popupTitleObjectName)
				s.Text = titleText;
			
			if (s.gameObject.tag == popupMessageObjectName)
				s.Text = messageText;
		}
		
		return curPopup;
	}
	
	public GameObject CreateArrowPopup()
	{
		curPopup = (GameObject)(Instantiate(Resources.Load ("UI/TutorialShiftArrow")));
		
		return curPopup;
	}
	
	public GameObject CreateLevelUpPopup()
	{
		GameObject popup =  (GameObject)(Instantiate(Resources.Load("UI/LevelUp")));
		
		SetPopupCamera(popup);
		
		popup.transform.parent = this.gameObject.transform;		
		
		AddPopup(popup, false);
		
		return popup;
	}
	
	/// <summary>
	/// Acts on the entry at index 0, which is not always activePopup, then destroys it.
	/// </summary>
	private void CloseButtonPressed()
	{
		GameObject popup = (GameObject)popupList[0];
		RemovePopupFromList(popup);
		Destroy(popup);
	}
	
	public GameObject CreateCustomizeMenu(GameObject rootObj)
	{
		return CreateMenuPopup("UI/popup menu custom buttons", rootObj);
	}	
	
	public GameObject CreateRaceMenu(GameObject rootObj)
	{
		return CreateMenuPopup("UI/popup menu race select", rootObj);
	}
	
	public void CreateStoreMenu(GameObject rootObj)
	{
		CreateMenuPopup("UI/StorePopup", rootObj);
	}
	
	public void CreateFacebookLoginPopup(GameObject rootObj, FacebookLoginPopup.LoginCallback callback = null)
	{
		GameObject popup = CreateMenuPopup("UI/FacebookLoginPopup", rootObj);
		
		FacebookLoginPopup loginPopup = popup.GetComponent<FacebookLoginPopup>();
		
		if(callback != null)
		{
			loginPopup.OnLoginComplete += callback;
		}
	}
	
	/// <summary>
	/// Goes through the PopupManager held by ManagerFactory rather than this instance.
	/// </summary>
	public void CreateConfirmationPopup(string titleText, string messageText)
	{
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel(titleText, messageText);
	}

	public void CreateSuccessPopup(string itemName)
	{
		CreateConfirmationPopup("Purchase Complete", "You have successfully purchased " + itemName);
	}
	
	public void CreateFailPopup(string itemName)
	{
		CreateConfirmationPopup("Purchase Failed", "You could not purchase " + itemName);
	}
	
	public void CreateFailPopupBuyMoreDRP(string itemName, string buyMoreEventMessage, string cancelEventMessage)
	{
		ManagerFactory.Instance.AnalyticsManager.ScreenVisitEvent("Purchase_Fail");
		CreateGenericPopup("Purchase Failed", "You could not purchase " + itemName + ".\n\nYou need more DRP to purchase this item.", "Get DRP", "Cancel", buyMoreEventMessage, cancelEventMessage);
	}
	
	public void CreateFailPopupBuyMoreCR(string itemName, string buyMoreEventMessage, string cancelEventMessage)
	{
		ManagerFactory.Instance.AnalyticsManager.ScreenVisitEvent("Purchase_Fail");
		CreateGenericPopup("Purchase Failed", "You could not purchase " + itemName + ".\n\nYou need more CR to purchase this item.", "Get CR", "Cancel", buyMoreEventMessage, cancelEventMessage);
	}
	
	public void CreateFailPopupBuyMoreDRP(string itemName, string buyMoreEventMessage)
	{
		ManagerFactory.Instance.AnalyticsManager.ScreenVisitEvent("Purchase_Fail");
		CreateFailPopupBuyMoreDRP(itemName, buyMoreEventMessage, string.Empty);
	}
	
	public void CreateFailPopupBuyMoreCR(string itemName, string buyMoreEventMessage)
	{
		ManagerFactory.Instance.AnalyticsManager.ScreenVisitEvent("Purchase_Fail");		
		CreateFailPopupBuyMoreCR(itemName, buyMoreEventMessage, string.Empty);
	}	
	
	public void CreateCarClassPopup(GameObject rootObj)
	{
		CreateMenuPopup("UI/popup menu class buttons", rootObj);
	}
	
	/// <summary>
	/// Searches the whole scene for active objects with the tag and returns the first one under go.
	/// IsChildOf also counts go itself, and null is returned when nothing matches.
	/// </summary>
	private GameObject FindChildByTag(GameObject go, string tag)
	{
		GameObject[] ret = GameObject.FindGameObjectsWithTag(tag);
		
		for (int i = 0; i < ret.Length; i++)
		{
			// if parent is same as go, return ret
			if (ret[i].transform.IsChildOf(go.transform))
			{
				return ret[i];
			}
		}
		return null;
	}
		
	/// <summary>
	/// Gives every button in the popup the popup camera for its raycasts; buttons added after this
	/// call keep their own camera.
	/// </summary>
	private void SetPopupCamera(GameObject obj)
	{
		tk2dButton[] tk2dButtons = obj.GetComponentsInChildren<tk2dButton>();
        foreach (tk2dButton tk2dButton in tk2dButtons)
        {
            tk2dButton.viewCamera = popupCamera;
        }
	}
}
