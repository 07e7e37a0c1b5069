using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Buying: the dealership, the store, starter packs and fuel, driven through the screens' handlers.
public class BuyingTests
{
	[Fact]
	public void DealershipBuysACarIntoTheGarage()
	{
		StartToGarage();
		GameBoot.Profile.GameCredits = 10000;
		GameObject.Find("RootGarage_Scene").SendMessage("DealershipButtonPressed");
		GameBoot.RunUntilScene("Dealership_Scene");
		Assert.Equal("8000 CR", Label("Golfo GTi/priceLabel"));

		Press("Golfo GTi");
		Assert.Equal(2000, GameBoot.Profile.GameCredits);
		CarListEntry car = GameBoot.Profile.GetPurchasedCars().Cast<CarListEntry>().Single(c => c.NameFake == "Golfo GTi");
		Assert.Equal("Volkswagen Golf", car.NameReal);
		Assert.Equal(2, GameBoot.Profile.GetPurchasedCars().Count);

		GameObject.Find("RootDealership_Scene").SendMessage("BackButtonPressed");
		GameBoot.RunUntilScene("Garage_Scene");
		Assert.Null(GameObject.Find("RootDealership_Scene"));
		Assert.Equal(car.Id, GameBoot.Profile.GetActiveCar().Id);
	}

	[Fact]
	public void StoreSellsBoostsForDRP()
	{
		StartToStore();
		GameBoot.Profile.PremiumCredits = 30;
		int boosts = GameBoot.Profile.NitrousCount;
		Press("Boost tab");
		Assert.Equal("5 Boosts", Label("Boost0/TextMesh0"));
		Assert.Equal("10", Label("Boost0 button/backing_shape/priceLabel"));

		Press("Boost0 button");
		Assert.Equal(boosts + 5, GameBoot.Profile.NitrousCount);
		Assert.Equal(20, GameBoot.Profile.PremiumCredits);
	}

	[Fact]
	public void DRPPackIsRefusedUnpaidAndGrantedOnlyWhenBillingSucceeds()
	{
		StartToStore();
		int drp = GameBoot.Profile.PremiumCredits;
		Press("DRP tab");
		AnswerReceipts("ok", () =>
		{
			Press("DRP1 button");
			GameBoot.RunUntil(() => !ManagerFactory.Instance.IAPManager.IsPurchasing, "the purchase's end");
			Assert.Equal(drp, GameBoot.Profile.PremiumCredits);
			Assert.Contains("There was a problem completing this purchase", Host.Execute("show"));
			Press("OK button");

			IABAndroid.TestMakeNextPurchaseSucceed();
			Press("DRP1 button");
			GameBoot.RunUntil(() => !ManagerFactory.Instance.IAPManager.IsPurchasing, "the purchase's end");
			Assert.Equal(drp + 150, GameBoot.Profile.PremiumCredits);
		});
	}

	// The store's free-DRP rows: Twitter and YouTube pay at once, Tapjoy opens its offer wall and pays nothing itself,
	// SponsorPay asks a guest to sign in first.
	[Fact]
	public void FreeDRPRowsPayForTwitterAndYouTube_TapjoyOpensTheOfferWall_SponsorPayAsksAGuestToSignIn()
	{
		StartToStore();
		int drp = GameBoot.Profile.PremiumCredits;
		Press("EarnDRP tab");
		foreach (string row in new[] { "Twitter", "Youtube" })
		{
			Press(row + "/UI_Short_Price_button");
			PlayerLoop.RunSeconds(1);
			Assert.Contains("You have earned 50 DRP.", Host.Execute("show"));
			Press("OK button");
		}
		Assert.Equal(drp + 100, GameBoot.Profile.PremiumCredits);

		Assert.Contains(".showOffers", GameBoot.Logged(() => Press("Tapjoy button")));
		Assert.Equal(drp + 100, GameBoot.Profile.PremiumCredits);
		Press("SponsorPay button");
		Assert.Contains("You need to sign in to the BRATEVEL Community before doing the offer.", Host.Execute("show"));
	}

	[Fact]
	public void FreeStarterPackConfirmedAddsItsCarBoostsAndDRP()
	{
		GameBoot.Start(null, true, false);
		GameBoot.RunUntilScene("StarterPack_Scene");
		int boosts = GameBoot.Profile.NitrousCount;
		tk2dButtonWithSender free = GameObject.Find("RootStarterPack_Scene").GetComponentsInChildren<tk2dButtonWithSender>()
			.Single(b => b.senderTag == "drw.starterpack.free");
		GameObject.Find("RootStarterPack_Scene").SendMessage("BuyStarterPackButtonPressed", free);
		Assert.Empty(GameBoot.Profile.GetPurchasedCars());
		Assert.Contains("Are you sure you want this starter pack?", Host.Execute("show"));

		Press("OK button");
		Assert.Equal("Civik Type S", GameBoot.Profile.GetPurchasedCars().Cast<CarListEntry>().Single().NameFake);
		Assert.Equal(boosts + 3, GameBoot.Profile.NitrousCount);
		Assert.True(GameBoot.Profile.HasSeenStarterPacks);
		Assert.False(GameBoot.Profile.HasPurchasedStarterPack);
		GameBoot.RunUntilScene("Garage_Scene");
	}

	[Fact]
	public void PaidStarterPackGoesToBillingAndIsNotGranted()
	{
		GameBoot.Start(null, true, false);
		GameBoot.RunUntilScene("StarterPack_Scene");
		GameObject root = GameObject.Find("RootStarterPack_Scene");
		tk2dButtonWithSender paid = root.GetComponentsInChildren<tk2dButtonWithSender>().Single(b => b.senderTag == "drw.starterpack.tuner");
		root.SendMessage("BuyStarterPackButtonPressed", paid);
		GameBoot.RunUntil(() => !ManagerFactory.Instance.IAPManager.IsPurchasing, "the purchase's end");
		Assert.Empty(GameBoot.Profile.GetPurchasedCars());
		Assert.False(GameBoot.Profile.HasPurchasedStarterPack);
		Assert.Contains("There was a problem completing this purchase", Host.Execute("show"));
		Press("OK button");

		root.SendMessage("RestorePurchasesButtonPressed");
		Assert.Contains("All of your purchases have been successfully restored.", Host.Execute("show"));
		Assert.Empty(GameBoot.Profile.GetPurchasedCars());
	}

	[Fact]
	public void FuelIsUsedPerRaceAndRefilledOverTimeAfterARestartOnLevelUpAndInTheStore()
	{
		StartToGarage();
		DRWProfile profile = GameBoot.Profile;
		Assert.Equal(100, profile.FuelPercentage);
		profile.ConsumeFuel();
		Assert.Equal(90, profile.FuelPercentage);
		PlayerLoop.Frame();
		Assert.Equal(90, profile.FuelPercentage);
		// FUEL_RECHARGE_TIME (7 minutes) later the update delegate puts one race's fuel back
		profile.FuelTimeStamp = profile.FuelTimeStamp.AddSeconds(-GameParameters.FUEL_RECHARGE_TIME);
		PlayerLoop.Frame();
		Assert.Equal(100, profile.FuelPercentage);

		profile.ConsumeFuel();
		profile.ConsumeFuel();
		Assert.Equal(80, profile.FuelPercentage);
		profile.FuelTimeStamp = profile.FuelTimeStamp.AddSeconds(-GameParameters.FUEL_RECHARGE_TIME - 1);
		PlayerLoop.Quit();
		GameBoot.Start(GameBoot.PrefsDir);
		GameBoot.RunUntilScene("Garage_Scene");
		Assert.Equal(90, GameBoot.Profile.FuelPercentage);

		GameBoot.Profile.LevelUpBonus();
		Assert.Equal(100, GameBoot.Profile.FuelPercentage);

		// the store's fuel page: one race's fuel for fuelIap.drp (5 DRP)
		GameBoot.Profile.ConsumeFuel();
		GameBoot.Profile.PremiumCredits = 5;
		Press("Fuel button");
		GameBoot.RunUntilScene("Store_Scene");
		Assert.Equal("PURCHASE Fuel", Label("RootStore_Scene/title"));
		Press("Fuel0 button");
		Assert.Equal(100, GameBoot.Profile.FuelPercentage);
		Assert.Equal(0, GameBoot.Profile.PremiumCredits);
	}

	[Fact]
	public void CarAboveThePlayersLevelIsPricedAndPaidInDRPOnly()
	{
		StartToGarage();
		GameBoot.Profile.GameCredits = 100000;
		GameBoot.Profile.PremiumCredits = 269;
		GameObject.Find("RootGarage_Scene").SendMessage("DealershipButtonPressed");
		GameBoot.RunUntilScene("Dealership_Scene");
		// Rotary 8: 12000 CR, level 2; at level 1 it costs 12000 * 0.01 + 1 * 50 + 100 DRP
		Assert.Equal("270 DRP", Label("Rotary 8/priceLabel"));

		Press("Rotary 8");
		Assert.Single(GameBoot.Profile.GetPurchasedCars());
		Assert.Equal(100000, GameBoot.Profile.GameCredits);
		Assert.Contains("You need more DRP", Host.Execute("show"));
		Press("Cancel button");

		GameBoot.Profile.PremiumCredits = 270;
		Press("Rotary 8");
		Assert.Equal("Rotary 8", GameBoot.Profile.GetPurchasedCars().Cast<CarListEntry>().Last().NameFake);
		Assert.Equal(0, GameBoot.Profile.PremiumCredits);
		Assert.Equal(100000, GameBoot.Profile.GameCredits);
	}

	[Fact]
	public void NotEnoughCRBuysNothingAndOffersTheStore()
	{
		StartToGarage();
		GameBoot.Profile.GameCredits = 7999;
		GameObject.Find("RootGarage_Scene").SendMessage("DealershipButtonPressed");
		GameBoot.RunUntilScene("Dealership_Scene");
		Press("Golfo GTi");
		Assert.Single(GameBoot.Profile.GetPurchasedCars());
		Assert.Equal(7999, GameBoot.Profile.GameCredits);
		Assert.Contains("You need more CR", Host.Execute("show"));

		Press("OK button");
		GameBoot.RunUntilScene("Store_Scene");
		Assert.Equal("PURCHASE CR", Label("RootStore_Scene/title"));
	}

	// A player who did the tutorial and took the free starter pack (one car), the popups of the start closed.
	static void StartToGarage()
	{
		GameBoot.StartTo("Garage_Scene");
		for (int i = 0; i < 5 && GameObject.Find("OK button") != null; i++)
		{
			Press("OK button");
		}
	}

	static void StartToStore()
	{
		StartToGarage();
		GameObject.Find("RootGarage_Scene").SendMessage("StoreButtonPressed");
		GameBoot.RunUntilScene("Store_Scene");
	}

	// A press as the button delivers it, then the frames that pass on its queued events (a closed popup's
	// "PopupsOffScreen" turns the screen's buttons back on).
	static void Press(string button)
	{
		GameObject.Find(button).GetComponent<tk2dButton>().OnClick();
		PlayerLoop.Run(3);
	}

	static string Label(string path)
	{
		return GameObject.Find(path).GetComponent<tk2dTextMesh>().text;
	}

	// IAPManager posts a paid order to its receipt-verification server, a fixed URL this build cannot reach;
	// for the body, the test answers that server (the rest of the HTTP traffic goes on as before).
	static void AnswerReceipts(string answer, Action body)
	{
		HttpClient client = (HttpClient)typeof(WWW).GetField("client", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		FieldInfo handler = typeof(HttpMessageInvoker).GetField("_handler", BindingFlags.NonPublic | BindingFlags.Instance);
		object original = handler.GetValue(client);
		handler.SetValue(client, new ReceiptServer(answer, (HttpMessageHandler)original));
		try
		{
			body();
		}
		finally
		{
			handler.SetValue(client, original);
		}
	}

	class ReceiptServer : DelegatingHandler
	{
		readonly string answer;

		public ReceiptServer(string answer, HttpMessageHandler inner) : base(inner)
		{
			this.answer = answer;
		}

		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
		{
			if (request.RequestUri.AbsolutePath != "/iap_android.php")
			{
				return base.SendAsync(request, token);
			}
			return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(answer) });
		}
	}
}
