/*
 * Runs the garage screen. It fills a carousel with one element per purchased car, keeps the
 * profile's active car matched to the snapped carousel item, and shows either the race, config and
 * customize buttons or the buy-first-car prompt. Start does one-time setup, registers event
 * listeners and then deactivates the whole object. The first OnEnable, which Unity runs before
 * Start, only clears the preloading flag. Later enables refresh the carousel, may offer the
 * tutorial, and one frame later try an automatic Facebook login; its callback may show an ad,
 * request the daily challenge and store the challenge count. Purchase and login events extend or
 * rebuild the carousel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Com.BRATEVEL.ACR;
using Com.BRATEVEL.ACR.Ads;
using Com.BRATEVEL.ACR.Data;
using Com.BRATEVEL.ACR.IAP;
using Com.BRATEVEL.ACR.IAP.GooglePlay;
using UnityEngine;
using UnityLib;


public class GarageScript : BRATEVELRootBase, INextButtonHandler
{
	/// <summary>
	/// Resources path of the stats prefab instantiated for each carousel element in
	/// CreateCarouselElement.
	/// </summary>
	private const string carStatsObjectName = "UI/car stats center garage";

	public tk2dTextMesh purchaseFirstCarText;

	public GameObject purchaseFirstCar;

	public GameObject raceButton;

	public GameObject configButton;

	public GameObject storeButton;

	public GameObject onlineButton;

	public GameObject cuztomizeButton;

	public GameObject dealerButton;

	/// <summary>
	/// Screen-space rectangle set in Start: half the screen width wide, a quarter of its height
	/// tall, centred horizontally.
	/// </summary>
	public Rect centerCarBounds;

	public Vector3 purchaseFirstCarTextInitPos = new Vector3(0f, -320f, -50f);

	public Vector3 purchaseFirstCarTextOffScreen = new Vector3(-999f, -999f, -999f);

	private TopBarScript topBarScript;

	public CarouselContainer carouselContainer;

	/// <summary>
	/// User name recorded at the end of the previous OnEnable; a different name on a later enable
	/// makes OnEnable rebuild the carousel for the new profile.
	/// </summary>
	private string lastProfileName;

	private bool isInit;

	/// <summary>
	/// Limits the daily challenge request in AutomaticLoginCallback to once per instance.
	/// </summary>
	private bool isChallengeDisplayed;

	protected GameObject androidCarousel;

	/// <summary>
	/// Limits the interstitial ad to once per instance; the call that shows it skips the challenge
	/// steps.
	/// </summary>
	private bool hasShownAd;

	/// <summary>
	/// Stays true until the first OnEnable, which runs before Start while the scene is preloaded;
	/// that call only clears the flag.
	/// </summary>
	private bool isPreloading = true;

	private void SetAndroidBugFix(bool b) {
	}

	private void Awake()
	{
		ManagerFactory.Instance.SceneManager.AddPreloadedScene(gameObject);
	}

	private void Start()
	{
		RootStart();
		// Set before the car check so that every later OnEnable does the full refresh.
		isInit = true;
		if (PlayerManager.ActiveProfile.HasActiveCar)
		{
			InitGarageScene();
		}
		else
		{
			SetButtons(false);
		}
		// Worked example at 1280x720: width 640, height 180, offsetY = 90 - 108 = -18, offsetX
		// 320, giving Rect(320, 378, 640, 180).
		int width = (int)((float)Screen.width * 0.5f);
		int height = (int)((float)Screen.height * 0.25f);
		int offsetY = height / 2 - (int)((float)Screen.height * 0.15f);
		int offsetX = width / 2;
		centerCarBounds = new Rect(Screen.width / 2 - offsetX, Screen.height / 2 - offsetY, width, height);
		// The snap delegate makes the snapped car the active car. The calls that follow force
		// scrolling, clear hasPositioned and run LateUpdate directly, so the carousel is laid out
		// and clipped before the object is deactivated below.
		carouselContainer.AddItemSnappedDelegate(itemSnappedDelegate);
		carouselContainer.ForceAutoScroll();
		carouselContainer.hasPositioned = false;
		carouselContainer.LateUpdate();
		carouselContainer.ForceClipItems();
		// These listeners last for the object's lifetime and are detached in OnDestroy.
		BRATEVELEventManager.Instance.AddListener(NewCarPurchased, "NewCarPurchasedGarage");
		BRATEVELEventManager.Instance.AddListener(RefreshGarageCars, "RefreshGarageFacebookLogin");
		PlayerManager.ActiveProfile.AddedStarterPackIAPAction += new Action(OnAddStarterPackIAP);
		topBarScript = GetComponentInChildren<TopBarScript>();
		topBarScript.RegisterTopBarDelegate(StoreButtonPressed);
		// Hides the garage right after setup; when it is enabled again, OnEnable does the refresh.
		gameObject.SetActiveRecursively(false);
	}

	private void OnDestroy()
	{
		RootOnDestroy();
		// Removes the listeners added in Start, plus the quit listener added in OnEnable.
		BRATEVELEventManager.Instance.DetachListener(NewCarPurchased, "NewCarPurchasedGarage");
		BRATEVELEventManager.Instance.DetachListener(SceneManager.Quit, "QuitOKButtonPressed");
		BRATEVELEventManager.Instance.DetachListener(RefreshGarageCars, "RefreshGarageFacebookLogin");
		PlayerManager.ActiveProfile.AddedStarterPackIAPAction -= new Action(OnAddStarterPackIAP);
	}

	private void OnEnable()
	{
		RootOnEnable();
		if (isPreloading)
		{
			isPreloading = false;
			return;
		}
		if (isInit)
		{
			DRWProfile activeProfile = PlayerManager.ActiveProfile;
			// Popups may show again while the garage is visible.
			ManagerFactory.Instance.PopupManager.DoNotDisplayPopups = false;
			if (!activeProfile.HasActiveCar)
			{
				EnablePurchaseFirstCar(true);
				SetButtons(false);
			}
			else
			{
				if (purchaseFirstCar.active)
				{
					EnablePurchaseFirstCar(false);
				}
				PlayerManager.Save();
			}
			// Rebuilds the carousel when nothing is selected or the profile has changed since the
			// last enable. Cars are added back only when the new profile has an active car.
			if (carouselContainer.SelectedItem == null || (lastProfileName != string.Empty && lastProfileName != activeProfile.UserName))
			{
				carouselContainer.ClearList(false);
				if (PlayerManager.ActiveProfile.HasActiveCar)
				{
					InitGarageScene();
					EnablePurchaseFirstCar(false);
					SetButtons(true);
				}
			}
			if (activeProfile.HasActiveCar)
			{
				// Jumps straight to the active car (duration 0), then reloads that item's car
				// sprite and stats bar from the car info stored in the profile.
				carouselContainer.ScrollToItem(RetrieveCarIndex(), 0f);
				CarouselItem carouselItem = (CarouselItem)carouselContainer.SelectedItem;
				carouselContainer.ForceAutoScroll();
				if (carouselItem != null)
				{
					CarSprite carSprite = carouselContainer.SelectedItem.gameObject.GetComponentInChildren<CarSprite>();
					if (carSprite != null)
					{
						// Instantiated prefabs carry a "(Clone)" suffix. Stripping it gives the
						// car name that Deserialize and the fake-name lookup expect, so "X(Clone)"
						// becomes "X".
						string realCarName = carSprite.name.Replace("(Clone)", string.Empty);
						carSprite.Deserialize(activeProfile.GetActiveCar().CarInfo, realCarName);
						StatsBarScript statsBar = carouselContainer.SelectedItem.gameObject.GetComponentInChildren<StatsBarScript>();
						string fakeName = ManagerFactory.Instance.CarDatabase.GetFakeName(realCarName);
						statsBar.UpdateStatsBarSerialized(carSprite.gameObject.GetComponentInChildren<CarData>(), fakeName);
					}
				}
				carouselContainer.controlIsEnabled = true;
			}
			// Both listeners are added on every enable. The tutorial listener is detached in
			// OnDisable, the quit listener only in OnDestroy.
			BRATEVELEventManager.Instance.AddListener(TutorialPopupYesPressed, "TutorialPopupYesPressed");
			BRATEVELEventManager.Instance.AddListener(SceneManager.Quit, "QuitOKButtonPressed");
			// The flag is set as soon as the popup is created, so the tutorial is offered once
			// whether the player answers Yes or No.
			if (!activeProfile.IsTutorialDone)
			{
				ManagerFactory.Instance.PopupManager.CreateGenericPopup("Play Tutorial", "Would you like to play the tutorial?", "Yes", "No", "TutorialPopupYesPressed", string.Empty);
				activeProfile.IsTutorialDone = true;
			}
			StartCoroutine(FacebookLoginWaitAFrame());
		}
		// Runs even when isInit is false. Unlike the checks above, it decides the buttons and
		// prompt by HasCars rather than HasActiveCar.
		lastProfileName = PlayerManager.ActiveProfile.UserName;
		if (PlayerManager.ActiveProfile.HasCars)
		{
			EnablePurchaseFirstCar(false);
			SetButtons(true);
		}
		else
		{
			EnablePurchaseFirstCar(true);
			SetButtons(false);
		}
		SetAndroidBugFix(true);
	}

	private void OnDisable()
	{
		RootOnDisable();
		// Frees assets that are no longer referenced once the garage is hidden.
		Resources.UnloadUnusedAssets();
		BRATEVELEventManager.Instance.DetachListener(TutorialPopupYesPressed, "TutorialPopupYesPressed");
		SetAndroidBugFix(false);
	}

	private IEnumerator FacebookLoginWaitAFrame()
	{
		// Waits one frame. If no automatic login popup was started, it calls the callback directly
		// with false, so the ad and challenge steps still run.
		yield return null;
		if (!AutomaticFacebookLogin())
		{
			AutomaticLoginCallback(false);
		}
	}

	private void InitGarageScene()
	{
		// Adds purchased cars in profile order, so carousel index i matches purchased-car list
		// index i. itemSnappedDelegate relies on this.
		PlayerManager.Save();
		EnablePurchaseFirstCar(false);
		foreach (CarListEntry purchasedCar in PlayerManager.ActiveProfile.GetPurchasedCars())
		{
			carouselContainer.AddItem(CreateCarouselElement(purchasedCar));
		}
		if (PlayerManager.ActiveProfile.GetPurchasedCars().Count > 0)
		{
			CarouselItem carouselItem = (CarouselItem)carouselContainer.GetItem(RetrieveCarIndex());
			itemSnappedDelegate(carouselItem);
			// Normalised scroll position: index / (count - 1). For example, index 2 of 5 cars
			// gives 0.5. A single car gives 0, which avoids dividing by zero.
			float scrollValue = (carouselContainer.Count > 1) ? (float)carouselItem.Index / (float)(carouselContainer.Count - 1) : 0f;
			carouselContainer.ScrollListTo(scrollValue);
			carouselContainer.ForceClipItems();
		}
	}

	private bool RefreshGarageCars(object obj)
	{
		// Forces the full OnEnable refresh, for example after a Facebook login changes the
		// garage's cars.
		isInit = true;
		OnEnable();
		return false;
	}

	private void EnablePurchaseFirstCar(bool isEnabled)
	{
		if (isEnabled)
		{
			purchaseFirstCar.SetActiveRecursively(true);
		}
		else
		{
			purchaseFirstCar.SetActiveRecursively(false);
		}
	}

	private GameObject CreateCarouselElement(CarListEntry entry)
	{
		// Builds an element as an empty object holding a CarouselItem, with the stats prefab
		// instance and the loaded car as children. The FindChild names below must match the
		// prefab, or dereferencing a null result throws.
		GameObject carouselElement = new GameObject("CarouselItem");
		carouselElement.AddComponent<CarouselItem>();
		GameObject carStatsObject = (GameObject)Instantiate(Resources.Load(carStatsObjectName));
		carStatsObject.transform.parent = carouselElement.transform;
		GameObject car = ManagerFactory.Instance.CarManager.LoadCar(entry);
		car.transform.parent = carouselElement.transform;
		StatsBarScript statsBarScript = carStatsObject.AddComponent<StatsBarScript>();
		GameObject statsButton = carStatsObject.transform.FindChild("stats button").gameObject;
		statsBarScript.hpLabel = statsButton.transform.FindChild("Stats_HP_Amount").GetComponent<tk2dTextMesh>();
		statsBarScript.tqLabel = statsButton.transform.FindChild("Stats_TQ_Amount").GetComponent<tk2dTextMesh>();
		statsBarScript.wtLabel = statsButton.transform.FindChild("Stats_WT_Amount").GetComponent<tk2dTextMesh>();
		statsBarScript.hpBar = statsButton.transform.FindChild("progress bar1").GetComponent<SegmentedProgressBar>();
		statsBarScript.tqBar = statsButton.transform.FindChild("progress bar2").GetComponent<SegmentedProgressBar>();
		statsBarScript.wtBar = statsButton.transform.FindChild("progress bar4").GetComponent<SegmentedProgressBar>();
		statsBarScript.carNameLabel = carStatsObject.transform.FindChild("Car Type").GetComponent<tk2dTextMesh>();
		statsBarScript.carClass = carStatsObject.transform.FindChild("Car class").GetComponent<tk2dTextMesh>();
		statsBarScript.carLetterRank = carStatsObject.transform.FindChild("UI_Letter_Rank").FindChild("Text Rank").GetComponent<tk2dTextMesh>();
		// Fills the bars from the loaded car's CarData and shows the entry's display name.
		statsBarScript.UpdateStatsBarSerialized(car.GetComponentInChildren<CarData>(), entry.NameFake);
		return carouselElement;
	}

	private void itemSnappedDelegate(IUIListObject listObject)
	{
		// Maps the carousel index to the purchased-car list by position and makes that car active.
		// It then reselects through RetrieveCarIndex, so the selection follows the new active car.
		CarListEntry carListEntry = (CarListEntry)PlayerManager.ActiveProfile.GetPurchasedCars()[listObject.Index];
		PlayerManager.ActiveProfile.ActiveCarId = carListEntry.Id;
		carouselContainer.SelectedItem = carouselContainer.GetItem(RetrieveCarIndex());
	}

	private void SetButtons(bool isActive)
	{
		// The store, online and dealer buttons are left as they are.
		raceButton.SetActiveRecursively(isActive);
		configButton.SetActiveRecursively(isActive);
		cuztomizeButton.SetActiveRecursively(isActive);
	}

	private int RetrieveCarIndex()
	{
		// Linear search by Equals against the active car. If no entry matches, including when
		// there is no active car, it returns 0, the first element.
		int result = 0;
		for (int i = 0; i < PlayerManager.ActiveProfile.GetPurchasedCars().Count; i++)
		{
			CarListEntry carListEntry = (CarListEntry)PlayerManager.ActiveProfile.GetPurchasedCars()[i];
			if (carListEntry.Equals(PlayerManager.ActiveProfile.GetActiveCar()))
			{
				result = i;
				break;
			}
		}
		return result;
	}

	private void OnAddStarterPackIAP()
	{
		Debug.Log("OnAddStarterPackIAP in GarageScript");
	}

	private bool NewCarPurchased(object carID)
	{
		// Records whether the garage was active so it can be hidden again if the event arrived
		// while it was hidden.
		bool active = gameObject.active;
		// The event payload must be the car id as a string; otherwise the cast throws.
		GameObject carouselElement = CreateCarouselElement(PlayerManager.ActiveProfile.GetCarListEntry((string)carID));
		carouselContainer.controlIsEnabled = true;
		carouselContainer.AddItem(carouselElement);
		CarouselItem carouselItem = carouselElement.GetComponent<CarouselItem>();
		// The new car becomes the active car and the carousel jumps straight to it.
		itemSnappedDelegate(carouselItem);
		carouselContainer.OnEnable();
		carouselContainer.ScrollToItem(carouselItem.Index, 0f);
		carouselContainer.ForceAutoScroll();
		if (!active)
		{
			gameObject.SetActiveRecursively(false);
		}
		return false;
	}

	private bool TutorialPopupYesPressed(object obj)
	{
		// Hides the garage before switching to the tutorial scene.
		gameObject.SetActiveRecursively(false);
		ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.TUTORIAL_SCENE);
		return false;
	}

	protected override bool PopupsOnScreen(object obj)
	{
		GameObject activePopup = ManagerFactory.Instance.PopupManager.ActivePopup;
		// While the Facebook login popup is up, this returns false; in every other case it defers
		// to the base check.
		if (activePopup != null && activePopup.name == "FacebookLoginPopup")
		{
			Debug.Log("Displaying the facebook login popup");
			return false;
		}
		return base.PopupsOnScreen(obj);
	}

	private void DealershipButtonPressed()
	{
		ManagerFactory.Instance.PopupManager.DestroyMenuPopups();
		ManagerFactory.Instance.SceneManager.LoadDealershipScene();
	}

	public void NextButtonPressed()
	{
		Com.BRATEVEL.UIFlow.NextButtonUIFlowManager nextButtonUIFlowManager = ManagerFactory.Instance.NextButtonUIFlowManager;
		nextButtonUIFlowManager.LoadRaceWallFromNode(nextButtonUIFlowManager.CurrentNodeEnum);
	}

	private void OnlineButtonPressed()
	{
		BRATEVELNetworkManager networkManager = BRATEVELUnityHelper.Instance.NetworkManager;
		SceneManager sceneManager = ManagerFactory.Instance.SceneManager;
		PopupManager popupManager = ManagerFactory.Instance.PopupManager;
		// Three cases: offline shows a notice; a valid XMGID opens the online menu with the garage
		// as the return scene; otherwise a login popup opens, and LoginCallback opens the menu on
		// success.
		if (!networkManager.IsConnectedToTheInternet())
		{
			networkManager.PopupOfflineNotification();
		}
		else if (PlayerManager.ActiveProfile.HasValidXMGID)
		{
			sceneManager.LoadOnlineMenu(SceneEnum.ONLINE_MAIN_SCENE, SceneEnum.GARAGE_SCENE);
		}
		else
		{
			popupManager.CreateFacebookLoginPopup(ManagerFactory.Instance.PopupManager.gameObject, LoginCallback);
		}
	}

	private bool AutomaticFacebookLogin()
	{
		// Starts a login only when online, the profile has a Facebook ID and it lacks a valid
		// XMGID. It returns true when the popup is created, so AutomaticLoginCallback then arrives
		// through the popup.
		if (BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet())
		{
			if (!string.IsNullOrEmpty(PlayerManager.ActiveProfile.FacebookID) && !PlayerManager.ActiveProfile.HasValidXMGID)
			{
				FacebookLoginPopup.IsAutomaticLogin = true;
				ManagerFactory.Instance.PopupManager.CreateFacebookLoginPopup(ManagerFactory.Instance.PopupManager.gameObject, AutomaticLoginCallback);
				return true;
			}
			return false;
		}
		return false;
	}

	private void AutomaticLoginCallback(bool didLogin)
	{
		// If a garage interstitial is cached and none has been shown, it shows the ad and returns,
		// skipping the challenge steps for this call.
		if (!hasShownAd && ChartBoostAndroid.hasCachedInterstitial("garage"))
		{
			ChartBoostAndroid.showInterstitial("garage");
			hasShownAd = true;
			return;
		}
		if (!isChallengeDisplayed && PlayerManager.ActiveProfile.HasCars && BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet())
		{
			GetDailyChallenge();
			isChallengeDisplayed = true;
		}
		if (PlayerManager.ActiveProfile.HasCars)
		{
			// Stores the server's challenge count on the profile; a failure is only logged.
			Com.BRATEVEL.UnityLib.Community.BRATEVELCommunity.GetNumberOfChallengesSuccessDelegate successDelegate = (int numChallenges) =>
			{
				PlayerManager.ActiveProfile.NumChallenges = numChallenges;
			};
			Com.BRATEVEL.UnityLib.Community.BRATEVELCommunity.ChallengesFailDelegate failDelegate = (Com.BRATEVEL.UnityLib.Community.BRATEVELCommunity.ChallengesError error, string message) =>
			{
				Debug.Log("Failed to get number of challenges. " + error + ": " + message);
			};
			BRATEVELUnityHelper.Instance.NetworkManager.Community.GetNumberOfChallenges(successDelegate, failDelegate);
		}
	}

	private void GetDailyChallenge()
	{
		// Requests a challenge only if its popup clone is not already under the popup manager.
		Transform dailyChallengePopup = ManagerFactory.Instance.PopupManager.gameObject.transform.FindChild("Daily Challenge time standard Popup Green surround(Clone)");
		if (dailyChallengePopup == null)
		{
			DailyChallengeController dailyChallengeController = ManagerFactory.Instance.DailyChallengeController;
			dailyChallengeController.GetDailyChallengeFromServer(gameObject, false, false);
		}
	}

	private void LoginCallback(bool didLogin)
	{
		if (didLogin)
		{
			ManagerFactory.Instance.SceneManager.LoadOnlineMenu(SceneEnum.ONLINE_MAIN_SCENE, SceneEnum.GARAGE_SCENE);
		}
	}

	private void StoreButtonPressed()
	{
		DisableMenuPopups();
		ManagerFactory.Instance.SceneManager.LoadStoreScene(gameObject, StoreScrollListTag.Boost);
	}

	private void StoreButtonPressed(StoreScrollListTag storeTag)
	{
		DisableMenuPopups();
		ManagerFactory.Instance.SceneManager.LoadStoreScene(gameObject, storeTag);
	}

	private void CustomizeButtonPressed()
	{
		ManagerFactory.Instance.PopupManager.CreateCustomizeMenu(gameObject);
	}

	private void OptionsButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadOptionsScene();
	}

	private void DisableMenuPopups()
	{
		ManagerFactory.Instance.PopupManager.DestroyMenuPopups();
	}

	public override void BackButtonPressed()
	{
		// Shows the quit confirmation; its OK raises QuitOKButtonPressed, which the listener added
		// in OnEnable handles with SceneManager.Quit.
		ManagerFactory.Instance.PopupManager.CreateQuitPopup();
	}
}
