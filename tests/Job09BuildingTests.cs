using System.Linq;
using UnityEngine;
using Xunit;

public class Job09BuildingTests : IslandViewTest
{
	private static BuildTileButton Button(string key) => ResourceGatheringSceneControls.instance.buildTileMenu.buildingButtonContainer.GetComponentsInChildren<BuildTileButton>().First(b => b.building_key == key);

	[Fact]
	public void The_build_menu_builds_a_storage_then_a_lumberjack_on_an_owned_forest_paying_gold_and_wood()
	{
		Dock(IslandMapStruct.IslandType.Forest);
		Ship.mainShipContainer.Add("res_wood", 10, 100);
		Ship.mainShipContainer.Add("res_stone", 2, 100);
		OpenIsland();
		int tiles = Island.tiles.Count, gold = Gold;

		ResourceGatheringSceneControls.instance.OpenIslandManagement();
		Play(30);
		Button("coldwild_storage").OnPress();
		Play(120);
		Assert.IsType<StorageTileStruct>(Island.tiles.Last());
		Assert.Equal(gold - 50, Gold);
		Assert.Equal(tiles + 1, scene.islandRenderer.islandList.Count);

		ResourceGatheringSceneControls.instance.OpenIslandManagement();
		Play(30);
		Button("coldwild_lumberjack").OnPress();
		Play(120);
		Assert.IsType<LumberjackTileStruct>(Island.tiles.Last());
		Assert.Equal(3, Ship.mainShipContainer.CountAmount("res_wood"));
		Assert.Equal(0, Ship.mainShipContainer.CountAmount("res_stone"));
	}

	[Fact]
	public void A_lumberjack_is_staffed_from_the_ship_upgraded_for_its_cost_and_demolished_from_its_menu()
	{
		Dock(IslandMapStruct.IslandType.Forest);
		Island.AddTile(BuildingProcessorFactory.CreateTileStruct("coldwild_storage", 0, Island.islandId));
		IslandTileStruct jack = BuildingProcessorFactory.CreateTileStruct("coldwild_lumberjack", 0, Island.islandId);
		Island.AddTile(jack);
		Ship.mainShipContainer.Add("res_wood", 10, 100);
		OpenIsland();

		Tap(jack);
		Assert.Null(Option(string.Format(TranslationHandler.Translate("upgrade_to_level"), TranslationHandler.Translate(jack.buildingType), 2)));
		Choose(TranslationHandler.Translate("send_one_worker"));
		Assert.Equal(1, jack.peopleAssigned);
		Assert.Equal(1, Ship.crew);
		Ship.AddCrew(2);
		Tap(jack);
		Choose(TranslationHandler.Translate("send_all_necessary_workers"));
		Assert.True(jack.canOperate());
		Assert.Equal(2, Ship.crew);

		string upgrade = string.Format(TranslationHandler.Translate("upgrade_to_level"), TranslationHandler.Translate(jack.buildingType), 2);
		Tap(jack);
		Choose(upgrade);
		Assert.Equal(0, jack.buildingLevel);
		Assert.Equal(TranslationHandler.Translate("cant_afford_building_upgrade"), ToastPanel.activeToastPanel.messageText.text);
		Ship.mainShipContainer.Add("res_stone", 4, 100);
		Tap(jack);
		Choose(upgrade);
		Assert.Equal(1, jack.buildingLevel);
		Assert.Equal(0, Ship.mainShipContainer.CountAmount("res_wood") + Ship.mainShipContainer.CountAmount("res_stone"));

		Tap(jack);
		Choose(TranslationHandler.Translate("demolish_building"));
		ModalMenu.currentMenu.Confirm();
		Play(60);
		Assert.DoesNotContain(jack, Island.tiles);
		Assert.Equal("MapScene", Engine.requestedScene);
	}

	[Fact]
	public void Builds_are_refused_on_the_wrong_island_without_the_flag_the_required_or_a_unique_building_resources_or_room()
	{
		Dock(IslandMapStruct.IslandType.Apples);
		BuildingRequirements.CheckResult tower = BuildingRequirements.POSSIBLE_BUILDINGS["coldwild_watertower"].Check(Profile.getInstance());
		Assert.Equal(BuildingRequirements.CheckResult.reasonType.REQUIRED_BUILDING_MISSING, tower.reason);
		Assert.Equal("coldwild_apple_garden", tower.message);

		Dock(IslandMapStruct.IslandType.Forest);
		OpenIsland();
		ResourceGatheringSceneControls.instance.OpenIslandManagement();
		Play(30);
		Assert.DoesNotContain(ResourceGatheringSceneControls.instance.buildTileMenu.buildingButtonContainer.GetComponentsInChildren<BuildTileButton>(), b => b.building_key == "coldwild_sand_digging");
		Assert.Equal(BuildingRequirements.CheckResult.reasonType.QUEST_FLAG_MISSING, Button("coldwild_fueldepot").reason.reason);
		Assert.Equal("coldwild_storage", Button("coldwild_lumberjack").reason.message);
		Button("coldwild_lumberjack").OnPress();
		Button("coldwild_storage").OnPress();
		Assert.Equal(TranslationHandler.Translate("cant_afford_building"), ToastPanel.activeToastPanel.messageText.text);
		Assert.Single(Island.tiles);
		Assert.Equal(150, Gold);

		Ship.mainShipContainer.Add("res_wood", 2, 100);
		Button("coldwild_storage").OnPress();
		Play(60);
		ResourceGatheringSceneControls.instance.OpenIslandManagement();
		Play(30);
		Assert.Equal(BuildingRequirements.CheckResult.reasonType.ALREADY_PRESENT, Button("coldwild_storage").reason.reason);
		for (int i = 0; i < 3; i++) Island.AddTile(new IslandTileStruct("coldwild_oven", 0, Island.islandId));
		Button("coldwild_oven").OnPress();
		Assert.Equal(TranslationHandler.Translate("cant_build_anymore_buildings_on_this_island"), ToastPanel.activeToastPanel.messageText.text);
		Assert.Equal(5, Island.tiles.Count);
	}
}
