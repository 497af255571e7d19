/*
 * Walks the main menu with key presses to check how new games and save slots start. The first test
 * plays on a fresh profile. The second marks the profile and slot 0 as started, so Play opens the
 * slot list instead. The private PlayUntil waits up to 300 frames for a scene name and then
 * asserts it, so a load that never finishes fails right there.
 */
using UnityEngine;
using Xunit;

public class NewGameTests : GameTest
{
	[Fact]
	public void The_first_play_starts_a_ten_by_ten_campaign_in_the_first_slot_and_loads_the_island()
	{
		Load("MainMenuScene");
		// Sixty frames let the menu finish appearing before it takes input.
		Play(60);
		Key("confirm");
		PlayUntil("MapScene");
		Profile p = Profile.getInstance();
		GameSession s = p.sessions[0];
		Assert.Same(s, p.activeSession);
		Assert.True(p.startedFirstGame && s.gameStarted);
		Assert.Equal(10, s.currentMap.mapTileWidth);
		Assert.Equal(Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE, s.currentMap.gamemodeSettings.wincondition.conditionType);
		Assert.Equal(s.currentMap.capitalIsland.islandId, s.islandId);
		// A first campaign starts with 150 gold and at the fuelling tutorial step.
		Assert.Equal(150, s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		Assert.Equal(GameSession.TUTORIAL_STEP.FUEL_THE_SHIP, s.tutorialStep);
	}

	[Fact]
	public void Later_plays_continue_a_started_slot_or_set_up_a_scenario_or_a_sandbox_in_an_empty_one()
	{
		Profile p = Profile.getInstance();
		p.startedFirstGame = true;
		p.sessions[0].gameStarted = true;
		OpenSlots();
		// Down selects slot 1, which is still empty and so opens the mode setup.
		Key("down", "confirm");
		Assert.True(MenuManager.currentManager.isOpen(Object.FindObjectOfType<ModeSetupMenu>().menu));
		// These moves set up a get-rich scenario on an 8-wide map. The checks below expect a goal
		// of 10000 and a tutorial that is over.
		Key("right", "right", "right", "right", "down", "right", "down", "down", "confirm");
		PlayUntil("MapScene");
		GameSession s = p.sessions[1];
		Assert.Same(s, p.activeSession);
		Assert.Equal(10000, s.GetMajorGoal(Wincondition.ConditionType.GET_RICH).targetProgress);
		Assert.Equal(8, s.currentMap.mapTileWidth);
		Assert.Equal(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY, s.tutorialStep);

		OpenSlots();
		// Slot 2 this time; the next moves lead from the mode setup into the sandbox setup menu.
		Key("down", "down", "confirm");
		Key("left", "down", "right", "down", "confirm", "down", "confirm");
		Assert.True(MenuManager.currentManager.isOpen(Object.FindObjectOfType<SandboxSetupMenu>().menu));
		// The sandbox choices made here give 500 gold, a SMOL ship, an 8-wide map and no win
		// condition, with the tutorial still at its first step.
		Key("confirm", "down", "confirm", "down", "down", "down", "down", "confirm");
		PlayUntil("MapScene");
		s = p.sessions[2];
		Assert.Equal(Wincondition.ConditionType.NONE, s.currentMap.gamemodeSettings.wincondition.conditionType);
		Assert.Equal(8, s.currentMap.mapTileWidth);
		Assert.Equal(500, s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		Assert.Equal(ShipData.SHIP_TYPE.SMOL, s.getPlayerShip().shipType);
		Assert.Equal(GameSession.TUTORIAL_STEP.FUEL_THE_SHIP, s.tutorialStep);

		OpenSlots();
		// Confirm on the first slot continues the started game in slot 0.
		Key("confirm");
		PlayUntil("MapScene");
		Assert.Same(p.sessions[0], p.activeSession);
	}

	/// <summary>The main menu's Play once a game was started: the save slots.</summary>
	private void OpenSlots()
	{
		Load("MainMenuScene");
		Play(60);
		Key("confirm");
		Assert.True(MenuManager.currentManager.isOpen(MainMenuScene.instance.sessionSelectionMenu));
	}

	/// <summary>Plays frames until the game has loaded the scene.</summary>
	private void PlayUntil(string scene)
	{
		PlayUntil(() => Engine.activeScene == scene, 300);
		Assert.Equal(scene, Engine.activeScene);
	}
}
