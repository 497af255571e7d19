using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Point = ShipRoute.PointType;

public class Job15CaravanTests : GameTest
{
	static ResourceContainer Goods(string key, int amount)
	{
		ResourceContainer goods = new ResourceContainer(1);
		goods.Add(key, amount, amount);
		return goods;
	}

	static ShipData Caravan(IslandMapStruct home, params ShipRoute.RoutePoint[] points)
	{
		home.ownership = IslandMapStruct.Ownership.ByPlayer;
		home.AddTile(new StorageTileStruct("coldwild_storage", 0, home.islandId));
		ShippingOfficeTileStruct office = new ShippingOfficeTileStruct("coldwild_caravan_office", 0, home.islandId);
		home.AddTile(office);
		ShipData caravan = ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.VERY_SMOL);
		caravan.mapPosition = home.mapPos;
		caravan.activeCaravanRoute = new ShipRoute();
		caravan.activeCaravanRoute.routePoints.AddRange(points);
		office.AddShip(caravan);
		return caravan;
	}

	[Fact]
	public void A_caravan_sails_its_route_buying_at_a_trade_post_waiting_for_its_day_and_unloading_into_the_home_storage()
	{
		Job04SailingTests.NewGame(151);
		GameMap map = Session.currentMap;
		IslandMapStruct town = map.capitalIsland, home = map.islands.First(i => i.islandType == IslandMapStruct.IslandType.City && i != town);
		TradePostTileStruct post = (TradePostTileStruct)town.GetFirstTileWithType("coldwild_tradepost");
		string good = post.tradeableItems.First(t => post.getPrice(t.key) > 0).key;
		int stock = post.tileItems.CountAmount(good), price = post.getPrice(good);
		Session.resources.ChangeMoneyBy(5000);
		int gold = Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
		ShipData caravan = Caravan(home, new ShipRoute.TradeRoutePoint(town.islandId, Point.BUY, Goods(good, 1)),
			new ShipRoute.WaitPoint(town.islandId, 3), new ShipRoute.RoutePoint(home.islandId, Point.UNLOAD));

		Load("NavigationScene");
		MapWindow window = Job04SailingTests.Map;
		Assert.Equal(0, window.CountUnusedCaravans());
		window.FFEnable();
		Job04SailingTests.FramesUntil(() => caravan.activeCaravanRoute.currentPointTarget == 2);
		Assert.Equal(3, Session.timer.day);
		Job04SailingTests.FramesUntil(() => !caravan.HasRoute());

		Assert.False(caravan.HasRoute());
		Assert.True(Vector2.Distance(home.mapPos, caravan.mapPosition) < 2f);
		Assert.Equal(gold - stock * price, Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		Assert.Equal(0, post.tileItems.CountAmount(good));
		Assert.Equal(stock, ((StorageTileStruct)home.GetFirstTileWithType("coldwild_storage")).inventory.CountAmount(good));
		Assert.True(Session.caravanFuelConsumed > 0f);
		Assert.Equal(1, window.CountUnusedCaravans());
	}

	[Fact]
	public void Selling_waits_for_a_purse_that_can_pay_buying_up_to_tops_up_and_loading_waits_for_the_goods()
	{
		Job04SailingTests.NewGame(152);
		IslandMapStruct town = Session.currentMap.capitalIsland, home = Session.currentMap.islands.First(i => i.islandType == IslandMapStruct.IslandType.City && i != town);
		TradePostTileStruct post = (TradePostTileStruct)town.GetFirstTileWithType("coldwild_tradepost");
		string good = post.tradeableItems.First(t => post.getPrice(t.key) > 0).key;
		int price = post.getPrice(good);
		ShipData caravan = Caravan(home);
		caravan.mainShipContainer.Add(good, 10, 99);
		post.moneyleft = price * 3 + 1;
		int gold = Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
		ShipRoute.TradeRoutePoint sell = new ShipRoute.TradeRoutePoint(town.islandId, Point.SELL, Goods(good, 1));
		Assert.False(CaravanActions.CaravanSell(0, caravan, sell, Point.SELL));
		Assert.Equal(7, caravan.mainShipContainer.CountAmount(good));
		Assert.Equal(gold + Mathf.RoundToInt(price * 3 * (1 - post.getTaxRatio(Session))), Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		post.moneyleft = 1000;
		Assert.False(CaravanActions.CaravanSell(0, caravan, sell, Point.SELL));
		Assert.Equal(7, caravan.mainShipContainer.CountAmount(good));
		Assert.True(CaravanActions.CaravanSell(1, caravan, sell, Point.SELL));
		Assert.Equal(0, caravan.mainShipContainer.CountAmount(good));
		post.moneyleft = 0;
		caravan.mainShipContainer.Add(good, 2, 99);
		Assert.True(CaravanActions.CaravanSell(2, caravan, sell, Point.SELL_DONT_WAIT));

		gold = Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
		Assert.True(CaravanActions.CaravanBuy(caravan, new ShipRoute.TradeRoutePoint(town.islandId, Point.BUY_UP_TO, Goods(good, 5)), Point.BUY_UP_TO));
		Assert.Equal(5, caravan.mainShipContainer.CountAmount(good));
		Assert.Equal(gold - 3 * price, Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));

		StorageTileStruct storage = (StorageTileStruct)home.GetFirstTileWithType("coldwild_storage");
		storage.inventory.Add("res_stone", 2, 20);
		ShipRoute.TradeRoutePoint load = new ShipRoute.TradeRoutePoint(home.islandId, Point.LOAD_WAIT_FOR_X, Goods("res_stone", 5));
		Assert.False(CaravanActions.CaravanTake(caravan, load));
		storage.inventory.Add("res_stone", 6, 20);
		Assert.True(CaravanActions.CaravanTake(caravan, load));
		Assert.Equal(5, caravan.mainShipContainer.CountAmount("res_stone"));
		Assert.Equal(3, storage.inventory.CountAmount("res_stone"));

		CaravanActions.CaravanStoreSpecific(caravan, new ShipRoute.TradeRoutePoint(home.islandId, Point.UNLOAD_SPECIFIC, Goods("res_stone", 8)));
		Assert.Equal(0, caravan.mainShipContainer.CountAmount("res_stone"));
		Assert.Equal(8, storage.inventory.CountAmount("res_stone"));
	}

	[Fact]
	public void Islands_offer_the_route_actions_of_their_buildings_and_a_caravan_route_survives_a_save()
	{
		Job04SailingTests.NewGame(153);
		GameMap map = Session.currentMap;
		IslandMapStruct town = map.capitalIsland, home = map.islands.First(i => i.islandType == IslandMapStruct.IslandType.City && i != town);
		IslandMapStruct lake = map.islands.First(i => i.islandType == IslandMapStruct.IslandType.Lake);
		ShipData caravan = Caravan(home, new ShipRoute.TradeRoutePoint(town.islandId, Point.BUY_UP_TO, Goods("res_wood", 4)),
			new ShipRoute.WaitPoint(town.islandId, 3), new ShipRoute.RoutePoint(lake.islandId, Point.TAKE_WATER), new ShipRoute.RoutePoint(home.islandId, Point.UNLOAD));
		caravan.activeCaravanRoute.repeating = true;
		caravan.activeCaravanRoute.currentPointTarget = 2;

		Assert.Subset(home.getPossibleActions().ToHashSet(), new HashSet<Point> { Point.LOAD, Point.UNLOAD, Point.LOAD_WAIT_FOR_X, Point.UNLOAD_SPECIFIC, Point.WAIT });
		Assert.Subset(town.getPossibleActions().ToHashSet(), new HashSet<Point> { Point.SELL, Point.BUY, Point.BUY_UP_TO, Point.SELL_DONT_WAIT, Point.WAIT });
		Assert.Single(home.getPossibleActions(), p => p == Point.WAIT);
		Assert.Equal(new[] { Point.TAKE_WATER }, lake.getPossibleActions());

		Profile.getInstance().Save(true);
		NewProfile().SetSession(0);
		ShipRoute route = ((ShippingOfficeTileStruct)Session.currentMap.islands[home.islandId].GetFirstTileWithType("coldwild_caravan_office")).availableShipList[0].activeCaravanRoute;
		Assert.True(route.repeating);
		Assert.Equal(2, route.currentPointTarget);
		Assert.Equal(new[] { Point.BUY_UP_TO, Point.WAIT, Point.TAKE_WATER, Point.UNLOAD }, route.routePoints.Select(r => r.pointType));
		Assert.Equal(new[] { town.islandId, town.islandId, lake.islandId, home.islandId }, route.routePoints.Select(r => r.targetIslandId));
		Assert.Equal(4, ((ShipRoute.TradeRoutePoint)route.routePoints[0]).resourcesInvolved.CountAmount("res_wood"));
		Assert.Equal(3, ((ShipRoute.WaitPoint)route.routePoints[1]).waitDay);
	}
}
