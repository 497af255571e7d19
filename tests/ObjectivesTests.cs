/*
 * Checks campaign and single-goal win conditions through the island view: lighthouse rebuilding,
 * feeding the huge fish, the garden song, inn supply, the goal list and saving goals. Goals are
 * looked up with GetMajorGoal. They are advanced either by playing the building's interaction or
 * by setting progress directly, to get near the last step quickly. StowCosts loads exactly one
 * lighthouse step's resources, so each step can be paid in full.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Wincondition;

public class ObjectivesTests : PuzzleIslandTest
{
	/// <summary>
	/// Passing true includes inactive children, so a hidden display is still found and its active
	/// flag can be tested.
	/// </summary>
	private static ObjectiveInfoDisplay Display => Scene.sceneControls.mainCanvas.GetComponentInChildren<ObjectiveInfoDisplay>(true);

	private static void StowCosts(int step)
	{
		// Stowing exactly what a step costs lets the next rebuild be paid with nothing left over.
		foreach (ResourceCostHint.ResourceCostRecord cost in LighthouseProcessor.getStepCosts(step)) Stow(cost.id, cost.amount);
	}

	[Fact]
	public void Rebuilding_the_lighthouse_step_by_step_reaches_its_campaign_goal()
	{
		IslandTileStruct lighthouse = At("coldwild_lighthouse");
		Wincondition goal = Session.GetMajorGoal(ConditionType.BUILD_A_LIGHTHOUSE);
		// Cargo amount before the loop. Each step's costs are stowed and then consumed, so the
		// amount returns to this value after every step.
		int cargo = Ship.mainShipContainer.ItemAmount();
		Open();

		Tap(lighthouse);
		Choose(T("rebuild_lighthouse"));
		// An empty hold cannot pay the first step, so progress stays at 0 and a refusal toast
		// appears.
		Assert.Equal(0, goal.progress);
		Assert.Equal(T("cant_afford_lighthouse_rebuilding"), Toast);
		for (int step = 0; step < BuildLighthouseWincondition.MAX_LIGHTHOUSE_STEP_PROGRESS; step++)
		{
			StowCosts(step);
			Tap(lighthouse);
			Choose(T("rebuild_lighthouse"));
			Assert.Equal(step + 1, goal.progress);
			Assert.Equal(cargo, Ship.mainShipContainer.ItemAmount());
		}
		// Finishing the last step triggers this goal but opens no victory menu. The display then
		// shows the progress of the map's whole win condition.
		Assert.True(goal.triggered);
		Tap(lighthouse);
		Assert.Null(Option(T("rebuild_lighthouse")));
		Assert.False(Scene.campaignVictoryMenu.gameObject.activeSelf);
		Assert.Equal(Session.currentMap.gamemodeSettings.wincondition.getProgress(Session), Display.displayText.text);
	}

	[Fact]
	public void The_goal_list_shows_the_revealed_goals_and_the_one_picked_becomes_the_objective()
	{
		At("coldwild_lighthouse");
		Open();
		Wincondition lighthouse = Session.GetMajorGoal(ConditionType.BUILD_A_LIGHTHOUSE);
		Assert.True(lighthouse.revealed);
		Key("y");
		ResourceGatheringSceneControls.instance.bottomActionMenu.questButton.onClick.Invoke();
		Play(30);
		Key("l2");
		QuestList list = ResourceGatheringSceneControls.instance.questList;
		// The list holds the revealed goals in order and then the cancel entry.
		Assert.Equal(new[] { lighthouse.GetName(), Session.GetMajorGoal(ConditionType.GET_RICH).GetName(), T("cancel_interaction") },
			list.questListContainer.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text));
		Assert.Equal(lighthouse.getProgress(Session), list.goalDesc.text);
		// Confirm picks the first entry, the lighthouse. It becomes the map's current objective,
		// and its target island becomes the tracked one.
		Key("confirm");
		Assert.Equal(lighthouse.getProgress(Session), Display.displayText.text);
		Assert.Equal(lighthouse.GetTargetIslandId(Session), Session.currentMap.gamemodeSettings.wincondition.GetTargetIslandId(Session));
	}

	[Fact]
	public void Water_poured_into_the_fish_counts_and_the_last_drops_fill_the_goal()
	{
		Session.flagList.AddRange(new[] { "15", "16" }); // the fish has told its story and its name
		IslandTileStruct fish = At("coldwild_hugefish");
		Wincondition goal = Session.GetMajorGoal(ConditionType.FEED_THE_MONSTER);
		int water = Ship.getMaxWaterStored();
		// Progress is set so that one full tank leaves the goal 5 short. Example: target 1000 and
		// 200 water start at 795 and reach 995. The next tank then uses only 5 and keeps 195.
		goal.SetProgress(goal.targetProgress - water - 5);
		Open();
		Tap(fish);
		// With no water aboard there is no feeding option.
		Assert.Null(Option(T("start_feeding_fish_sam")));
		Choose(T("cancel_interaction"));

		Ship.AddWater(water);
		Tap(fish);
		Choose(T("start_feeding_fish_sam"));
		// Feeding plays out until the player may leave again.
		PlayUntil(() => Scene.canLeave);
		Assert.Equal(goal.targetProgress - 5, goal.progress);
		Assert.Equal(0, Ship.waterStored);
		// The fish keeps moving until its goal is met.
		Assert.False(((FishGodTileStruct)fish).stopMovement);

		Ship.AddWater(water);
		Tap(fish);
		Choose(T("start_feeding_fish_sam"));
		Assert.True(goal.triggered);
		Assert.Equal(water - 5, Ship.waterStored);
		Assert.True(((FishGodTileStruct)fish).stopMovement);
		Assert.True(Session.hasFlag("S6"));
		// Meeting the goal opens an intro dialog that blocks leaving until it is dismissed, and no
		// victory menu follows.
		Assert.True(Scene.sceneControls.tutorialIntroMenu.gameObject.activeSelf);
		Assert.False(Scene.canLeave);
		Dismiss(Scene.sceneControls.tutorialIntroMenu);
		Assert.True(Scene.canLeave);
		Assert.False(Scene.campaignVictoryMenu.gameObject.activeSelf);
	}

	[Fact]
	public void Playing_the_garden_song_restores_the_garden_and_wins_the_campaign()
	{
		// Story flags plus CD, the flag set when the garden scroll is decoded, make the garden
		// song playable.
		Session.flagList.AddRange(new[] { "S1", "S2", "S3", "S4", "S5", "S6", "SC", "CD", "17" });
		IslandTileStruct garden = At("coldwild_botanical");
		((BotanicalGardenTileStruct)garden).upgradeProgress = 2;
		Open();
		Tap(garden);
		Choose(T("plant_seeds"));
		// The tune raises upgradeProgress from 2 to 3 and triggers PLANT_PLANTS. With these flags
		// set, it opens the campaign victory, which then returns to the main menu.
		PlayNotes(LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.BOTANICAL));
		PlayUntil(() => Scene.campaignVictoryMenu.gameObject.activeSelf);
		Assert.Equal(3, ((BotanicalGardenTileStruct)garden).upgradeProgress);
		Assert.True(Session.GetMajorGoal(ConditionType.PLANT_PLANTS).triggered);
		PlayUntil(() => Engine.activeScene == "MainMenuScene");
		Assert.True(Session.currentMap.gamemodeSettings.wincondition.triggered);
	}

	[Fact]
	public void A_game_of_one_goal_is_won_when_the_goal_is_met_and_a_sandbox_has_none()
	{
		// A NONE condition makes a sandbox: the objective display is hidden and the session does
		// not count as a campaign.
		Session.AssignMap(MapGenerator.Generate(10, 10, new GameMap.MapSettings { wincondition = new Wincondition(ConditionType.NONE, 0, true) }));
		Dock(Session.currentMap.capitalIsland, false);
		Open();
		Assert.False(Display.gameObject.activeSelf);
		Assert.False(Session.isCampaign());

		Session.AssignMap(MapGenerator.Generate(10, 10, new GameMap.MapSettings { wincondition = new BuildLighthouseWincondition() }));
		IslandTileStruct lighthouse = At("coldwild_lighthouse");
		Wincondition goal = Session.GetMajorGoal(ConditionType.BUILD_A_LIGHTHOUSE);
		// Starting one step before the end means a single rebuild completes the goal.
		goal.progress = BuildLighthouseWincondition.MAX_LIGHTHOUSE_STEP_PROGRESS - 1;
		StowCosts(goal.progress);
		Open();
		CampaignVictoryMenu ending = Scene.campaignVictoryMenu;
		Tap(lighthouse);
		// Clicking the option's button runs the rebuild. A lone goal's completion opens the
		// victory menu, and the BottomMenu object no longer exists.
		Option(T("rebuild_lighthouse")).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		PlayUntil(() => ending.menu.gameObject.activeInHierarchy);
		Assert.True(goal.triggered);
		Assert.Null(GameObject.Find("BottomMenu"));
	}

	[Fact]
	public void Inns_supplied_at_sea_win_the_game_at_the_next_docking()
	{
		Session.AssignMap(MapGenerator.Generate(10, 10, new GameMap.MapSettings { wincondition = new SupplyInnsCondition(1, true) }));
		IslandTileStruct inn = At("coldwild_inn");
		Island.visited = true;
		Stow("res_bread", 20);
		Stow("res_apple_juice", 5);
		Open();
		Tap(inn);
		// The option texts include the amounts, 20 bread and 5 juice.
		Choose(string.Format(T("provide_bread"), 20));
		Choose(string.Format(T("provide_juice"), 5));
		// Four days pass before the map scene loads, and there the victory menu is already open.
		PassDays(4);
		Load("MapScene");
		Assert.True(Scene.campaignVictoryMenu.menu.gameObject.activeInHierarchy);
		PlayUntil(() => Engine.activeScene == "MainMenuScene");
		Assert.Equal("MainMenuScene", Engine.activeScene);
		Assert.True(Session.currentMap.gamemodeSettings.wincondition.triggered);
	}

	[Fact]
	public void A_campaign_saved_and_loaded_keeps_each_goal_where_it_was()
	{
		MultipleConditions campaign = (MultipleConditions)Session.currentMap.gamemodeSettings.wincondition;
		Session.GetMajorGoal(ConditionType.BUILD_A_LIGHTHOUSE).SetProgress(5);
		Session.GetMajorGoal(ConditionType.FEED_THE_MONSTER).SetProgress(300);
		Session.GetMajorGoal(ConditionType.FEED_THE_MONSTER).revealed = true;
		campaign.currentlySelectedConditionIndex = 2;
		// The saved state is read into a separate profile and compared goal by goal on type,
		// progress, target, triggered and revealed.
		Profile.getInstance().Save(true);

		Profile loaded = NewProfile();
		loaded.SetSession(0);
		MultipleConditions again = Assert.IsType<MultipleConditions>(loaded.activeSession.currentMap.gamemodeSettings.wincondition);
		Assert.Equal(2, again.currentlySelectedConditionIndex);
		Assert.Equal(campaign.allConditions.Select(c => (c.GetType(), c.progress, c.targetProgress, c.triggered, c.revealed)),
			again.allConditions.Select(c => (c.GetType(), c.progress, c.targetProgress, c.triggered, c.revealed)));
		Assert.True(loaded.activeSession.isCampaign());
		// The CO flag makes the session no longer count as a campaign.
		loaded.activeSession.flagList.Add("CO");
		Assert.False(loaded.activeSession.isCampaign());
	}

	[Fact]
	public void The_fish_swims_for_a_day_and_stays_on_the_grid_where_the_ship_visits_it()
	{
		// After a day of swimming, the fish's position must still be inside the grid, from 0 to
		// width or height minus 1.
		PassDays(1);
		At("coldwild_hugefish");
		Open();
		Assert.InRange(Island.mapPos.x, 0f, Session.currentMap.GetMapW() - 1);
		Assert.InRange(Island.mapPos.y, 0f, Session.currentMap.GetMapH() - 1);
	}
}
