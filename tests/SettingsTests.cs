/*
 * Walks the main menu's game and graphics settings with keys, then reads the profile back through
 * a new one to check the choices were written when the menus closed, and reloads the main menu to
 * check the frame limit is applied again.
 */
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	[Fact]
	public void Settings_changed_in_the_menus_are_saved_on_closing_and_applied_at_the_next_start()
	{
		Load("MainMenuScene");
		Play(60);
		Key("down", "confirm", "confirm");
		SettingsMenu menu = MainMenuScene.instance.settingsMenu;
		GameSettingsMenu game = menu.gameSettingsMenu;
		Assert.True(MenuManager.currentManager.isOpen(game.menu));
		Assert.True(game.dockingAnimToggle.isOn && game.upgradeDisplayToggle.isOn);
		Assert.Equal(10, game.islandViewSensitivitySlider.value);
		// These keys leave docking animations off and the scroll sensitivity at 8 before
		// cancelling back to the settings menu.
		Key("down", "confirm", "down", "down", "confirm", "down", "right", "right", "right", "cancel");
		Assert.Equal("Docking animation: Off", game.dockingText.text);
		Assert.True(MenuManager.currentManager.isOpen(menu.menu) && !MenuManager.currentManager.isOpen(game.menu));

		Key("down", "confirm", "left", "left", "down", "confirm", "down", "down", "down", "confirm", "down", "right", "right");
		Assert.Equal(120, Application.targetFrameRate);
		Assert.Equal("1280x720", menu.graphicSettingsMenu.selectedResolutionText.text);
		Key("cancel", "cancel");
		Assert.True(MenuManager.currentManager.isOpen(MainMenuScene.instance.mainMenu));

		Settings s = NewProfile().settings;
		Assert.False(s.dockingAnimations || s.fullScreenMode);
		Assert.True(s.fixedIslandScrollSpeed);
		Assert.Equal(8, s.mouseScrollwheelSensitivity);
		Assert.Equal(3, s.frameLimitIndex);
		Assert.Equal(1280, s.screenW);
		// The frame rate is cleared to -1, so only the main menu's start can put back the saved
		// 120.
		Application.targetFrameRate = -1;
		Load("MainMenuScene");
		Play(60);
		Assert.Equal(120, Application.targetFrameRate);
	}
}
