/*
 * Covers the island-view services that change the ship: buying at a shipwright with rank
 * discounts, trade-in and a caravan office's choices, hiring crew at a house, installing and
 * repairing modules at the workshop, and refuelling or going bankrupt at a fuel depot. Each test
 * docks the ship at an island with the building, sets gold to an exact sum by changing it by the
 * difference from Gold, taps the tile and picks options by their translated names or by keys. Buy
 * chains PressBuy with a confirm of the price and returns the ship held before, so the old and new
 * ships can be compared.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShipsTests : IslandTest
{
	/// <summary>The ship at the first shipwright of the first biome that works and is not the capital's, the island view open.</summary>
	private ShipVendorTileStruct OpenShipShop()
	{
		// Islands from getIslandsWithBuilding with 0, skipping the capital and any where no
		// shipshop tile is found.
		IslandMapStruct island = Session.currentMap.getIslandsWithBuilding("coldwild_shipshop", 0).First(i => i != Session.currentMap.capitalIsland && i.GetFirstTileWithType("coldwild_shipshop") != null);
		ShipVendorTileStruct shop = (ShipVendorTileStruct)Dock(island, false).GetFirstTileWithType("coldwild_shipshop");
		Open();
		return shop;
	}

	/// <summary>The player opens the shipwright's shop and presses Buy on the first ship offered.</summary>
	private void PressBuy(IslandTileStruct shop)
	{
		Tap(shop);
		Choose(T("start_ship_purchase"));
		Key("down", "confirm");
	}

	/// <summary>Buys the first ship offered with that much gold, confirming the price; returns the ship sailed before.</summary>
	private ShipData Buy(IslandTileStruct shop, int gold)
	{
		// Changing by the difference sets gold to exactly the amount given.
		Session.resources.ChangeMoneyBy(gold - Gold);
		ShipData old = Ship;
		PressBuy(shop);
		Key("confirm");
		return old;
	}

	[Fact]
	public void A_ship_bought_from_a_neutral_shipwright_costs_85_percent_and_the_old_one_trades_in_for_40()
	{
		// Reputation 120 gives the 85 percent price, the first step the price test checks.
		Session.currentMap.factions.availableFactions["coldwild_shipshop"].IncreaseReputation(120);
		Stow("res_wood", 3);
		Ship.InstallAddon(0, ShipData.SHIP_ADDON.AXES);
		ShipVendorTileStruct shop = OpenShipShop();
		LocalMapScene before = Scene;
		ShipData old = Buy(shop, 20000);
		Play(90);
		ShipData bought = Ship;
		Assert.Equal(shop.availableShipList[0].shipType, bought.shipType);
		// Paid: the rounded 85 percent of the new price; returned: 40 percent of the old price's
		// rounded 85 percent. A new ship at 1000 and an old one at 500 would leave 20000 - 850 +
		// 170.
		Assert.Equal(20000 - Mathf.RoundToInt(shop.availableShipList[0].shipPrice * 0.85f) + Mathf.RoundToInt(Mathf.RoundToInt(old.shipPrice * 0.85f) * 0.4f), Gold);
		Assert.Equal(3, bought.mainShipContainer.CountAmount("res_wood"));
		Assert.True(bought.hasAddon(ShipData.SHIP_ADDON.AXES));
		// The purchase reloads the island view, so Scene is a new object.
		Assert.NotSame(before, Scene);
	}

	[Fact]
	public void Ship_prices_follow_the_shipwright_rank_and_a_purchase_is_refused_for_want_of_money()
	{
		ShipVendorTileStruct shop = OpenShipShop();
		ShipPurchaseMenu menu = ResourceGatheringSceneControls.instance.shipPurchaseMenu;
		FactionRelationship.Faction shipwrights = Session.currentMap.factions.availableFactions["coldwild_shipshop"];
		ShipData ship = shop.availableShipList[0];
		// Without reputation the menu shows the list price; each further 120 moves it to 85 and
		// then 70 percent.
		Assert.Equal(ship.shipPrice, menu.getShipPriceFromStruct(ship));
		shipwrights.IncreaseReputation(120);
		Assert.Equal(Mathf.RoundToInt(ship.shipPrice * 0.85f), menu.getShipPriceFromStruct(ship));
		shipwrights.IncreaseReputation(120);
		Assert.Equal(Mathf.RoundToInt(ship.shipPrice * 0.7f), menu.getShipPriceFromStruct(ship));

		ShipData old = Ship;
		// Gold is still the starting 150, below the price, so the confirm modal never opens and a
		// toast explains.
		PressBuy(shop);
		Assert.False(ModalMenu.currentMenu.gameObject.activeSelf);
		Assert.Equal(T("cant_afford_ship"), Toast);
		Assert.Same(old, Ship);
		Assert.Equal(150, Gold);
	}

	[Fact]
	public void With_a_caravan_office_the_new_or_the_old_ship_joins_the_caravans_or_the_old_one_is_sold()
	{
		// A caravan office on a lake island makes each purchase ask what becomes of the ships.
		IslandMapStruct home = Dock(IslandMapStruct.IslandType.Lake);
		ShippingOfficeTileStruct office = Build<ShippingOfficeTileStruct>(home, "coldwild_caravan_office");
		ShipVendorTileStruct shop = OpenShipShop();
		ShipData offered = shop.availableShipList[0];

		ShipData old = Buy(shop, 20000);
		// With no reputation the full price is paid before the choice is made.
		Assert.Equal(20000 - offered.shipPrice, Gold);
		// The first choice sails the new ship and sells the old one for 40 percent of its list
		// price, leaving the office empty.
		Key("confirm", "wait 60");
		Assert.Equal(20000 - offered.shipPrice + Mathf.RoundToInt(old.shipPrice * 0.4f), Gold);
		Assert.Equal(offered.shipType, Ship.shipType);
		Assert.Empty(office.availableShipList);

		old = Buy(shop, 20000);
		// The second choice keeps the old ship and sends the new one to the office's list.
		Key("down", "confirm", "wait 60");
		Assert.Same(old, Ship);
		Assert.Equal(offered.shipType, office.availableShipList.Single().shipType);

		old.InstallAddon(0, ShipData.SHIP_ADDON.AXES);
		Buy(shop, 20000);
		// The third sails the new ship and sends the old one to the office as its second entry,
		// while its axes move to the new ship.
		Key("down", "down", "confirm", "wait 60");
		Assert.True(Ship.hasAddon(ShipData.SHIP_ADDON.AXES));
		Assert.Same(old, office.availableShipList[1]);
		Assert.False(old.hasAddon(ShipData.SHIP_ADDON.AXES, true));
	}

	[Fact]
	public void Crew_is_hired_at_a_house_for_its_price_as_far_as_gold_and_berths_allow()
	{
		HouseTileStruct house = (HouseTileStruct)Dock(Session.currentMap.getIslandsWithBuilding("coldwild_house", 0).First(i => i.GetFirstTileWithType("coldwild_house") != null), false).GetFirstTileWithType("coldwild_house");
		int cost = house.costToHire, crew = Ship.crew;
		Session.resources.ChangeMoneyBy(3 * cost - Gold);
		Open();
		Tap(house);
		Choose(string.Format(T("action_hire_one"), cost));
		// Hiring one takes cost: gold 3 × cost becomes 2 × cost.
		Assert.Equal((crew + 1, 2 * cost), (Ship.crew, Gold));
		Choose(T("cancel_interaction"));
		Ship.RemoveCrew(1);
		Session.resources.ChangeMoneyBy(cost + 1 - Gold);
		Tap(house);
		// With cost + 1 gold and one berth free, hire-all offers one hand for cost and leaves 1
		// gold.
		Choose(string.Format(T("action_hire_all"), 1, cost));
		Assert.Equal((crew + 1, 1), (Ship.crew, Gold));
		Tap(house);
		// One gold cannot pay for a hand, so the menu shows the no-gold option.
		Assert.Contains(BuildingInteractionMenu.activeMenu.options.options, o => o.name == T("no_gold"));
		Choose(T("cancel_interaction"));
		Session.resources.ChangeMoneyBy(100);
		Tap(house);
		// After 100 more gold, hire-all names every free berth and their total price, and fills
		// the ship to maxCrew.
		Choose(string.Format(T("action_hire_all"), Ship.maxCrew - Ship.crew, cost * (Ship.maxCrew - Ship.crew)));
		Assert.Equal(Ship.maxCrew, Ship.crew);
		Tap(house);
		Assert.Contains(BuildingInteractionMenu.activeMenu.options.options, o => o.name == T("no_place_for_crew"));
	}

	[Fact]
	public void The_workshop_installs_and_repairs_modules_for_their_price_and_refuses_duplicates_and_debts()
	{
		IslandTileStruct workshop = Dock(Session.currentMap.getIslandsWithBuilding("coldwild_ship_workshop")[0], false).GetFirstTileWithType("coldwild_ship_workshop");
		Session.resources.ChangeMoneyBy(200 - Gold);
		Open();
		Tap(workshop);
		Choose(T("start_ship_upgrade"));
		ShipModuleUpgradeMenu menu = ResourceGatheringSceneControls.instance.shipUpgradeMenu;
		Assert.True(menu.gameObject.activeSelf);
		// Each click is followed by two played steps, so the menu has updated before the check.
		void Click(Button button) { button.onClick.Invoke(); Play(2); }
		Click(menu.addonButtons[1]);
		// Axes go into slot 0 at full durability for 120 of the 200 gold.
		Assert.Equal((ShipData.SHIP_ADDON.AXES, 1f, 80), (Ship.addonSlots[0].addon, Ship.addonSlots[0].durability, Gold));
		Click(menu.addonButtons[1]);
		Click(menu.slotButtons[1]);
		Click(menu.addonButtons[5]);
		// A second axes is refused and sails cost more than the 80 left, so slot 1 stays empty and
		// no gold is spent.
		Assert.Equal((ShipData.SHIP_ADDON.NONE, 80), (Ship.addonSlots[1].addon, Gold));
		Session.resources.ChangeMoneyBy(1000);
		Click(menu.addonButtons[5]);
		Click(menu.slotButtons[0]);
		Click(menu.addonButtons[5]);
		// With 1080 gold the sails end up in slot 1 for 500, the axes still in slot 0.
		Assert.Equal((ShipData.SHIP_ADDON.AXES, ShipData.SHIP_ADDON.SAILS, 580), (Ship.addonSlots[0].addon, Ship.addonSlots[1].addon, Gold));

		Ship.takeModuleDurability(ShipData.SHIP_ADDON.AXES, 0.5f);
		Click(menu.repairButton);
		// Repairing the axes from half to full costs 60.
		Assert.Equal((1f, 520), (Ship.addonSlots[0].durability, Gold));
		Ship.takeModuleDurability(ShipData.SHIP_ADDON.AXES, 0.5f);
		Session.resources.ChangeMoneyBy(-Gold);
		Click(menu.repairButton);
		// With no gold the repair leaves durability at half.
		Assert.Equal(0.5f, Ship.addonSlots[0].durability);
	}

	[Fact]
	public void The_fuel_depot_refuels_for_its_price_and_tops_up_what_the_gold_buys()
	{
		FuelDepotTileStruct depot = (FuelDepotTileStruct)Dock(Session.currentMap.capitalIsland, false).GetFirstTileWithType("coldwild_fueldepot");
		int cost = depot.costPerFuel;
		Session.resources.ChangeMoneyBy(100 * cost - Gold);
		Open();
		// The starting tank is 10 short of full.
		Assert.Equal(10f, Ship.maxFuel - Ship.currentFuel);
		Tap(depot);
		// A full refuel costs 10 × cost out of 100 × cost.
		Choose(string.Format(T("action_refuel"), 10 * cost));
		Assert.Equal((Ship.maxFuel, 90 * cost), (Ship.currentFuel, Gold));

		Ship.RemoveFuel(10f);
		Session.resources.ChangeMoneyBy(3 * cost - Gold);
		Tap(depot);
		Choose(T("action_refuel_all_you_can"));
		// Three units' worth of gold buys three units: the tank ends 7 short and gold at 0.
		Assert.Equal((Ship.maxFuel - 7f, 0), (Ship.currentFuel, Gold));
	}

	[Fact]
	public void Stranded_at_a_fuel_depot_without_gold_the_captain_declares_bankruptcy_and_the_game_ends()
	{
		FuelDepotTileStruct depot = (FuelDepotTileStruct)Dock(Session.currentMap.capitalIsland, false).GetFirstTileWithType("coldwild_fueldepot");
		Ship.RemoveFuel(Ship.currentFuel);
		// With the tank empty and gold one short of a single unit, the depot offers bankruptcy.
		Session.resources.ChangeMoneyBy(depot.costPerFuel - 1 - Gold);
		Open();
		Tap(depot);
		// The option's label carries round(costPerFuel × maxFuel / 2).
		Choose(string.Format(T("action_declare_bankrupcy"), Mathf.RoundToInt(depot.costPerFuel * Ship.maxFuel / 2f)));
		DefeatMenu defeat = ResourceGatheringSceneControls.instance.defeatMenu;
		Assert.True(defeat.gameObject.activeSelf);
		Assert.Equal(T("defeat_message"), defeat.defeatMessage.text);
		Key("confirm", "wait 60");
		Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
	}
}
