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

		GameBoot.Start(GameBoot.PrefsDir);
		GameBoot.RunUntil(() => PlayerManager.HasActiveProfile, "the saved profile");
		Assert.NotSame(guest, GameBoot.Profile);
		Assert.Equal(guest.UserName, GameBoot.Profile.UserName);
		Assert.Equal(1, PlayerManager.NumAccounts);
	}
}
