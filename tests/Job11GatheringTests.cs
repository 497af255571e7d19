using System.Linq;
using Xunit;

public class Job11GatheringTests : IslandViewTest
{
	[Fact]
	public void A_first_visit_scouts_the_forest_then_the_next_days_chopping_with_axes_brings_wood_to_the_ship()
	{
		IslandTileStruct forest = Dock(IslandMapStruct.IslandType.Forest, false).tiles[0];
		OpenIsland();
		Tap(forest);
		Choose(TranslationHandler.Translate("scout_gather_resources"));
		Play(1200);
		int wood = Ship.mainShipContainer.CountAmount("res_wood");
		Assert.InRange(wood, 2, 5);
		Assert.Contains(IslandTileStruct.GATHERING_HAPPENED_FLAG, forest.buildingFlags);
		Assert.True(Session.dailyActionTaken);
		Assert.True(scene.canLeave);
		Assert.Equal(50f, Session.captain.captainExp.getExp());

		Session.dailyActionTaken = false;
		Ship.InstallAddon(0, ShipData.SHIP_ADDON.AXES);
		Tap(forest);
		Choose(TranslationHandler.Translate("start_lumberjacking"));
		Play(1500);
		Assert.InRange(Ship.mainShipContainer.CountAmount("res_wood") - wood, 4, 8);
		Assert.Equal(1f - 0.34f, Ship.addonSlots[0].durability, 4);
		Assert.Equal(1, Session.captain.captainExp.getLevel());
		Assert.True(Session.dailyActionTaken && scene.canLeave);
	}

	[Fact]
	public void Gathering_is_refused_without_the_tool_after_the_days_action_or_with_a_full_hold_and_a_worn_tool_breaks()
	{
		IslandTileStruct forest = Dock(IslandMapStruct.IslandType.Forest, false).tiles[0];
		forest.buildingFlags.Add(IslandTileStruct.GATHERING_HAPPENED_FLAG);
		string Refusal() => BuildingProcessorFactory.GetTileProcessor(forest).getBuildingOptions().options.Single(o => o.clickCallback == null).name;
		string missing = string.Format(TranslationHandler.Translate("module_missing"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[ShipData.SHIP_ADDON.AXES].name));
		Assert.Equal(missing, Refusal());
		Ship.InstallAddon(0, ShipData.SHIP_ADDON.AXES);
		Ship.addonSlots[0].durability = 0.3f;
		Session.dailyActionTaken = true;
		Assert.Equal(TranslationHandler.Translate("come_back_tomorrow"), Refusal());
		Session.dailyActionTaken = false;
		Ship.mainShipContainer.Add("res_stone", 1000, ResourceLoader.GetMaxStackSize("res_stone"));
		Assert.Equal(TranslationHandler.Translate("storage_full"), Refusal());
		Ship.mainShipContainer.RemoveItem("res_stone", 1000, true);

		OpenIsland();
		Tap(forest);
		Choose(TranslationHandler.Translate("start_lumberjacking"));
		Play(1500);
		Assert.Equal(string.Format(TranslationHandler.Translate("module_broke"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[ShipData.SHIP_ADDON.AXES].name)), ToastPanel.activeToastPanel.messageText.text);
		Assert.True(Session.HasMail(16));
		Assert.True(Ship.mainShipContainer.CountAmount("res_wood") >= 4);
		Session.dailyActionTaken = false;
		Assert.Equal(missing, Refusal());
	}

	[Fact]
	public void Each_resource_island_is_gathered_with_its_tool_into_the_ship()
	{
		var islands = new (IslandMapStruct.IslandType type, ShipData.SHIP_ADDON tool, string resource)[]
		{
			(IslandMapStruct.IslandType.Apples, ShipData.SHIP_ADDON.BASKETS, "res_apple"),
			(IslandMapStruct.IslandType.StoneMine, ShipData.SHIP_ADDON.IRON_PICKAXES, "res_stone"),
			(IslandMapStruct.IslandType.IronMine, ShipData.SHIP_ADDON.IRON_PICKAXES, "res_iron"),
			(IslandMapStruct.IslandType.GemMine, ShipData.SHIP_ADDON.STEEL_PICKAXES, "res_gem"),
			(IslandMapStruct.IslandType.Tea, ShipData.SHIP_ADDON.BASKETS, "res_tea"),
			(IslandMapStruct.IslandType.Wheat, ShipData.SHIP_ADDON.SCYTHES, "res_wheat"),
			(IslandMapStruct.IslandType.Spices, ShipData.SHIP_ADDON.BASKETS, "res_spices"),
			(IslandMapStruct.IslandType.Sand, ShipData.SHIP_ADDON.SHOVELS, "res_sand"),
		};
		foreach (var (type, tool, resource) in islands)
		{
			IslandTileStruct field = Dock(type, false).tiles[0];
			field.buildingFlags.Add(IslandTileStruct.GATHERING_HAPPENED_FLAG);
			Session.dailyActionTaken = false;
			Ship.InstallAddon(0, tool);
			OpenIsland();
			Tap(field);
			Choose(BuildingInteractionMenu.activeMenu.options.options.Single(o => o.clickCallback != null).name);
			Play(1500);
			Assert.True(Ship.mainShipContainer.CountAmount(resource) > 0, resource);
			Assert.True(Ship.addonSlots[0].durability < 1f, resource);
			Ship.mainShipContainer.RemoveItem(resource, 1000, true);
		}
	}
}
