/*
 * Advances whole days with PassDays and checks what the daily and weekly ticks do to island
 * storage, the bank, the economy and the player's gold. Buildings are placed with Build on islands
 * docked for the test. Each storage is read through its inventory container.
 */
using System.Linq;
using Xunit;
using static IslandMapStruct;
using static ShipData;

public class ProductionTests : IslandTest
{
	/// <summary>
	/// Inventory of the first storage on the island; First throws if the island has none.
	/// </summary>
	private static ResourceContainer Storage(IslandMapStruct island) => island.tiles.OfType<StorageTileStruct>().First().inventory;

	[Fact]
	public void A_day_brings_gatherer_output_and_toggled_crafts_into_the_storage()
	{
		IslandMapStruct forest = Dock(IslandType.Forest);
		ResourceContainer storage = Build<StorageTileStruct>(forest, "coldwild_storage").inventory;
		Build<LumberjackTileStruct>(forest, "coldwild_lumberjack");
		OvenTileStruct oven = Build<OvenTileStruct>(forest, "coldwild_oven");
		foreach (var (res, amount) in new[] { ("res_sand", 2), ("res_stone", 1), ("res_flour", 1) }) storage.Add(res, amount, 20);
		Open();
		Tap(oven);
		// The option reads "on", so brick production was on. Choosing it switches production off,
		// so no brick is made while the flour becomes bread.
		Choose(string.Format(T("brick_production_status"), T("on")));
		Assert.False(oven.brickProductionOn);

		PassDays(1);
		Assert.Equal(1, storage.CountAmount("res_wood"));
		// One flour becomes four bread in a day.
		Assert.Equal(4, storage.CountAmount("res_bread"));
		Assert.Equal(0, storage.CountAmount("res_flour"));
		Assert.Equal(0, storage.CountAmount("res_brick"));
	}

	[Fact]
	public void A_new_day_resets_the_daily_action_pays_interest_and_restores_demand()
	{
		BankTileStruct bank = Dock(IslandType.Bank, false).tiles.OfType<BankTileStruct>().First();
		bank.investment = 1000;
		float rate = bank.interestRate;
		Session.dailyActionTaken = true;
		Session.economy.IncreaseSupply("res_wood", 50);
		PassDays(1);
		Assert.False(Session.dailyActionTaken);
		// Daily interest is a fifth of the rate's excess over 1. For example, a rate of 1.1 turns
		// 1000 into 1000 × 1.02 = 1020.
		Assert.Equal(1000 * (1 + (rate - 1f) / 5f), bank.investment, 3);
		// The wood supply, 55 after the added 50, drops by 8 over the day.
		Assert.Equal(55 - 8, Session.economy.bazaarSupply["res_wood"]);
	}

	[Fact]
	public void A_new_week_charges_salary_caravan_and_base_upkeep()
	{
		IslandMapStruct forest = Dock(IslandType.Forest);
		Build<LumberjackTileStruct>(forest, "coldwild_lumberjack");
		Build<ShippingOfficeTileStruct>(forest, "coldwild_caravan_office", false).AddShip(ShipGenerator.GenerateShip(SHIP_TYPE.STARTER));
		Session.caravanFuelConsumed = 3.4f;
		int gold = Gold;
		// Four days pass without any charge; the fifth day brings the week's charges.
		PassDays(4);
		Assert.Equal(gold, Gold);
		PassDays(1);
		// The weekly total is 5 + 3 + 10 + 2·2 + 2 + 2·3 = 30 gold, and the caravan fuel counter
		// resets to 0.
		Assert.Equal(gold - (5 + 3 + 10 + 2 * 2 + 2 + 2 * 3), Gold);
		Assert.Equal(0f, Session.caravanFuelConsumed);
	}

	[Fact]
	public void New_farms_and_mine_produce_workshops_craft_and_water_boosts_farming()
	{
		IslandMapStruct wheat = Dock(IslandType.Wheat);
		ResourceContainer storage = Build<StorageTileStruct>(wheat, "coldwild_storage").inventory;
		// The expanded storage makes room for all of the day's products.
		storage.Expand(8);
		Build<WheatFarmTileStruct>(wheat, "coldwild_wheat_farm");
		WaterTowerTileStruct tower = Build<WaterTowerTileStruct>(wheat, "coldwild_watertower");
		tower.Upgrade();
		// Five water units are used up in the first day and bring wheat to 14. The next day,
		// without water, adds 7 more for 21.
		tower.waterLeft = 5;
		Build<ToolWorkshopTileStruct>(wheat, "coldwild_tool_workshop");
		Build<AlchemistTileStruct>(wheat, "coldwild_alchemist");
		foreach (var (res, amount) in new[] { ("res_iron_ingot", 1), ("res_glass", 1), ("res_tea", 2), ("res_spices", 1), ("res_apple", 3) }) storage.Add(res, amount, 20);
		// Docking each island in turn only places buildings; production runs on all of them when
		// the day passes.
		IslandMapStruct spices = Dock(IslandType.Spices);
		Build<StorageTileStruct>(spices, "coldwild_storage");
		Build<SpiceGathererTileStruct>(spices, "coldwild_spice_gatherer");
		IslandMapStruct sand = Dock(IslandType.Sand);
		Build<StorageTileStruct>(sand, "coldwild_storage");
		Build<SandMineTileStruct>(sand, "coldwild_sand_digging");

		PassDays(1);
		Assert.Equal(14, storage.CountAmount("res_wheat"));
		Assert.Equal(3, storage.CountAmount("res_gear"));
		Assert.Equal(1, storage.CountAmount("res_bottle"));
		Assert.Equal(1, storage.CountAmount("res_medicine"));
		Assert.Equal(1, storage.CountAmount("res_apple_juice"));
		Assert.Equal(3, Storage(spices).CountAmount("res_spices"));
		Assert.Equal(5, Storage(sand).CountAmount("res_sand"));
		Assert.Equal(0, tower.waterLeft);
		PassDays(1);
		Assert.Equal(21, storage.CountAmount("res_wheat"));
	}
}
