using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TradePostTests : IslandTest
{
	private TradePostTileStruct post;

	/// <summary>The ship at the first island with a trade post, which is not the player's.</summary>
	private TradePostTileStruct DockAtPost(int skip = 0)
	{
		IslandMapStruct island = Dock(Session.currentMap.islands.Where(i => i.HasTile("coldwild_tradepost")).Skip(skip).First(), false);
		return (TradePostTileStruct)island.GetFirstTileWithType("coldwild_tradepost");
	}

	/// <summary>The player taps the trade post and chooses to trade: the ship's window is the open menu.</summary>
	private void Trade()
	{
		Tap(post);
		Choose(T("start_trading"));
	}

	/// <summary>The open window that shows the container.</summary>
	private static ResourceContainerUI Window(ResourceContainer container) => Object.FindObjectsOfType<ResourceContainerUI>().Last(u => u.currentContainer == container && u.gameObject.activeInHierarchy);

	/// <summary>The player clicks the slot of the window that holds the good, the times given.</summary>
	private static void Click(ResourceContainer container, string key, int times = 1)
	{
		// The slot index comes from the container's item list; a good that isn't there gives -1.
		int slot = container.currentItems.FindIndex(i => i != null && i.key == key);
		for (int i = 0; i < times; i++) Window(container).GetSlot(slot).GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void Selling_pays_the_price_less_income_tax_and_exp_on_profit_then_buying_records_average_cost()
	{
		post = DockAtPost();
		post.discountLevel = 1;
		string sold = post.tradeableItems[0].key, bought = post.tradeableItems[1].key;
		Stow(sold, 10);
		// This records ten units costing ten in all, the cost base the sale's profit is measured
		// against.
		Economy.AddPurchasedItem(Session.economy.averagePricingTablePlayer, sold, 10, 10);
		int gold = Gold, purse = post.moneyleft, stock = post.tileItems.CountAmount(sold);
		Open();

		Trade();
		// "x" offers all the cargo that can be sold and "y" completes the deal.
		Key("x", "y");
		// Only three quarters of the income tax is charged. For example, at price 8 and 20% tax,
		// 80 × 0.85 = 68.
		int income = Mathf.RoundToInt(10 * post.getPrice(sold) * (1f - post.incomeTax / 100f * 0.75f));
		Assert.Equal(gold + income, Gold);
		Assert.Equal(purse - income, post.moneyleft);
		Assert.Equal(0, Cargo(sold));
		Assert.Equal(stock + 10, post.tileItems.CountAmount(sold));
		// Selling the whole stock drops the good from the player's average cost table.
		Assert.False(Session.economy.averagePricingTablePlayer.ContainsKey(sold));
		// Experience is profit over 20 in integer division. For example, at price 7: (70 − 10) /
		// 20 = 3.
		Assert.Equal((10 * post.getPrice(sold) - 10) / 20, Session.captain.captainExp.getExp());
		// The post's progress counts the gross value, not the taxed income.
		Assert.Equal(10 * post.getPrice(sold), post.tradeMoneySpent);

		Economy.AddPurchasedItem(Session.economy.averagePricingTablePlayer, bought, 2, 2);
		Trade();
		// Three clicks take three units and the click on the buying container returns one, leaving
		// two.
		Click(post.tileItems, bought, 3);
		Click(ResourceGatheringSceneControls.instance.containerControls.activeStorage.exchangeContainerPlayerBuying, bought);
		Key("y");
		// Buying charges the plain price with no tax.
		Assert.Equal(gold + income - 2 * post.getPrice(bought), Gold);
		Assert.Equal(2, Cargo(bought));
		// The earlier two units (two in all) and two new ones are averaged over four. For example,
		// at price 5: (2 + 10) / 4 = 3.
		Assert.Equal((2 + 2 * post.getPrice(bought)) / 4f, Session.economy.averagePricingTablePlayer[bought].averagePrice);
		Assert.Equal(purse - income + 2 * post.getPrice(bought), post.moneyleft);
		Assert.False(MenuManager.currentManager.hasMenuOpen());
	}

	[Fact]
	public void A_purchase_without_money_a_sale_to_a_post_without_money_and_goods_for_a_full_ship_are_refused()
	{
		post = DockAtPost();
		string good = post.tradeableItems[0].key, other = post.tradeableItems[1].key;
		int stock = post.tileItems.CountAmount(good);
		// This leaves exactly one gold.
		Session.resources.ChangeMoneyBy(1 - Gold);
		Open();
		Trade();
		Click(post.tileItems, good);
		Key("y");
		Assert.Equal(T("cant_afford_to_buy_items"), Toast);
		Assert.Equal(1, Gold);
		Assert.Equal(0, Cargo(good));
		Key("cancel");
		Assert.False(MenuManager.currentManager.hasMenuOpen());
		// Cancelling a refused purchase puts the good back in the post's stock.
		Assert.Equal(stock, post.tileItems.CountAmount(good));

		Stow(good, 5);
		Stow("res_coal", 1);
		post.moneyleft = 0;
		Trade();
		// Everything is offered, then the coal is taken back, so only the good is for sale.
		Key("x");
		Click(Ship.mainShipContainer, "res_coal");
		Assert.Equal(1, Cargo("res_coal"));
		Key("y");
		Assert.Equal(T("trade_post_does_not_have_enough_money"), Toast);
		Assert.Equal(1, Gold);
		Key("cancel");
		Assert.Equal(5, Cargo(good));

		Session.resources.ChangeMoneyBy(1000);
		// Twenty times the capacity leaves no room for more goods.
		Stow("res_stone", Ship.mainShipContainer.storageCapacity * 20);
		Trade();
		Click(post.tileItems, other);
		Key("y");
		Assert.Equal(T("dont_have_enough_storage_space"), Toast);
		Assert.Equal(1001, Gold);
		Assert.Equal(0, Cargo(other));
		Key("cancel");
		Assert.Equal(ResourceLoader.GetMaxStackSize(other), post.tileItems.CountAmount(other));
	}

	[Fact]
	public void The_post_grows_with_the_money_traded_and_refills_its_purse_and_stock_on_its_refresh_day()
	{
		post = DockAtPost();
		string good = post.tradeableItems[0].key;
		// One short of the next level, so any sale raises the level.
		post.tradeMoneySpent = post.GetMoneyToNextLevel() - 1;
		Stow(good, 1);
		Open();
		Trade();
		Click(Ship.mainShipContainer, good);
		Key("y");
		Assert.Equal(1, post.buildingLevel);
		// The excess carries over. For example, with a threshold of 500: 499 + 30 gives level 1
		// and 29.
		Assert.Equal(post.getPrice(good) - 1, post.tradeMoneySpent);
		Assert.True(FactionPanel.activeFactionPanel.newRankIndicator.activeSelf);

		Trade();
		// Buying lowers the stock and the purse is drained, so the refill can be seen.
		Click(post.tileItems, good, 5);
		Key("y");
		post.moneyleft = 10;
		// The result runs from 1 to 5, so a full cycle passes when today is already the refresh
		// day. For example, refresh day 1 on day 3 gives 3.
		PassDays((post.refreshDay - Session.timer.day + 4) % 5 + 1);
		Assert.Equal(post.refreshDay, Session.timer.day);
		Assert.Equal(TradePostTileStruct.MONEY_PER_LEVEL * 2, post.moneyleft);
		Assert.Equal(ResourceLoader.GetMaxStackSize(good), post.tileItems.CountAmount(good));
	}

	[Fact]
	public void Docking_discovers_the_posts_prices_perceived_by_rank_and_the_comparer_lists_discovered_towns_by_distance()
	{
		post = DockAtPost();
		PriceDiscovery discovery = Session.priceDiscovery;
		string key = post.tradeableItems[0].key;
		// Before the window opens the post's price reads as index 2; the discovery raises it to 4.
		Assert.Equal(2, discovery.GetPerceivedPriceIndex(key, post.GetPriceIndex(key)));
		Open();
		Assert.Equal(T("new_trade_post_discovered"), Toast);
		Assert.Equal(4, discovery.GetPerceivedPriceIndex(key, post.GetPriceIndex(key)));
		TradePostTileStruct[] others = Session.currentMap.islands.Select(i => i.GetFirstTileWithType("coldwild_tradepost") as TradePostTileStruct).Where(t => t != null && t != post).ToArray();
		TradePostTileStruct dearer = others.First(t => t.GetPriceIndex(key) > post.GetPriceIndex(key));
		// The visits end back at this post, so its island is the current one and heads the
		// comparer.
		foreach (TradePostTileStruct visited in new[] { dearer, others.First(t => t != dearer), post })
		{
			Dock(Session.currentMap.islands[visited.islandId], false);
			Open();
		}
		// Seeing a dearer post lowers how this post's price is perceived, while the dearer one
		// stays at 4.
		Assert.Equal(3, discovery.GetPerceivedPriceIndex(key, post.GetPriceIndex(key)));
		Assert.Equal(4, discovery.GetPerceivedPriceIndex(key, dearer.GetPriceIndex(key)));

		Key("y", "left", "left", "confirm");
		PriceComparer comparer = ResourceGatheringSceneControls.instance.priceComparer;
		Assert.True(comparer.gameObject.activeSelf);
		Key("confirm");
		// Rows are sorted top to bottom by their height.
		Transform[] rows = comparer.overlay.GetComponentsInChildren<Button>().Select(b => b.transform.parent)
			.OrderByDescending(r => ((RectTransform)r).anchoredPosition.y).ToArray();
		Assert.Equal(3, rows.Length);
		Assert.Equal(Island.name, rows[0].GetComponentInChildren<Button>().GetComponentInChildren<TextMeshProUGUI>().text);
		// The first word of each row's second text is its distance.
		int[] km = rows.Select(r => int.Parse(r.GetComponentsInChildren<TextMeshProUGUI>()[1].text.Split(' ')[0])).ToArray();
		Assert.Equal(km.OrderBy(k => k), km);
		Key("cancel");
		Assert.False(comparer.gameObject.activeSelf);
	}
}
