/*
 * Checks resource gathering on islands. Scouting comes first, then tool-based gathering with a
 * ship addon that loses durability per use. Refusals cover a missing tool, the daily action
 * already taken and full storage, and a tool that breaks when worn out. Gather plays frames until
 * the crew is back, and each test clears dailyActionTaken between actions by hand.
 */
using System.Linq;
using Xunit;
using static IslandMapStruct;
using static ShipData;

public class GatheringTests : IslandTest
{
	/// <summary>Plays until the crew is back from gathering (the ship may leave again).</summary>
	private void Gather()
	{
		// The check i == 0 forces at least one Play(30), because canLeave may still be true before
		// gathering starts. The loop stops after at most 60 × 30 frames.
		for (int i = 0; i < 60 && (i == 0 || !Scene.canLeave); i++) Play(30);
	}

	[Fact]
	public void The_forest_is_scouted_then_chopped_with_axes_into_the_ship()
	{
		// The first tile of the first forest island, left unowned.
		IslandTileStruct forest = Dock(IslandType.Forest, false).tiles[0];
		Open();
		Tap(forest);
		Choose(T("scout_gather_resources"));
		Gather();
		int wood = Cargo("res_wood");
		// Scouting yields between 2 and 5 wood.
		Assert.InRange(wood, 2, 5);
		Assert.Contains(IslandTileStruct.GATHERING_HAPPENED_FLAG, forest.buildingFlags);
		Assert.True(Session.dailyActionTaken);
		Assert.True(Scene.canLeave);
		// One scouting gives exactly 50 captain experience.
		Assert.Equal(50f, Session.captain.captainExp.getExp());

		// One gathering is allowed per day, so the flag is cleared before the second action.
		Session.dailyActionTaken = false;
		Ship.InstallAddon(0, SHIP_ADDON.AXES);
		Tap(forest);
		Choose(T("start_lumberjacking"));
		Gather();
		Assert.InRange(Cargo("res_wood") - wood, 4, 8);
		// One lumberjacking costs the axes 0.34 durability, compared to 4 decimal places.
		Assert.Equal(1f - 0.34f, Ship.addonSlots[0].durability, 4);
		Assert.Equal(1, Session.captain.captainExp.getLevel());
		Assert.True(Session.dailyActionTaken && Scene.canLeave);
	}

	[Fact]
	public void Gathering_is_refused_without_tool_action_or_room_and_a_worn_tool_breaks()
	{
		IslandTileStruct forest = Dock(IslandType.Forest, false).tiles[0];
		// Marking the tile as already gathered skips scouting, so the menu turns to the tool-based
		// action.
		forest.buildingFlags.Add(IslandTileStruct.GATHERING_HAPPENED_FLAG);
		// A refusal shows up as the single option with no click callback, and its caption holds
		// the reason.
		string Refusal() => BuildingProcessorFactory.GetTileProcessor(forest).getBuildingOptions().options.Single(o => o.clickCallback == null).name;
		string missing = string.Format(T("module_missing"), T(MODULE_PURCHASE_REQUIREMENTS[SHIP_ADDON.AXES].name));
		// Each refusal is tested with the earlier ones already satisfied: the tool first, then the
		// daily action, then the storage.
		Assert.Equal(missing, Refusal());
		Ship.InstallAddon(0, SHIP_ADDON.AXES);
		// 0.3 is below the 0.34 one use costs, so this run breaks the axes.
		Ship.addonSlots[0].durability = 0.3f;
		Session.dailyActionTaken = true;
		Assert.Equal(T("come_back_tomorrow"), Refusal());
		Session.dailyActionTaken = false;
		// 1000 stone fills the ship's storage.
		Stow("res_stone", 1000);
		Assert.Equal(T("storage_full"), Refusal());
		Ship.mainShipContainer.RemoveItem("res_stone", 1000, true);

		Open();
		Tap(forest);
		Choose(T("start_lumberjacking"));
		Gather();
		Assert.Equal(string.Format(T("module_broke"), T(MODULE_PURCHASE_REQUIREMENTS[SHIP_ADDON.AXES].name)), Toast);
		Assert.True(Session.HasMail(16));
		Assert.True(Cargo("res_wood") >= 4);
		Session.dailyActionTaken = false;
		// The broken axes are removed, so the missing-tool refusal comes back.
		Assert.Equal(missing, Refusal());
	}

	[Fact]
	public void Each_resource_island_is_gathered_with_its_tool_into_the_ship()
	{
		// Each entry gives an island type, the addon it needs and the resource it yields.
		foreach (var (type, tool, resource) in new[] { (IslandType.Apples, SHIP_ADDON.BASKETS, "res_apple"), (IslandType.StoneMine, SHIP_ADDON.IRON_PICKAXES, "res_stone"),
			(IslandType.IronMine, SHIP_ADDON.IRON_PICKAXES, "res_iron"), (IslandType.GemMine, SHIP_ADDON.STEEL_PICKAXES, "res_gem"), (IslandType.Tea, SHIP_ADDON.BASKETS, "res_tea"),
			(IslandType.Wheat, SHIP_ADDON.SCYTHES, "res_wheat"), (IslandType.Spices, SHIP_ADDON.BASKETS, "res_spices"), (IslandType.Sand, SHIP_ADDON.SHOVELS, "res_sand") })
		{
			IslandTileStruct field = Dock(type, false).tiles[0];
			field.buildingFlags.Add(IslandTileStruct.GATHERING_HAPPENED_FLAG);
			Session.dailyActionTaken = false;
			Ship.InstallAddon(0, tool);
			Open();
			Tap(field);
			// The single option with a callback is the island's gathering action.
			Choose(BuildingInteractionMenu.activeMenu.options.options.Single(o => o.clickCallback != null).name);
			Gather();
			Assert.True(Cargo(resource) > 0, resource);
			Assert.True(Ship.addonSlots[0].durability < 1f, resource);
			// Emptying the resource keeps room free, since full storage refuses gathering.
			Ship.mainShipContainer.RemoveItem(resource, 1000, true);
		}
	}
}
