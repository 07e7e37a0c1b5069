/*
 * These tests cover the game's start and its event hub. The first boot makes a guest profile and
 * goes to the tutorial. A second boot on the same prefs directory loads that profile again instead
 * of making a new account. The garage shows the starter car and keeps a single carousel item after
 * a round trip to the options. The hub test uses a freshly made hub and helper object, without
 * booting, to pin down listener order, stopping, self-detaching and queued delivery.
 */
using UnityEngine;
using Xunit;
using Com.BRATEVEL.BRATEVELLib.Networking;

public class StartTests
{
	[Fact]
	public void FirstStartMakesAGuestAndGoesToTheTutorial_SecondStartLoadsTheSameProfile()
	{
		GameBoot.Start();
		GameBoot.RunUntilScene("Tutorial_Scene");
		DRWProfile guest = GameBoot.Profile;
		Assert.Equal(BRATEVELOnlineGameProfile.AccountTypeEnum.eGuest, guest.AccountType);
		Assert.StartsWith("Guest", guest.UserName);
		Assert.False(guest.IsTutorialDone);

		PlayerLoop.Quit();
		GameBoot.Start(GameBoot.PrefsDir);
		GameBoot.RunUntil(() => PlayerManager.HasActiveProfile, "the saved profile");
		// A different object with the same name, and still one account, shows the saved guest was
		// loaded rather than a new one made.
		Assert.NotSame(guest, GameBoot.Profile);
		Assert.Equal(guest.UserName, GameBoot.Profile.UserName);
		Assert.Equal(1, PlayerManager.NumAccounts);
	}

	[Fact]
	public void GarageShowsTheActiveCar()
	{
		GameBoot.StartTo("Garage_Scene");
		Assert.Equal(1, GameBoot.Profile.GetPurchasedCars().Count);
		Assert.Equal("Civik Type S", GameObject.Find("Car Type").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("200", GameObject.Find("Stats_HP_Amount").GetComponent<tk2dTextMesh>().text);

		GameObject.Find("RootGarage_Scene").SendMessage("OptionsButtonPressed");
		GameBoot.RunUntilScene("Options_Scene");
		GameObject.Find("RootOptions_Scene").SendMessage("BackButtonPressed");
		GameBoot.RunUntilScene("Garage_Scene");
		// Returning from the options leaves exactly one carousel item.
		Assert.Single(Object.FindObjectsOfType<CarouselItem>());
	}

	// The hub as the game uses it: listeners called at once in the order added, each once; one answering true ends the
	// delivery; a listener may detach itself (or another) while the event is delivered; a queued event arrives, with its
	// sender, on a later frame, from the helper object's Update.
	[Fact]
	public void EventHubTriggersInOrderQueuesToALaterFrameAndLetsListenersDetach()
	{
		PlayerLoop.Reset();
		GameBoot.NewEventHub();
		// The helper object's Update is what delivers queued events, so it must exist before
		// QueueEvent.
		BRATEVELUnityHelper.Init();
		BRATEVELEventManager hub = BRATEVELEventManager.Instance;
		System.Collections.Generic.List<string> calls = new System.Collections.Generic.List<string>();
		NotificationDelegate second = sender => { calls.Add("second " + sender); return false; };
		NotificationDelegate first = null;
		// first starts as null so the lambda can refer to itself when detaching.
		first = sender => { calls.Add("first " + sender); hub.DetachListener(first, "e"); return false; };
		NotificationDelegate stopper = sender => { calls.Add("stopper"); return true; };
		NotificationDelegate never = sender => { calls.Add("never"); return false; };
		hub.AddListener(first, "e");
		hub.AddListener(second, "e");
		// second is added twice but called once per delivery, as the asserts show.
		hub.AddListener(second, "e");
		hub.AddListener(stopper, "e");
		hub.AddListener(never, "e");

		hub.TriggerEvent("e", "a");
		// stopper returns true, so never is not reached.
		Assert.Equal(new[] { "first a", "second a", "stopper" }, calls);

		calls.Clear();
		hub.QueueEvent("e", "b");
		Assert.Empty(calls);
		PlayerLoop.Frame();
		// first detached itself during the earlier delivery; the queued event arrives only after a
		// frame.
		Assert.Equal(new[] { "second b", "stopper" }, calls);

		calls.Clear();
		hub.DetachListener(second, "e");
		hub.DetachListener(stopper, "e");
		// With second and stopper gone, only never is left; an event nobody listens to adds
		// nothing.
		hub.TriggerEvent("e");
		hub.TriggerEvent("nobody listens");
		PlayerLoop.Frame();
		Assert.Equal(new[] { "never" }, calls);
	}
}
