using System.Linq;
using Xunit;

public class Job10ProductionTests : IslandViewTest
{
	private static T Build<T>(IslandMapStruct island, string key) where T : IslandTileStruct
	{
		IslandTileStruct tile = BuildingProcessorFactory.CreateTileStruct(key, 0, island.islandId);
		tile.peopleAssigned = tile.peopleToOperate;
		island.AddTile(tile);
		return (T)tile;
	}

	private static ResourceContainer Storage(IslandMapStruct island) => island.tiles.OfType<StorageTileStruct>().First().inventory;

	private static void NewDay()
	{
		Session.timer.AdvanceByDay();
	}

	[Fact]
	public void A_day_brings_a_staffed_gatherers_output_and_a_workshops_crafts_as_toggled_into_the_island_storage()
	{
		IslandMapStruct forest = Dock(IslandMapStruct.IslandType.Forest);
		ResourceContainer storage = Build<StorageTileStruct>(forest, "coldwild_storage").inventory;
		Build<LumberjackTileStruct>(forest, "coldwild_lumberjack");
		OvenTileStruct oven = Build<OvenTileStruct>(forest, "coldwild_oven");
		storage.Add("res_sand", 2, 100);
		storage.Add("res_stone", 1, 100);
		storage.Add("res_flour", 1, 100);
		OpenIsland();
		Tap(oven);
		Choose(string.Format(TranslationHandler.Translate("brick_production_status"), TranslationHandler.Translate("on")));
		Assert.False(oven.brickProductionOn);

		Session.currentMap.ConnectToTimeEvents();
		NewDay();
		Assert.Equal(1, storage.CountAmount("res_wood"));
		Assert.Equal(4, storage.CountAmount("res_bread"));
		Assert.Equal(0, storage.CountAmount("res_flour"));
		Assert.Equal(0, storage.CountAmount("res_brick"));
	}

	[Fact]
	public void A_new_day_lets_the_daily_action_be_taken_again_pays_bank_interest_and_drives_bazaar_demand_back()
	{
		BankTileStruct bank = Dock(IslandMapStruct.IslandType.Bank, false).tiles.OfType<BankTileStruct>().First();
		bank.investment = 1000;
		float rate = bank.interestRate;
		Session.dailyActionTaken = true;
		Session.economy.IncreaseSupply("res_wood", 50);
		Session.currentMap.ConnectToTimeEvents();
		NewDay();
		Assert.False(Session.dailyActionTaken);
		Assert.Equal(1000 * (1 + (rate - 1f) / 5f), bank.investment, 3);
		Assert.Equal(55 - 8, Session.economy.bazaarSupply["res_wood"]);
	}

	[Fact]
	public void A_new_week_charges_the_crew_salary_caravan_upkeep_and_base_maintenance()
	{
		IslandMapStruct forest = Dock(IslandMapStruct.IslandType.Forest);
		Build<LumberjackTileStruct>(forest, "coldwild_lumberjack");
		ShippingOfficeTileStruct office = (ShippingOfficeTileStruct)BuildingProcessorFactory.CreateTileStruct("coldwild_caravan_office", 0, forest.islandId);
		forest.AddTile(office);
		office.AddShip(ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.STARTER));
		Session.caravanFuelConsumed = 3.4f;
		int gold = Gold;
		Session.currentMap.ConnectToTimeEvents();
		for (int day = 0; day < 4; day++) NewDay();
		Assert.Equal(gold, Gold);
		NewDay();
		Assert.Equal(gold - (5 + 3 + 10 + 2 * 2 + 2 + 2 * 3), Gold);
		Assert.Equal(0f, Session.caravanFuelConsumed);
	}

	[Fact]
	public void Wheat_and_spice_farms_and_the_sand_mine_produce_the_tool_workshop_and_alchemist_craft_and_water_doubles_farming()
	{
		IslandMapStruct wheat = Dock(IslandMapStruct.IslandType.Wheat);
		ResourceContainer storage = Build<StorageTileStruct>(wheat, "coldwild_storage").inventory;
		storage.Expand(8);
		Build<WheatFarmTileStruct>(wheat, "coldwild_wheat_farm");
		WaterTowerTileStruct tower = Build<WaterTowerTileStruct>(wheat, "coldwild_watertower");
		tower.Upgrade();
		tower.waterLeft = 5;
		Build<ToolWorkshopTileStruct>(wheat, "coldwild_tool_workshop");
		Build<AlchemistTileStruct>(wheat, "coldwild_alchemist");
		storage.Add("res_iron_ingot", 1, 100);
		storage.Add("res_glass", 1, 100);
		storage.Add("res_tea", 2, 100);
		storage.Add("res_spices", 1, 100);
		storage.Add("res_apple", 3, 100);
		IslandMapStruct spices = Dock(IslandMapStruct.IslandType.Spices);
		Build<StorageTileStruct>(spices, "coldwild_storage");
		Build<SpiceGathererTileStruct>(spices, "coldwild_spice_gatherer");
		IslandMapStruct sand = Dock(IslandMapStruct.IslandType.Sand);
		Build<StorageTileStruct>(sand, "coldwild_storage");
		Build<SandMineTileStruct>(sand, "coldwild_sand_digging");

		Session.currentMap.ConnectToTimeEvents();
		NewDay();
		Assert.Equal(14, storage.CountAmount("res_wheat"));
		Assert.Equal(3, storage.CountAmount("res_gear"));
		Assert.Equal(1, storage.CountAmount("res_bottle"));
		Assert.Equal(1, storage.CountAmount("res_medicine"));
		Assert.Equal(1, storage.CountAmount("res_apple_juice"));
		Assert.Equal(3, Storage(spices).CountAmount("res_spices"));
		Assert.Equal(5, Storage(sand).CountAmount("res_sand"));
		Assert.Equal(0, tower.waterLeft);
		NewDay();
		Assert.Equal(21, storage.CountAmount("res_wheat"));
	}
}
