/*
 * Each test plays the game against a new in-process community server, driving screens through
 * GameBoot frames, SendMessage calls and popup buttons the way a player would. Post sends form
 * requests straight to the server to seed accounts or read back what the game saved, without going
 * through the game. xUnit builds a new instance per test, so each test gets its own server and its
 * own random Facebook id. The constructor must set both environment variables before any GameBoot
 * call, because the game reads them when it signs in, and Dispose clears them again.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The online account (Facebook sign-in, racer name, save, recovery) and the local profiles, against the
// community server stand-in started in-process.
public class OnlineAccountTests : IDisposable
{
	/// <summary>
	/// Created with the test instance and started in the constructor, so no two tests share
	/// accounts.
	/// </summary>
	readonly CommunityServer.Server server = new CommunityServer.Server();

	public OnlineAccountTests()
	{
		// The game finds the server only through DRW_SERVER_URL, so the variable is set from
		// server.Url after Start has run.
		server.Start(0);
		Environment.SetEnvironmentVariable("DRW_SERVER_URL", server.Url);
		// A new "fb-" id of 32 hex digits per test, so an account made under one test's id is
		// never found by another test's sign-in.
		Environment.SetEnvironmentVariable("DRW_FACEBOOK_ID", "fb-" + Guid.NewGuid().ToString("N"));
		// The Facebook manager is a singleton that outlives a test, so a session left from an
		// earlier test is ended here.
		BRATEVELFacebookManager.Instance.Logout();
	}

	public void Dispose()
	{
		server.Stop();
		Environment.SetEnvironmentVariable("DRW_SERVER_URL", null);
		Environment.SetEnvironmentVariable("DRW_FACEBOOK_ID", null);
	}

	[Fact]
	public void SigningInCreatesTheAccountSavesItAndAFreshDeviceRecoversIt()
	{
		// Another Facebook user already holds the name "Taken", so entering it later must be
		// refused by the server.
		Post("create_profile_fb", "fbid=someone-else&at=t&user=Taken");
		GameBoot.StartTo();
		string carId = GameBoot.Profile.ActiveCarId;
		// the starter pack car was picked up in an earlier session: still waiting to be uploaded after the restart
		GameBoot.Start(GameBoot.PrefsDir);
		GameBoot.RunUntilScene("Garage_Scene");
		DRWProfile guest = GameBoot.Profile;
		// The car id is the only entry still waiting for upload.
		Assert.Equal(carId, Assert.Single(guest.ItemSyncList));
		// The car's real name and the guest's credits are kept for comparison after sign-in and
		// after recovery.
		string car = guest.GetActiveCar().NameReal;
		int credits = guest.GameCredits;

		FacebookLoginPopup popup = OpenLoginPopup();
		popup.SendMessage("ConnectBtnPressed");
		// This test's Facebook id has no account yet, so Connect leads to the racer name entry and
		// not to a sign-in.
		GameBoot.RunUntil(() => popup.nodeDragracerName.active, "the racer name entry");

		// A one-letter name creates nothing: the name entry stays open and the profile stays a
		// guest.
		EnterName(popup, "J");
		Assert.True(popup.nodeDragracerName.active);
		Assert.False(GameBoot.Profile.IsReal);

		EnterName(popup, "Taken");
		// The answer comes back over several frames, so the test waits for the status text before
		// reading it.
		GameBoot.RunUntil(() => popup.textNameStatus.Text != string.Empty, "the name-taken text");
		Assert.Contains("already in use", popup.textNameStatus.Text);

		EnterName(popup, "RacerFive");
		// Unity's == is true for a destroyed object, so this waits until the popup has closed
		// itself and the profile holds an id from the server.
		GameBoot.RunUntil(() => popup == null && GameBoot.Profile.HasValidXMGID, "the signed-in account");
		DRWProfile racer = GameBoot.Profile;
		Assert.Equal("RacerFive", racer.UserName);
		Assert.True(racer.IsReal);
		// Creating the account adds BONUS_CREDITS to what the guest had.
		Assert.Equal(credits + GameParameters.BONUS_CREDITS, racer.GameCredits);
		// The list empties only after the server has accepted the car.
		GameBoot.RunUntil(() => racer.ItemSyncList.Count == 0, "the car saved on the server");

		// StartTo with starterPack null calls Start(null, true, true, null): a new PrefsDir and no
		// starter pack, as on a second device.
		GameBoot.StartTo(starterPack: null);
		Assert.NotEqual("RacerFive", GameBoot.Profile.UserName);
		popup = OpenLoginPopup();
		popup.SendMessage("ConnectBtnPressed");
		// The same Facebook id now has an account, so Connect recovers it directly, with no name
		// entry.
		GameBoot.RunUntil(() => popup == null && GameBoot.Profile.UserName == "RacerFive", "the recovered account");
		DRWProfile recovered = GameBoot.Profile;
		Assert.Equal(racer.GameCredits, recovered.GameCredits);
		Assert.Equal(racer.ExperiencePoints, recovered.ExperiencePoints);
		// The recovered profile owns exactly one car, the one uploaded from the first device.
		Assert.Equal(car, ((CarListEntry)Assert.Single(recovered.GetPurchasedCars())).NameReal);
		// a restart goes on with the recovered account, not into the tutorial
		PlayerLoop.Quit();
		// Same PrefsDir and no flags: Start returns after one frame, and the first screen then
		// shows whether the saved account was kept.
		GameBoot.Start(GameBoot.PrefsDir);
		GameBoot.RunUntil(() => GameBoot.Scenes.CurrentScene != string.Empty && !TransitionSceneScript.transitionInProgress, "the first screen");
		Assert.Equal("Garage_Scene", GameBoot.Scenes.CurrentScene);
		// at level 5 the racer is asked for the newsletter; yes subscribes the account
		PlayerLoop.RunSeconds(1); // the restart's sign-in is answered
		// One XP below the level-5 threshold; AddExperience then crosses it.
		GameBoot.Profile.ExperiencePoints = ManagerFactory.Instance.LevelsData.levelsList[5] - 1;
		GameBoot.Profile.RecalculateLevel();
		GameBoot.Profile.AddExperience();
		PlayerLoop.Frame();
		PopupManager popups = ManagerFactory.Instance.PopupManager;
		// The level-up popup is shown first and is closed with its back button.
		popups.ActivePopup.SendMessage("backButtonPressed"); // the level-up popup
		PlayerLoop.Frame();
		GameBoot.CloseInfoPopups(); // the goals met on the way
		// The newsletter question has a non-empty okMessage, so CloseInfoPopups leaves it open.
		Assert.Equal("NewsLetterConfirm", popups.ActivePopup.GetComponent<GenericConfirmationPopup>().okMessage);
		popups.ActivePopup.SendMessage("OKPressed");
		GameBoot.RunUntil(() => GameBoot.Profile.HasSignedForNewsLetter, "the newsletter subscription");
		// The test signs in to the server itself to get a bratevel_id session, then reads whether
		// the account is marked for the newsletter.
		string session = JsonDocument.Parse(Post("authenticate_fb", "fbid=" + Environment.GetEnvironmentVariable("DRW_FACEBOOK_ID") + "&at=t")).RootElement.GetProperty("bratevel_id").GetString();
		Assert.Equal(1, JsonDocument.Parse(Post("get_profile", "bratevel_id=" + session)).RootElement.GetProperty("account_info").GetProperty("newsletter").GetInt32());
	}

	[Fact]
	public void AnAccountRecoveredBesideTheGuestCanBeSwitchedToAndBack()
	{
		GameBoot.StartTo();
		DRWProfile guest = GameBoot.Profile;
		// an account this Facebook user made on another device, saved with 7777 CR
		string fbid = Environment.GetEnvironmentVariable("DRW_FACEBOOK_ID");
		// The account exists on the server before the game connects, as if made on another device.
		Post("create_profile_fb", "fbid=" + fbid + "&at=t&user=Switcher");
		string session = JsonDocument.Parse(Post("authenticate_fb", "fbid=" + fbid + "&at=t")).RootElement.GetProperty("bratevel_id").GetString();
		// The guest's stats serve as the upload body: credits are set to 7777 only for serializing
		// and then restored, so the guest itself keeps its own amount.
		int guestCredits = guest.GameCredits;
		guest.GameCredits = 7777;
		Post("set_game_stats", "bratevel_id=" + session + "&game_info=" + Uri.EscapeDataString(guest.GameStats.Serialize().ToString()));
		guest.GameCredits = guestCredits;

		FacebookLoginPopup popup = OpenLoginPopup();
		popup.SendMessage("ConnectBtnPressed");
		// Connecting with an existing account loads it next to the guest and opens the online main
		// screen.
		GameBoot.RunUntilScene("OnlineMain_Scene");
		Assert.Equal("Switcher", GameBoot.Profile.UserName);
		Assert.Equal(7777, GameBoot.Profile.GameCredits);
		// Two local accounts: the guest and the recovered one.
		Assert.Equal(2, PlayerManager.NumAccounts);

		GameObject.Find("RootOnlineMain_Scene").SendMessage("SwitchUserButtonPressed");
		GameBoot.RunUntilScene("ProfileSelect_Scene");
		RootProfileSelectScript select = Object.FindObjectOfType<RootProfileSelectScript>();
		// The profile list opens on the guest's display name, so selecting it switches back to the
		// guest.
		Assert.Equal(GameParameters.GUEST_ACCOUNT_DISPLAY_NAME, select.profileSelected);
		select.SendMessage("SelectProfileButtonPressed");
		GameBoot.RunUntilScene("Garage_Scene");
		Assert.Equal(guest.UserName, GameBoot.Profile.UserName);
		Assert.Equal(guestCredits, GameBoot.Profile.GameCredits);
		PlayerLoop.RunSeconds(1); // the switch's sign-in attempt (no Facebook session) is answered

		popup = OpenLoginPopup();
		popup.SendMessage("ConnectBtnPressed");
		// Connecting again from the guest switches to the account already on the device, which
		// still has 7777 CR.
		GameBoot.RunUntil(() => popup == null && GameBoot.Profile.UserName == "Switcher", "the switch back to the account");
		Assert.Equal(7777, GameBoot.Profile.GameCredits);
	}

	[Fact]
	public void TheProfileEntryFormChecksNameEmailAndPasswordThenCreatesTheRacer()
	{
		GameBoot.StartTo();
		// signed in to Facebook as someone with no account yet, the player leaves the popup's name entry
		FacebookLoginPopup popup = OpenLoginPopup();
		popup.SendMessage("ConnectBtnPressed");
		GameBoot.RunUntil(() => popup.nodeDragracerName.active, "the racer name entry");
		// Cancel leaves the Facebook user without an account, and the guest opens the manual entry
		// form.
		popup.SendMessage("CancelConnectButtonPressed");
		GameBoot.Scenes.LoadProfileEnterScene(SceneEnum.GARAGE_SCENE);
		GameBoot.RunUntilScene("ProfileEntry_Scene");
		Assert.NotNull(ManagerFactory.Instance.PopupManager.ActivePopup.GetComponent<TextDialogScript>()); // the guest's notice
		// The guest's notice is closed through the PopupManager before the form can be used.
		ManagerFactory.Instance.PopupManager.SendMessage("CloseButtonPressed");
		PlayerLoop.Frame();

		// Each bad field yields its own refusal title: one letter for the name, no "@" for the
		// email, five characters for the password. The titles must match the game's text exactly.
		Assert.Equal("Invalid UserName", CreateRacer("J", "racer@example.com", "secret1"));
		Assert.Equal("Invalid Email", CreateRacer("RacerSix", "racer-at-example", "secret1"));
		Assert.Equal("Invalid Pasword", CreateRacer("RacerSix", "racer@example.com", "12345"));
		Assert.False(GameBoot.Profile.IsReal);

		// Valid input shows no confirmation popup, so CreateRacer returns null and creation
		// proceeds across frames.
		Assert.Null(CreateRacer("RacerSix", "racer@example.com", "secret1"));
		GameBoot.RunUntil(() => GameBoot.Profile.UserName == "RacerSix" && GameBoot.Profile.HasValidXMGID, "the racer created and signed in");
		Assert.True(GameBoot.Profile.IsReal);
		// The password typed into the form is kept on the profile.
		Assert.Equal("secret1", GameBoot.Profile.Password);
	}

	// Fills the entry form and presses Create Racer; the title of the refusal popup, closed again, or null.
	static string CreateRacer(string name, string email, string password)
	{
		UITextField nameField = GameObject.Find("info_entry_spot1").GetComponent<UITextField>();
		// Before typing, the test waits until the name field accepts input.
		GameBoot.RunUntil(() => nameField.controlIsEnabled, "the form enabled again");
		nameField.TypeText(name);
		GameObject.Find("info_entry_spot2").GetComponent<UITextField>().TypeText(email);
		GameObject.Find("info_entry_spot3").GetComponent<UITextField>().TypeText(password);
		GameObject.Find("RootProfileEntry_Scene").SendMessage("PressButtonCreateRacer");
		PlayerLoop.Frame();
		GameObject shown = ManagerFactory.Instance.PopupManager.ActivePopup;
		// A missing popup, or a popup of another kind, counts as no refusal.
		if (shown == null || shown.GetComponent<GenericConfirmationPopup>() == null)
		{
			return null;
		}
		string title = shown.transform.Find("MessageBoxTitle").GetComponent<SpriteText>().Text;
		// OK closes the refusal, and the next frame removes it before the form is used again.
		shown.SendMessage("OKPressed");
		PlayerLoop.Frame();
		return title;
	}

	static FacebookLoginPopup OpenLoginPopup()
	{
		// The Online button is on the garage root, so the garage must be the current screen.
		GameObject.Find("RootGarage_Scene").SendMessage("OnlineButtonPressed");
		// The popup exists right after the message, before any frame runs.
		FacebookLoginPopup popup = Object.FindObjectOfType<FacebookLoginPopup>();
		Assert.NotNull(popup);
		PlayerLoop.Frame();
		GameBoot.RunUntil(() => popup.nodeFacebookConnect.active, "the Facebook connect screen");
		return popup;
	}

	static void EnterName(FacebookLoginPopup popup, string name)
	{
		popup.textFieldName.TypeText(name);
		popup.SendMessage("CreateRacerBtnPressed");
		PlayerLoop.Frame();
	}

	/// <summary>
	/// The request blocks on Result and returns the response body as text.
	/// </summary>
	string Post(string function, string form)
	{
		using (HttpClient client = new HttpClient())
		{
			StringContent content = new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
			return client.PostAsync(server.Url + function, content).Result.Content.ReadAsStringAsync().Result;
		}
	}
}
