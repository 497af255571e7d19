/*
 * Checks what docking does in a town. It discovers the trade post's prices, lets the autocharger
 * buy fuel at a discount, and offers a quick navigation menu that moves the camera.
 */
using System.Linq;
using Xunit;
using static IslandMapStruct;

public class DockingTests : IslandTest
{
	[Fact]
	public void Docking_discovers_the_towns_trade_post_and_the_autocharger_refuels_at_its_fuel_depot()
	{
		IslandMapStruct town = Dock(Session.currentMap.islands.First(i => i.islandType == IslandType.City && i != Session.currentMap.capitalIsland
			&& i.GetFirstTileWithType("coldwild_tradepost") != null && i.GetFirstTileWithType("coldwild_fueldepot") != null), false);
		// Undocking first means the docking asserted below must come from opening the scene.
		Ship.docked = false;
		Ship.InstallAddon(0, ShipData.SHIP_ADDON.AUTOCHARGER);
		// Emptying half the tank gives the autocharger fuel to buy.
		Ship.RemoveFuel(Ship.currentFuel / 2);
		int need = Ship.getFuelNeeded(), gold = Gold;
		Open();
		Assert.True(Ship.docked);
		Assert.Equal(0, Ship.getFuelNeeded());
		// The autocharger pays 75% of the depot's price. For example, costPerFuel 4 and 10 fuel
		// needed cost RoundToInt(3 × 10) = 30 gold.
		float cost = ((FuelDepotTileStruct)town.GetFirstTileWithType("coldwild_fueldepot")).costPerFuel * 0.75f;
		Assert.Equal(gold - UnityEngine.Mathf.RoundToInt(cost * need), Gold);
		// Discover returns false because docking already discovered this trade post.
		Assert.False(Session.priceDiscovery.Discover((TradePostTileStruct)town.GetFirstTileWithType("coldwild_tradepost")));
	}

	[Fact]
	public void Quick_navigation_lists_the_buildings_and_moves_the_camera_onto_the_chosen_one()
	{
		Dock(Session.currentMap.capitalIsland, false);
		Open();
		Key("x");
		// The menu lists the island's tiles in order, each under its formatted title.
		Assert.Equal(Island.tiles.Select(BuildingProcessor.FormatTitle), ResourceGatheringSceneControls.instance.navMenu.listContainer.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text));
		Key("down", "confirm");
		// Down then confirm picks the second entry, so the camera centres on tile 1.
		Assert.Equal(Scene.islandRenderer.islandList[1].transform.position.x, UnityEngine.Camera.main.transform.position.x);
	}
}
