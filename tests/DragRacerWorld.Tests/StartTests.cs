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
	}
}
