using System.Linq;
using Xunit;

public class Job23IslandSpecialsTests : IslandViewTest
{
	[Fact]
	public void The_shipwreck_chicken_takes_wheat_and_an_egg_grows_up_in_fifteen_days_and_lays_golden_eggs_sooner_when_fed()
	{
		Campaign();
		ShipWreckChickenTileStruct wreck = (ShipWreckChickenTileStruct)Dock(IslandMapStruct.IslandType.Shipwreck, false).tiles[0];
		wreck.status = ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN;
		Session.flagList.Add("SE");
		Ship.mainShipContainer.Add("res_wheat", 50, 20);
		OpenIsland();
		Tap(wreck);
		Choose(TranslationHandler.Translate("deliver_wheat"));
		Assert.Equal(TranslationHandler.Translate("not_enough_wheat_in_the_storage"), ToastPanel.activeToastPanel.messageText.text);
		Ship.mainShipContainer.Add("res_wheat", 50, 20);
		Choose(TranslationHandler.Translate("deliver_wheat"));
		Assert.Equal(0, Ship.mainShipContainer.CountAmount("res_wheat"));
		Choose(TranslationHandler.Translate("put_an_egg"));
		Assert.Equal(ShipWreckChickenTileStruct.CHICKEN_STAGE.GROWING, wreck.chickenStage);

		Session.currentMap.ConnectToTimeEvents();
		for (int day = 0; day < 14; day++) Session.timer.AdvanceByDay();
		Assert.Equal(ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN, wreck.status);
		Session.timer.AdvanceByDay();
		Assert.Equal(ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN, wreck.status);

		Ship.mainShipContainer.Add("res_wheat", 20, 20);
		Tap(wreck);
		Choose(string.Format(TranslationHandler.Translate("provide_wheat"), 15));
		Assert.Equal(15, wreck.wheatStored);
		Choose(TranslationHandler.Translate("cancel_interaction"));
		for (int day = 0; day < 5; day++) Session.timer.AdvanceByDay();
		Assert.Equal(1, wreck.eggsStored);
		Assert.Equal(10, wreck.wheatStored);
		Tap(wreck);
		Choose(string.Format(TranslationHandler.Translate("take_eggs"), 1));
		Assert.Equal(1, Ship.mainShipContainer.CountAmount("res_golden_egg"));
		Assert.Equal(0, wreck.eggsStored);
		Tap(wreck);
		Choose(TranslationHandler.Translate("pet_chicken"));
	}

	[Fact]
	public void The_lake_fills_a_water_barrel_only()
	{
		IslandTileStruct lake = Dock(IslandMapStruct.IslandType.Lake, false).tiles[0];
		string Only() => BuildingProcessorFactory.GetTileProcessor(lake).getBuildingOptions().options.Single().name;
		Assert.Equal(TranslationHandler.Translate("need_barrel_module_installed"), Only());
		Ship.InstallAddon(1, ShipData.SHIP_ADDON.WATER_BARREL);
		OpenIsland();
		Tap(lake);
		Choose(TranslationHandler.Translate("take_water"));
		Play(120);
		Assert.Equal(Ship.getMaxWaterStored(), Ship.waterStored);
		Assert.Equal(TranslationHandler.Translate("water_barrel_full"), Only());
	}

	[Fact]
	public void The_wisemen_point_the_scroll_to_the_giants_restock_their_remedies_weekly_and_circle_the_map()
	{
		Campaign();
		IslandMapStruct island = Dock(IslandMapStruct.IslandType.Wisemen, false);
		WisemenTileStruct wisemen = (WisemenTileStruct)island.tiles[0];
		Session.flagList.AddRange(new[] { "1", "SA" });
		OpenIsland();
		Tap(wisemen);
		Assert.Contains(BuildingInteractionMenu.activeMenu.options.options, o => o.name == TranslationHandler.Translate("wisemen_sold_out"));
		Choose(TranslationHandler.Translate("wisemen_ask_scroll"));
		Assert.True(Session.hasFlag("10"));
		Assert.Null(Option(TranslationHandler.Translate("wisemen_ask_scroll")));

		UnityEngine.Vector2 start = island.mapPos;
		Session.currentMap.ConnectToTimeEvents();
		Session.timer.AdvanceByDay();
		Assert.NotEqual(start, island.mapPos);
		Assert.True(wisemen.inventory.IsEmpty());
		for (int day = 1; day < 5; day++) Session.timer.AdvanceByDay();
		Assert.Equal(5, wisemen.inventory.CountAmount("res_medicine"));
	}
}
