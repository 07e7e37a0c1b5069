/*
 * Drives the garage's customize flows from start to finish: each test boots to the garage, sends
 * the messages the UI would send and runs frames until the target screen is current. Tests then
 * change credits or car stats on the live profile, act, and assert on the profile. Persistence is
 * checked through SavedCar, which quits the player loop and boots again on the same PlayerPrefs
 * folder, so only what was written there is read back. Press, PopupOkEvent and OpenFromGarage
 * share no state beyond scene objects found by name, so each one works only while its object is
 * active.
 */
using Com.BRATEVEL.Utility;
using UnityEngine;
using Xunit;

// Customizing the active car (the free starter pack's Civik, class C) from the garage's customize popup.
public class CustomizeTests
{
	// Garage, customize popup, then one of its buttons (UpgradeButtonPressed, TuneButtonPressed, PaintButtonPressed).
	static GameObject OpenFromGarage(string popupButton, string scene)
	{
		// With its defaults, StartTo reaches Garage_Scene as a player who did the tutorial and
		// took the free starter pack, with the info popups already closed, so RootGarage_Scene
		// exists here.
		GameBoot.StartTo();
		GameObject.Find("RootGarage_Scene").SendMessage("CustomizeButtonPressed");
		// The custom buttons popup is looked up right after the first message, with no frame run
		// in between.
		GameObject.Find("popup menu custom buttons(Clone)").SendMessage(popupButton);
		GameBoot.RunUntilScene(scene);
		// Scene roots are named "Root" plus the scene name, so "Upgrade_Scene" gives
		// "RootUpgrade_Scene".
		return GameObject.Find("Root" + scene);
	}

	// The car as saved: a new start on the same PlayerPrefs reads the active car back.
	static CarListEntry SavedCar()
	{
		// Quitting first means the new boot starts from what PlayerPrefs holds in
		// GameBoot.PrefsDir. Start gets no tutorial or pack arguments, so it returns after one
		// frame and the RunUntil below waits for the profile.
		PlayerLoop.Quit();
		GameBoot.Start(GameBoot.PrefsDir);
		GameBoot.RunUntil(() => PlayerManager.HasActiveProfile, "the saved profile");
		return GameBoot.Profile.GetActiveCar();
	}

	// The event the OK button of the generic popup on screen sends.
	static string PopupOkEvent()
	{
		GameObject popup = GameObject.Find("PopupDialog(Clone)");
		// Null when no generic popup is on screen, so an assertion on the event name fails on null
		// instead of throwing.
		return popup != null ? popup.GetComponent<GenericConfirmationPopup>().okMessage : null;
	}

	// A press as NGUI gives it (OnClick; a colour swatch takes OnPress(true)), then the menu slide.
	static void Press(string path)
	{
		GameObject button = GameObject.Find(path);
		Assert.True(button != null, "no active " + path);
		// The same true argument goes with either message. Colour picker buttons get OnPress and
		// every other button gets OnClick.
		button.SendMessage(button.GetComponent<UIColourPickerButton>() != null ? "OnPress" : "OnClick", true);
		// GameObject.Find returns only active objects, so 0.3 seconds of frames let the menu slide
		// in before the next Press looks for its button.
		PlayerLoop.RunSeconds(0.3f);
	}

	[Fact]
	public void UpgradeBoughtWithCreditsRaisesLevelAndStatsAndIsSaved()
	{
		GameObject root = OpenFromGarage("UpgradeButtonPressed", "Upgrade_Scene");
		DRWProfile profile = GameBoot.Profile;
		// The credits are topped up so the purchase cannot fail on funds. The hp and spent values
		// below are the baseline taken before buying.
		profile.GameCredits = 10000;
		float hp = profile.GetActiveCar().CarStats.hp;
		int spent = profile.TotalGameCreditsSpent;

		// Snaps the carousel to the EXHAUST item, as a swipe would, before its CR price button is
		// clicked.
		root.SendMessage("ItemSnappedDelegate", GameObject.Find("EXHAUST").GetComponent<CarouselItem>());
		GameObject.Find("EXHAUST/UI_CR_Short_Price_button").GetComponent<UpgradeButton>().OnClick();

		// GetCost(0) is the price of the step from level 0, the level the car has before this
		// purchase, since it reads 1 afterwards.
		int cost = ManagerFactory.Instance.UpgradeDatabase.GetUpgradeCategory(UpgradeType.EXHAUST).categoryPercentage.GetCost(0);
		Assert.Equal(spent + cost, profile.TotalGameCreditsSpent);
		Assert.Equal(1, profile.GetActiveCar().CarStats.GetCurrentUpgradeLevel(UpgradeType.EXHAUST));
		Assert.True(profile.GetActiveCar().CarStats.hp > hp);
		// The saved level is read only after Garage_Scene is current again, once the upgrade
		// screen has been left.
		root.GetComponent<UpgradeMenuScript>().BackButtonPressed();
		GameBoot.RunUntilScene("Garage_Scene");
		Assert.Equal(1, SavedCar().CarStats.GetCurrentUpgradeLevel(UpgradeType.EXHAUST));
	}

	[Fact]
	public void GearRatiosAreClampedAndTuningIsSavedOnLeaving()
	{
		GameObject root = OpenFromGarage("TuneButtonPressed", "Tune_Scene");
		// Nullable, so Assert.True fails both when the event never fired (null) and when it
		// carried false.
		bool? changedGearRatios = null;
		BRATEVELEventManager.Instance.AddListener(o => { changedGearRatios = (bool)o; return false; }, "changedGearRatios");

		root.SendMessage("gearRatiosPressed");
		PlayerLoop.Frame();
		// Gear 1 is set to 0 but read back as 0.01 below, so the saved ratio is clamped to at
		// least 0.01. Gear 2 at 0.3 is kept as set.
		GameObject.Find("Gear1Slider").GetComponent<UISlider>().Value = 0f;
		GameObject.Find("Gear2Slider").GetComponent<UISlider>().Value = 0.3f;
		PlayerLoop.Frame();
		root.SendMessage("boostPressurePressed");
		GameObject.Find("BoostSlider").GetComponent<UISlider>().Value = 0.9f;
		PlayerLoop.Frame();
		// Leaving raises changedGearRatios at once, which is asserted before the garage is
		// reached. The values are checked only after the restart in SavedCar.
		root.GetComponent<TuneSceneScript>().BackButtonPressed();

		Assert.True(changedGearRatios);
		GameBoot.RunUntilScene("Garage_Scene");
		CarTuning saved = SavedCar().CarStats.carTuning;
		// The precision of 3 compares to three decimals, so float noise from the sliders does not
		// fail the check.
		Assert.Equal(0.01f, saved.gearRatios[0], 3);
		Assert.Equal(0.3f, saved.gearRatios[1], 3);
		Assert.Equal(0.9f, saved.boostPressure, 3);
	}

	[Fact]
	public void GearRatiosOnlyLookedAtAreNotCountedAsChanged()
	{
		GameObject root = OpenFromGarage("TuneButtonPressed", "Tune_Scene");
		bool? changedGearRatios = null;
		BRATEVELEventManager.Instance.AddListener(o => { changedGearRatios = (bool)o; return false; }, "changedGearRatios");

		root.SendMessage("gearRatiosPressed");
		// The gear panel is opened and a second of frames runs with no slider touched. The event
		// must still fire, and carry false.
		PlayerLoop.RunSeconds(1);
		root.GetComponent<TuneSceneScript>().BackButtonPressed();

		Assert.False(changedGearRatios);
	}

	[Fact]
	public void PaintAndRimBoughtAreSavedIntoTheCarWithTheirBonuses()
	{
		OpenFromGarage("PaintButtonPressed", "BodyShop_Scene");
		DRWProfile profile = GameBoot.Profile;
		profile.GameCredits = 10000;
		int spent = profile.TotalGameCreditsSpent;
		// The tutorial overlay is closed first so the menu buttons can be pressed.
		Press("TutorialCloseButton");

		// Paint menu, first body part, a swatch from the paint grid, then purchase in CR.
		Press("PaintButton");
		Press("BodyShopPartButton(Clone)");
		Press("PaintGrid/Swatch/BodyShopColourButton(Clone)");
		Press("PurchaseCR");
		// "Body Shop" leads back to the main menu, then rims are opened from RimsAndBodyButton.
		Press("Body Shop");
		Press("RimsAndBodyButton");
		Press("RimsButton");
		// the rims menu shows the car's rim bonus (none yet), not the paint bonus just bought
		Assert.Contains("XPValue: +0.0", Host.Execute("show"));
		Press("BodyShopRimButton(Clone)");
		Press("PurchaseCR");

		IAPManager iaps = ManagerFactory.Instance.IAPManager;
		// The rim that was bought is the one whose id ends in ".01", matching the RimId "01"
		// asserted below.
		BodyShopIAP rim = iaps.rimIaps.Find(iap => iap.iapId.EndsWith(".01"));
		// The total spent rises by both CR prices, so both purchases went through in CR.
		Assert.Equal(spent + iaps.paintIap.crCost + rim.crCost, profile.TotalGameCreditsSpent);
		CarListEntry savedCar = SavedCar();
		CarStats saved = savedCar.CarStats;
		// LoadCar builds the car object from the saved entry, so the window sprite's colour shows
		// the paint that was saved.
		Color window = ManagerFactory.Instance.CarManager.LoadCar(savedCar).transform.Find("body/window/window").GetComponent<tk2dSprite>().color;
		Assert.Equal(new Color(0.8f, 0.1f, 0.1f), window);
		Assert.Equal("01", saved.CarCustomParts.RimId);
		Assert.Equal(rim.xpBonus, saved.CarBonuses.RimXPBonus, 3);
		Assert.Equal(rim.crBonus, saved.CarBonuses.RimCRBonus, 3);
		// The saved paint XP bonus is a seventh of the IAP's bonus: an xpBonus of 0.7 is saved as
		// 0.1.
		Assert.Equal(iaps.paintIap.xpBonus / 7, saved.CarBonuses.PaintXPBonus, 3);
	}

	[Fact]
	public void UpgradeOfAnRClassCarFromLevel15CostsFourTimesInDrp_WithoutDrpMoreIsOffered()
	{
		DRWProfile profile = null;
		GameBoot.StartTo();
		profile = GameBoot.Profile;
		CarStats stats = profile.GetActiveCar().CarStats;
		// The class is changed on the live stats before the upgrade screen opens, so the screen
		// prices the upgrade for an R class car.
		stats.carClass = "R";
		for (int i = 0; i < 15; i++)
		{
			// Fifteen increments put TURBO at level 15, the level the quadrupled DRP price is
			// taken from below.
			stats.IncrementUpgradeLevel((int)UpgradeType.TURBO);
		}
		GameObject.Find("RootGarage_Scene").SendMessage("CustomizeButtonPressed");
		GameObject.Find("popup menu custom buttons(Clone)").SendMessage("UpgradeButtonPressed");
		GameBoot.RunUntilScene("Upgrade_Scene");
		// With GetCost(15) at 500, for example, the price is 2000 DRP, and the player is given
		// 1999.
		int price = ManagerFactory.Instance.UpgradeDatabase.GetUpgradeCategory(UpgradeType.TURBO).categoryPercentage.GetCost(15) * 4;
		// CR is set high so that only the DRP balance can block the purchase.
		profile.GameCredits = 1000000;
		profile.PremiumCredits = price - 1;
		UpgradeButton drpButton = GameObject.Find("TURBO/UI_DRP_Long_Price_button").GetComponent<UpgradeButton>();

		drpButton.OnClick();

		// One DRP short: the level stays at 15 and the generic popup's OK offers to buy more DRP.
		Assert.Equal(15, stats.GetCurrentUpgradeLevel(UpgradeType.TURBO));
		Assert.Equal("BuyMoreDRPButtonPressedInUpgradeScript", PopupOkEvent());
		Assert.Equal(price.ToString(), GameObject.Find("TURBO/UI_DRP_Long_Price_button/backing_shape/priceLabel").GetComponent<tk2dTextMesh>().text);
		profile.PremiumCredits = price;
		int crSpent = profile.TotalGameCreditsSpent;

		// With exactly the price in DRP the same button now buys the upgrade.
		drpButton.OnClick();

		Assert.Equal(16, profile.GetActiveCar().CarStats.GetCurrentUpgradeLevel(UpgradeType.TURBO));
		Assert.Equal(0, profile.PremiumCredits);
		// The DRP balance drops to 0 and the CR spent is unchanged, so the price is taken in DRP
		// only.
		Assert.Equal(crSpent, profile.TotalGameCreditsSpent);
	}

	[Fact]
	public void RimPaidInDrpWithoutEnoughDrpKeepsTheOldBonus_LeavingAsksToDiscardTheSelection()
	{
		OpenFromGarage("PaintButtonPressed", "BodyShop_Scene");
		DRWProfile profile = GameBoot.Profile;
		// The rim whose id ends in ".03" is paid in DRP, and the player gets one DRP less than it
		// costs.
		BodyShopIAP drpRim = ManagerFactory.Instance.IAPManager.rimIaps.Find(iap => iap.iapId.EndsWith(".03"));
		profile.PremiumCredits = drpRim.drpCost - 1;
		Press("TutorialCloseButton");
		Press("RimsAndBodyButton");
		Press("RimsButton");
		RimsMenu rims = GameObject.Find("RootBodyShop_Scene/RimsView").GetComponent<RimsMenu>();
		// The rim is chosen through RimsMenu.SelectRim on the selector button with RimId "03", as
		// a tap on it would choose it.
		foreach (UIRimSelectorButton button in GameObject.Find("RimSelector").GetComponentsInChildren<UIRimSelectorButton>())
		{
			if (button.RimId == "03")
			{
				rims.SelectRim(button);
			}
		}
		PlayerLoop.Frame();

		Press("PurchaseDRP");

		Assert.Equal(drpRim.drpCost - 1, profile.PremiumCredits);
		// The failed purchase leaves the car data's rim XP bonus at 0.
		Assert.Equal(0f, rims.CarData.RimXPBonus);
		Assert.Equal("BuyMoreDRPBodyShop", PopupOkEvent());
		// The buy-more offer is cancelled through its event. The popup object is then destroyed by
		// hand and a frame runs, so it is gone before GarageButton is pressed.
		BRATEVELEventManager.Instance.TriggerEvent("BuyMoreCancel", null);
		Object.Destroy(GameObject.Find("PopupDialog(Clone)"));
		PlayerLoop.Frame();

		Press("GarageButton");

		// The chosen but unpaid rim counts as an unsaved change, so leaving asks to discard it.
		// After OK the saved rim is still "00".
		Assert.Equal("OnDiscardChangesOK", PopupOkEvent());
		GameObject.Find("PopupDialog(Clone)").SendMessage("OKPressed");
		GameBoot.RunUntilScene("Garage_Scene");
		Assert.Equal("00", SavedCar().CarStats.CarCustomParts.RimId);
	}

	[Fact]
	public void CustomizePopupButtonPressedAsTheButtonReachesItsScreen()
	{
		GameBoot.StartTo();
		PlayerLoop.Frame(); // the transition screen goes off, closing menu popups
		// The real tk2d buttons are clicked here instead of sending CustomizeButtonPressed, and
		// the popup's Tune button is clicked one frame later. The test passes if Tune_Scene is
		// reached within MAX_FRAMES.
		GameObject.Find("RootGarage_Scene/customizeButton").GetComponent<tk2dButton>().OnClick();
		PlayerLoop.Frame();

		GameObject.Find("popup menu custom buttons(Clone)/Tune button").GetComponent<tk2dButton>().OnClick();

		GameBoot.RunUntilScene("Tune_Scene");
	}
}
