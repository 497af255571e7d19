using System.Linq;
using UnityEngine;
using Xunit;

public class Job20ObjectivesTests : IslandPuzzleTest
{
	[Fact]
	public void Rebuilding_the_lighthouse_step_by_step_reaches_its_campaign_goal()
	{
		GameSession s = StartGame(new MultipleConditions(4));
		IslandTileStruct lighthouse = Dock("coldwild_lighthouse");
		ObjectiveInfoDisplay display = Add<ObjectiveInfoDisplay>();
		Wincondition goal = s.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE);
		ResourceContainer hold = s.getPlayerShip().mainShipContainer;
		int cargo = hold.ItemAmount();

		Assert.True(Press(lighthouse, nameof(LighthouseProcessor.UpgradeLighthouse)));
		Assert.Equal(0, goal.progress);
		Assert.True(ToastPanel.activeToastPanel.messageText.gameObject.activeSelf);
		for (int step = 0; step < BuildLighthouseWincondition.MAX_LIGHTHOUSE_STEP_PROGRESS; step++)
		{
			foreach (ResourceCostHint.ResourceCostRecord cost in LighthouseProcessor.getStepCosts(step)) hold.Add(cost.id, cost.amount, 100);
			Assert.True(Press(lighthouse, nameof(LighthouseProcessor.UpgradeLighthouse)));
			Assert.Equal(step + 1, goal.progress);
			Assert.Equal(cargo, hold.ItemAmount());
		}
		Assert.True(goal.triggered);
		Assert.False(Press(lighthouse, nameof(LighthouseProcessor.UpgradeLighthouse)));
		Assert.Empty(gameState);
		Assert.Equal(s.currentMap.gamemodeSettings.wincondition.getProgress(s), display.displayText.text);
	}

	[Fact]
	public void The_goal_list_shows_the_revealed_goals_and_the_one_picked_becomes_the_objective()
	{
		GameSession s = StartGame(new MultipleConditions(4));
		Dock("coldwild_lighthouse");
		Wincondition lighthouse = s.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE);
		lighthouse.revealed = true; // as docking there does (LocalMapScene.Awake)
		ObjectiveInfoDisplay display = Add<ObjectiveInfoDisplay>();
		QuestList list = Add<QuestList>(active: false);
		list.soundSheet = Add<SoundSheet>(active: false);
		list.questInfo = Add<QuestDataDisplay>(active: false);
		list.questButtonPrefab.AddComponent<UnityEngine.UI.Button>();
		list.questButtonPrefab.AddComponent<MultirowMenuButton>();
		Add<TMPro.TextMeshProUGUI>().transform.SetParent(list.questButtonPrefab.transform);

		list.SwitchToGoals();
		MultirowMenuButton[] rows = list.questListContainer.GetComponentsInChildren<MultirowMenuButton>();
		Assert.Equal(new[] { lighthouse.GetName(), s.GetMajorGoal(Wincondition.ConditionType.GET_RICH).GetName(), TranslationHandler.Translate("cancel_interaction") },
			rows.Select(r => r.GetComponentInChildren<TMPro.TextMeshProUGUI>().text));
		Assert.Equal(lighthouse.getProgress(s), list.goalDesc.text);
		rows[0].buttonPressed(0, 0);
		Assert.Equal(lighthouse.getProgress(s), display.displayText.text);
		Assert.Equal(lighthouse.GetTargetIslandId(s), s.currentMap.gamemodeSettings.wincondition.GetTargetIslandId(s));
	}

	[Fact]
	public void Water_poured_into_the_fish_counts_and_the_last_drops_fill_the_goal()
	{
		GameSession s = StartGame(new MultipleConditions(4));
		IslandTileStruct fish = Dock("coldwild_hugefish");
		OnTile<FishGod>(fish);
		Wincondition goal = s.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER);
		ShipData ship = s.getPlayerShip();

		Assert.False(Press(fish, nameof(HugeFishProcessor.StartFeeding)));
		ship.AddWater(ship.getMaxWaterStored());
		Assert.True(Press(fish, nameof(HugeFishProcessor.StartFeeding)));
		Frames(2);
		Assert.Equal(ship.getMaxWaterStored(), goal.progress);
		Assert.Equal(0, ship.waterStored);
		Assert.True(scene.canLeave);
		Assert.False(((FishGodTileStruct)fish).stopMovement);

		goal.SetProgress(goal.targetProgress - 5);
		ship.AddWater(ship.getMaxWaterStored());
		Assert.True(Press(fish, nameof(HugeFishProcessor.StartFeeding)));
		Frames(2);
		Assert.True(goal.triggered);
		Assert.Equal(ship.getMaxWaterStored() - 5, ship.waterStored);
		Assert.True(((FishGodTileStruct)fish).stopMovement);
		Assert.True(s.hasFlag("S6"));
		Assert.True(scene.sceneControls.tutorialIntroMenu.gameObject.activeSelf);
		Assert.False(scene.canLeave);
	}

	[Fact]
	public void Playing_the_garden_song_restores_the_garden_and_wins_the_campaign()
	{
		GameSession s = StartGame(new MultipleConditions(4));
		s.flagList.AddRange(new[] { "S1", "S2", "S3", "S4", "S5", "S6", "SC", "CD", "17" });
		IslandTileStruct garden = Dock("coldwild_botanical");
		((BotanicalGardenTileStruct)garden).upgradeProgress = 2;
		BotanicalDisplay display = OnTile<BotanicalDisplay>(garden);
		display.targetIcon = scene.islandRenderer.islandList[0].GetComponentInChildren<BuildingInteractionIcon>();
		display.levelAnimations = new[] { Anim(), Anim(), Anim(), Anim() };
		display.trees = Enumerable.Range(0, 4).Select(i => Add<BotanicalTree>()).ToArray();
		foreach (BotanicalTree tree in display.trees) tree.revealAnimation = Anim();
		Add<ObjectiveInfoDisplay>();

		Assert.True(Press(garden, nameof(BotanicalGardenProcessor.ReplantLarge)));
		PlayNotes(LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.BOTANICAL), 30);
		for (int i = 0; i < 20000 && Engine.requestedScene == null; i++) Frames();
		Assert.Equal(3, ((BotanicalGardenTileStruct)garden).upgradeProgress);
		Assert.True(s.GetMajorGoal(Wincondition.ConditionType.PLANT_PLANTS).triggered);
		Assert.True(s.currentMap.gamemodeSettings.wincondition.triggered);
		Assert.Equal("MainMenuScene", Engine.requestedScene);
	}

	[Fact]
	public void Debt_loses_a_game_and_gold_wins_a_gold_game_while_a_sandbox_has_no_goal()
	{
		GameSession s = StartGame(new Wincondition(Wincondition.ConditionType.NONE, 0, true));
		Assert.False(Add<ObjectiveInfoDisplay>().gameObject.activeSelf);
		Assert.False(s.isCampaign());
		MapWindow map = Add<MapWindow>(active: false);
		map.CheckForLoss();
		s.resources.ChangeMoneyBy(-151);
		map.CheckForLoss();
		Assert.Equal(new[] { "GAME_DEFEAT" }, gameState);
		IslandTileStruct depot = Dock("coldwild_fueldepot");
		s.getPlayerShip().currentFuel = 0;
		Assert.True(Press(depot, nameof(FuelDepotProcessor.DeclareBankrupcy)));
		Assert.Equal(new[] { "GAME_DEFEAT", "GAME_DEFEAT" }, gameState);

		gameState.Clear();
		s = StartGame(new GatherGoldWincondition(5000, true));
		Add<ObjectiveInfoDisplay>();
		s.resources.ChangeMoneyBy(4000);
		Assert.Equal(4150, s.GetMajorGoal(Wincondition.ConditionType.GET_RICH).progress);
		Assert.Null(s.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE));
		Assert.Empty(gameState);
		s.resources.ChangeMoneyBy(1000);
		Assert.True(s.GetMajorGoal(Wincondition.ConditionType.GET_RICH).triggered);
		Assert.Equal(new[] { "GAME_VICTORY" }, gameState);
	}

	[Fact]
	public void A_campaign_saved_and_loaded_keeps_each_goal_where_it_was()
	{
		GameSession s = StartGame(new MultipleConditions(4));
		MultipleConditions campaign = (MultipleConditions)s.currentMap.gamemodeSettings.wincondition;
		s.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE).SetProgress(5);
		s.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER).SetProgress(300);
		s.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER).revealed = true;
		campaign.currentlySelectedConditionIndex = 2;
		Profile.getInstance().Save(true);

		Profile loaded = NewProfile();
		loaded.SetSession(0);
		MultipleConditions again = Assert.IsType<MultipleConditions>(loaded.activeSession.currentMap.gamemodeSettings.wincondition);
		Assert.Equal(2, again.currentlySelectedConditionIndex);
		Assert.Equal(campaign.allConditions.Select(c => (c.GetType(), c.progress, c.targetProgress, c.triggered, c.revealed)),
			again.allConditions.Select(c => (c.GetType(), c.progress, c.targetProgress, c.triggered, c.revealed)));
		Assert.True(loaded.activeSession.isCampaign());
		loaded.activeSession.flagList.Add("CO");
		Assert.False(loaded.activeSession.isCampaign());
	}
}
