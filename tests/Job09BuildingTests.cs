using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static IslandMapStruct;

public class Job09BuildingTests : IslandViewTest
{
	private static BuildTileButton Button(string key) => ResourceGatheringSceneControls.instance.buildTileMenu.buildingButtonContainer.GetComponentsInChildren<BuildTileButton>().FirstOrDefault(b => b.building_key == key);

	private void OpenBuildMenu()
	{
		ResourceGatheringSceneControls.instance.OpenIslandManagement();
		Play(30);
	}

	[Fact]
	public void The_build_menu_builds_a_storage_and_a_lumberjack_for_their_cost()
	{
		Dock(IslandType.Forest);
		Load("res_wood", 10);
		Load("res_stone", 2);
		OpenIsland();
		OpenBuildMenu();
		Button("coldwild_storage").OnPress();
		Play(120);
		OpenBuildMenu();
		Button("coldwild_lumberjack").OnPress();
		Play(120);
		Assert.IsType<StorageTileStruct>(Island.tiles[1]);
		Assert.IsType<LumberjackTileStruct>(Island.tiles[2]);
		Assert.Equal(3, scene.islandRenderer.islandList.Count);
		Assert.Equal(100, Gold);
		Assert.Equal(3, Cargo("res_wood"));
		Assert.Equal(0, Cargo("res_stone"));
	}

	[Fact]
	public void A_building_is_staffed_upgraded_and_demolished_from_its_menu()
	{
		Dock(IslandType.Forest);
		IslandTileStruct jack = Build<LumberjackTileStruct>(Island, "coldwild_lumberjack", false);
		Load("res_wood", 10);
		OpenIsland();
		string upgrade = string.Format(T("upgrade_to_level"), T(jack.buildingType), 2);
		Tap(jack);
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
		Load("res_stone", 4);
		Tap(jack);
		Choose(upgrade);
		Assert.Equal(1, jack.buildingLevel);
		Assert.Equal(0, Cargo("res_wood") + Cargo("res_stone"));

		Tap(jack);
		Assert.Equal(BuildingInteractionMenu.activeMenu.menu.rows.Length, BuildingInteractionMenu.activeMenu.menuContainer.GetComponentsInChildren<BuildingOptionUI>().Length);
		Choose(T("demolish_building"));
		ModalMenu.currentMenu.Confirm();
		Play(60);
		Assert.DoesNotContain(jack, Island.tiles);
		Assert.Equal("MapScene", Engine.requestedScene);
	}

	[Fact]
	public void Builds_are_refused_by_requirements_resources_or_room()
	{
		Dock(IslandType.Apples);
		BuildingRequirements.CheckResult tower = BuildingRequirements.POSSIBLE_BUILDINGS["coldwild_watertower"].Check(Profile.getInstance());
		Assert.Equal("coldwild_apple_garden", tower.message);

		Dock(IslandType.Forest);
		OpenIsland();
		OpenBuildMenu();
		Assert.Null(Button("coldwild_sand_digging"));
		Assert.Equal(BuildingRequirements.CheckResult.reasonType.QUEST_FLAG_MISSING, Button("coldwild_fueldepot").reason.reason);
		Assert.Equal(BuildingRequirements.CheckResult.reasonType.REQUIRED_BUILDING_MISSING, Button("coldwild_lumberjack").reason.reason);
		Button("coldwild_lumberjack").OnPress();
		Button("coldwild_storage").OnPress();
		Assert.Equal(T("cant_afford_building"), Toast);
		Assert.Single(Island.tiles);
		Assert.Equal(150, Gold);

		for (int i = 0; i < 4; i++) Build<IslandTileStruct>(Island, i == 0 ? "coldwild_storage" : "coldwild_oven");
		OpenBuildMenu();
		Assert.Equal(BuildingRequirements.CheckResult.reasonType.ALREADY_PRESENT, Button("coldwild_storage").reason.reason);
		Button("coldwild_oven").OnPress();
		Assert.Equal(T("cant_build_anymore_buildings_on_this_island"), Toast);
		Assert.Equal(5, Island.tiles.Count);
	}

	private void Containers(Transform canvas)
	{
		(scene.sceneControls.shipInfoMenu = Make<ShipInfoMenu>("ShipInfo", canvas)).menu = Menu("Ship", canvas);
		ContainerControls containers = scene.sceneControls.containerControls = Make<ContainerControls>("Containers", canvas);
		containers.mainCanvas = canvas.gameObject;
		containers.resourceAssets = Object.FindObjectOfType<ResourceLoader>();
		containers.exchangeInfo = Make<StorageTooltip>("Info", canvas);
		ResourceContainerUI ui = Prefab<ResourceContainerUI>("Container");
		ui.gameObject.AddComponent<Image>();
		ui.containerMenu = Menu("Slots", ui.transform);
		ui.horizontalBorders = ui.verticalBorders = new RawImage[0];
		ui.resourceSlotPrefab = Add<Button>(Prefab<Image>("Slot").gameObject).gameObject;
		Add<ResourceSlotUI>(ui.resourceSlotPrefab);
		containers.normalContainerPrefab = ui.gameObject;
	}

	[Fact]
	public void The_storage_exchanges_goods_with_the_ship()
	{
		Dock(IslandType.Forest);
		StorageTileStruct storage = Build<StorageTileStruct>(Island, "coldwild_storage");
		storage.inventory.Add("res_stone", 3, 20);
		Load("res_wood", 5);
		OpenIsland(Containers);
		Tap(storage);
		Choose(T("start_item_exchange"));
		ResourceContainerUI storageUi = Object.FindObjectsOfType<ResourceContainerUI>().Single(ui => ui.currentContainer == storage.inventory);
		ResourceGatheringSceneControls.instance.containerControls.MoveIfPossibleShipToIsland();
		storageUi.activeSlots[0].OnPress();
		ResourceGatheringSceneControls.instance.containerControls.CloseStorage();
		Play(30);
		Assert.Equal(1, Cargo("res_stone"));
		Assert.Equal(0, Cargo("res_wood"));
		Assert.Equal(5, storage.inventory.CountAmount("res_wood"));
		Assert.Equal(2, storage.inventory.CountAmount("res_stone"));
	}
}
