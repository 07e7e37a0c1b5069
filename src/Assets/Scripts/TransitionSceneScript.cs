/*
 * Loads the next scene behind a transition screen. TransitionToScene records the target in static
 * state and has the scene manager show this object. OnEnable then either finds the target
 * preloaded or starts an async load. Update waits for one of the two, and the Transition coroutine
 * frees unused assets, activates the new root, records the current scene, clears
 * transitionInProgress and hides this object again.
 */
using System.Collections;
using UnityEngine;

public class TransitionSceneScript : BRATEVELRootBase
{
    private static string nextScene;
    
    public static bool transitionInProgress = false;
    
    public static void TransitionToScene(string scene)
    {
        Debug.Log ("Transitioning to scene " + scene);
        nextScene = scene;
        transitionInProgress = true;
        ManagerFactory.Instance.SceneManager.LoadTransitionScene(); 
    }
    
    private bool isInit = false;
    private AsyncOperation loadSceneOp=null;
    private bool isPreloaded = false;
    private bool isTransitioning = false;
    
    // Use this for initialization
    private void Awake() {
        ManagerFactory.Instance.SceneManager.AddPreloadedScene(gameObject);
    }

    private void Start () {
        RootStart();
        // The first enable happens before Start while isInit is still false, so OnEnable skips
        // loading then. Start hides the object until a transition enables it.
        if(!isInit) {
            isInit = true;
            gameObject.SetActiveRecursively(false);
        }
    }
    
    private void OnEnable() {
        RootOnEnable();
        
        // loadSceneOp stays set only while a load is pending, so enabling again during a load does
        // not start another.
        if(isInit && loadSceneOp==null) {
            isTransitioning = false;
            if(string.IsNullOrEmpty(nextScene)) {
                Debug.LogError("Transition scene does not have a scene to load!!!!");   
            }

            ManagerFactory.Instance.AnalyticsManager.ScreenVisitEvent(nextScene);
            if(ManagerFactory.Instance.SceneManager.IsScenePreloaded(nextScene)) {
                isPreloaded = true;
            } else {
                loadSceneOp = ManagerFactory.Instance.SceneManager.LoadSceneAsync(nextScene);
                isPreloaded = false;
            }
        }
    }
    
    private void Update() {
        // isTransitioning lets the coroutine start only once per activation; OnEnable resets it.
        if(!isTransitioning) {
            if(isPreloaded ) {
                // Preloaded roots are looked up under "Root" plus the scene name.
                GameObject root = ManagerFactory.Instance.SceneManager.GetSceneFromSceneDictionary("Root"+nextScene);
                StartCoroutine(Transition(root));
            } else if(loadSceneOp!=null && loadSceneOp.isDone) {
                loadSceneOp = null;
                StartCoroutine(Transition(null));
            } 
        }
    }
    
    private IEnumerator Transition(GameObject newRoot) {
        isTransitioning = true;
        
        // The root switch waits until the unload finishes.
        System.GC.Collect();
        AsyncOperation async= Resources.UnloadUnusedAssets();
        while(!async.isDone) {
            yield return null;   
        }
        
        if(newRoot!=null) {
            ManagerFactory.Instance.SceneManager.ActiveRootObject = newRoot;
            newRoot.SetActiveRecursively(true);
        }
        ManagerFactory.Instance.SceneManager.CurrentScene = nextScene;
        ManagerFactory.Instance.SceneManager.UpdateActiveRootObject();
        
        transitionInProgress = false;
        gameObject.SetActiveRecursively(false);
    }
}
