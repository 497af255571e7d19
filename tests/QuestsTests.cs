/*
 * Exercises quest givers through the island view. Visit docks at an island, opens the view and
 * taps a building, after which the tests choose localized options and confirm in the quest window.
 * Quests land in Session.questList, and completion options are found by the quest's formatted
 * name. Covered are a guild task's rewards, the quest limit and declined offers, a tale's route,
 * and a plot quest whose steps advance on docking as islands and buildings become owned.
 */
using System.Linq;
using Xunit;
using static IslandMapStruct;
using static ResourceHolder;

public class QuestsTests : IslandTest
{
	/// <summary>The ship at the first island with the building (not the player's), the island view open, the building tapped.</summary>
	private IslandTileStruct Visit(string building, int biome = -1)
	{
		// biome is passed through to the building lookup, and the first matching island is used.
		return Visit(Session.currentMap.getIslandsWithBuilding(building, biome)[0], building);
	}

	private IslandTileStruct Visit(IslandMapStruct island, string building)
	{
		// Docks, opens the view and taps, so callers can choose options right away.
		IslandTileStruct tile = Dock(island, false).GetFirstTileWithType(building);
		Open();
		Tap(tile);
		return tile;
	}

	/// <summary>
	/// Completion options read as the complete_quest text with the quest's name filled in.
	/// </summary>
	private static string Complete(QuestGenerator.Quest quest) => string.Format(T("complete_quest"), quest.GetName());

	[Fact]
	public void A_guild_task_accepted_and_delivered_pays_gold_tickets_exp_and_guild_reputation()
	{
		Visit("coldwild_tradeguild", 0);
		Choose(T("take_guild_task"));
		// Confirm accepts the offer, and the session then holds exactly this one quest.
		Key("confirm");
		QuestGenerator.Quest quest = Assert.Single(Session.questList);

		// The delivery is made at the guild on the quest's target island.
		Visit(Session.currentMap.islands[quest.GetTargetIslandId()], "coldwild_tradeguild");
		Choose(Complete(quest));
		Assert.Empty(Session.questList);
		Assert.True(quest.wasCompleted());
		// Gold starts at 150, the new game's amount.
		Assert.Equal(150 + quest.goldReward, Gold);
		Assert.Equal(quest.ticketReward, Session.resources.GetValue(RESOURCE_TYPE.GUILD_TICKET));
		Assert.Equal(quest.expReward, Session.captain.captainExp.getExp());
		// Experience is paid both to the captain and as reputation with the first trade guild.
		Assert.Equal(quest.expReward, Session.currentMap.factions.availableFactions["coldwild_tradeguild_0"].reputation);
	}

	[Fact]
	public void Every_quest_giver_offers_through_the_window_declined_offers_stay_out_and_a_fifth_quest_is_refused()
	{
		Visit("coldwild_ship_workshop");
		Choose(T("quest_8_name_menu"));
		// Down then confirm declines the offer: no quest is added and the window closes, but the
		// offer can be opened again.
		Key("down", "confirm");
		Assert.Empty(Session.questList);
		Assert.False(Scene.questWindow.gameObject.activeSelf);
		Tap(Island.GetFirstTileWithType("coldwild_ship_workshop"));
		Choose(T("quest_8_name_menu"));
		Key("confirm");
		QuestGenerator.MultiLayerQuest yvoOra = Session.GetQuest("yv1");
		Assert.NotNull(yvoOra);
		Assert.True(Session.currentMap.islands[yvoOra.targetIslandId].HasTile("coldwild_ora_workshop"));

		Visit(Session.currentMap.getIslandsWithBuilding("coldwild_house").First(i => i.ownership != Ownership.Purchasable), "coldwild_house");
		Choose(T("take_tourist_onboard"));
		Key("confirm");
		Visit("coldwild_tradeguild", 0);
		Choose(T("take_guild_task"));
		Key("confirm");
		Visit(Session.currentMap.capitalIsland, "coldwild_shipshop");
		Choose(T("resource_delivery_order"));
		Key("confirm");
		Assert.Equal(4, Session.questList.Count);
		Assert.DoesNotContain(null, Session.questList);
		// With four quests held, CanAddQuest turns false.
		Assert.False(Session.CanAddQuest());

		Session.SetStep(GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT, false);
		Tap(Island.GetFirstTileWithType("coldwild_postoffice"));
		Choose(T("letter_delivery_task"));
		// A fifth acceptance is refused with a toast, the list stays at four and the window stays
		// open.
		Key("confirm");
		Assert.Equal(4, Session.questList.Count);
		Assert.Equal(T("complete_quest_first"), Toast);
		Assert.True(Scene.questWindow.gameObject.activeSelf);
	}

	[Fact]
	public void Iras_tales_offered_at_the_post_office_pass_over_the_abandoned_city()
	{
		Session.flagList.Add("8"); // the mailbox quest is over
		// The abandoned city is the single island listed for houses that has no house tile itself.
		IslandMapStruct city = Session.currentMap.getIslandsWithBuilding("coldwild_house").Single(i => !i.HasTile("coldwild_house"));
		Visit(Session.currentMap.capitalIsland, "coldwild_postoffice");
		UnityEngine.Random.InitState(0); // the shuffle puts the abandoned city among the first eight house islands
		Choose(T("quest_16_name_menu"));
		Assert.True(Scene.questWindow.gameObject.activeSelf);
		// The tale's route must not name the abandoned city.
		Assert.DoesNotContain(string.Format(T("visit_island_generic"), city.name), Scene.questWindow.questInfo.description.text);
	}

	[Fact]
	public void Plot_steps_advance_on_docking_as_the_island_and_buildings_are_owned_and_the_delivery_needs_the_goods_aboard()
	{
		IslandTileStruct guild = Visit("coldwild_tradeguild", 0);
		Choose(T("quest_5_name_menu"));
		Key("confirm");
		QuestGenerator.MultiLayerQuest ash = Assert.IsType<QuestGenerator.MultiLayerQuest>(Assert.Single(Session.questList));
		Assert.Equal(0, ash.currentStep);

		IslandMapStruct sandpit = Session.currentMap.getIslandsWithBuilding("coldwild_sandpit")[0];
		// The extra 250 gold pays for the island, so 150 is left afterwards.
		Session.resources.ChangeMoneyBy(250);
		Dock(sandpit, false);
		Open();
		Bar();
		Purchase();
		Assert.Equal(Ownership.ByPlayer, sandpit.ownership);
		Assert.Equal(150, Gold);
		Assert.Equal(1, ash.currentStep);
		// Placing these three buildings and docking at the guild again moves the quest from step 1
		// to step 4.
		foreach (string building in new[] { "coldwild_sand_digging", "coldwild_forge", "coldwild_tool_workshop" }) Build<IslandTileStruct>(sandpit, building);
		Dock(Session.currentMap.islands[guild.islandId], false);
		Open();
		Assert.Equal(4, ash.currentStep);

		Tap(guild);
		// Without the 10 bottles aboard, the completion option is missing.
		Assert.Null(Option(Complete(ash)));
		Stow("res_bottle", 10);
		Choose(T("cancel_interaction"));
		Tap(guild);
		Choose(Complete(ash));
		Assert.Empty(Session.questList);
		Assert.Equal(0, Cargo("res_bottle"));
		// Completion pays 2000 gold and sets the SB and 6 flags.
		Assert.Equal(150 + 2000, Gold);
		Assert.True(Session.hasFlag("SB") && Session.hasFlag("6"));
	}
}
