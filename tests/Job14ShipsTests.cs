using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static ResourceHolder;

public class Job14ShipsTests : DockedIslandTest
{
	private ShipVendorTileStruct DockAtShipShop(GameSession s)
	{
		IslandMapStruct island = s.currentMap.getIslandsWithBuilding("coldwild_shipshop", 0).First(i => i != s.currentMap.capitalIsland && !((ShipVendorTileStruct)i.GetFirstTileWithType("coldwild_shipshop")).abandoned);
		return (ShipVendorTileStruct)Dock(island).GetFirstTileWithType("coldwild_shipshop");
	}

	private static int Gold => Session.resources.GetValue(RESOURCE_TYPE.GOLD);

	private ShipData BuyFirstShip(int gold)
	{
		Session.resources.ChangeMoneyBy(gold - Gold);
		ShipData old = Session.getPlayerShip();
		Choose(Processor<ShipShopProcessor>("coldwild_shipshop"), "StartPurchase");
		ResourceGatheringSceneControls.instance.shipPurchaseMenu.ConfirmPurchase();
		Frames(2);
		ModalMenu.currentMenu.Confirm();
		Frames(3);
		return old;
	}

	[Fact]
	public void A_ship_bought_from_a_neutral_shipwright_costs_85_percent_and_the_old_one_trades_in_for_40()
	{
		GameSession s = StartCampaign();
		ShipVendorTileStruct shop = DockAtShipShop(s);
		s.currentMap.factions.availableFactions["coldwild_shipshop"].IncreaseReputation(120);
		s.getPlayerShip().mainShipContainer.Add("res_wood", 3, ResourceLoader.GetMaxStackSize("res_wood"));
		s.getPlayerShip().InstallAddon(0, ShipData.SHIP_ADDON.AXES);
		ShipData old = BuyFirstShip(20000);
		ShipData bought = s.getPlayerShip();
		Assert.Equal(shop.availableShipList[0].shipType, bought.shipType);
		Assert.Equal(20000 - Mathf.RoundToInt(shop.availableShipList[0].shipPrice * 0.85f) + Mathf.RoundToInt(Mathf.RoundToInt(old.shipPrice * 0.85f) * 0.4f), Gold);
		Assert.Equal(3, bought.mainShipContainer.CountAmount("res_wood"));
		Assert.True(bought.hasAddon(ShipData.SHIP_ADDON.AXES));
		Assert.Equal("MapScene", Engine.requestedScene);
	}

	[Fact]
	public void Ship_prices_follow_the_shipwright_rank_and_a_purchase_is_refused_for_want_of_money()
	{
		GameSession s = StartCampaign();
		ShipVendorTileStruct shop = DockAtShipShop(s);
		ShipPurchaseMenu menu = ResourceGatheringSceneControls.instance.shipPurchaseMenu;
		FactionRelationship.Faction shipwrights = s.currentMap.factions.availableFactions["coldwild_shipshop"];
		ShipData ship = shop.availableShipList[0];
		Assert.Equal(ship.shipPrice, menu.getShipPriceFromStruct(ship));
		shipwrights.IncreaseReputation(120);
		Assert.Equal(Mathf.RoundToInt(ship.shipPrice * 0.85f), menu.getShipPriceFromStruct(ship));
		shipwrights.IncreaseReputation(120);
		Assert.Equal(Mathf.RoundToInt(ship.shipPrice * 0.7f), menu.getShipPriceFromStruct(ship));

		ShipData old = s.getPlayerShip();
		int gold = Gold;
		Choose(Processor<ShipShopProcessor>("coldwild_shipshop"), "StartPurchase");
		menu.ConfirmPurchase();
		Frames(2);
		Assert.False(ModalMenu.currentMenu.gameObject.activeSelf);
		Assert.True(ToastPanel.activeToastPanel.messageText.gameObject.activeSelf);
		Assert.Same(old, s.getPlayerShip());
		Assert.Equal(gold, Gold);
	}

	[Fact]
	public void With_a_caravan_office_the_new_or_the_old_ship_joins_the_caravans_or_the_old_one_is_sold()
	{
		GameSession s = StartCampaign();
		ShipData offered = DockAtShipShop(s).availableShipList[0];
		IslandMapStruct home = IslandWith("coldwild_lake_island");
		ShippingOfficeTileStruct office = (ShippingOfficeTileStruct)BuildingProcessorFactory.CreateTileStruct("coldwild_caravan_office", 0, home.islandId);
		home.AddTile(office);
		ShipPurchasedMenu choice = ResourceGatheringSceneControls.instance.shipPurchaseMenu.purchasedShipMenu;

		ShipData old = BuyFirstShip(20000);
		Assert.Equal(20000 - offered.shipPrice, Gold);
		choice.SellOldShip();
		Assert.Equal(20000 - offered.shipPrice + Mathf.RoundToInt(old.shipPrice * 0.4f), Gold);
		Assert.Equal(offered.shipType, s.getPlayerShip().shipType);
		Assert.Empty(office.availableShipList);

		old = BuyFirstShip(20000);
		choice.CaravanNewShip();
		Assert.Same(old, s.getPlayerShip());
		Assert.Equal(offered.shipType, office.availableShipList.Single().shipType);

		old.InstallAddon(0, ShipData.SHIP_ADDON.AXES);
		BuyFirstShip(20000);
		choice.CaravanOldShip();
		Assert.True(s.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.AXES));
		Assert.Same(old, office.availableShipList[1]);
		Assert.False(old.hasAddon(ShipData.SHIP_ADDON.AXES, true));
	}

	[Fact]
	public void Crew_is_hired_at_a_house_for_its_price_as_far_as_gold_and_berths_allow()
	{
		GameSession s = StartCampaign();
		HouseTileStruct house = (HouseTileStruct)Dock(s.currentMap.getIslandsWithBuilding("coldwild_house", 0).First(i => !((HouseTileStruct)i.GetFirstTileWithType("coldwild_house")).abandoned)).GetFirstTileWithType("coldwild_house");
		ShipData ship = s.getPlayerShip();
		int cost = house.costToHire, crew = ship.crew;
		bool CanHire() => Processor<HouseProcessor>("coldwild_house").getBuildingOptions().options.Exists(o => o.clickCallback != null && o.clickCallback.Method.Name.StartsWith("Hire"));
		s.resources.ChangeMoneyBy(3 * cost - Gold);
		Choose(Processor<HouseProcessor>("coldwild_house"), "Hire");
		Assert.Equal((crew + 1, 2 * cost), (ship.crew, Gold));
		ship.RemoveCrew(1);
		s.resources.ChangeMoneyBy(cost + 1 - Gold);
		Choose(Processor<HouseProcessor>("coldwild_house"), "HireAllYouCan");
		Assert.Equal((crew + 1, 1), (ship.crew, Gold));
		Assert.False(CanHire());
		s.resources.ChangeMoneyBy(100);
		Choose(Processor<HouseProcessor>("coldwild_house"), "HireAllYouCan");
		Assert.Equal(ship.maxCrew, ship.crew);
		Assert.False(CanHire());
	}

	[Fact]
	public void The_workshop_installs_and_repairs_modules_for_their_price_and_refuses_duplicates_and_debts()
	{
		GameSession s = StartCampaign();
		Dock(IslandWith("coldwild_ship_workshop"));
		ShipData ship = s.getPlayerShip();
		Choose(Processor<ShipWorkshopProcessor>("coldwild_ship_workshop"), "StartPurchase");
		ShipModuleUpgradeMenu menu = ResourceGatheringSceneControls.instance.shipUpgradeMenu;
		Assert.True(menu.gameObject.activeSelf);
		s.resources.ChangeMoneyBy(200 - Gold);
		menu.Install(1);
		Assert.Equal((ShipData.SHIP_ADDON.AXES, 1f, 80), (ship.addonSlots[0].addon, ship.addonSlots[0].durability, Gold));
		menu.Install(1);
		menu.SelectSlot(1);
		menu.Install(5);
		Assert.Equal((ShipData.SHIP_ADDON.NONE, 80), (ship.addonSlots[1].addon, Gold));
		s.resources.ChangeMoneyBy(1000);
		menu.Install(5);
		menu.SelectSlot(0);
		menu.Install(5);
		Assert.Equal((ShipData.SHIP_ADDON.AXES, ShipData.SHIP_ADDON.SAILS, 580), (ship.addonSlots[0].addon, ship.addonSlots[1].addon, Gold));

		ship.takeModuleDurability(ShipData.SHIP_ADDON.AXES, 0.5f);
		menu.Repair();
		Assert.Equal((1f, 520), (ship.addonSlots[0].durability, Gold));
		ship.takeModuleDurability(ShipData.SHIP_ADDON.AXES, 0.5f);
		s.resources.ChangeMoneyBy(-Gold);
		menu.Repair();
		Assert.Equal(0.5f, ship.addonSlots[0].durability);
	}

	[Fact]
	public void The_fuel_depot_refuels_for_its_price_tops_up_what_the_gold_buys_and_offers_bankruptcy_when_stranded()
	{
		GameSession s = StartCampaign();
		FuelDepotTileStruct depot = (FuelDepotTileStruct)Dock(s.currentMap.capitalIsland).GetFirstTileWithType("coldwild_fueldepot");
		ShipData ship = s.getPlayerShip();
		int cost = depot.costPerFuel;
		ship.RemoveFuel(10f);
		s.resources.ChangeMoneyBy(100 * cost - Gold);
		Choose(Processor<FuelDepotProcessor>("coldwild_fueldepot"), "Refuel");
		Assert.Equal((ship.maxFuel, 90 * cost), (ship.currentFuel, Gold));

		ship.RemoveFuel(10f);
		s.resources.ChangeMoneyBy(3 * cost - Gold);
		Choose(Processor<FuelDepotProcessor>("coldwild_fueldepot"), "RefuelAllYouCan");
		Assert.Equal((ship.maxFuel - 7f, 0), (ship.currentFuel, Gold));

		ship.RemoveFuel(ship.currentFuel);
		List<string> heard = Listen("GAME_STATE");
		Choose(Processor<FuelDepotProcessor>("coldwild_fueldepot"), "DeclareBankrupcy");
		Assert.Contains("GAME_DEFEAT", heard);
	}
}
