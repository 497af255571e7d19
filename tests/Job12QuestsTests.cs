using System.Collections.Generic;
using Xunit;
using static ResourceHolder;

public class Job12QuestsTests : DockedIslandTest
{
	[Fact]
	public void A_guild_task_accepted_and_delivered_pays_gold_tickets_exp_and_guild_reputation()
	{
		GameSession s = StartCampaign();
		Dock(IslandWith("coldwild_tradeguild", 0));
		List<string> heard = Listen(QuestGenerator.QUEST_CHANNEL);
		Choose(Processor<TradeGuildProcessor>("coldwild_tradeguild"), "OfferQuest");
		scene.questWindow.Accept();
		Frames(3);
		QuestGenerator.Quest quest = Assert.Single(s.questList);
		Assert.Contains(QuestGenerator.QUEST_ACCEPTED_KEY, heard);

		int gold = s.resources.GetValue(RESOURCE_TYPE.GOLD);
		Dock(s.currentMap.islands[quest.GetTargetIslandId()]);
		Choose(Processor<TradeGuildProcessor>("coldwild_tradeguild"), 0);
		Assert.Empty(s.questList);
		Assert.True(quest.wasCompleted());
		Assert.Contains(QuestGenerator.QUEST_COMPLETED_KEY, heard);
		Assert.Equal(gold + quest.goldReward, s.resources.GetValue(RESOURCE_TYPE.GOLD));
		Assert.Equal(quest.ticketReward, s.resources.GetValue(RESOURCE_TYPE.GUILD_TICKET));
		Assert.Equal(quest.expReward, s.captain.captainExp.getExp());
		Assert.Equal(quest.expReward, s.currentMap.factions.availableFactions["coldwild_tradeguild_0"].reputation);
	}

	[Fact]
	public void Every_quest_giver_offers_through_the_window_declined_offers_stay_out_and_a_fifth_quest_is_refused()
	{
		GameSession s = StartCampaign();
		Dock(IslandWith("coldwild_ship_workshop"));
		Choose(Processor<ShipWorkshopProcessor>("coldwild_ship_workshop"), "YvoOraQuestOffer");
		scene.questWindow.Decline();
		Frames(3);
		Assert.Empty(s.questList);
		Choose(Processor<ShipWorkshopProcessor>("coldwild_ship_workshop"), "YvoOraQuestOffer");
		scene.questWindow.Accept();
		Frames(3);
		QuestGenerator.MultiLayerQuest yvoOra = s.GetQuest("yv1");
		Assert.NotNull(yvoOra);
		Assert.True(s.currentMap.islands[yvoOra.targetIslandId].HasTile("coldwild_ora_workshop"));

		Dock(IslandWith("coldwild_house"));
		Choose(Processor<HouseProcessor>("coldwild_house"), "OfferQuest");
		scene.questWindow.Accept();
		Dock(IslandWith("coldwild_tradeguild", 0));
		Choose(Processor<TradeGuildProcessor>("coldwild_tradeguild"), "OfferQuest");
		scene.questWindow.Accept();
		Dock(s.currentMap.capitalIsland);
		Choose(Processor<ShipShopProcessor>("coldwild_shipshop"), "OfferQuest");
		scene.questWindow.Accept();
		Frames(3);
		Assert.Equal(4, s.questList.Count);
		Assert.DoesNotContain(null, s.questList);
		Assert.False(s.CanAddQuest());

		s.SetStep(GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT, false);
		Choose(Processor<PostOfficeProcessor>("coldwild_postoffice"), "OfferQuest");
		scene.questWindow.Accept();
		Frames(3);
		Assert.Equal(4, s.questList.Count);
		Assert.True(ToastPanel.activeToastPanel.messageText.gameObject.activeSelf);
		Assert.True(scene.questWindow.gameObject.activeSelf);
	}

	[Fact]
	public void Plot_steps_advance_on_island_purchase_and_buildings_and_the_delivery_needs_the_goods_aboard()
	{
		GameSession s = StartCampaign();
		IslandTileStruct guild = Dock(IslandWith("coldwild_tradeguild", 0)).GetFirstTileWithType("coldwild_tradeguild");
		QuestGenerator.MultiLayerQuest ash = (QuestGenerator.MultiLayerQuest)QuestGenerator.GenerateAshIslandBuyQuest(guild.islandId, guild.tileId, s);
		s.AddQuest(ash);
		IslandMapStruct sandpit = IslandWith("coldwild_sandpit");
		s.CheckPlotQuests(QuestGenerator.QUEST_ISLAND_PURCHASED);
		Assert.Equal(0, ash.currentStep);
		sandpit.ownership = IslandMapStruct.Ownership.ByPlayer;
		s.CheckPlotQuests(QuestGenerator.QUEST_ISLAND_PURCHASED);
		Assert.Equal(1, ash.currentStep);
		foreach (string building in new[] { "coldwild_sand_digging", "coldwild_forge", "coldwild_tool_workshop" })
			sandpit.AddTile(BuildingProcessorFactory.CreateTileStruct(building, 0, sandpit.islandId));
		s.CheckPlotQuests(QuestGenerator.QUEST_BUILDING_BUILT);
		Assert.Equal(4, ash.currentStep);

		Assert.Equal(QuestGenerator.Quest.COMPLETION_STATUS.NONE, ash.CanComplete(Profile.getInstance()));
		BuildingProcessor.BuildingOptionList options = Processor<TradeGuildProcessor>("coldwild_tradeguild").getBuildingOptions();
		BuildingInteractionMenu.activeMenu.Init(options);
		Assert.True(options.options[0].blankText);
		s.getPlayerShip().mainShipContainer.Add("res_bottle", 10, ResourceLoader.GetMaxStackSize("res_bottle"));
		int gold = s.resources.GetValue(RESOURCE_TYPE.GOLD);
		Choose(Processor<TradeGuildProcessor>("coldwild_tradeguild"), 0);
		Assert.Empty(s.questList);
		Assert.Equal(0, s.getPlayerShip().mainShipContainer.CountAmount("res_bottle"));
		Assert.Equal(gold + 2000, s.resources.GetValue(RESOURCE_TYPE.GOLD));
		Assert.True(s.hasFlag("SB") && s.hasFlag("6"));
	}
}
