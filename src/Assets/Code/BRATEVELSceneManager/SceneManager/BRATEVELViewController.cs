using UnityEngine;
using System.Collections;

using Com.BRATEVEL.UnityLib.SceneManager;

/// <summary>
/// Root component of a managed scene. The scene manager finds it by tag and matches it by
/// sceneName, so sceneName must equal the name the scene is loaded with.
/// </summary>
public class BRATEVELViewController : MonoBehaviour
{
    [SerializeField] private string sceneName = null;

    public string SceneName
    {
        get { return sceneName; }
    }

    /// <summary>
    /// Set for preloaded scenes. It makes RemoveScene hide the scene instead of destroying it.
    /// </summary>
    public bool CachedScene
    {
        get;
        set;
    }

    #region Unity Events

	protected virtual void Awake () 
    {
        // set the tag as a ViewController for identification and asset cleanup
        gameObject.tag = BRATEVELSceneManagerConstants.tVIEW_CONTROLLER;
        DebugUtils.Assert(!string.IsNullOrEmpty(SceneName), "The BRATEVELViewController component needs a scene name!");
	}

	// Use this for initialization
	protected virtual void Start () 
    {
	
	}
	
	// Update is called once per frame
	protected virtual void Update () 
    {
	
	}

    #endregion

    #region Virtual Events

    // ================== //
    // VIEW CONTROLLER
    // ================== //

    // This is called when a scene is transitioning to this one (i.e. from the loading scene)
    public virtual IEnumerator OnViewTransition(object data)
    {
        // The default takes one frame, so callers can always yield on it.
        yield return 0;
    }

	// Called after a scene is loaded and the scene is cached, or when a new scene is loaded and it will be displayed over the loading scene
	public virtual void OnViewCreate ()
	{
	}
	
    // Called when this scene is displayed over the top of something
    public virtual void OnViewDisplay()
    {

    }

    // At this point, the scene is still a child of the scene manager and exists in memory
    public virtual void OnViewWillHide()
    {

    }

    // The scene will be destroyed after this is called
    public virtual void OnViewRemove()
    {
    
    }

	// ================== //
	// VIEW
	// ================== //
	
	// The view it is visible
	public virtual void OnViewWillEnable ()
	{
	}
	
	// The view child is visible
	public virtual void OnViewEnabled ()
	{
	}
	
	// The view child is no longer visible
	public virtual void OnViewWillDisable ()
	{
	}
	
	// The view child is not visible
	public virtual void OnViewDisabled ()
	{
	}

    #endregion
}
