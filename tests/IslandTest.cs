using System.Linq;
using UnityEngine.UI;
using Xunit;
using static IslandMapStruct;
using static ShipData;

/// <summary>
/// A started campaign on a seeded 10×10 map, tutorial done, the ship docked at an island; the island view (MapScene) is
/// loaded by the start's own builder. Buildings open by their icon, options are pressed as the player clicks them.
/// </summary>
public abstract class IslandTest : GameTest
{
	/// <summary>
	/// Seeding before the map is generated keeps the layout fixed, so Dock's First() finds the same
	/// islands in every run.
	/// </summary>
	protected IslandTest()
	{
		UnityEngine.Random.InitState(3);
		// The starter ship and 150 gold are the baseline that gold and cargo asserts count from.
		Profile.getInstance().PrepareNewSession(0, true, new GameSession.SessionSettings(SHIP_TYPE.STARTER, 150, true));
		Session.AssignMap(MapGenerator.Generate(10, 10, new GameMap.MapSettings { wincondition = new MultipleConditions(4) }));
		Session.gameStarted = true;
		Session.SetStep(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY, false);
		Profile.getInstance().islandPurchaseTipShown = true;
	}

	protected static ShipData Ship => Session.getPlayerShip();
	protected static IslandMapStruct Island => Session.currentMap.islands[Session.islandId];
	protected static LocalMapScene Scene => LocalMapScene.instance;
	protected static int Gold => Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
	protected static string T(string key) => TranslationHandler.Translate(key);
	protected static string Toast => ToastPanel.activeToastPanel.messageText.text;
	protected static int Cargo(string key) => Ship.mainShipContainer.CountAmount(key);
	protected static void Stow(string key, int amount) => Ship.mainShipContainer.Add(key, amount, ResourceLoader.GetMaxStackSize(key));

	/// <summary>The ship at the first island of the type (the player's unless said otherwise).</summary>
	protected static IslandMapStruct Dock(IslandType type, bool owned = true) => Dock(Session.currentMap.islands.First(i => i.islandType == type), owned);

	/// <summary>
	/// Only moves the session and the ship to the island; nothing is shown until Open loads the
	/// scene.
	/// </summary>
	protected static IslandMapStruct Dock(IslandMapStruct island, bool owned = true)
	{
		if (owned) island.ownership = Ownership.ByPlayer;
		Session.islandId = island.islandId;
		Ship.mapPosition = island.mapPos;
		return island;
	}

	protected static T Build<T>(IslandMapStruct island, string key, bool staffed = true) where T : IslandTileStruct
	{
		IslandTileStruct tile = BuildingProcessorFactory.CreateTileStruct(key, 0, island.islandId);
		// Staffed tiles get their full crew from peopleToOperate; unstaffed tiles get none.
		tile.peopleAssigned = staffed ? tile.peopleToOperate : 0;
		island.AddTile(tile);
		return (T)tile;
	}

	/// <summary>Loads the island view and lets the ship dock.</summary>
	protected void Open()
	{
		Load("MapScene");
		Play(60);
	}

	/// <summary>The player clicks the building's interaction icon.</summary>
	protected void Tap(IslandTileStruct tile)
	{
		// The renderer's islandList is indexed by tileId, so a tile whose id differs from its
		// position finds the wrong icon.
		Scene.islandRenderer.islandList[tile.tileId].GetComponentInChildren<BuildingInteractionIcon>().OnMouseDown();
		Play(30);
	}

	/// <summary>
	/// Returns null when no button has the caption, which lets tests assert that an option is
	/// absent.
	/// </summary>
	protected static BuildingOptionUI Option(string caption) => BuildingInteractionMenu.activeMenu.menu.rows.SelectMany(r => r.buttons).Select(b => b.GetComponent<BuildingOptionUI>()).FirstOrDefault(o => o != null && o.caption.text == caption);

	/// <summary>The player clicks the option of the open building menu.</summary>
	protected void Choose(string caption)
	{
		BuildingOptionUI option = Option(caption);
		Assert.True(option != null, "no option " + caption);
		option.GetComponent<Button>().onClick.Invoke();
		Play(30);
	}

	/// <summary>The player opens the bottom bar on its Island button (the bar stays open after the purchase dialog).</summary>
	protected void Bar() => Key("y", "left");

	/// <summary>The player presses Island on the open bottom bar and Buy in the purchase dialog.</summary>
	protected void Purchase() => Key("confirm", "confirm");

	/// <summary>Days pass as in play: at sea, the world map fast-forwards while L1 and R1 are held (free in this session, so the tank lasts).</summary>
	protected void PassDays(int days)
	{
		// Set on every call because each test may replace the session settings.
		Session.sessionSettings.freeFF = true;
		Load("NavigationScene");
		// A 30-frame hold counts as one day if the day changed at all, even if it crossed several,
		// so the ship can overshoot; if the day never changes the loop never ends.
		for (int day = Session.timer.day; days > 0; day = Session.timer.day)
		{
			Key("l1+r1 30");
			if (Session.timer.day != day) days--;
		}
	}
}
