/*
 * Checks caravans end to end: routes built with keys in the route editor and then sailed by
 * fast-forwarding the world map, route actions called directly on CaravanActions, the actions each
 * island offers, and a route reloaded from a save. Caravan turns a town into a player-owned
 * visited home with a storage and a caravan office whose new caravan starts there with the given
 * points as its route. Home is the City island nearest the capital, which is Town.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Point = ShipRoute.PointType;

public class CaravanTests : IslandTest
{
	/// <summary>
	/// A one-slot container holding one good's amount, the form a trade stop uses for the goods it
	/// handles.
	/// </summary>
	static ResourceContainer Goods(string key, int amount)
	{
		ResourceContainer goods = new ResourceContainer(1);
		goods.Add(key, amount, amount);
		return goods;
	}

	/// <summary>The player's island (another town than the capital, visited) with a storage and a caravan office holding a caravan.</summary>
	static ShipData Caravan(IslandMapStruct home, params ShipRoute.RoutePoint[] points)
	{
		home.ownership = IslandMapStruct.Ownership.ByPlayer;
		home.visited = true;
		Build<StorageTileStruct>(home, "coldwild_storage");
		ShipData caravan = ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.VERY_SMOL);
		caravan.mapPosition = home.mapPos;
		caravan.activeCaravanRoute = new ShipRoute();
		caravan.activeCaravanRoute.routePoints.AddRange(points);
		Build<ShippingOfficeTileStruct>(home, "coldwild_caravan_office").AddShip(caravan);
		return caravan;
	}

	static IslandMapStruct Town => Session.currentMap.capitalIsland;

	/// <summary>The town nearest to the capital.</summary>
	static IslandMapStruct Home => Session.currentMap.islands.Where(i => i.islandType == IslandMapStruct.IslandType.City && i != Town).OrderBy(i => Vector2.Distance(i.mapPos, Town.mapPos)).First();

	/// <summary>Presses down as often as given.</summary>
	void Down(int times)
	{
		for (int i = 0; i < times; i++) Key("down");
	}

	/// <summary>Opens the route editor of the office's first caravan: the office's option, then Routes in the fleet list.</summary>
	void Routes(IslandMapStruct home)
	{
		Open();
		Tap(home.GetFirstTileWithType("coldwild_caravan_office"));
		Choose(T("navigate_caravans"));
		Key("confirm");
	}

	/// <summary>In the route editor: a new stop (the caravan key) at the island chosen from the list of visited towns (X, Y filters by towns), and its action.</summary>
	void Stop(IslandMapStruct island, Point action, bool atTheEnd = true)
	{
		if (atTheEnd) Key("caravan");
		Key("x", "y", "confirm");
		// Steps down to the island's place in the quick navigation list; IndexOf gives -1 for an
		// island not listed, which makes Down press nothing and leaves the first entry chosen.
		Down(Object.FindObjectOfType<MapQuickNavMenu>().selectedIslands.IndexOf(island));
		Key("confirm");
		// Likewise steps to the action's place among those the island offers.
		Down(island.getPossibleActions().IndexOf(action));
		Key("confirm");
	}

	/// <summary>At sea the world map fast-forwards while L1 and R1 are held (free in this session, so the tank lasts) until the condition holds.</summary>
	void FastForwardUntil(System.Func<bool> done)
	{
		Session.sessionSettings.freeFF = true;
		// Checks the condition before each round of held L1 and R1, for at most 200 rounds; if it
		// never holds, the loop just ends and the assertions after it see the unmet state.
		for (int i = 0; i < 200 && !done(); i++) Key("l1+r1 30");
	}

	[Fact]
	public void A_route_made_in_the_route_editor_buys_at_a_trade_post_waits_for_its_day_and_unloads_into_the_home_storage()
	{
		IslandMapStruct town = Town, home = Dock(Home);
		ShipData caravan = Caravan(home);
		TradePostTileStruct post = (TradePostTileStruct)town.GetFirstTileWithType("coldwild_tradepost");
		string good = post.tradeableItems[0].key;
		// Stock and price are read before sailing, as the first stop empties the post.
		int stock = post.tileItems.CountAmount(good), price = post.getPrice(good);
		Session.resources.ChangeMoneyBy(5000);
		int gold = Gold;
		Routes(home);
		Stop(town, Point.BUY);
		Key("left", "confirm", "y");                     // from the order to the merchant's window, its first good into the order, done
		Stop(town, Point.WAIT);
		Down(3);
		// The fourth day entry, index 3, which the day counter shows when the caravan moves on.
		Key("confirm");                                  // Thursday
		Stop(home, Point.UNLOAD);
		Key("up", "confirm", "wait 60", "up", "confirm", "up", "confirm", "y", "confirm"); // close the editor, the fleet list, the office; travel
		Assert.Equal(new[] { Point.BUY, Point.WAIT, Point.UNLOAD }, caravan.activeCaravanRoute.routePoints.Select(r => r.pointType));
		// The order holds one unit, yet the buy stop takes the post's whole stock, as asserted
		// once the first stop is done.
		Assert.Equal(1, ((ShipRoute.TradeRoutePoint)caravan.activeCaravanRoute.routePoints[0]).resourcesInvolved.CountAmount(good));
		Assert.Equal("NavigationScene", Engine.activeScene);

		MapWindow window = SailingTests.Map;
		// While the caravan has a route it is not counted unused; once its route ends it is.
		Assert.Equal(0, window.CountUnusedCaravans());
		FastForwardUntil(() => caravan.activeCaravanRoute.currentPointTarget == 1);
		Assert.Equal(gold - stock * price, Gold);
		Assert.Equal(0, post.tileItems.CountAmount(good));
		Assert.Equal(stock, caravan.mainShipContainer.CountAmount(good));
		FastForwardUntil(() => caravan.activeCaravanRoute.currentPointTarget == 2);
		Assert.Equal(3, Session.timer.day);
		FastForwardUntil(() => !caravan.HasRoute());

		// After unloading, the caravan is back within 2 map units of home, the whole stock is in
		// the home storage, and some caravan fuel was used.
		Assert.True(Vector2.Distance(home.mapPos, caravan.mapPosition) < 2f);
		Assert.Equal(stock, ((StorageTileStruct)home.GetFirstTileWithType("coldwild_storage")).inventory.CountAmount(good));
		Assert.Equal(0, caravan.mainShipContainer.CountAmount(good));
		Assert.True(Session.caravanFuelConsumed > 0f);
		Assert.Equal(1, window.CountUnusedCaravans());
	}

	[Fact]
	public void A_stop_is_removed_and_another_inserted_before_a_stop_and_the_route_set_to_repeat()
	{
		IslandMapStruct town = Town, home = Dock(Home);
		ShipData caravan = Caravan(home, new ShipRoute.TradeRoutePoint(town.islandId, Point.BUY, Goods("res_wood", 1)), new ShipRoute.RoutePoint(home.islandId, Point.UNLOAD));
		Routes(home);
		Key("right", "right", "confirm");                // the first stop's Remove
		Assert.Equal(new[] { Point.UNLOAD }, caravan.activeCaravanRoute.routePoints.Select(r => r.pointType));
		Key("right", "confirm");                         // Add before the remaining stop
		Stop(town, Point.WAIT, false);
		Down(2);
		Key("confirm", "down", "down", "confirm");       // Wednesday, then Repeat
		Assert.Equal(new[] { Point.WAIT, Point.UNLOAD }, caravan.activeCaravanRoute.routePoints.Select(r => r.pointType));
		Assert.Equal(new[] { town.islandId, home.islandId }, caravan.activeCaravanRoute.routePoints.Select(r => r.targetIslandId));
		// Two downs pick Wednesday, stored as waitDay 2, as three downs gave Thursday as day 3 in
		// the first test.
		Assert.Equal(2, ((ShipRoute.WaitPoint)caravan.activeCaravanRoute.routePoints[0]).waitDay);
		Assert.True(caravan.activeCaravanRoute.repeating);
	}

	[Fact]
	public void Selling_waits_for_a_purse_that_can_pay_buying_up_to_tops_up_and_loading_waits_for_the_goods()
	{
		IslandMapStruct town = Town, home = Home;
		TradePostTileStruct post = (TradePostTileStruct)town.GetFirstTileWithType("coldwild_tradepost");
		string good = post.tradeableItems.First(t => post.getPrice(t.key) > 0).key;
		int price = post.getPrice(good);
		ShipData caravan = Caravan(home);
		caravan.mainShipContainer.Add(good, 10, 99);
		// The post can pay for three units but not four, so the sell stop sells three of ten for
		// their price less tax, rounded, and reports false to keep waiting.
		post.moneyleft = price * 3 + 1;
		int gold = Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
		ShipRoute.TradeRoutePoint sell = new ShipRoute.TradeRoutePoint(town.islandId, Point.SELL, Goods(good, 1));
		Assert.False(CaravanActions.CaravanSell(0, caravan, sell, Point.SELL));
		Assert.Equal(7, caravan.mainShipContainer.CountAmount(good));
		Assert.Equal(gold + Mathf.RoundToInt(price * 3 * (1 - post.getTaxRatio(Session))), Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		post.moneyleft = 1000;
		Assert.False(CaravanActions.CaravanSell(0, caravan, sell, Point.SELL));
		Assert.Equal(7, caravan.mainShipContainer.CountAmount(good));
		// With the post refilled, the call with 0 still sells nothing and the call with 1 sells
		// the remaining 7 and reports true.
		Assert.True(CaravanActions.CaravanSell(1, caravan, sell, Point.SELL));
		Assert.Equal(0, caravan.mainShipContainer.CountAmount(good));
		post.moneyleft = 0;
		caravan.mainShipContainer.Add(good, 2, 99);
		// SELL_DONT_WAIT reports true even when the post has no money.
		Assert.True(CaravanActions.CaravanSell(2, caravan, sell, Point.SELL_DONT_WAIT));

		gold = Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
		// Buying up to 5 with 2 aboard buys only the 3 missing and charges 3 × price.
		Assert.True(CaravanActions.CaravanBuy(caravan, new ShipRoute.TradeRoutePoint(town.islandId, Point.BUY_UP_TO, Goods(good, 5)), Point.BUY_UP_TO));
		Assert.Equal(5, caravan.mainShipContainer.CountAmount(good));
		Assert.Equal(gold - 3 * price, Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));

		StorageTileStruct storage = (StorageTileStruct)home.GetFirstTileWithType("coldwild_storage");
		storage.inventory.Add("res_stone", 2, 20);
		ShipRoute.TradeRoutePoint load = new ShipRoute.TradeRoutePoint(home.islandId, Point.LOAD_WAIT_FOR_X, Goods("res_stone", 5));
		// Loading 5 waits while the storage holds only 2; with 8 it takes exactly 5, leaving 3.
		Assert.False(CaravanActions.CaravanTake(caravan, load));
		storage.inventory.Add("res_stone", 6, 20);
		Assert.True(CaravanActions.CaravanTake(caravan, load));
		Assert.Equal(5, caravan.mainShipContainer.CountAmount("res_stone"));
		Assert.Equal(3, storage.inventory.CountAmount("res_stone"));

		// Asking to unload 8 with 5 aboard unloads all 5, bringing the storage from 3 to 8.
		CaravanActions.CaravanStoreSpecific(caravan, new ShipRoute.TradeRoutePoint(home.islandId, Point.UNLOAD_SPECIFIC, Goods("res_stone", 8)));
		Assert.Equal(0, caravan.mainShipContainer.CountAmount("res_stone"));
		Assert.Equal(8, storage.inventory.CountAmount("res_stone"));
	}

	[Fact]
	public void Islands_offer_the_route_actions_of_their_buildings_and_a_caravan_route_survives_a_save()
	{
		IslandMapStruct town = Town, home = Home, lake = Session.currentMap.islands.First(i => i.islandType == IslandMapStruct.IslandType.Lake);
		ShipData caravan = Caravan(home, new ShipRoute.TradeRoutePoint(town.islandId, Point.BUY_UP_TO, Goods("res_wood", 4)),
			new ShipRoute.WaitPoint(town.islandId, 3), new ShipRoute.RoutePoint(lake.islandId, Point.TAKE_WATER), new ShipRoute.RoutePoint(home.islandId, Point.UNLOAD));
		caravan.activeCaravanRoute.repeating = true;
		// A mid-route target and the repeat flag are set so the reload can show both kept.
		caravan.activeCaravanRoute.currentPointTarget = 2;

		Assert.Subset(home.getPossibleActions().ToHashSet(), new HashSet<Point> { Point.LOAD, Point.UNLOAD, Point.LOAD_WAIT_FOR_X, Point.UNLOAD_SPECIFIC, Point.WAIT });
		Assert.Subset(town.getPossibleActions().ToHashSet(), new HashSet<Point> { Point.SELL, Point.BUY, Point.BUY_UP_TO, Point.SELL_DONT_WAIT, Point.WAIT });
		// Home offers WAIT only once, though it has both a storage and a caravan office.
		Assert.Single(home.getPossibleActions(), p => p == Point.WAIT);
		Assert.Equal(new[] { Point.TAKE_WATER }, lake.getPossibleActions());

		Profile.getInstance().Save(true);
		NewProfile().SetSession(0);
		// After the save is loaded into a fresh profile, the route is read back through the office
		// on the island with the same id.
		ShipRoute route = ((ShippingOfficeTileStruct)Session.currentMap.islands[home.islandId].GetFirstTileWithType("coldwild_caravan_office")).availableShipList[0].activeCaravanRoute;
		Assert.True(route.repeating);
		Assert.Equal(2, route.currentPointTarget);
		Assert.Equal(new[] { Point.BUY_UP_TO, Point.WAIT, Point.TAKE_WATER, Point.UNLOAD }, route.routePoints.Select(r => r.pointType));
		Assert.Equal(new[] { town.islandId, town.islandId, lake.islandId, home.islandId }, route.routePoints.Select(r => r.targetIslandId));
		Assert.Equal(4, ((ShipRoute.TradeRoutePoint)route.routePoints[0]).resourcesInvolved.CountAmount("res_wood"));
		Assert.Equal(3, ((ShipRoute.WaitPoint)route.routePoints[1]).waitDay);
	}
}
