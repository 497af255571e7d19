/*
 * Checks islands with special tiles: the shipwreck chicken and the quest its wreck gives a large
 * ship, the lake filling a water barrel, and the wandering wisemen. Each test docks at an unowned
 * island and drives it through menus and passing days.
 */
using System.Linq;
using Xunit;
using static IslandMapStruct;
using static ShipData;

public class IslandSpecialsTests : IslandTest
{
	[Fact]
	public void The_shipwreck_chicken_is_raised_fed_and_lays_golden_eggs()
	{
		ShipWreckChickenTileStruct wreck = (ShipWreckChickenTileStruct)Dock(IslandType.Shipwreck, false).tiles[0];
		// Puts the wreck in its waiting state so the wheat delivery is offered.
		wreck.status = ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN;
		Session.flagList.Add("SE");
		Stow("res_wheat", 50);
		Open();
		Tap(wreck);
		Choose(T("deliver_wheat"));
		// 50 wheat is refused, while 100 is taken whole in the next step.
		Assert.Equal(T("not_enough_wheat_in_the_storage"), Toast);
		Stow("res_wheat", 50);
		Choose(T("deliver_wheat"));
		Assert.Equal(0, Cargo("res_wheat"));
		Choose(T("put_an_egg"));
		Assert.Equal(ShipWreckChickenTileStruct.CHICKEN_STAGE.GROWING, wreck.chickenStage);

		PassDays(14);
		Assert.Equal(ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN, wreck.status);
		// The chicken grows for 14 days and hatches on the 15th.
		PassDays(1);
		Assert.Equal(ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN, wreck.status);

		Stow("res_wheat", 20);
		Open();
		Tap(wreck);
		// With 20 wheat aboard the offer is 15.
		Choose(string.Format(T("provide_wheat"), 15));
		Assert.Equal(15, wreck.wheatStored);
		Choose(T("cancel_interaction"));
		PassDays(5);
		Assert.Equal(1, wreck.eggsStored);
		// Five days turn 15 wheat into 10 and give one egg, so one wheat is eaten a day.
		Assert.Equal(10, wreck.wheatStored);
		Open();
		Tap(wreck);
		Choose(string.Format(T("take_eggs"), 1));
		Assert.Equal(1, Cargo("res_golden_egg"));
		Assert.Equal(0, wreck.eggsStored);
		Tap(wreck);
		Choose(T("pet_chicken"));
	}

	[Fact]
	public void The_wreck_found_by_a_big_ship_sends_its_people_home_and_the_abandoned_city_reopens()
	{
		Session.SetPlayerShip(ShipGenerator.GenerateShip(SHIP_TYPE.YUGE)); // 30 crew, as bought at a shipwright
		ShipWreckChickenTileStruct wreck = (ShipWreckChickenTileStruct)Dock(IslandType.Shipwreck, false).tiles[0];
		Open();
		// A ship this size gets mail 9 on docking.
		Assert.True(Session.HasMail(9));
		Tap(wreck);
		Choose(T("quest_15_name"));
		// Confirm accepts the quest whose key is swq.
		Key("confirm");
		QuestGenerator.Quest quest = Session.GetQuest("swq");
		IslandMapStruct city = Dock(Session.currentMap.islands[quest.GetTargetIslandId()], false);
		// The city counts as reopened once it has a house, a shipshop and a trade post.
		bool Reopened() => new[] { "coldwild_house", "coldwild_shipshop", "coldwild_tradepost" }.All(city.HasTile);
		Assert.False(Reopened());
		Open();
		Tap(city.tiles[0]);
		Choose(string.Format(T("complete_quest"), quest.GetName()));
		// Confirms at most five tutorial pages, stopping once the menu closes.
		for (int i = 0; i < 5 && Scene.sceneControls.tutorialIntroMenu.gameObject.activeSelf; i++) Key("confirm");
		Play(30);
		Assert.True(Reopened());
		Assert.True(Scene.itemMenu.gameObject.activeSelf);
	}

	[Fact]
	public void The_lake_fills_a_water_barrel_only()
	{
		IslandTileStruct lake = Dock(IslandType.Lake, false).tiles[0];
		// Single fails unless the lake offers exactly one option.
		string Only() => BuildingProcessorFactory.GetTileProcessor(lake).getBuildingOptions().options.Single().name;
		Assert.Equal(T("need_barrel_module_installed"), Only());
		// The barrel goes into addon slot 1.
		Ship.InstallAddon(1, SHIP_ADDON.WATER_BARREL);
		Open();
		Tap(lake);
		Choose(T("take_water"));
		Play(120);
		Assert.Equal(Ship.getMaxWaterStored(), Ship.waterStored);
		Assert.Equal(T("water_barrel_full"), Only());
	}

	[Fact]
	public void The_wisemen_answer_restock_weekly_and_circle_the_map()
	{
		IslandMapStruct island = Dock(IslandType.Wisemen, false);
		WisemenTileStruct wisemen = (WisemenTileStruct)island.tiles[0];
		Session.flagList.AddRange(new[] { "1", "SA" });
		Open();
		Tap(wisemen);
		// The sold-out entry is shown next to the scroll question.
		Assert.Contains(BuildingInteractionMenu.activeMenu.options.options, o => o.name == T("wisemen_sold_out"));
		Choose(T("wisemen_ask_scroll"));
		Assert.True(Session.hasFlag("10"));
		Assert.Null(Option(T("wisemen_ask_scroll")));

		// After one day the island has moved on the map.
		UnityEngine.Vector2 start = island.mapPos;
		PassDays(1);
		Assert.NotEqual(start, island.mapPos);
		Assert.True(wisemen.inventory.IsEmpty());
		PassDays(4);
		// After 5 days in all the wisemen hold 5 medicine again.
		Assert.Equal(5, wisemen.inventory.CountAmount("res_medicine"));
	}
}
