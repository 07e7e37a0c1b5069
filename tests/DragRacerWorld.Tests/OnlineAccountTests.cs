using System;
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;
using Xunit;
using Com.BRATEVEL.BRATEVELLib.Networking;
using Object = UnityEngine.Object;

// J1/J2: the online account (Facebook sign-in, racer name, save, recovery) and the local profiles, against the
// community server stand-in started in-process.
public class OnlineAccountTests : IDisposable
{
	readonly CommunityServer.Server server = new CommunityServer.Server();

	public OnlineAccountTests()
	{
		server.Start(0);
		Environment.SetEnvironmentVariable("DRW_SERVER_URL", server.Url);
		Environment.SetEnvironmentVariable("DRW_FACEBOOK_ID", "fb-" + Guid.NewGuid().ToString("N"));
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
		Post("create_profile_fb", "fbid=someone-else&at=t&user=Taken");
		GameBoot.Start(null, true, true);
		DRWProfile guest = GameBoot.Profile;
		GameObject car = ManagerFactory.Instance.CarManager.LoadCarByName("Honda Civic");
		car.GetComponent<CarData>().FakeName = "Civik Type S";
		guest.AddCar("Honda Civic", "Civik Type S", car.GetComponent<CarSprite>().Serialize().ToString());
		guest.ExperiencePoints = 420;
		int credits = guest.GameCredits;
		GameBoot.RunUntilScene("Garage_Scene");
		PlayerManager.Save(); // as the garage does when it shows

		FacebookLoginPopup popup = OpenLoginPopup();
		popup.SendMessage("ConnectBtnPressed");
		GameBoot.RunUntil(() => popup.nodeDragracerName.activeSelf, "the racer name entry");

		EnterName(popup, "J");
		Assert.True(popup.nodeDragracerName.activeSelf);
		Assert.False(GameBoot.Profile.IsReal);

		EnterName(popup, "Taken");
		GameBoot.RunUntil(() => popup.textNameStatus.Text != string.Empty, "the name-taken text");
		Assert.Contains("already in use", popup.textNameStatus.Text);

		EnterName(popup, "RacerFive");
		GameBoot.RunUntil(() => popup == null && GameBoot.Profile.HasValidXMGID, "the signed-in account");
		DRWProfile racer = GameBoot.Profile;
		Assert.Equal("RacerFive", racer.UserName);
		Assert.True(racer.IsReal);
		Assert.Equal(credits + GameParameters.BONUS_CREDITS, racer.GameCredits);
		GameBoot.RunUntil(() => racer.ItemSyncList.Count == 0, "the car saved on the server");

		GameBoot.StartTo("Garage_Scene");
		Assert.NotEqual("RacerFive", GameBoot.Profile.UserName);
		popup = OpenLoginPopup();
		popup.SendMessage("ConnectBtnPressed");
		GameBoot.RunUntil(() => popup == null && GameBoot.Profile.UserName == "RacerFive", "the recovered account");
		DRWProfile recovered = GameBoot.Profile;
		Assert.Equal(racer.GameCredits, recovered.GameCredits);
		Assert.Equal(racer.ExperiencePoints, recovered.ExperiencePoints);
		Assert.True(recovered.ExperiencePoints >= 420);
		Assert.Equal("Honda Civic", recovered.GetActiveCar().NameReal);
	}

	static FacebookLoginPopup OpenLoginPopup()
	{
		GameObject.Find("RootGarage_Scene").SendMessage("OnlineButtonPressed");
		FacebookLoginPopup popup = Object.FindObjectOfType<FacebookLoginPopup>();
		Assert.NotNull(popup);
		PlayerLoop.Frame();
		GameBoot.RunUntil(() => popup.nodeFacebookConnect.activeSelf, "the Facebook connect screen");
		return popup;
	}

	static void EnterName(FacebookLoginPopup popup, string name)
	{
		popup.textFieldName.TypeText(name);
		popup.SendMessage("CreateRacerBtnPressed");
		PlayerLoop.Frame();
	}

	string Post(string function, string form)
	{
		using (HttpClient client = new HttpClient())
		{
			StringContent content = new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
			return client.PostAsync(server.Url + function, content).Result.Content.ReadAsStringAsync().Result;
		}
	}
}
