/*
 * Base for a scene's root UI object. On start it caches the tk2d buttons and carousels beneath it
 * and sets them from whether the popup manager has a visible popup. It then listens for
 * PopupsOnScreen and PopupsOffScreen events to disable and re-enable input while popups are shown.
 * The Root* methods hold the lifecycle work so that subclasses declaring their own Start can still
 * call RootStart, as both profile scripts do. A static PreviousRootScene, shared by every root,
 * tells GoBack where to return.
 */
using UnityEngine;

public abstract class BRATEVELRootBase : MonoBehaviour
{
	/// <summary>
	/// Static, so a value set while one root scene is up survives into the next root and is read by
	/// GoBack; NONE makes GoBack do nothing.
	/// </summary>
	private static SceneEnum previousScene = SceneEnum.NONE;
	private const string hudButtonTag = "HUDButton";
	public static SceneEnum PreviousRootScene
    {
		get
        {
			return previousScene;
		}		
		set
        {
            Debug.LogWarning("setting " + value);
			previousScene = value;
		}
	}		
	
	private tk2dButton[] buttonsArray;
	private CarouselContainer[] carouselArray;
		
	/// <summary>
	/// Carousels are cached only here, so until this runs ChangeButtonState skips them; the two
	/// listeners added here must be detached in RootOnDestroy with the same delegates and names.
	/// </summary>
	protected void RootStart()
	{	
		buttonsArray = gameObject.GetComponentsInChildren<tk2dButton>();
		carouselArray = gameObject.GetComponentsInChildren<CarouselContainer>();
		SetButtonState();
		BRATEVELEventManager.Instance.AddListener(PopupsOnScreen, "PopupsOnScreen");		
		BRATEVELEventManager.Instance.AddListener(PopupsOffScreen, "PopupsOffScreen");
	}

	protected void RootOnDestroy()
	{
		BRATEVELEventManager.Instance.DetachListener(PopupsOnScreen, "PopupsOnScreen");		
		BRATEVELEventManager.Instance.DetachListener(PopupsOffScreen, "PopupsOffScreen");
	}
	
	#region OnEnable / OnDisable handling
	
	/// <summary>
	/// In Unity OnEnable runs before Start, so on the first enable carouselArray is still null and
	/// only buttons, generic controls and gestures are switched.
	/// </summary>
	protected void RootOnEnable()
	{
		buttonsArray = gameObject.GetComponentsInChildren<tk2dButton>();
		SetButtonState();
	}
	
	protected void RootOnDisable()
	{
		buttonsArray = gameObject.GetComponentsInChildren<tk2dButton>();
        // Disabling the root destroys all menu popups through the popup manager.
        RemoveAllMenuPopups();
	}
	#endregion
	
	
	/// <summary>
	/// Three scenes need this root object passed to their own loaders; every other scene goes
	/// through LoadScene.
	/// </summary>
	protected void GoBack()
	{
        Debug.LogWarning("Going Back " + previousScene);
		if(previousScene != SceneEnum.NONE)
		{
					if(previousScene == SceneEnum.GARAGE_SCENE)
				    {
						ManagerFactory.Instance.SceneManager.LoadGarageScene(gameObject);
					}
					else if(previousScene == SceneEnum.DEALERSHIP_SCENE)
					{
						ManagerFactory.Instance.SceneManager.LoadDealershipScene(gameObject);
					}
					else if(previousScene == SceneEnum.POST_RACE_SCENE)
					{
						ManagerFactory.Instance.SceneManager.LoadPostRaceScene(gameObject);
						
					}
					else
					{
						ManagerFactory.Instance.SceneManager.LoadScene(previousScene);
					}
		}
	}
	#region popup handling
	
	protected virtual bool PopupsOnScreen(object obj)
	{
		// we want this object to be destroyed on scene transitions, but we also want to be able to
		// (for now anyway) use the scene manager so we can't attach it in OnEnabled / OnDisabled
		if(this != null)
		{
			// obj must be a boxed int or the unboxing cast throws; 1 keeps HUD-tagged buttons
			// usable, any other value disables them too. The handler returns false in every case.
			bool keepHUDButtonsEnabled = (int)obj == 1;
			DisableAllButtons(keepHUDButtonsEnabled);
		}
		return false;	
	}
	
	protected virtual bool PopupsOffScreen(object obj)
	{
		// Unity's overloaded null check makes this skip the work once the root is destroyed but
		// the listener is still attached.
		if(this != null)
		{
			EnableAllButtons();
		}
		return false;		
	}
	
	#endregion
	
	
	private void RemoveAllMenuPopups()
    {
        ManagerFactory.Instance.PopupManager.DestroyMenuPopups();
    }
	
	
	private void SetButtonState()
	{
		PopupManager popupManager = ManagerFactory.Instance.PopupManager;
		
		if( popupManager.HasVisiblePopups == true)
		{
			DisableAllButtons();
		}
		else
		{ 
			EnableAllButtons();
		}
	}

	public void DisableAllButtons(bool keepHUDButtonsEnabled=false)
	{
		buttonsArray = gameObject.GetComponentsInChildren<tk2dButton>();
		ChangeButtonState(false,keepHUDButtonsEnabled);
	}
	
	public void EnableAllButtons()
	{
		buttonsArray = gameObject.GetComponentsInChildren<tk2dButton>();
		ChangeButtonState(true,true);
	}
			

	/// <summary>
	/// Example with isEnabled false and keepHUDButtonsEnabled true: an active HUD-tagged button is
	/// first deactivated, then set back to usable, while an active untagged one stays deactivated.
	/// Carousels holding one item or fewer are left as they are, and the FingerGestures switch is
	/// global rather than limited to this root.
	/// </summary>
	void ChangeButtonState(bool isEnabled, bool keepHUDButtonsEnabled)
	{
		if (buttonsArray != null)
		{
			foreach(tk2dButton button in buttonsArray)
			{	
                if(button.gameObject.active)
                    button.buttonDeactivated = !isEnabled;
                if (keepHUDButtonsEnabled == true && 
                    button != null && 
                    button.tag == hudButtonTag)
                {
                    button.buttonDeactivated = false;
                }
			}
		}
		
		
		if (carouselArray != null)
		{
			foreach (CarouselContainer carousel in carouselArray)
			{
				if (carousel.Count > 1)
				{
					carousel.controlIsEnabled = isEnabled;
				}
			}
		}
		
		// Fetched fresh on every call, unlike the carousels cached in RootStart.
		AutoSpriteControlBase[] genericButtons = (gameObject.GetComponentsInChildren<AutoSpriteControlBase>() as AutoSpriteControlBase[]);
		foreach(AutoSpriteControlBase button in genericButtons)
		{
			button.controlIsEnabled = isEnabled;
		}		
		
		FingerGestures.Instance.IsGesturesEnabled = isEnabled;
	}
	void EnableHUDButttons()
	{
	}
	
	#region MonoBehaviour Methods
	void Start () {
		RootStart();
	}
	
	void OnDestroy()
	{
		RootOnDestroy();
	}
		void OnEnable()
	{
		RootOnEnable();
	}
	
	void OnDisable()
	{
		RootOnDisable();
	}
	#endregion		
	
	public virtual void BackButtonPressed()
	{
		
	}
		
}
