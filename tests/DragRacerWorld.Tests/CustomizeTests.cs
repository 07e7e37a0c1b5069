using System.Linq;
using Com.BRATEVEL.Utility;
using UnityEngine;
using Xunit;

// J9-J11: customizing the active car from the garage's customize popup (upgrades, tuning, body shop).
public class CustomizeTests
{
	// Garage, customize popup, then one of its buttons (UpgradeButtonPressed, TuneButtonPressed, PaintButtonPressed).
	internal static GameObject OpenFromGarage(string popupButton, string scene)
	{
		GameBoot.StartTo();
		GameObject.Find("RootGarage_Scene").SendMessage("CustomizeButtonPressed");
		GameObject.Find("popup menu custom buttons(Clone)").SendMessage(popupButton);
		GameBoot.RunUntilScene(scene);
		return GameObject.Find("Root" + scene);
	}

	// The car as saved: a new start on the same PlayerPrefs reads the active car back.
	internal static CarListEntry SavedCar()
	{
		GameBoot.Start(GameBoot.PrefsDir);
		GameBoot.RunUntil(() => PlayerManager.HasActiveProfile, "the saved profile");
		return GameBoot.Profile.GetActiveCar();
	}

	[Fact]
	public void UpgradeBoughtWithCreditsRaisesLevelAndStatsAndIsSaved()
	{
		GameObject root = OpenFromGarage("UpgradeButtonPressed", "Upgrade_Scene");
		DRWProfile profile = GameBoot.Profile;
		profile.GameCredits = 10000;
		PlayerLoop.Frame();
		float hp = profile.GetActiveCar().CarStats.hp;
		int cost = ManagerFactory.Instance.UpgradeDatabase.GetUpgradeCategory(UpgradeType.EXHAUST).categoryPercentage.GetCost(0);

		root.SendMessage("ItemSnappedDelegate", GameObject.Find("EXHAUST").GetComponent<CarouselItem>());
		int spent = profile.TotalGameCreditsSpent;
		GameObject.Find("EXHAUST/UI_CR_Short_Price_button").GetComponent<UpgradeButton>().OnClick();

		Assert.Equal(spent + cost, profile.TotalGameCreditsSpent);
		Assert.Equal(1, profile.GetActiveCar().CarStats.GetCurrentUpgradeLevel(UpgradeType.EXHAUST));
		Assert.True(profile.GetActiveCar().CarStats.hp > hp);
		root.GetComponent<UpgradeMenuScript>().BackButtonPressed();
		GameBoot.RunUntilScene("Garage_Scene");
		Assert.Equal(1, SavedCar().CarStats.GetCurrentUpgradeLevel(UpgradeType.EXHAUST));
	}

	[Fact]
	public void UpgradeWithoutEnoughCreditsBuysNothingAndOffersMoreCredits()
	{
		GameObject root = OpenFromGarage("UpgradeButtonPressed", "Upgrade_Scene");
		GameBoot.Profile.GameCredits = 10;

		GameObject.Find("TURBO/UI_CR_Short_Price_button").GetComponent<UpgradeButton>().OnClick();

		Assert.Equal(10, GameBoot.Profile.GameCredits);
		Assert.Equal(0, GameBoot.Profile.GetActiveCar().CarStats.GetCurrentUpgradeLevel(UpgradeType.TURBO));
		Assert.True(ManagerFactory.Instance.PopupManager.HasVisiblePopups);
	}

	[Fact]
	public void GearRatioSliderIsClampedAndTuningIsSavedOnLeaving()
	{
		GameObject root = OpenFromGarage("TuneButtonPressed", "Tune_Scene");
		bool? changedGearRatios = null;
		BRATEVELEventManager.Instance.AddListener(o => { changedGearRatios = (bool)o; return false; }, "changedGearRatios");

		root.SendMessage("gearRatiosPressed");
		PlayerLoop.Frame();
		GameObject.Find("Gear1Slider").GetComponent<UISlider>().Value = 0f;
		GameObject.Find("Gear2Slider").GetComponent<UISlider>().Value = 0.3f;
		PlayerLoop.Frame();
		root.SendMessage("boostPressurePressed");
		GameObject.Find("BoostSlider").GetComponent<UISlider>().Value = 0.9f;
		PlayerLoop.Frame();
		root.GetComponent<TuneSceneScript>().BackButtonPressed();

		Assert.True(changedGearRatios);
		GameBoot.RunUntilScene("Garage_Scene");
		CarTuning saved = SavedCar().CarStats.carTuning;
		Assert.Equal(0.01f, saved.gearRatios[0], 3);
		Assert.Equal(0.3f, saved.gearRatios[1], 3);
		Assert.Equal(0.9f, saved.boostPressure, 3);
	}
}

public class CustomizeBodyShopTests
{
	static void Press(string path)
	{
		GameObject button = GameObject.Find(path);
		Assert.True(button != null, "no active " + path + ": " + string.Join(",", Object.FindObjectsOfType<GameObject>().Where(g => g.activeInHierarchy && g.transform.root.name == "RootBodyShop_Scene").Select(g => g.name)));
		button.SendMessage(button.GetComponent<UIColourPickerButton>() != null ? "OnPress" : "OnClick", true);
		PlayerLoop.RunSeconds(0.3f);
	}

	[Fact]
	public void PaintAndRimBoughtAreSavedIntoTheCarWithTheirBonuses()
	{
		CustomizeTests.OpenFromGarage("PaintButtonPressed", "BodyShop_Scene");
		DRWProfile profile = GameBoot.Profile;
		profile.GameCredits = 10000;
		Press("TutorialCloseButton");

		Press("PaintButton");
		Press("BodyShopPartButton(Clone)");
		Press("PaintGrid/Swatch/BodyShopColourButton(Clone)");
		Press("PurchaseCR");

		Assert.Equal(10000 - 500, profile.GameCredits);
		Press("Body Shop");
		Press("RimsAndBodyButton");
		Press("RimsButton");
		Press("BodyShopRimButton(Clone)");
		Press("PurchaseCR");

		Assert.Equal(10000 - 500 - 2000, profile.GameCredits);
		CarStats saved = CustomizeTests.SavedCar().CarStats;
		Assert.Equal("01", saved.CarCustomParts.RimId);
		Assert.Equal(0.02f, saved.CarBonuses.RimXPBonus, 3);
		Assert.Equal(0.02f, saved.CarBonuses.RimCRBonus, 3);
		Assert.Equal(0.05f / 7, saved.CarBonuses.PaintXPBonus, 3);
	}
}
