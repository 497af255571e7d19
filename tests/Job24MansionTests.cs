using System.Linq;
using CommandTerminal;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Cost = ResourceCostHint.ResourceCostRecord;
using static IslandMapStruct;

public class Job24MansionTests : IslandViewTest
{
	private static MansionTileStruct Mansion()
	{
		Profile.getInstance().SetSession(0);
		GameMap map = Session.currentMap;
		IslandMapStruct island = new IslandMapStruct(new Vector2(99, 99), map.islands.Count, IslandType.Mansion, Ownership.ByPlayer) { name = "Mansion" };
		island.AddTile(new MansionTileStruct("coldwild_mansion", 0, island.islandId));
		map.AddIsland(island);
		return (MansionTileStruct)Dock(IslandType.Mansion).tiles[0];
	}

	// the mansion's display, its tile catalogue (a 2×2 wall for 100 gold and 2 bricks) and the design window
	private void Furnish(Transform canvas)
	{
		if (Object.FindObjectOfType<MansionTileLoader>() == null)
		{
			MansionTileLoader loader = Make<MansionTileLoader>("MansionTileLoader");
			loader.gameObject.AddComponent<Terminal>();
			loader.preloadtiles = new[] { new MansionTileLoader.PredefinedTile { name = "m_wall", icon = new Sprite { texture = new Texture2D(4, 4) }, groupIdx = "walls",
				costs = new[] { new Cost(100, Cost.resType.resource, "gold"), new Cost(2, Cost.resType.item, "res_brick") } } };
		}
		GameObject building = scene.islandRenderer.possibleIslandSprites.First(d => d.buildingType == "coldwild_mansion").buildingDisplay[0];
		MansionDisplay display = Add<MansionDisplay>(building);
		foreach (GameObject part in new[] { display.rightPart, display.pixelPrefab, display.drawnSpritePrefab }) part.AddComponent<SpriteRenderer>().sprite = new Sprite();
		display.mansionPartPrefabs = new[] { display.drawnSpritePrefab };

		MansionTileSelector selector = scene.sceneControls.mansionTileSelector = Make<MansionTileSelector>("MansionTileSelector", canvas);
		selector.gameObject.AddComponent<Image>();
		selector.menu = Menu("Tiles", selector.transform);
		selector.modeButtons = Enumerable.Range(0, 5).Select(i => (Button)MakeOf(typeof(Button), "Mode", selector.transform)).ToArray();
		selector.sampleImages = new Sprite[5];
		selector.mansionCostWindow = Make<MansionCostsWindow>("Costs", selector.transform);
		selector.mansionCostWindow.costImages = new Image[0];
		Button tile = Prefab<Button>("TileButton");
		tile.gameObject.AddComponent<Image>();
		tile.gameObject.AddComponent<EventTrigger>();
		selector.tileButtonPrefab = tile.gameObject;
		Make<TextMeshProUGUI>("Text", selector.sectionPrefab.transform);
	}

	[Fact]
	public void A_mansion_design_is_placed_paid_for_and_found_again_by_the_next_run()
	{
		MansionTileStruct mansion = Mansion();
		OpenIsland(Furnish);
		Tap(mansion);
		Choose(T("build_mansion"));
		MansionTileSelector selector = ResourceGatheringSceneControls.instance.mansionTileSelector;
		selector.listContainer.GetComponentsInChildren<Button>().Single().onClick.Invoke();
		ControllerEngine.instance.AssignNewControlType(0, ControllerEngine.CONTROL_TYPE.GAMEPAD);
		Rewired.ReInput.players.GetPlayer(0).Press(PlayerInputAxes.GetConfirmButtonName(0));
		Play(5);
		MansionDisplay display = scene.islandRenderer.islandList[0].GetComponent<MansionDisplay>();
		Assert.Equal(100, display.mansionCosts["gold"].amount);

		selector.Close();
		Play(30);
		ModalMenu.currentMenu.Confirm();
		Play(30);
		Assert.Empty(mansion.layerTiles[0]);
		Load("res_brick", 2);
		selector.Close();
		Play(30);
		ModalMenu.currentMenu.Confirm();
		Play(30);
		Assert.Equal(50, Gold);
		Assert.Equal(0, Cargo("res_brick"));
		Assert.Single(mansion.layerTiles[0]);

		Profile.getInstance().Save(true);
		NewProfile().SetSession(0);
		mansion = (MansionTileStruct)Island.tiles[0];
		Assert.Equal(UnlockableSkill.GetHashCode("m_wall"), mansion.layerTiles[0].Values.Single());
		OpenIsland(Furnish);
		display = scene.islandRenderer.islandList[0].GetComponent<MansionDisplay>();
		Assert.Single(display.structureContainer.GetComponentsInChildren<SpriteRenderer>(true), r => r.sprite != null && r.sprite.texture.width == 4);
	}

	[Fact]
	public void Expanding_the_mansion_grounds_costs_5000_gold_per_part_bought()
	{
		MansionTileStruct mansion = Mansion();
		OpenIsland(Furnish);
		Tap(mansion);
		Choose(T("expand_mansion"));
		Assert.Equal(T("cant_afford_mansion_expansion"), Toast);
		Session.resources.ChangeMoneyBy(15000);
		Tap(mansion);
		Choose(T("expand_mansion"));
		Assert.Equal(4, mansion.partsBought);
		Assert.Equal(150, Gold);
		Assert.Equal(20, mansion.inventory.storageCapacity);
		Assert.Equal(28 + 4 * 32, scene.islandRenderer.islandList[0].GetComponent<MansionDisplay>().GetWidth());
	}
}
