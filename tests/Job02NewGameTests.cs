using Xunit;

public class Job02NewGameTests : GameTest
{
	[Fact]
	public void The_first_play_starts_a_ten_by_ten_campaign_in_the_first_slot_and_loads_the_island()
	{
		MainMenuScene main = MenuScenes.MainMenu();
		Frames(3);
		main.SelectSession();
		Assert.Equal("MapScene", MenuScenes.RequestedScene());
		Profile p = Profile.getInstance();
		GameSession s = p.sessions[0];
		Assert.Same(s, p.activeSession);
		Assert.True(p.startedFirstGame && s.gameStarted);
		Assert.Equal(10, s.currentMap.mapTileWidth);
		Assert.Equal(Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE, s.currentMap.gamemodeSettings.wincondition.conditionType);
		Assert.Equal(s.currentMap.capitalIsland.islandId, s.islandId);
		Assert.Equal(150, s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		Assert.Equal(GameSession.TUTORIAL_STEP.START_SHOW_INTRO, s.tutorialStep);
	}

	[Fact]
	public void Later_plays_continue_a_started_slot_or_set_up_a_scenario_or_a_sandbox_in_an_empty_one()
	{
		Profile p = Profile.getInstance();
		p.startedFirstGame = true;
		p.sessions[0].gameStarted = true;
		SessionChoiceMenu choice = OpenSlots();
		ModeSetupMenu mode = choice.modeSetupMenu;
		choice.SelectSession(1);
		Frames(3);
		Assert.True(MenuManager.currentManager.isOpen(mode.menu));
		for (int i = 0; i < 4; i++) mode.SwapMode();
		mode.SwapLength();
		mode.StartGame();
		Assert.Equal("MapScene", MenuScenes.RequestedScene());
		GameSession s = p.sessions[1];
		Assert.Same(s, p.activeSession);
		Assert.Equal(10000, s.GetMajorGoal(Wincondition.ConditionType.GET_RICH).targetProgress);
		Assert.Equal(8, s.currentMap.mapTileWidth);
		Assert.Equal(GameSession.TUTORIAL_STEP.TASK_SELL_DONE, s.tutorialStep);

		choice = OpenSlots();
		mode = choice.modeSetupMenu;
		choice.SelectSession(2);
		Frames(3);
		for (int i = 0; i < 5; i++) mode.SwapMode();
		mode.SwapLength();
		mode.SwapTutorial();
		mode.StartGame();
		Frames(3);
		Assert.True(MenuManager.currentManager.isOpen(mode.sandboxMenu.menu));
		mode.sandboxMenu.SwapShip();
		mode.sandboxMenu.SwapGold();
		mode.sandboxMenu.StartGame();
		Assert.Equal("MapScene", MenuScenes.RequestedScene());
		s = p.sessions[2];
		Assert.Equal(Wincondition.ConditionType.NONE, s.currentMap.gamemodeSettings.wincondition.conditionType);
		Assert.Equal(8, s.currentMap.mapTileWidth);
		Assert.Equal(500, s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		Assert.Equal(ShipData.SHIP_TYPE.SMOL, s.getPlayerShip().shipType);
		Assert.Equal(GameSession.TUTORIAL_STEP.START_SHOW_INTRO, s.tutorialStep);

		OpenSlots().SelectSession(0);
		Assert.Equal("MapScene", MenuScenes.RequestedScene());
		Assert.Same(p.sessions[0], p.activeSession);
	}

	private static SessionChoiceMenu OpenSlots()
	{
		MainMenuScene main = MenuScenes.MainMenu();
		Frames(3);
		main.SelectSession();
		Frames(3);
		Assert.True(MenuManager.currentManager.isOpen(main.sessionSelectionMenu));
		return main.sessionSelectionMenu.GetComponent<SessionChoiceMenu>();
	}
}
