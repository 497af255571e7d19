/*
 * Drives the navigation scene of a seeded new game and checks sailing by what it changes: fuel,
 * time and ship position after a number of played steps, docking at a clicked island, steering by
 * keys, the battery and tow fallbacks of an empty tank, and the fog that sight clears. Each test
 * edits the session's ship and islands between NewGame and Load("NavigationScene"). Map and Click
 * reach the scene's MapWindow, and Click fires an island button's onClick directly instead of
 * sending pointer events.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SailingTests : GameTest
{
	/// <summary>The world map of the loaded NavigationScene.</summary>
	internal static MapWindow Map => Object.FindObjectOfType<MapWindow>();

	/// <summary>A new game on a 6x6 map rolled from the seed, as a fresh profile starts it.</summary>
	internal static void NewGame(int seed)
	{
		// Seeding Unity's generator before the session is prepared makes the rolled map repeat for
		// a seed, so the islands the tests pick by type or distance are the same each run.
		UnityEngine.Random.InitState(seed);
		// Session slot 0; the 150 matches the gold other tests find at the start of a game.
		Profile.getInstance().PrepareNewSession(0, false, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true, 1, false));
	}


	/// <summary>A click on the island's point on the map.</summary>
	internal static void Click(MapWindow map, IslandMapStruct island) => map.getIslandWithid(island.islandId).GetComponent<Button>().onClick.Invoke();

	[Fact]
	public void Fast_forward_and_sailing_burn_fuel_and_time_at_the_ship_speed_and_a_visit_docks_at_the_island()
	{
		NewGame(41);
		ShipData ship = Session.getPlayerShip();
		Load("NavigationScene");
		MapWindow map = Map;

		// perSecond is read once and reused for both burn checks below.
		float fuel = ship.currentFuel, perSecond = ship.getFuelConsumptionPerSecond(Profile.getInstance());
		EventTrigger ff = map.ffButton.GetComponent<EventTrigger>();
		// Fast forward is held by a pointer-down on its EventTrigger and released only after the
		// 151 steps.
		ff.OnPointerDown(new PointerEventData(EventSystem.current));
		Play(151);
		ff.OnPointerUp(new PointerEventData(EventSystem.current));
		Assert.Equal(1, Session.timer.day);
		// Plain sailing below burns perSecond per 60 steps; here the expected burn is perSecond ×
		// 151 × 4 / 60, about 10.07 × perSecond, to two decimals.
		Assert.Equal(fuel - perSecond * 151 * 4 / 60f, ship.currentFuel, 2);

		// An unvisited island, so the visited flag checked at the end can only have been set by
		// this visit.
		IslandMapStruct target = Session.currentMap.islands.First(i => !i.visited && Vector2.Distance(i.mapPos, ship.mapPosition) > 300);
		Click(map, target);
		Vector2 start = map.shipImage.rectTransform.anchoredPosition;
		fuel = ship.currentFuel;
		Play(60);
		// Precision 0 compares in whole units: 60 steps move the ship image by shipSpeed.
		Assert.Equal(ship.shipSpeed, Vector2.Distance(start, map.shipImage.rectTransform.anchoredPosition), 0);
		Assert.Equal(fuel - perSecond, ship.currentFuel, 2);
		// SAILS in slot 0 raises the distance of the next 60 steps by a quarter, so a speed of 100
		// would cover 125.
		ship.InstallAddon(0, ShipData.SHIP_ADDON.SAILS);
		start = map.shipImage.rectTransform.anchoredPosition;
		Play(60);
		Assert.Equal(ship.shipSpeed * 1.25f, Vector2.Distance(start, map.shipImage.rectTransform.anchoredPosition), 0);

		// Arrival is awaited for at most 2000 steps, seen as the visit button shown and the drawn
		// path hidden.
		PlayUntil(() => map.visitButton.gameObject.activeSelf && !map.playerPathRenderer.gameObject.activeSelf, 2000);
		Key("confirm");
		Play(30);
		Assert.Equal("MapScene", Engine.activeScene);
		Assert.Equal(target.islandId, Session.islandId);
		Assert.True(target.visited);
	}

	[Fact]
	public void Sailing_by_keys_is_held_within_the_map_and_passes_the_day_that_fills_owned_storages()
	{
		NewGame(44);
		ShipData ship = Session.getPlayerShip();
		IslandMapStruct forest = Session.currentMap.islands.First(i => i.islandType == IslandMapStruct.IslandType.Forest);
		forest.ownership = IslandMapStruct.Ownership.ByPlayer;
		StorageTileStruct storage = new StorageTileStruct("coldwild_storage", 0, forest.islandId);
		forest.AddTile(storage);
		IslandTileStruct lumberjack = BuildingProcessorFactory.CreateTileStruct("coldwild_lumberjack", 0, forest.islandId);
		// The lumberjack gets as many people as it needs to operate; the wood later found in the
		// storage comes from it.
		lumberjack.peopleAssigned = lumberjack.peopleToOperate;
		forest.AddTile(lumberjack);
		ship.mapPosition = new Vector2(100, 300);
		Load("NavigationScene");

		Key("left 120", "up 120");
		// Two seconds of leftward keys leave x at 32, while the upward keys move y by the full 2 ×
		// shipSpeed, so only the left move is held by the map's bound.
		Assert.Equal(32, ship.mapPosition.x, 0);
		Assert.Equal(300 + ship.shipSpeed * 2, ship.mapPosition.y, 0);
		// The 480 rightward steps carry the timer into day 1, and that day puts one wood into the
		// owned storage.
		Key("right 480");
		Assert.Equal(1, Session.timer.day);
		Assert.Equal(1, storage.inventory.CountAmount("res_wood"));
	}

	[Fact]
	public void An_empty_tank_draws_batteries_then_a_tow_to_the_nearest_visited_depot_costs_ten_plus_a_tenth_of_the_gold_and_debt_loses()
	{
		NewGame(42);
		ShipData ship = Session.getPlayerShip();
		// A depot other than the capital's, marked visited, so it is one a tow can reach; the ship
		// starts 30 units from it.
		IslandMapStruct depot = Session.currentMap.islands.First(i => i.HasTile("coldwild_fueldepot") && i != Session.currentMap.capitalIsland);
		depot.visited = true;
		ship.mapPosition = depot.mapPos + new Vector2(30, 0);
		Load("NavigationScene");
		MapWindow map = Map;

		// Clicking the capital sets a course, so the ship is under way when the tank runs dry.
		Click(map, Session.currentMap.capitalIsland);
		ship.currentFuel = 0.001f;
		// One step with the tank nearly empty draws on batteries: six remain and fuel reads 4 to
		// whole units.
		Play(1);
		Assert.Equal(6, ship.mainShipContainer.CountAmount("res_battery"));
		Assert.Equal(4f, ship.currentFuel, 0);
		// With the batteries gone, the next empty tank leaves no fuel and brings up the tow
		// button.
		ship.mainShipContainer.RemoveItem("res_battery", 6);
		ship.currentFuel = 0.001f;
		Play(1);
		Assert.False(ship.hasFuel());
		Assert.True(map.towButton.gameObject.activeSelf);

		// Gold set to exactly 300: the tow costs 10 + 300 / 10 = 40, leaving 260.
		Session.resources.ChangeMoneyBy(300 - Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		Key("x");
		Assert.Equal(260, Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		Play(600);
		Assert.Equal("MapScene", Engine.activeScene);
		Assert.Equal(depot.islandId, Session.islandId);

		// With 5 gold the expected result is -5, so the tenth of 5 adds nothing to the 10; that
		// debt brings up the defeat message.
		Session.resources.ChangeMoneyBy(5 - 260);
		Load("NavigationScene");
		Key("x");
		Assert.Equal(-5, Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		Assert.True(Map.defeatMenu.defeatMessage.gameObject.activeInHierarchy);
		Assert.Equal(TranslationHandler.Translate("defeat_message"), Map.defeatMenu.defeatMessage.text);
		Key("confirm");
		Play(60);
		Assert.Contains("Pressed Back to menu", log.ToString());
		Assert.Equal("MainMenuScene", Engine.activeScene);
	}

	[Fact]
	public void The_fog_clears_within_sight_of_the_ship_a_spyglass_widens_it_and_the_save_keeps_what_was_seen()
	{
		NewGame(43);
		// With the spyglass at (400, 500), the reveal is expected to reach 80 units along x but
		// not 100.
		Session.getPlayerShip().InstallAddon(0, ShipData.SHIP_ADDON.SPYGLASS);
		Session.getPlayerShip().mapPosition = new Vector2(400, 500);
		Load("NavigationScene");
		Play(30);

		// revealedCoordinates is indexed [x][y] in map units.
		bool[][] seen = Session.currentMap.revealMap.revealedCoordinates;
		Assert.True(seen[400][500] && seen[400 + 80][500]);
		Assert.False(seen[400 + 100][500] || seen[900][900]);
		Assert.True(Map.canSeeIslandInfo(Session.currentMap.islands.First(i => !i.visited).islandId));
		// Saving and loading slot 0 through a fresh profile checks that both the seen cell and the
		// unseen one beyond come back unchanged.
		Profile.getInstance().Save(true);
		NewProfile().SetSession(0);
		Assert.True(Session.currentMap.revealMap.revealedCoordinates[480][500]);
		Assert.False(Session.currentMap.revealMap.revealedCoordinates[500][500]);
	}
}
