/*
 * Drives the build menu and a building's own menu on a docked island, checking costs, refusals and
 * the resulting tiles, renderers, cargo and gold. Building looks a button up by building key
 * across all menu rows, returning null when the menu does not list it, and Press clicks it and
 * lets 120 frames run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static IslandMapStruct;

public class BuildingTests : IslandTest
{
	private static BuildTileButton Building(string key) => ResourceGatheringSceneControls.instance.buildTileMenu.buildingMenu.rows.SelectMany(r => r.buttons).Select(b => b.GetComponent<BuildTileButton>()).FirstOrDefault(b => b != null && b.building_key == key);

	private void Press(string key)
	{
		Building(key).GetComponent<Button>().onClick.Invoke();
		Play(120);
	}

	[Fact]
	public void The_build_menu_builds_a_storage_and_a_lumberjack_for_their_cost()
	{
		Dock(IslandType.Forest);
		Stow("res_wood", 10);
		Stow("res_stone", 2);
		Open();
		Key("y", "left", "confirm");
		Press("coldwild_storage");
		Key("confirm");
		Press("coldwild_lumberjack");
		Assert.IsType<StorageTileStruct>(Island.tiles[1]);
		Assert.IsType<LumberjackTileStruct>(Island.tiles[2]);
		Assert.Equal(3, Scene.islandRenderer.islandList.Count);
		// The two builds together take 7 wood, 2 stone and the gold down to 100.
		Assert.Equal(100, Gold);
		Assert.Equal(3, Cargo("res_wood"));
		Assert.Equal(0, Cargo("res_stone"));
	}

	[Fact]
	public void A_building_is_staffed_upgraded_and_demolished_from_its_menu()
	{
		Dock(IslandType.Forest);
		IslandTileStruct jack = Build<LumberjackTileStruct>(Island, "coldwild_lumberjack", false);
		Stow("res_wood", 10);
		Open();
		string upgrade = string.Format(T("upgrade_to_level"), T(jack.buildingType), 2);
		Tap(jack);
		// No upgrade option is listed while the lumberjack has no workers.
		Assert.Null(Option(upgrade));
		Choose(T("send_one_worker"));
		Assert.Equal(1, jack.peopleAssigned);
		Ship.AddCrew(2);
		Tap(jack);
		Choose(T("send_all_necessary_workers"));
		Assert.True(jack.canOperate());
		Assert.Equal(2, Ship.crew);

		Tap(jack);
		Choose(upgrade);
		Assert.Equal(T("cant_afford_building_upgrade"), Toast);
		Stow("res_stone", 4);
		Tap(jack);
		Choose(upgrade);
		// Levels count from 0 here, so the label's level 2 is buildingLevel 1; the upgrade used
		// all 10 wood and 4 stone.
		Assert.Equal(1, jack.buildingLevel);
		Assert.Equal(0, Cargo("res_wood") + Cargo("res_stone"));

		Tap(jack);
		// Every row of the open menu has one option element in its container.
		Assert.Equal(BuildingInteractionMenu.activeMenu.menu.rows.Length, BuildingInteractionMenu.activeMenu.menuContainer.GetComponentsInChildren<BuildingOptionUI>().Length);
		Choose(T("demolish_building"));
		Key("confirm", "wait 60");
		Assert.DoesNotContain(jack, Island.tiles);
		Assert.Single(Scene.islandRenderer.islandList);
	}

	[Fact]
	public void Builds_are_refused_by_requirements_resources_or_room()
	{
		Dock(IslandType.Apples);
		BuildingRequirements.CheckResult tower = BuildingRequirements.POSSIBLE_BUILDINGS["coldwild_watertower"].Check(Profile.getInstance());
		Assert.Equal("coldwild_apple_garden", tower.message);

		Dock(IslandType.Forest);
		Open();
		Key("y", "left", "confirm");
		Assert.Null(Building("coldwild_sand_digging"));
		// On the forest, sand digging is not listed at all, while the fuel depot and the
		// lumberjack are listed but refused for a missing quest flag and a missing required
		// building.
		Assert.Equal(BuildingRequirements.CheckResult.reasonType.QUEST_FLAG_MISSING, Building("coldwild_fueldepot").reason.reason);
		Assert.Equal(BuildingRequirements.CheckResult.reasonType.REQUIRED_BUILDING_MISSING, Building("coldwild_lumberjack").reason.reason);
		Press("coldwild_lumberjack");
		Press("coldwild_storage");
		Assert.Equal(T("cant_afford_building"), Toast);
		Assert.Single(Island.tiles);
		// Both refusals leave the island at its single first tile and the gold untouched.
		Assert.Equal(150, Gold);

		// A storage and three ovens fill the island to five tiles, after which a second storage is
		// refused as already present and an oven for lack of room.
		for (int i = 0; i < 4; i++) Build<IslandTileStruct>(Island, i == 0 ? "coldwild_storage" : "coldwild_oven");
		Key("y", "confirm");
		Assert.Equal(BuildingRequirements.CheckResult.reasonType.ALREADY_PRESENT, Building("coldwild_storage").reason.reason);
		Press("coldwild_oven");
		Assert.Equal(T("cant_build_anymore_buildings_on_this_island"), Toast);
		Assert.Equal(5, Island.tiles.Count);
	}

	[Fact]
	public void The_storage_exchanges_goods_with_the_ship()
	{
		Dock(IslandType.Forest);
		StorageTileStruct storage = Build<StorageTileStruct>(Island, "coldwild_storage");
		storage.inventory.Add("res_stone", 3, 20);
		Stow("res_wood", 5);
		Open();
		Tap(storage);
		Choose(T("start_item_exchange"));
		Key("x", "confirm", "cancel");
		Assert.False(MenuManager.currentManager.hasMenuOpen());
		// The exchange moved all 5 wood to the storage and brought 1 of its 3 stone aboard.
		Assert.Equal(1, Cargo("res_stone"));
		Assert.Equal(0, Cargo("res_wood"));
		Assert.Equal(5, storage.inventory.CountAmount("res_wood"));
		Assert.Equal(2, storage.inventory.CountAmount("res_stone"));
	}
}
