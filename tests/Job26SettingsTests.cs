using UnityEngine;
using Xunit;

public class Job26SettingsTests : GameTest
{
	[Fact]
	public void Settings_changed_in_the_menus_are_saved_on_closing_and_applied_at_the_next_start()
	{
		MainMenuScene main = MenuScenes.MainMenu();
		Frames(3);
		main.OpenSettings();
		Frames(3);
		SettingsMenu menu = main.settingsMenu;
		Assert.True(MenuManager.currentManager.isOpen(menu.menu));
		menu.OpenGameSettings();
		Frames(3);
		GameSettingsMenu game = menu.gameSettingsMenu;
		Assert.True(game.dockingAnimToggle.isOn && game.upgradeDisplayToggle.isOn);
		Assert.Equal(10, game.islandViewSensitivitySlider.value);
		game.dockingAnimToggle.isOn = false;
		game.ChangeDockingAnim();
		game.fixedIslandScrollToggle.isOn = true;
		game.ChangeFixedScrollToggle();
		game.mousewheelSensitivitySlider.value = 8;
		game.ChangeMouseWheelSensitivity();
		game.Close();
		Frames(3);
		menu.OpenGraphicSettings();
		Frames(3);
		GraphicSettingsMenu graphics = menu.graphicSettingsMenu;
		graphics.framerateCapSlider.value = 3;
		graphics.ChangeFramerateCap();
		Assert.Equal(120, Application.targetFrameRate);
		graphics.resolutionSlider.value = 0;
		graphics.ChangeResolution();
		graphics.ApplyResolution();
		graphics.ToggleFullscreen();
		graphics.Close();
		Frames(3);
		menu.Close();
		Frames(3);
		Assert.True(MenuManager.currentManager.isOpen(main.mainMenu));

		Settings s = NewProfile().settings;
		Assert.False(s.dockingAnimations || s.fullScreenMode);
		Assert.True(s.fixedIslandScrollSpeed);
		Assert.Equal(8, s.mouseScrollwheelSensitivity);
		Assert.Equal(3, s.frameLimitIndex);
		Assert.Equal(1280, s.screenW);
		Application.targetFrameRate = -1;
		MenuScenes.MainMenu();
		Frames(3);
		Assert.Equal(120, Application.targetFrameRate);
	}
}
