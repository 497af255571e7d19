using System.Linq;
using UnityEngine;
using Xunit;

public class Job07BazaarTests : TradeIslandTest
{
	private MarketTileStruct market;
	private Market stall => scene.islandRenderer.islandList[market.tileId].GetComponent<Market>();
	private ResourceContainer hold => Session.getPlayerShip().mainShipContainer;

	private void OpenStall()
	{
		Choose(market, "StartTrade");
	}

	private void Offer(string key, int times)
	{
		int slot = hold.currentItems.FindIndex(i => i != null && i.key == key);
		for (int i = 0; i < times; i++) Window(hold).GetSlot(slot).OnPress();
	}

	[Fact]
	public void Goods_priced_at_the_bazaar_are_carried_to_the_stall_and_sold_to_customers_for_the_set_price_once_a_day()
	{
		StartCampaign();
		market = (MarketTileStruct)Dock("coldwild_market");
		Session.captain.gameSkills.availableSkills[GameSkills.MARKET_PRICE_SKILL_ID].level = 2;
		hold.Add("res_tea", 6, 20);
		int gold = Gold;
		OpenStall();
		Offer("res_tea", 6);
		PriceSetter setter = containers.priceSetter.GetComponent<PriceSetter>();
		setter.ValueConfirmed();
		int price = Mathf.RoundToInt(8 * 1.33f) + Mathf.RoundToInt((Mathf.RoundToInt(16 * 1.33f) - Mathf.RoundToInt(8 * 1.33f)) * 0.5f);
		Assert.Equal(price, stall.GetSettingOf("res_tea").salePrice);
		Window(stall.resourceContainer).ConfirmAction();
		Assert.True(Session.dailyActionTaken);
		Assert.False(scene.canLeave);
		Assert.False(Offers(market, "StartTrade"));

		for (int i = 0; i < 3000 && !scene.canLeave; i++) Engine.Step(0.1f);
		for (int i = 0; i < 40; i++) Engine.Step(0.1f);
		Assert.True(scene.canLeave);
		int sold = 6 - hold.CountAmount("res_tea");
		Assert.InRange(sold, 1, 6);
		Assert.Equal(gold + sold * price * 5 / 4, Gold);
		Assert.True(Session.economy.bazaarSupply["res_tea"] > 5);
	}

	[Fact]
	public void Demand_follows_the_share_of_supply_and_offered_goods_return_when_the_price_or_trade_is_cancelled()
	{
		StartCampaign();
		Economy economy = Session.economy;
		Assert.Equal(1.33f, economy.GetDemandRatio("res_tea"));
		economy.IncreaseSupply("res_tea", 10);
		Assert.Equal(1f, economy.GetDemandRatio("res_tea"));
		economy.IncreaseSupply("res_tea", 7);
		Assert.Equal(0.66f, economy.GetDemandRatio("res_tea"));
		economy.IncreaseSupply("res_tea", 19);
		Assert.Equal(0.33f, economy.GetDemandRatio("res_tea"));

		market = (MarketTileStruct)Dock("coldwild_market");
		for (int day = 0; day < 5; day++) Assert.InRange(market.GetPeopleAmountAt(day), market.peopleIndicator[day] * 10 - 5, market.peopleIndicator[day] * 10 - 3);
		hold.Add("res_tea", 3, 20);
		OpenStall();
		Offer("res_tea", 2);
		containers.priceSetter.GetComponent<PriceSetter>().ValueCancelled();
		Assert.Equal(3, hold.CountAmount("res_tea"));
		Offer("res_tea", 2);
		containers.priceSetter.GetComponent<PriceSetter>().ValueConfirmed();
		Window(stall.resourceContainer).CloseAction();
		Assert.Equal(3, hold.CountAmount("res_tea"));
		Assert.False(Session.dailyActionTaken);
	}
}
