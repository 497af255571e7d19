using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Job06TradePostTests : TradeIslandTest
{
	private TradePostTileStruct post;

	private void OpenTradePost()
	{
		Choose(post, "StartTrade");
	}

	private ResourceContainerUI Ship => Window(Session.getPlayerShip().mainShipContainer);
	private ResourceContainerUI Stock => Window(post.tileItems);

	private void Buy(string key, int times)
	{
		int slot = post.tileItems.currentItems.FindIndex(i => i != null && i.key == key);
		for (int i = 0; i < times; i++) Stock.GetSlot(slot).OnPress();
	}

	private int Price(string key) => Mathf.RoundToInt(ResourceLoader.activeLoader.resourceDictionary[key].basePriceBronzeCoins * TradePostTileStruct.POSSIBLE_PRICE_RATIOS[post.GetPriceIndex(key)]);

	[Fact]
	public void Selling_pays_the_price_less_income_tax_and_exp_on_profit_then_buying_records_average_cost()
	{
		StartCampaign();
		post = (TradePostTileStruct)Dock("coldwild_tradepost");
		post.discountLevel = 1;
		string sold = post.tradeableItems[0].key, bought = post.tradeableItems[1].key;
		ShipData ship = Session.getPlayerShip();
		ship.mainShipContainer.Add(sold, 10, 20);
		Economy.AddPurchasedItem(Session.economy.averagePricingTablePlayer, sold, 10, 10);
		int gold = Gold, purse = post.moneyleft, stock = post.tileItems.CountAmount(sold);

		OpenTradePost();
		Ship.MoveAction();
		Stock.ConfirmAction();
		int income = Mathf.RoundToInt(10 * Price(sold) * (1f - post.incomeTax / 100f * 0.75f));
		Assert.Equal(gold + income, Gold);
		Assert.Equal(purse - income, post.moneyleft);
		Assert.Equal(0, ship.mainShipContainer.CountAmount(sold));
		Assert.Equal(stock + 10, post.tileItems.CountAmount(sold));
		Assert.False(Session.economy.averagePricingTablePlayer.ContainsKey(sold));
		Assert.Equal((10 * Price(sold) - 10) / 20, Session.captain.captainExp.getExp());
		Assert.Equal(10 * Price(sold), post.tradeMoneySpent);

		Economy.AddPurchasedItem(Session.economy.averagePricingTablePlayer, bought, 2, 2);
		OpenTradePost();
		Buy(bought, 3);
		Window(containers.activeStorage.exchangeContainerPlayerBuying).GetSlot(0).OnPress();
		Stock.ConfirmAction();
		Assert.Equal(gold + income - 2 * Price(bought), Gold);
		Assert.Equal(2, ship.mainShipContainer.CountAmount(bought));
		Assert.Equal((2 + 2 * Price(bought)) / 4f, Session.economy.averagePricingTablePlayer[bought].averagePrice);
		Assert.Equal(purse - income + 2 * Price(bought), post.moneyleft);
	}

	[Fact]
	public void A_purchase_without_money_a_sale_to_a_post_without_money_and_goods_for_a_full_ship_are_refused()
	{
		StartCampaign();
		post = (TradePostTileStruct)Dock("coldwild_tradepost");
		string good = post.tradeableItems[0].key;
		ResourceContainer hold = Session.getPlayerShip().mainShipContainer;
		int stock = post.tileItems.CountAmount(good);
		Session.resources.ChangeMoneyBy(1 - Gold);
		OpenTradePost();
		Buy(good, 1);
		Stock.ConfirmAction();
		Assert.Equal(1, Gold);
		Assert.Equal(0, hold.CountAmount(good));
		Stock.CloseAction();
		Assert.Equal(stock, post.tileItems.CountAmount(good));

		hold.Add(good, 5, 20);
		hold.Add("res_coal", 1, 20);
		post.moneyleft = 0;
		OpenTradePost();
		Ship.MoveAction();
		Ship.GetSlot(hold.currentItems.FindIndex(i => i != null && i.key == "res_coal")).OnPress();
		Assert.Equal(1, hold.CountAmount("res_coal"));
		Stock.ConfirmAction();
		Assert.Equal(1, Gold);
		Stock.CloseAction();
		Assert.Equal(5, hold.CountAmount(good));

		Session.resources.ChangeMoneyBy(1000);
		hold.Add("res_stone", hold.storageCapacity * 20, 20);
		string other = post.tradeableItems[1].key;
		OpenTradePost();
		Buy(other, 1);
		Stock.ConfirmAction();
		Assert.Equal(1001, Gold);
		Assert.Equal(0, hold.CountAmount(other));
		Stock.CloseAction();
		Assert.Equal(ResourceLoader.GetMaxStackSize(other), post.tileItems.CountAmount(other));
	}

	[Fact]
	public void The_post_grows_with_the_money_traded_and_refills_its_purse_and_stock_on_its_refresh_day()
	{
		StartCampaign();
		post = (TradePostTileStruct)Dock("coldwild_tradepost");
		string good = post.tradeableItems[0].key;
		post.tradeMoneySpent = post.GetMoneyToNextLevel() - 1;
		Session.getPlayerShip().mainShipContainer.Add(good, 1, 20);
		OpenTradePost();
		Ship.GetSlot(Session.getPlayerShip().mainShipContainer.currentItems.FindIndex(i => i != null && i.key == good)).OnPress();
		Stock.ConfirmAction();
		Assert.Equal(1, post.buildingLevel);
		Assert.Equal(Price(good) - 1, post.tradeMoneySpent);
		Assert.True(FactionPanel.activeFactionPanel.newRankIndicator.activeSelf);

		OpenTradePost();
		Buy(good, 5);
		Stock.ConfirmAction();
		post.moneyleft = 10;
		Session.currentMap.ConnectToTimeEvents();
		Session.timer.Advance(((post.refreshDay + 4) % 5 + 1) * 10f + 0.01f);
		Assert.Equal(post.refreshDay, Session.timer.day);
		Assert.Equal(TradePostTileStruct.MONEY_PER_LEVEL * 2, post.moneyleft);
		Assert.Equal(ResourceLoader.GetMaxStackSize(good), post.tileItems.CountAmount(good));
	}

	[Fact]
	public void Discovered_prices_are_perceived_by_rank_and_the_comparer_lists_discovered_towns_by_distance()
	{
		StartCampaign();
		post = (TradePostTileStruct)Dock("coldwild_tradepost");
		PriceDiscovery discovery = Session.priceDiscovery;
		string key = post.tradeableItems[0].key;
		Assert.Equal(2, discovery.GetPerceivedPriceIndex(key, post.GetPriceIndex(key)));
		Assert.True(discovery.Discover(post));
		Assert.False(discovery.Discover(post));
		Assert.Equal(4, discovery.GetPerceivedPriceIndex(key, post.GetPriceIndex(key)));
		TradePostTileStruct[] others = Session.currentMap.islands.Select(i => i.GetFirstTileWithType("coldwild_tradepost") as TradePostTileStruct)
			.Where(t => t != null && t != post).ToArray();
		TradePostTileStruct dearer = others.First(t => t.GetPriceIndex(key) > post.GetPriceIndex(key));
		discovery.Discover(dearer);
		discovery.Discover(others.First(t => t != dearer));
		Assert.Equal(3, discovery.GetPerceivedPriceIndex(key, post.GetPriceIndex(key)));
		Assert.Equal(4, discovery.GetPerceivedPriceIndex(key, dearer.GetPriceIndex(key)));

		controls.OpenPriceComparer();
		Frames(2);
		controls.priceComparer.sortByDistance();
		Transform[] rows = controls.priceComparer.overlay.GetComponentsInChildren<Button>().Select(b => b.transform.parent)
			.OrderByDescending(r => ((RectTransform)r).anchoredPosition.y).ToArray();
		Assert.Equal(3, rows.Length);
		Assert.Equal(island.name, rows[0].GetComponentInChildren<Button>().GetComponentInChildren<TextMeshProUGUI>().text);
		int[] km = rows.Select(r => int.Parse(r.GetComponentsInChildren<TextMeshProUGUI>()[1].text.Split(' ')[0])).ToArray();
		Assert.Equal(km.OrderBy(k => k), km);
	}
}
