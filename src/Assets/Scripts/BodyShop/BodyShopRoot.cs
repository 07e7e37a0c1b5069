/*
 * Runs the body shop scene: it loads the player's active car onto a mount point and turns on the
 * paint-part objects matching the car's parts. It then hands car data, analytics, a shared
 * CarPaintManager, the bonus panel and IAP data to the submenus before opening the main body shop
 * menu. Unity's call order matters: Awake creates the analytics object, OnEnable attaches button,
 * purchase and store-exit listeners, and Start does the setup; OnDisable undoes the listeners,
 * destroys the car and stops the fuel timer. Purchases from the paint, rim and wing menus all go
 * through OnPurchase, which charges the player and saves the car or offers a trip to the store.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Com.BRATEVEL.DRW.BodyShop;
using Com.BRATEVEL.Utility;
using Com.BRATEVEL.BRATEVELLib.Networking;

using UnityEngine;

[Serializable]
public class BodyShopRoot : BRATEVELRootBase {

    [SerializeField]
    private GameObject tutorialPopupPrefab;
    [SerializeField]
    private Transform tutorialPopupViewTransform;

    [SerializeField]
	private SubMenuManager subMenuManager;
    [SerializeField]
    private Transform carPositionTransform;
    [SerializeField]
    private UINavigationTrailBar navTrailBar;
    [SerializeField]
    private UIPlayerInfoBar playerInfoBar;
    [SerializeField]
    private UIBodyShopGarageButton garageButton;
    [SerializeField]
    private UIBSBonusInfoPanel bonusInfoPanelScript;

    [SerializeField]
    private SubMenus subMenus;

    /// <summary>
    /// Public hook other code can invoke to refresh the top bar; it gets UpdatePlayerInfoBar on
    /// enable and is cleared entirely on disable.
    /// </summary>
    public System.Action UpdatePlayerInfoAction;
    private GameObject currentCar;
    private CarData carData;
    private CarPaintManager carPaintManager;
    /// <summary>
    /// Array snapshot of partsList, built by AssembleCarParts.
    /// </summary>
    private string[] bodyParts;
    /// <summary>
    /// Collects the names of every CarPart on the loaded car; it is cleared on each enable because
    /// AssembleCarParts only appends.
    /// </summary>
    private IList<string> partsList = new List<string>();

    private DRWProfile playerProfile;
    private BodyShopAnalytics analytics;

    /// <summary>
    /// Serialized group of the six submenu scripts set in the inspector; Initialize must run before
    /// the internal list is used, since the list is only created there.
    /// </summary>
    [Serializable]
    private class SubMenus {

        [SerializeField]
        private BodyShopMenu bodyShopMenuScript;
        [SerializeField]
        private PaintCarPartMenu paintMenuScript;
        [SerializeField]
        private SwapCarPartMenu partsMenuScript;
        [SerializeField]
        private ColourPickerMenu colourPickerMenuScript;
        [SerializeField]
        private WingsMenu wingsMenuScript;
        [SerializeField]
        private RimsMenu rimsMenuScript;

        private IList<BSSubMenu> subMenus;

        public BodyShopMenu BodyShopMenuScript {
            get {
                return bodyShopMenuScript;
            }
        }

        public PaintCarPartMenu PaintMenuScript {
            get {
                return paintMenuScript;
            }
        }

        public SwapCarPartMenu PartsMenuScript {
            get {
                return partsMenuScript;
            }
        }

        public ColourPickerMenu ColourPickerMenuScript {
            get {
                return colourPickerMenuScript;
            }
        }

        public WingsMenu WingsMenuScript {
            get {
                return wingsMenuScript;
            }
        }

        public RimsMenu RimsMenuScript {
            get {
                return rimsMenuScript;
            }
        }

        /// <summary>
        /// Pushes the same CarData and analytics object into each of the six menus.
        /// </summary>
        public void Initialize(CarData carData, BodyShopAnalytics analytics) {
            subMenus = new List<BSSubMenu>();
            subMenus.Add(bodyShopMenuScript);
            subMenus.Add(paintMenuScript);
            subMenus.Add(rimsMenuScript);
            subMenus.Add(wingsMenuScript);
            subMenus.Add(colourPickerMenuScript);
            subMenus.Add(partsMenuScript);

            InitializeWithCarData(carData);
            InitializeWithAnalytics(analytics);
        }

        private void InitializeWithCarData(CarData carData) {
            foreach (BSSubMenu subMenu in subMenus) {
                subMenu.CarData = carData;
            }
        }

        private void InitializeWithAnalytics(BodyShopAnalytics analytics) {
            foreach (BSSubMenu subMenu in subMenus) {
                subMenu.BodyShopAnalytics = analytics;
            }
        }
    }

    /// <summary>
    /// Steps run in a fixed order: carData is read only after LoadCar creates the car, and the
    /// paint manager is built from it before the submenus receive it. The submenus are wired,
    /// including the bonus panel their Activate uses, before the main menu is activated.
    /// </summary>
    private void Initialize() {
        VerifySerializedFields();
        BSPopupManager.Instance.RootObject = this.gameObject;

        LoadCar();
        UpdatePlayerInfoBar();
        // Starts the once-a-second fuel refresh loop; OnDisable's StopAllCoroutines ends it.
        StartCoroutine(UpdateFuelTimer());
        carData = currentCar.GetComponent<CarData>();
        carPaintManager = new CarPaintManager(carData);
        bonusInfoPanelScript.ConfigureViewForMenu("BodyShopView");

        InitializeSubMenuManager();
        InitializeSubMenus();
        subMenus.BodyShopMenuScript.Activate();

        InitializeTutorialPopup();
    }

    private void VerifySerializedFields() {
        DebugUtils.Assert(subMenuManager != null, "BodyShopRoot does not have its subMenuManager set!");
        DebugUtils.Assert(subMenus.BodyShopMenuScript != null, "BodyShopRoot does not have its bodyShopMenuScript set!");
        DebugUtils.Assert(subMenus.PaintMenuScript != null, "BodyShopRoot does not have its paintMenuScript set!");
        DebugUtils.Assert(subMenus.PartsMenuScript != null, "BodyShopRoot does not have its partsMenuScript set!");
        DebugUtils.Assert(subMenus.ColourPickerMenuScript != null, "BodyShopRoot does not have its colourPickerMenuScript set!");
        DebugUtils.Assert(subMenus.WingsMenuScript != null, "BodyShopRoot does not have its wingsMenuScript set!");
        DebugUtils.Assert(subMenus.RimsMenuScript != null, "BodyShopRoot does not have its rimsMenuScript set!");
        DebugUtils.Assert(carPositionTransform != null, "BodyShopRoot does not have its carPositionTransform set!");
        DebugUtils.Assert(navTrailBar != null, "BodyShopRoot does not have its navTrailBar set!");
        DebugUtils.Assert(playerInfoBar != null, "BodyShopRoot does not have its playerInfoBar set!");
        DebugUtils.Assert(garageButton != null, "BodyShopRoot does not have its garageButton set!");
        DebugUtils.Assert(bonusInfoPanelScript != null, "BodyShopRoot does not have its earningsInfoPanel set!");
        DebugUtils.Assert(tutorialPopupPrefab != null, "BodyShopRoot does not have its tutorialPopupPrefab set!");
        DebugUtils.Assert(tutorialPopupViewTransform != null, "BodyShopRoot does not have its tutorialPopupViewTransform set!");
    }

    private void InitializeSubMenuManager() {
        subMenuManager.Initialize();
        // Keeps the trail bar and the submenu manager in step both ways: transitions update the
        // trail, and trail buttons navigate the manager.
        subMenuManager.TransitionedToNodeAction += navTrailBar.NavigateToNodeAction;
        navTrailBar.ButtonPressedAction += subMenuManager.NavigateToNodeAction;

        subMenuManager.TransitionedToNodeAction += navTrailBar.NavigateToNodeAction;
        // Shows the starting node in the trail right away, since no transition has fired yet.
        navTrailBar.NavigateToNode(subMenuManager.CurrentNode);
    }

    private void InitializeSubMenus() {
        InitializeMenusWithCarTransform();
        // analytics comes from Awake, which Unity runs before Start, so it is set by now.
        subMenus.Initialize(carData, analytics);
        InitializeMenusWithCarPaintManager();
        InitializeMenusWithBonusInfoPanel();
        InitializeMenusWithIAPs();
    }

    private void InitializeMenusWithCarTransform() {
        subMenus.ColourPickerMenuScript.CarTransform = carPositionTransform;
    }

    private void InitializeMenusWithCarPaintManager() {
        subMenus.ColourPickerMenuScript.CarPaintManager = carPaintManager;
        subMenus.WingsMenuScript.CarPaintManager = carPaintManager;
    }

    private void InitializeMenusWithBonusInfoPanel() {
        // Every node must carry a BSSubMenu; for any other script the as-cast gives null and the
        // assignment throws a NullReferenceException.
        foreach (SubMenuNode node in subMenuManager.Nodes) {
            BSSubMenu subMenu = node.SubMenuScript as BSSubMenu;
            subMenu.BonusInfoPanelScript = bonusInfoPanelScript;
        }
    }

    private void InitializeMenusWithIAPs() {
        IAPManager iapManager = ManagerFactory.Instance.IAPManager;
        subMenus.ColourPickerMenuScript.IAPData = iapManager.paintIap;
        subMenus.RimsMenuScript.IAPData = iapManager.rimIaps;
        subMenus.WingsMenuScript.IAPData = iapManager.wingIaps;
    }

    /// <summary>
    /// Shows the tutorial popup only the first time, then sets the profile flag so later visits
    /// skip it.
    /// </summary>
    private void InitializeTutorialPopup() {
        if (PlayerManager.ActiveProfile.HasSeenBodyShopTutorial) {
            return;
        }

        UnitySceneUtility.InstantiatePrefabAtTransfrom(tutorialPopupPrefab, tutorialPopupViewTransform);
        PlayerManager.ActiveProfile.HasSeenBodyShopTutorial = true;
    }

    private void Cleanup() {
        partsList.Clear();
    }

    /// <summary>
    /// OnEnable runs before Start, so these subscriptions rely only on inspector-set references,
    /// not on anything Initialize creates. The three purchase actions all route to OnPurchase,
    /// whose bool result goes back to the menu that raised it.
    /// </summary>
    private void AttachListeners() {
        garageButton.OnPressAction += GarageButtonPressed;
        UpdatePlayerInfoAction += UpdatePlayerInfoBar;

        subMenus.ColourPickerMenuScript.PaintPurchasedAction += OnPurchase;
        subMenus.RimsMenuScript.RimPurchasedAction += OnPurchase;
        subMenus.WingsMenuScript.WingPurchasedAction += OnPurchase;

        BRATEVELEventManager.Instance.AddListener(OnUpdatePlayerInfoBar, "ExitStore");
    }

    private void DetachListeners() {
        garageButton.OnPressAction -= GarageButtonPressed;
        UpdatePlayerInfoAction -= UpdatePlayerInfoBar;

        subMenus.ColourPickerMenuScript.PaintPurchasedAction -= OnPurchase;
        subMenus.RimsMenuScript.RimPurchasedAction -= OnPurchase;
        subMenus.WingsMenuScript.WingPurchasedAction -= OnPurchase;

        BRATEVELEventManager.Instance.DetachListener(OnUpdatePlayerInfoBar, "ExitStore");
    }

    /// <summary>
    /// Resets local position to zero and scale to one so the car sits exactly on the mount whatever
    /// its prefab transform was.
    /// </summary>
    protected void SetCarTransform() {
        currentCar.transform.parent = carPositionTransform.transform;
        currentCar.transform.localPosition = Vector3.zero;
        currentCar.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Gathers the objects under this root that carry EmptyPaintScript, including inactive ones,
    /// since the paint-part objects are looked up by name whether or not they are currently shown.
    /// </summary>
    private IList<GameObject> GetPartObjects() {
        IList<GameObject> partObjects = new List<GameObject>();
        EmptyPaintScript[] partsArray = GetComponentsInChildren<EmptyPaintScript>(true);

        foreach (var r in partsArray) {
            partObjects.Add(r.gameObject);
        }

        return partObjects;
    }

    /// <summary>
    /// Matches each car part to a paint object by its parent's name: a CarPart under "hood" looks
    /// for "paint_hood". The first match is switched on, except "paint_interior", which is left as
    /// it is; every part's name is recorded even when nothing matches.
    /// </summary>
    private void AssembleCarParts(IList<GameObject> partObjects) {
        CarPart[] carParts = currentCar.GetComponentsInChildren<CarPart>();
        foreach (CarPart r in carParts) {

            string partName = "paint_" + r.transform.parent.gameObject.name;
            foreach (GameObject item in partObjects) {
                
                if (item.name == partName) {

                    if (!partName.Equals("paint_interior")) {
                        item.SetActiveRecursively(true);                        
                    }
                    break;
                }
            }

            partsList.Add(r.name);
        }

        bodyParts = new string[partsList.Count];
        partsList.CopyTo(bodyParts, 0);
    }

    private void LoadCar() {
        CarListEntry car = PlayerManager.ActiveProfile.GetActiveCar();

        // Destroys any earlier car first so only one car sits on the mount.
        if (currentCar != null) {
            Destroy(currentCar);
        }

        currentCar = ManagerFactory.Instance.CarManager.LoadCar(car);
        SetCarTransform();
        AssembleCarParts(GetPartObjects());
    }

    private void Awake() {
        playerProfile = PlayerManager.ActiveProfile;
        analytics = new BodyShopAnalytics(ManagerFactory.Instance.AnalyticsManager, playerProfile);
    }

    private void Start() {
        Initialize();
        RootStart();
    }

    private void OnEnable() {
        RootOnEnable();
        Cleanup();
        AttachListeners();
    }

    private void OnDisable() {
        RootOnDisable();

        // Drops every subscriber, not only UpdatePlayerInfoBar, so nothing refreshes the bar
        // through this hook while disabled.
        UpdatePlayerInfoAction = null;
        if (currentCar != null) {
            Destroy(currentCar);
            // Asks Unity to free assets no longer referenced, now that the car is destroyed.
            Resources.UnloadUnusedAssets();
        }
        DetachListeners();
        StopAllCoroutines();
    }

    private void GarageButtonPressed() {
        // A locked current node leads to a confirmation popup whose OK event runs
        // OnDiscardChangesOK, which leaves for the garage; otherwise the garage loads at once.
        if (subMenuManager.CurrentNode.IsLocked) {
            BRATEVELEventManager.Instance.AddListener(OnDiscardChangesOK, "OnDiscardChangesOK");
            ManagerFactory.Instance.PopupManager.CreateGenericPopup("Discard Your Changes?", "Are you sure you want to exit to the Garage?", "OnDiscardChangesOK", string.Empty);

        } else {
            NavigateToGarage();
        }
    }

    private bool OnDiscardChangesOK(object obj) {
        NavigateToGarage();
        return false;
    }

    private bool OnUpdatePlayerInfoBar(object obj) {
        UpdatePlayerInfoBar();
        return false;
    }

    private void NavigateToGarage() {
        // Removes the discard-confirmation listener before loading the garage, covering the path
        // where GarageButtonPressed added it.
        BRATEVELEventManager.Instance.DetachListener(OnDiscardChangesOK, "OnDiscardChangesOK");
        ManagerFactory.Instance.SceneManager.LoadGarageSceneAndDestroyPrevious();
    }

    private void UpdatePlayerInfoBar() {
        // The slider is filled inversely: a profile at 0.25 of the way to the next level shows
        // 0.75.
        playerInfoBar.XPBarScript.SliderValue = 1f - playerProfile.GetPercentToNextLevel();
        playerInfoBar.XPBarScript.Level = playerProfile.PlayerLevel;
        playerInfoBar.BoostInfoScript.Value = playerProfile.NitrousCount;
        playerInfoBar.CreditsInfoScript.Value = playerProfile.GameCredits;
        playerInfoBar.DRPInfoScript.Value = playerProfile.PremiumCredits;
        playerInfoBar.FuelBarScript.SliderValue = playerProfile.FuelPercentageOutOfOne;
        playerInfoBar.FuelBarScript.FuelTimer = StringFormatter.Instance.timeFormattedMinutesString(MenuEventHandler.Instance.GetTimeRemaining());
    }

    /// <summary>
    /// Each tick clamps a negative remaining time to zero and refreshes the fuel slider only when
    /// the timer has run out. It shows the remaining time, then after one second starts a fresh
    /// copy of itself rather than looping.
    /// </summary>
    private IEnumerator UpdateFuelTimer() {

        float timeRemaining = MenuEventHandler.Instance.GetTimeRemaining();
        if (timeRemaining < 0) {
            timeRemaining = 0f;
        }

        if (timeRemaining == 0) {
            playerInfoBar.FuelBarScript.SliderValue = playerProfile.FuelPercentageOutOfOne;
        }

        playerInfoBar.FuelBarScript.FuelTimer = StringFormatter.Instance.timeFormattedMinutesString(timeRemaining);

        yield return new WaitForSeconds(1.0f);
        StartCoroutine(UpdateFuelTimer());
    }

    private bool OnPurchase(int price, BRATEVELOnlineGameProfile.eCurrencyType currency, string itemName) {
        // On success the credits are taken from the profile here, the credit and premium displays
        // are refreshed, and the car is saved. The bool goes back to the submenu that requested
        // the purchase.
        bool purchaseSuccessful = ManagerFactory.Instance.PurchaseManager.TryPurchase(price, currency);

        if (purchaseSuccessful) {
            DRWProfile profile = PlayerManager.ActiveProfile;
            profile.RemoveCredits(price, currency);
            int newGameCreditsRemaining = profile.GameCredits;
            int newPremiumCreditsRemaining = profile.PremiumCredits;
            playerInfoBar.CreditsInfoScript.Value = newGameCreditsRemaining;
            playerInfoBar.DRPInfoScript.Value = newPremiumCreditsRemaining;
            SaveCarData();

        } else {
            // On failure the cancel listener and one currency-specific buy-more listener are
            // added, and a popup offers to buy more of the missing currency. BSPopupManager is
            // told a popup is open.
            BRATEVELEventManager.Instance.AddListener(BuyMoreCancel, "BuyMoreCancel");

            if (currency == BRATEVELOnlineGameProfile.eCurrencyType.Premium) {
                BRATEVELEventManager.Instance.AddListener(BuyMoreDRPBodyShop, "BuyMoreDRPBodyShop");
                ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreDRP("the " + itemName, "BuyMoreDRPBodyShop", "BuyMoreCancel");

            } else {
                BRATEVELEventManager.Instance.AddListener(BuyMoreCRBodyShop, "BuyMoreCRBodyShop");
                ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreCR("the " + itemName, "BuyMoreCRBodyShop", "BuyMoreCancel");
            }

            BSPopupManager.Instance.OnActivePopup(true);
        }

        return purchaseSuccessful;
    }

    private bool BuyMoreDRPBodyShop(object obj) {
        // Opens the store on its DRP list, then detaches both popup listeners and clears the popup
        // flag.
        ManagerFactory.Instance.SceneManager.LoadStoreScene(ManagerFactory.Instance.SceneManager.ActiveRootObject, StoreScrollListTag.DRP);
        BRATEVELEventManager.Instance.DetachListener(BuyMoreDRPBodyShop, "BuyMoreDRPBodyShop");
        BRATEVELEventManager.Instance.DetachListener(BuyMoreCancel, "BuyMoreCancel");
        BSPopupManager.Instance.OnActivePopup(false);

        return false;
    }

    private bool BuyMoreCRBodyShop(object obj) {
        ManagerFactory.Instance.SceneManager.LoadStoreScene(ManagerFactory.Instance.SceneManager.ActiveRootObject, StoreScrollListTag.CR);
        BRATEVELEventManager.Instance.DetachListener(BuyMoreCRBodyShop, "BuyMoreCRBodyShop");
        BRATEVELEventManager.Instance.DetachListener(BuyMoreCancel, "BuyMoreCancel");
        BSPopupManager.Instance.OnActivePopup(false);

        return false;
    }

    private bool BuyMoreCancel(object obj) {
        // Clears the popup flag and detaches the cancel listener.
        BSPopupManager.Instance.OnActivePopup(false);
        BRATEVELEventManager.Instance.DetachListener(BuyMoreCancel, "BuyMoreCancel");

        return false;
    }

    /// <summary>
    /// Keys each IAP by the last dot-separated segment of its iapId, so "pack.paint.red" maps to
    /// "red". Ids with no dot are skipped, and two ids ending in the same segment make
    /// Dictionary.Add throw an ArgumentException.
    /// </summary>
    public static IDictionary<string, BodyShopIAP> GetBodyShopIAPIdMapping(IList<BodyShopIAP> iapData) {
        IDictionary<string, BodyShopIAP> iapIDs = new Dictionary<string, BodyShopIAP>();

        for (int i = 0; i < iapData.Count; i++) {
            BodyShopIAP data = iapData[i];
            string currentCategory = null;
            string[] cat = data.iapId.Split('.');

            if ((cat != null) && (cat.Length > 1)) {
                currentCategory = cat[cat.Length - 1];
            }

            if (currentCategory != null) {
                iapIDs.Add(currentCategory, data);
            }
        }

        return iapIDs;
    }

    /// <summary>
    /// Marks the profile as having painted and serializes the car's CarSprite to JSON. It replaces
    /// the active car's stored data along with its stats, then saves locally and to the server.
    /// </summary>
    private void SaveCarData() {
        playerProfile.PaintedCar();
        JSONObject obj = currentCar.GetComponent<CarSprite>().Serialize();
        playerProfile.ReplaceActiveCarDataAndSyncToServer(obj.ToString(), carData.CarStats);
        PlayerManager.Save();
        BRATEVELUnityHelper.Instance.NetworkManager.SaveProfileToServer(true);
    }
}
