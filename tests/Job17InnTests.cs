using Xunit;

public class Job17InnTests : TradeIslandTest
{
	private InnTileStruct inn;
	private ResourceContainer hold => Session.getPlayerShip().mainShipContainer;

	private void Days(int days)
	{
		for (int i = 0; i < days; i++) Session.timer.Advance(10f + 0.001f);
	}

	[Fact]
	public void A_supplied_inn_consumes_its_stock_gains_trust_and_income_daily_and_counts_towards_the_inn_goal()
	{
		StartCampaign();
		inn = (InnTileStruct)Dock("coldwild_inn");
		hold.Add("res_bread", 30, 20);
		hold.Add("res_apple_juice", 5, 20);
		Choose(inn, "ProvideBread");
		Choose(inn, "ProvideJuice");
		Assert.Equal(20, inn.breadStored);
		Assert.Equal(5, inn.juiceStored);
		Assert.Equal(10, hold.CountAmount("res_bread"));
		Assert.Equal(0, hold.CountAmount("res_apple_juice"));
		Assert.False(Offers(inn, "Provide"));

		int gold = Gold;
		Session.currentMap.ConnectToTimeEvents();
		Days(4);
		Assert.Equal(4, inn.trustRating);
		Assert.Equal(12, inn.breadStored);
		Assert.Equal(1, inn.juiceStored);
		Assert.Equal(gold + 75 + 125 + 175 + 225, Gold);
		Assert.Equal(1, Session.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS).progress);
	}

	[Fact]
	public void Without_bread_and_juice_trust_falls_day_by_day_to_zero_without_income()
	{
		StartCampaign();
		inn = (InnTileStruct)Dock("coldwild_inn");
		inn.trustRating = 2;
		inn.breadStored = 6;
		hold.Add("res_apple_juice", 1, 20);
		Choose(inn, "ProvideJuice");
		Session.currentMap.ConnectToTimeEvents();
		int gold = Gold;
		Days(1);
		Assert.Equal(3, inn.trustRating);
		Assert.Equal(gold + 175, Gold);
		Days(3);
		Assert.Equal(0, inn.trustRating);
		Assert.Equal(4, inn.breadStored);
		Assert.Equal(gold + 175, Gold);
		Days(1);
		Assert.Equal(0, inn.trustRating);
	}
}
