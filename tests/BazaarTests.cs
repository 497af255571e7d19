/*
 * Checks selling at the bazaar: a good offered from the ship's window gets a price in the shared
 * price setter, the stall sells it through the day, and the economy's demand ratio for a good
 * drops as its supply grows. Offer finds the ship slot holding the good and clicks it as a player
 * would.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static IslandMapStruct;

public class BazaarTests : IslandTest
{
	private MarketTileStruct market;
	private Market Stall => Scene.islandRenderer.islandList[market.tileId].GetComponent<Market>();
	private static PriceSetter Setter => ResourceGatheringSceneControls.instance.containerControls.priceSetter.GetComponent<PriceSetter>();

	/// <summary>The player taps the bazaar and chooses to sell: the ship's window is the open menu.</summary>
	private void Sell()
	{
		Tap(market);
		Choose(T("start_selling_items"));
	}

	/// <summary>The player clicks the ship's slot holding the good, the times given.</summary>
	private void Offer(string key, int times)
	{
		int slot = Ship.mainShipContainer.currentItems.FindIndex(i => i != null && i.key == key);
		// Takes the last active window that shows the ship's container.
		ResourceContainerUI window = Object.FindObjectsOfType<ResourceContainerUI>().Last(u => u.currentContainer == Ship.mainShipContainer && u.gameObject.activeInHierarchy);
		for (int i = 0; i < times; i++)
		{
			window.GetSlot(slot).GetComponent<Button>().onClick.Invoke();
			Play(2);
		}
	}

	[Fact]
	public void Goods_priced_at_the_bazaar_are_carried_to_the_stall_and_sold_to_customers_for_the_set_price_once_a_day()
	{
		market = (MarketTileStruct)Dock(IslandType.Market, false).tiles[0];
		Session.captain.gameSkills.availableSkills[GameSkills.MARKET_PRICE_SKILL_ID].level = 2;
		Stow("res_tea", 6);
		int gold = Gold;
		Open();
		Sell();
		Offer("res_tea", 1);
		Assert.True(Setter.menu.gameObject.activeSelf);
		Key("down", "confirm");
		Offer("res_tea", 5);
		// Worked: 8 and 16 scaled by 1.33 round to 11 and 21; halfway adds round(10 × 0.5) = 5, so
		// the expected price is 16.
		int price = Mathf.RoundToInt(8 * 1.33f) + Mathf.RoundToInt((Mathf.RoundToInt(16 * 1.33f) - Mathf.RoundToInt(8 * 1.33f)) * 0.5f);
		Assert.Equal(price, Stall.GetSettingOf("res_tea").salePrice);
		Key("y");
		Assert.True(Session.dailyActionTaken);
		Assert.False(Scene.canLeave);
		Assert.False(Stall.GetComponentInChildren<BuildingInteractionIcon>(true).gameObject.activeSelf);

		// Repeats until the island can be left again, at most 60 times; if it never can, the loop
		// just ends and the next assertion sees it.
		for (int i = 0; i < 60 && !Scene.canLeave; i++) Key("cancel 600");
		Assert.True(Scene.canLeave);
		int sold = 6 - Cargo("res_tea");
		Assert.InRange(sold, 1, 6);
		// Each sale pays a quarter over the price in integer math: 3 sold at 16 give 60.
		Assert.Equal(gold + sold * price * 5 / 4, Gold);
		Assert.True(Session.economy.bazaarSupply["res_tea"] > 5);
	}

	[Fact]
	public void Demand_follows_the_share_of_supply_and_offered_goods_return_when_the_price_or_trade_is_cancelled()
	{
		Economy economy = Session.economy;
		Assert.Equal(1.33f, economy.GetDemandRatio("res_tea"));
		economy.IncreaseSupply("res_tea", 10);
		Assert.Equal(1f, economy.GetDemandRatio("res_tea"));
		economy.IncreaseSupply("res_tea", 7);
		Assert.Equal(0.66f, economy.GetDemandRatio("res_tea"));
		economy.IncreaseSupply("res_tea", 19);
		Assert.Equal(0.33f, economy.GetDemandRatio("res_tea"));

		market = (MarketTileStruct)Dock(IslandType.Market, false).tiles[0];
		// Each day's crowd is ten per indicator step less 3 to 5, such as 15 to 17 for an
		// indicator of 2.
		for (int day = 0; day < 5; day++) Assert.InRange(market.GetPeopleAmountAt(day), market.peopleIndicator[day] * 10 - 5, market.peopleIndicator[day] * 10 - 3);
		Stow("res_tea", 3);
		Open();
		Sell();
		Offer("res_tea", 1);
		Key("cancel");
		Assert.Equal(3, Cargo("res_tea"));
		Offer("res_tea", 1);
		Key("down", "confirm");
		Offer("res_tea", 1);
		Assert.Equal(1, Cargo("res_tea"));
		Key("cancel");
		Assert.False(MenuManager.currentManager.hasMenuOpen());
		// Cancelling the trade returns both offered teas and uses no daily action.
		Assert.Equal(3, Cargo("res_tea"));
		Assert.False(Session.dailyActionTaken);
	}
}
