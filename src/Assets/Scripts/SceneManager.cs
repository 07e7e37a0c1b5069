using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves between the game's screens. Each screen is a root GameObject named "Root" + its scene name, built from
/// Resources/Scenes/Root{scene name}.json. The scene name of a SceneEnum value is its words in CamelCase + "_Scene"
/// (GARAGE_SCENE: "Garage_Scene", POST_RACE_SCENE: "PostRace_Scene"); screens without a SceneEnum value have the
/// names below. The roots of preloadedSceneNames are instantiated one a frame on "startLoading" (Percentloaded
/// counts them), deactivate themselves in their Start and are then switched on and off; the other screens are
/// loaded as additive levels when entered and destroyed when left.
/// </summary>
public class SceneManager : MonoBehaviour
{
	private const string SCENES_PATH = "Scenes/";
	private const string ROOT_PREFIX = "Root";
	private const string TRANSITION_SCENE = "Transition_Scene";
	private const string STORE_SCENE = "Store_Scene";
	private const string RACE_OPTIONS_SCENE = "RaceOptions_Scene";
	private const string BODY_SHOP_SCENE = "BodyShop_Scene";
	private const string LEADERBOARD_SCENE = "Leaderboard_Scene";
	private const string PROFILE_ENTRY_SCENE = "ProfileEntry_Scene";

	private static readonly string[] preloadedSceneNames =
	{
		TRANSITION_SCENE, "Garage_Scene", "PostRace_Scene", "CareerMode_Scene", STORE_SCENE, RACE_OPTIONS_SCENE, "RaceWall_Scene"
	};
	private static readonly SceneEnum[] raceScenes = { SceneEnum.DESERT_SCENE, SceneEnum.NIGHT_SCENE, SceneEnum.DRAGSTRIP_SCENE };

	private Dictionary<string, GameObject> preloadedScenes = new Dictionary<string, GameObject>();
	private GameObject activeRootObject;
	private string currentScene = string.Empty;
	private int percentLoaded = 0;
	private bool isLoading = false;
	private SceneEnum lastRaceScene = SceneEnum.NONE;
	private GameObject rootBeforeStore;
	private GameObject rootToLeave;
	private Transform[] shownBeforeStore;
	private ArrayList sceneSequence = new ArrayList();
	private SceneEnum sequenceReturnScene = SceneEnum.NONE;

	#region Properties

	public GameObject ActiveRootObject
	{
		get
		{
			return activeRootObject;
		}
		set
		{
			activeRootObject = value;
		}
	}

	public string CurrentScene
	{
		get
		{
			return currentScene;
		}
		set
		{
			currentScene = value;
		}
	}

	public int Percentloaded
	{
		get
		{
			return percentLoaded;
		}
	}

	public string GARAGE_SCENE
	{
		get
		{
			return GetSceneName(SceneEnum.GARAGE_SCENE);
		}
	}

	public string RACE_WALL_SCENE
	{
		get
		{
			return GetSceneName(SceneEnum.RACE_WALL_SCENE);
		}
	}

	#endregion

	#region Preloading

	private void Awake()
	{
		BRATEVELEventManager.Instance.AddListener(StartLoading, "startLoading");
	}

	private void OnDestroy()
	{
		BRATEVELEventManager.Instance.DetachListener(StartLoading, "startLoading");
	}

	private bool StartLoading(object sender)
	{
		if (!isLoading)
		{
			isLoading = true;
			StartCoroutine(PreloadScenes());
		}
		return false;
	}

	private IEnumerator PreloadScenes()
	{
		for (int i = 0; i < preloadedSceneNames.Length; i++)
		{
			percentLoaded = i * 100 / preloadedSceneNames.Length;
			Instantiate(Resources.Load(SCENES_PATH + ROOT_PREFIX + preloadedSceneNames[i]));
			// the root's Start runs before the next frame's coroutines
			yield return null;
		}
		percentLoaded = 100;
	}

	/// <summary>
	/// Called by a preloaded root in its Awake.
	/// </summary>
	public void AddPreloadedScene(GameObject root)
	{
		root.name = root.name.Replace("(Clone)", string.Empty);
		preloadedScenes[root.name] = root;
	}

	public GameObject GetSceneFromSceneDictionary(string rootName)
	{
		GameObject root;
		preloadedScenes.TryGetValue(rootName, out root);
		return root;
	}

	public bool IsScenePreloaded(string sceneName)
	{
		return preloadedScenes.ContainsKey(ROOT_PREFIX + sceneName);
	}

	#endregion

	#region Transitions

	private static string GetSceneName(SceneEnum scene)
	{
		string name = string.Empty;
		foreach (string word in scene.ToString().Replace("_SCENE", string.Empty).Split('_'))
		{
			name += word.Substring(0, 1) + word.Substring(1).ToLower();
		}
		return name + "_Scene";
	}

	public void TransitionToScene(SceneEnum scene)
	{
		Transition(activeRootObject, scene);
	}

	private void Transition(GameObject previousRoot, SceneEnum scene)
	{
		if (Array.IndexOf(raceScenes, scene) >= 0)
		{
			lastRaceScene = scene;
		}
		Transition(previousRoot, GetSceneName(scene));
	}

	/// <summary>
	/// Shows the transition screen, which brings up the scene; the previous root (the active one when null) is left
	/// when the new one is up (UpdateActiveRootObject), so what the caller does after this still happens on it.
	/// </summary>
	private void Transition(GameObject previousRoot, string sceneName)
	{
		if (rootToLeave != null)
		{
			LeaveRoot(rootToLeave);
		}
		rootToLeave = previousRoot != null ? previousRoot : activeRootObject;
		TransitionSceneScript.TransitionToScene(sceneName);
	}

	/// <summary>
	/// Deactivates a preloaded root, destroys any other.
	/// </summary>
	private void LeaveRoot(GameObject root)
	{
		if (root == null)
		{
			root = activeRootObject;
		}
		if (root == null)
		{
			return;
		}
		if (preloadedScenes.ContainsValue(root))
		{
			root.SetActiveRecursively(false);
		}
		else
		{
			Destroy(root);
		}
		if (root.name == ROOT_PREFIX + STORE_SCENE && rootBeforeStore != null)
		{
			// the store is left for another screen: the one kept under it is left too, unless it is that screen
			root = rootBeforeStore;
			rootBeforeStore = null;
			if (root != activeRootObject)
			{
				LeaveRoot(root);
			}
		}
	}

	public void LoadTransitionScene()
	{
		GetSceneFromSceneDictionary(ROOT_PREFIX + TRANSITION_SCENE).SetActiveRecursively(true);
	}

	public AsyncOperation LoadSceneAsync(string sceneName)
	{
		return Application.LoadLevelAdditiveAsync(ROOT_PREFIX + sceneName);
	}

	/// <summary>
	/// After a transition: the root of the current scene becomes the active root.
	/// </summary>
	public void UpdateActiveRootObject()
	{
		GameObject root = GameObject.Find(ROOT_PREFIX + currentScene);
		if (root != null)
		{
			activeRootObject = root;
		}
		if (rootToLeave != null && rootToLeave != activeRootObject)
		{
			LeaveRoot(rootToLeave);
		}
		rootToLeave = null;
	}

	/// <summary>
	/// Switches to a root at once, without the transition screen.
	/// </summary>
	public void SwitchToScene(GameObject root)
	{
		if (activeRootObject != root)
		{
			LeaveRoot(activeRootObject);
		}
		activeRootObject = root;
		currentScene = root.name.Substring(ROOT_PREFIX.Length);
		root.SetActiveRecursively(true);
	}

	public void LoadScene(SceneEnum scene)
	{
		TransitionToScene(scene);
	}

	public void LoadGarageScene(GameObject previousRoot = null)
	{
		Transition(previousRoot, SceneEnum.GARAGE_SCENE);
	}

	/// <summary>
	/// The previous screen, not being preloaded, is destroyed on leaving it.
	/// </summary>
	public void LoadGarageSceneAndDestroyPrevious()
	{
		LoadGarageScene();
	}

	public void LoadDealershipScene(GameObject previousRoot = null)
	{
		Transition(previousRoot, SceneEnum.DEALERSHIP_SCENE);
	}

	public void LoadPostRaceScene(GameObject previousRoot)
	{
		Transition(previousRoot, SceneEnum.POST_RACE_SCENE);
	}

	public void LoadRaceWall()
	{
		TransitionToScene(SceneEnum.RACE_WALL_SCENE);
	}

	public void LoadCareerModeScene(SceneEnum previousScene)
	{
		BRATEVELRootBase.PreviousRootScene = previousScene;
		TransitionToScene(SceneEnum.CAREER_MODE_SCENE);
	}

	public void LoadOnlineMenu(SceneEnum scene, SceneEnum previousScene)
	{
		BRATEVELRootBase.PreviousRootScene = previousScene;
		TransitionToScene(scene);
	}

	public void LoadProfileEnterScene(SceneEnum previousScene)
	{
		RootProfileEntryScript.PreviousScene = previousScene;
		Transition(null, PROFILE_ENTRY_SCENE);
	}

	public void LoadPreviousSceneFromProfileEntry(SceneEnum previousScene)
	{
		LoadScene(previousScene);
	}

	public void LoadLeaderboardScene()
	{
		Transition(null, LEADERBOARD_SCENE);
	}

	public void LoadOptionsScene()
	{
		TransitionToScene(SceneEnum.OPTIONS_SCENE);
	}

	public void LoadUpgradeScene()
	{
		TransitionToScene(SceneEnum.UPGRADE_SCENE);
	}

	public void LoadTuneScene()
	{
		TransitionToScene(SceneEnum.TUNE_SCENE);
	}

	public void LoadBodyShopScene()
	{
		Transition(null, BODY_SHOP_SCENE);
	}

	public void LoadRaceOptionsScene()
	{
		Transition(null, RACE_OPTIONS_SCENE);
	}

	public void LoadStarterPackSceneIfNotAlreadyViewed(GameObject previousRoot = null)
	{
		if (PlayerManager.ActiveProfile.HasSeenStarterPacks)
		{
			LoadGarageScene(previousRoot);
		}
		else
		{
			Transition(previousRoot, SceneEnum.STARTER_PACK_SCENE);
		}
	}

	public void LoadStarterPacksBuyIn()
	{
		TransitionToScene(SceneEnum.STARTER_PACK_SCENE);
	}

	#endregion

	#region Races

	public void LoadRandomRaceScene()
	{
		TransitionToScene(raceScenes[UnityEngine.Random.Range(0, raceScenes.Length)]);
	}

	public void LoadLastRaceScene()
	{
		if (lastRaceScene == SceneEnum.NONE)
		{
			LoadRandomRaceScene();
		}
		else
		{
			TransitionToScene(lastRaceScene);
		}
	}

	public bool IsRaceSceneActive()
	{
		foreach (SceneEnum scene in raceScenes)
		{
			if (currentScene == GetSceneName(scene))
			{
				return true;
			}
		}
		return currentScene == GetSceneName(SceneEnum.TUTORIAL_SCENE);
	}

	#endregion

	#region Store

	/// <summary>
	/// The previous screen is kept to come back to from the store: what it shows is switched off, its root stays on, so
	/// that coming back does not run its OnEnable (a post-race screen's end of the race) again. The store is switched on
	/// before its tab is pressed, as its code starts a coroutine.
	/// </summary>
	private void PrepareStore(GameObject previousRoot, StoreScrollListTag storeTag)
	{
		rootBeforeStore = previousRoot != null ? previousRoot : activeRootObject;
		if (rootBeforeStore != null)
		{
			shownBeforeStore = rootBeforeStore.GetComponentsInChildren<Transform>();
			foreach (Transform shown in shownBeforeStore)
			{
				if (shown != rootBeforeStore.transform)
				{
					shown.gameObject.active = false;
				}
			}
		}
		activeRootObject = null;
		GameObject storeRoot = GetSceneFromSceneDictionary(ROOT_PREFIX + STORE_SCENE);
		SwitchToScene(storeRoot);
		storeRoot.GetComponent<StoreSceneScript>().PressStoreButton(storeTag);
	}

	public void LoadStoreScene(GameObject previousRoot, StoreScrollListTag storeTag)
	{
		PrepareStore(previousRoot, storeTag);
	}

	public void SwitchToStoreScene(GameObject previousRoot, StoreScrollListTag storeTag)
	{
		PrepareStore(previousRoot, storeTag);
	}

	public void LoadPreviousSceneFromStore(GameObject storeRoot)
	{
		GameObject previousRoot = rootBeforeStore;
		rootBeforeStore = null;
		if (previousRoot != null)
		{
			LeaveRoot(storeRoot);
			activeRootObject = previousRoot;
			currentScene = previousRoot.name.Substring(ROOT_PREFIX.Length);
			foreach (Transform shown in shownBeforeStore)
			{
				if (shown != null)
				{
					shown.gameObject.active = true;
				}
			}
		}
		else
		{
			LoadGarageScene(storeRoot);
		}
	}

	#endregion

	#region Scene sequences

	/// <summary>
	/// Keeps scenes to go to one by one with ContinueSequence; their back button leads to returnScene.
	/// </summary>
	public void BufferSceneSequence(ArrayList scenes, SceneEnum returnScene)
	{
		sceneSequence = new ArrayList(scenes);
		sequenceReturnScene = returnScene;
	}

	public void ContinueSequence()
	{
		if (sceneSequence.Count == 0)
		{
			LoadGarageScene();
			return;
		}
		SceneEnum nextScene = (SceneEnum)sceneSequence[0];
		sceneSequence.RemoveAt(0);
		LoadOnlineMenu(nextScene, sequenceReturnScene);
	}

	/// <summary>
	/// Drops the buffered scenes; the cancelling screen then goes back by itself.
	/// </summary>
	public void CancelSequence(GameObject cancellingRoot)
	{
		sceneSequence.Clear();
	}

	#endregion

	/// <summary>
	/// Listener of "QuitOKButtonPressed" (the garage's quit popup).
	/// </summary>
	public static bool Quit(object sender)
	{
		Application.Quit();
		return false;
	}
}
