using System.Linq;
using Xunit;
using static IslandMapStruct;

public class Job04DockingTests : IslandViewTest
{
	[Fact]
	public void Docking_discovers_the_towns_trade_post_and_the_autocharger_refuels_at_its_fuel_depot()
	{
		Campaign();
		IslandMapStruct town = Session.currentMap.islands.First(i => i.islandType == IslandType.City && i != Session.currentMap.capitalIsland
			&& i.GetFirstTileWithType("coldwild_tradepost") != null && i.GetFirstTileWithType("coldwild_fueldepot") != null);
		Dock(town.islandType, false);
		Session.islandId = town.islandId;
		Ship.InstallAddon(0, ShipData.SHIP_ADDON.AUTOCHARGER);
		Ship.RemoveFuel(Ship.currentFuel / 2);
		int need = Ship.getFuelNeeded(), gold = Gold;
		OpenIsland();
		Play(300);
		Assert.True(Ship.docked);
		Assert.Equal(0, Ship.getFuelNeeded());
		float cost = ((FuelDepotTileStruct)town.GetFirstTileWithType("coldwild_fueldepot")).costPerFuel * 0.75f;
		Assert.Equal(gold - UnityEngine.Mathf.RoundToInt(cost * need), Gold);
		Assert.False(Session.priceDiscovery.Discover((TradePostTileStruct)town.GetFirstTileWithType("coldwild_tradepost")));
	}
}
