using Xunit;

public class UpgradeCostTests
{
	[Fact]
	public void UpgradeCostGrowsWithLevelAndTurnsToDrpAtLevel15()
	{
		CategoryPercentage category = new CategoryPercentage { upgradeType = UpgradeType.TURBO, cost = 100 };

		Assert.False(category.IsDRPCost(14));
		Assert.Equal(1500, category.GetCost(14));
		Assert.True(category.IsDRPCost(15));
		Assert.Equal(160, category.GetCost(15));
	}
}
