/*
 * Builds the game's shared managers once and exposes them through one static instance. Awake
 * stores the instance, keeps it across scene loads and runs InitManagers. InitManagers loads each
 * manager prefab from Resources only when no object with a matching tag is already in the scene.
 * It then finds each one again by tag and caches its component in a private field. Every public
 * property just returns that cached field, so callers such as ManagerFactory.Instance.PopupManager
 * get null until InitManagers has finished.
 */
using UnityEngine;
using Com.BRATEVEL.UIFlow;

/// <summary>
/// Manager factory.
/// Handles the creation of the managers.
/// </summary>

public class ManagerFactory : MonoBehaviour 
{	
	/// <summary>
	/// Singleton implementation
	/// </summary>
	private static ManagerFactory mInstance = null;

	private CarManager carManager = null;
	private CarDatabase carDatabase = null;
	private LevelsData levelsData = null;
	private SceneManager sceneManager = null;
	private UpgradeDatabase upgradeDatabase = null;
	private PurchaseManager purchaseManager = null;
	private SettingsManager settingsManager = null;
	private PopupManager popupManager = null;
	private GameParametersManager gameParametersManager = null;
	private IAPManager iapManager = null;
	private SoundManager soundManager = null;
	private BRATEVELTextureSwapper bratevelTextureSwapper = null;
	
	private RaceStatsManager raceStatsManager = null;
	private DailyChallengeController dailyChallengeController = null;
	
	private AnalyticsManager analyticsManager = null;

	private AdvertisementManager advertisementManager = null;
	private NextButtonUIFlowManager nextButtonUIFlowManager = null;

	private IABAndroidManager iabAndroidManager = null;

	public CarManager CarManager
	{
		get
		{
			return carManager;
		}
	}

	public CarDatabase CarDatabase
	{
		get
		{
			return carDatabase;
		}
	}

	public LevelsData LevelsData
	{
		get
		{
			return levelsData;
		}
	}

	public SceneManager SceneManager
	{
		get
		{
			return sceneManager;
		}
	}

	public UpgradeDatabase UpgradeDatabase
	{
		get
		{
			return upgradeDatabase;
		}
	}

	public PurchaseManager PurchaseManager
	{
		get
		{
			return purchaseManager;
		}
	}

	public SettingsManager SettingsManager
	{
		get
		{
			return settingsManager;
		}
	}

	public PopupManager PopupManager
	{
		get
		{
			return popupManager;
		}
	}

	public AnalyticsManager AnalyticsManager
	{
		get
		{
			return analyticsManager;
		}
	}

	public GameParametersManager GameParametersManager
	{
		get
		{
			return gameParametersManager;
		}
	}
	
	public IAPManager IAPManager
	{
		get
		{
			return iapManager;
		}
	}

	public SoundManager SoundManager
	{
		get
		{
			return soundManager;
		}
	}

	public BRATEVELTextureSwapper BRATEVELTextureSwapper
	{
		get
		{
			return bratevelTextureSwapper;
		}
	}

	public AdvertisementManager AdvertisementManager
	{
		get{
			return advertisementManager;
		}
	}

	public RaceStatsManager RaceStatsManager
	{
		get
		{
			return raceStatsManager;
		}
	}

	public DailyChallengeController DailyChallengeController
	{
		get
		{
			return dailyChallengeController;
		}
	}

	public NextButtonUIFlowManager NextButtonUIFlowManager
	{
		get
		{
			return nextButtonUIFlowManager;
		}
	}

	public IABAndroidManager IABAndroidManager
	{
		get
		{
			return iabAndroidManager;
		}
	}

	/// <summary>
	/// Holds the ManagerFactory whose Awake ran most recently, since each Awake overwrites it; null
	/// before any has run.
	/// </summary>
	public static ManagerFactory Instance
	{
		get
		{
			return mInstance;
		}
	}

	private void Awake()
	{
		// Set before InitManagers so that Awake on the managers it instantiates can already reach
		// Instance. Its properties are still null at that point and are filled by the time those
		// managers' Start methods run.
		mInstance = this;
		// Passing the component keeps its whole GameObject alive across scene loads.
		DontDestroyOnLoad(this);
		InitManagers();
	}
	
	private void OnDestroy()
	{
		Destroy(this);
	}

	/// <summary>
	/// Fetches the list of managers located in the prefab folder and instatiates them into the scene.
	/// </summary>
	public void InitManagers()
	{
		// A new helper object is made on each call, so calling InitManagers twice leaves two of
		// them.
		GameObject unityHelper = new GameObject("BRATEVELUnityHelper");
		unityHelper.AddComponent<BRATEVELUnityUtil>();

		// Each name is both a path under Managers/ in Resources and the tag the lookups below
		// search for. A name whose tag is already present in the scene instantiates nothing.
		CreateManager("SettingsManager");
		CreateManager("SceneManager");
		CreateManager("RaceStatsManager");
		CreateManager("CarManager");
		CreateManager("CarDatabase");
		CreateManager("LevelsData");
		CreateManager("UpgradeDatabase");
		CreateManager("PurchaseManager");
		CreateManager("PopupManager");
		CreateManager("AnalyticsManager");
		CreateManager("GameParametersManager");
		CreateManager("IAPManager");
		CreateManager("SoundManager");
		CreateManager("BRATEVELTextureSwapper");
		CreateManager("AdvertisementManager");
		CreateManager("RaceStatsManager");
		CreateManager("DailyChallengeController");

		
		// Every lookup assumes an object with that tag exists. If FindWithTag returns null,
		// GetComponent throws a NullReferenceException and the fields after it stay unassigned.
		carManager = GameObject.FindWithTag("CarManager").GetComponent<CarManager>();
		carDatabase = GameObject.FindWithTag("CarDatabase").GetComponent<CarDatabase>();
		levelsData = GameObject.FindWithTag("LevelsData").GetComponent<LevelsData>();
		sceneManager = GameObject.FindWithTag("SceneManager").GetComponent<SceneManager>();
		upgradeDatabase = GameObject.FindWithTag("UpgradeDatabase").GetComponent<UpgradeDatabase>();
		purchaseManager = GameObject.FindWithTag("PurchaseManager").GetComponent<PurchaseManager>();
		settingsManager = GameObject.FindWithTag("SettingsManager").GetComponent<SettingsManager>();
		popupManager = GameObject.FindWithTag("PopupManager").GetComponent<PopupManager>();
		analyticsManager = GameObject.FindWithTag("AnalyticsManager").GetComponent<AnalyticsManager>();
		gameParametersManager = GameObject.FindWithTag("GameParametersManager").GetComponent<GameParametersManager>();
		iapManager = GameObject.FindWithTag("IAPManager").GetComponent<IAPManager>();
		soundManager = GameObject.FindWithTag("SoundManager").GetComponent<SoundManager>();
		bratevelTextureSwapper = GameObject.FindWithTag("BRATEVELTextureSwapper").GetComponent<BRATEVELTextureSwapper>();
		advertisementManager = GameObject.FindWithTag("AdvertisementManager").GetComponent<AdvertisementManager>();
		raceStatsManager = GameObject.FindWithTag("RaceStatsManager").GetComponent<RaceStatsManager>();
		dailyChallengeController = GameObject.FindWithTag("DailyChallengeController").GetComponent<DailyChallengeController>();
		// Constructed directly with the Unknown flow value instead of being found by tag.
		nextButtonUIFlowManager = new NextButtonUIFlowManager(NextButtonUIFlowEnum.Unknown);

		// Created and cached only after all the other fields are assigned.
		CreateManager("IABAndroidManager");
		iabAndroidManager = GameObject.FindWithTag("IABAndroidManager").GetComponent<IABAndroidManager>();
	}
	
	/// <summary>
	/// Creates a manager.
	/// </summary>
	/// <param name="name">Name of the prefab to be instantiated.</param>
	private void CreateManager(string name)
	{
		//check if a gameobject with that tag already exists in the scene. if it does not, instantiate the manager prefab into the scene.
		GameObject temp = GameObject.FindWithTag(name);
		
		// Only a freshly instantiated copy is marked DontDestroyOnLoad; a manager already placed
		// in the scene keeps its own lifetime.
		if (temp == null)
		{
			string individualManagerPath = "Managers/" + name;
			// If no asset exists at Managers/ plus the name, Resources.Load returns null and
			// Instantiate throws, which stops InitManagers.
			temp = (GameObject)Instantiate(Resources.Load(individualManagerPath));
			DontDestroyOnLoad(temp);
		}
	}

}
