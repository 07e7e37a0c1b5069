/*
 * Tracks additively loaded scenes, each represented by a BRATEVELViewController on a root object
 * tagged as a view controller, and shows at most one of them as CurrentScene. A load starts an
 * additive async load and a coroutine that waits for it. The coroutine then registers the matching
 * root in loadedScenes, calls OnViewCreate, and either hands the scene to the caller's delegate or
 * displays it. Displaying a scene first removes the current one, hiding it if cached and
 * destroying it otherwise, then enables the new one. LoadingScene must be assigned before any
 * loading-screen transition, since those display it while the load runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Com.BRATEVEL.UnityLib.SceneManager;

public class BRATEVELSceneManager : MonoBehaviour 
{
    /// <summary>
    /// Scenes loaded by PreloadScenes; once loading finishes each is registered, marked cached and
    /// hidden, so displaying it later only re-enables it.
    /// </summary>
    [SerializeField] private string[] preloadSceneNames = null;
    /// <summary>
    /// Registry searched by GetSceneByName; scenes enter it after a load or preload and leave it
    /// only when a non-cached scene is removed.
    /// </summary>
    private IList<BRATEVELViewController> loadedScenes = new List<BRATEVELViewController>();

	// Use this for initialization
	private void Awake() 
    {
        // nothing is displayed by default
        CurrentScene = null;
	}

    /// <summary>
    /// Changed only through DisplayScene, HideScene and RemoveScene; null means no managed scene is
    /// displayed.
    /// </summary>
    public BRATEVELViewController CurrentScene
    {
        get;
        protected set;
    }

    /// <summary>
    /// Displayed by ShowLoadingScene and LoadUnmanagedScene while a load runs; both assert that it
    /// is set.
    /// </summary>
    public BRATEVELViewController LoadingScene
    {
        get;
        set;
    }

    /// <summary>
    /// All loads start at once and the delegate receives the fraction finished. With no names
    /// configured, the delegate is called once with 1.0 so a caller waiting for full progress still
    /// continues.
    /// </summary>
    public void PreloadScenes(BRATEVELSceneManagerConstants.ProgressDelegate loadingDelegate)
    {
        if(preloadSceneNames == null || preloadSceneNames.Length == 0)
        {
            if( loadingDelegate != null )
            {
                loadingDelegate(1.0f);
            }

            return;
        }

        AsyncOperation[] loadOps = new AsyncOperation[preloadSceneNames.Length];

        for(int i = 0; i < preloadSceneNames.Length; ++i)
        {
            string sceneName = preloadSceneNames[i];

            loadOps[i] = Application.LoadLevelAdditiveAsync(sceneName);
        }

        StartCoroutine(PreloadScenesPrivateImpl(loadOps, loadingDelegate));
    }

    /// <summary>
    /// Clears CurrentScene only when the hidden scene is the displayed one, so hiding another scene
    /// leaves the current display in place.
    /// </summary>
    public void HideScene(BRATEVELViewController vc)
    {
        vc.OnViewWillHide();
        DisableScene(vc);

        if( CurrentScene == vc )
        {
            CurrentScene = null;
        }
    }

    /// <summary>
    /// The previous scene is removed before the new one is enabled, so at most one managed scene is
    /// displayed; OnViewDisplay runs after activation.
    /// </summary>
    public void DisplayScene(BRATEVELViewController vc)
    {
        if(CurrentScene != null)
        {
            RemoveScene(CurrentScene);
        }

        CurrentScene = vc;

        EnableScene(vc);
        vc.OnViewDisplay();
    }

    public void DisplayScene(string sceneName)
    {
        BRATEVELViewController vc = GetSceneByName(sceneName);
        // Only finds scenes already in loadedScenes; LoadScene handles a scene that may still need
        // loading.
        DebugUtils.Assert(vc != null, "Cannot display a scene by name if it is not already loaded");

        DisplayScene(vc);
    }

    // sets the current scene to null when finished
    public void RemoveScene(BRATEVELViewController vc)
    {
        // Cached scenes are only deactivated and stay in loadedScenes for reuse. Other scenes get
        // OnViewRemove, are destroyed and are dropped from the registry, so a later LoadScene
        // loads them again.
        if(vc.CachedScene)
        {
            HideScene(vc);
        }
        else
        {
            vc.OnViewRemove();
            Destroy(vc.gameObject);

            loadedScenes.Remove(vc);
        }

        CurrentScene = null;
    }

    public void EnableScene(BRATEVELViewController vc)
    {
        vc.OnViewWillEnable();
        // The Will hooks run before the active state changes and the other hooks run after it;
        // DisableScene keeps the same order.
        vc.gameObject.SetActiveRecursively(true);
        vc.OnViewEnabled();
    }

    public void DisableScene(BRATEVELViewController vc)
    {
        vc.OnViewWillDisable();
        vc.gameObject.SetActiveRecursively(false);
        vc.OnViewDisabled();
    }

    /// <summary>
    /// Shows the loading scene, loads the target, lets it run OnViewTransition with data, and only
    /// then displays it, which removes the loading scene as the current one.
    /// </summary>
    public void LoadingTranstionToScene(string scene, object data)
    {
        ShowLoadingScene();

        LoadScene(scene, delegate(BRATEVELViewController vc)
        {
            StartCoroutine(LoadingTransitionToScenePrivateImpl(vc, data));
        });
    }

    /// <summary>
    /// A delegate replaces the automatic DisplayScene and leaves display to the caller. For a scene
    /// that is already registered, the delegate or the display runs immediately; otherwise it runs
    /// after the async load completes.
    /// </summary>
    public void LoadScene(string sceneName, SceneLoadedDelegate sceneLoadedDelegate)
    {
        DebugUtils.Assert(!string.IsNullOrEmpty(sceneName), "Must specify a scene name to load");

        BRATEVELViewController sceneToLoad = GetSceneByName(sceneName);

        // we can take the shortcut if the scene is already loaded
        if (sceneToLoad != null)
        {
            if (sceneLoadedDelegate != null)
            {
                sceneLoadedDelegate(sceneToLoad);
            }
            else
            {
                DisplayScene(sceneToLoad);
            }
        }
        else
        {
            // load the scene
            AsyncOperation loadingOp = Application.LoadLevelAdditiveAsync(sceneName);

            StartCoroutine(LoadScenePrivateImpl(loadingOp, sceneName, sceneLoadedDelegate));
        }
    }

    /// <summary>
    /// Loads a scene additively without registering it; the loading scene stays current until the
    /// callback has run and is then removed.
    /// </summary>
    public void LoadUnmanagedScene(string sceneName, OperationCompleteDelegate sceneLoadedCallback)
    {
        DebugUtils.Assert(LoadingScene != null, "Must set a scene on the SceneManager to use as a loading scene");
        DebugUtils.Assert(!string.IsNullOrEmpty(sceneName), "Must specify a scene name");

        DisplayScene(LoadingScene);

        AsyncOperation loadingOp = Application.LoadLevelAdditiveAsync(sceneName);

        StartCoroutine(LoadUnmanagedScenePrivateImpl(loadingOp, sceneLoadedCallback));
    }

    public BRATEVELViewController GetSceneByName(string name)
    {
        foreach(BRATEVELViewController vc in loadedScenes)
        {
            // Exact string match; the first registered scene with the name wins, and null is
            // returned when none matches.
            if(vc.SceneName.Equals(name))
                return vc;
        }

        return null;
    }

    public void ShowLoadingScene()
    {
        DebugUtils.Assert(LoadingScene != null, "Must set a scene on the SceneManager to use as a loading scene");
        DisplayScene(LoadingScene);
    }

    #region Coroutines

    private IEnumerator PreloadScenesPrivateImpl(AsyncOperation[] loadingOps, BRATEVELSceneManagerConstants.ProgressDelegate loadingDelegate)
    {
        // wait until all of the objects are loaded
        yield return StartCoroutine(AsyncOperationBarrier(loadingOps, loadingDelegate));

        // find all of the scenes we just loaded
        GameObject[] scenes = GameObject.FindGameObjectsWithTag(BRATEVELSceneManagerConstants.tVIEW_CONTROLLER);

        // Every active tagged root counts as preloaded: each is registered, flagged cached so
        // RemoveScene hides rather than destroys it, created and then hidden.
        foreach(GameObject root in scenes)
        {
            BRATEVELViewController vc = root.GetComponent<BRATEVELViewController>();

            loadedScenes.Add(vc);

            // set the scene to cached in order to hide it rather than destroy it
            vc.CachedScene = true;
            vc.OnViewCreate();

            // hide the scene
            HideScene(vc);
        }
    }

    private IEnumerator LoadScenePrivateImpl(AsyncOperation loadingOp, string sceneName, SceneLoadedDelegate sceneLoadedDelegate)
    {
        // wait until the scene loads
        while(!loadingOp.isDone)
            yield return 0;

        // clean up the mem
        System.GC.Collect();
        // Unused assets are unloaded before the new root is searched for, so the delegate runs
        // only after cleanup.
        AsyncOperation resourceCleanUp = Resources.UnloadUnusedAssets();

        while(!resourceCleanUp.isDone)
            yield return 0;

        // pull all loaded scenes and add them to the array
        GameObject[] scenes = GameObject.FindGameObjectsWithTag(BRATEVELSceneManagerConstants.tVIEW_CONTROLLER);

        BRATEVELViewController newScene = null;

        foreach(GameObject root in scenes)
        {
            BRATEVELViewController vc = root.GetComponent<BRATEVELViewController>();

            // Several tagged roots can be active, so the new scene is picked by its SceneName and
            // the first match is registered.
            if (vc.SceneName.Equals(sceneName))
            {
                loadedScenes.Add(vc);
                newScene = vc;

                break;
            }
        }

        DebugUtils.Assert(newScene != null, "Could not find the root object of the loaded scene");

        newScene.OnViewCreate();

        // call the delegate
        if (sceneLoadedDelegate != null)
        {
            sceneLoadedDelegate(newScene);
        }
        else
        {
            DisplayScene(newScene);
        }
    }

    private IEnumerator LoadUnmanagedScenePrivateImpl(AsyncOperation loadingOp, OperationCompleteDelegate sceneLoadedCallback)
    {
        // wait until the scene loads
        while(!loadingOp.isDone)
            yield return 0;

        // clean up the mem
        System.GC.Collect();
        AsyncOperation resourceCleanUp = Resources.UnloadUnusedAssets();

        while(!resourceCleanUp.isDone)
            yield return 0;

        // call the callback to let the app know it can display whatever it wants to now
        if( sceneLoadedCallback != null )
        {
            sceneLoadedCallback();
        }

        // the loading scene is hard-coded to the one which is showing at this point
        RemoveScene(CurrentScene);
    }

    private IEnumerator LoadingTransitionToScenePrivateImpl(BRATEVELViewController vc, object data)
    {
        // Waiting for the transition coroutine keeps the loading scene visible until the new scene
        // has finished preparing with the data.
        yield return StartCoroutine(vc.OnViewTransition(data));

        DisplayScene(vc);
    }

    /// <summary>
    /// Polls every frame until each operation is done, reporting progress once per newly finished
    /// operation. With four operations the delegate receives 0.25, 0.5, 0.75 and 1.0.
    /// </summary>
    private IEnumerator AsyncOperationBarrier(AsyncOperation[] loadingOps, BRATEVELSceneManagerConstants.ProgressDelegate loadingDelegate)
    {
        int numOperationsComplete = 0;

        List<AsyncOperation> ops = new List<AsyncOperation>(loadingOps);

        while(ops.Count > 0)
        {
            // Iterating backwards lets RemoveAt drop finished operations without skipping the
            // element that shifts into the freed index.
            for(int i = ops.Count - 1; i >= 0; --i)
            {
                AsyncOperation op = ops[i] as AsyncOperation;

                if(op.isDone)
                {
                    numOperationsComplete++;

                    if(loadingDelegate != null)
                    {
                        loadingDelegate((float)numOperationsComplete / loadingOps.Length);
                    }

                    ops.RemoveAt(i);
                }
            }

            yield return 0;
        }
    }

    #endregion

    #region Delegate Definitions

    /// <summary>
    /// Callback for LoadUnmanagedScene, run after the load and the asset cleanup finish.
    /// </summary>
    public delegate void OperationCompleteDelegate();

    /// <summary>
    /// Receives a registered scene after OnViewCreate; when one is given, the manager does not
    /// display the scene itself.
    /// </summary>
    public delegate void SceneLoadedDelegate(BRATEVELViewController vc);

    #endregion
}
