/*
 * Checks the pause menu during island play and the main menu's credits and exit. The pause test
 * relies on Time.timeScale: it is 0 while paused or inside the settings under the pause menu, and
 * 1 after Continue and after quitting to the main menu. The credits test measures the scroll speed
 * over 60 frames and then plays long enough for the text to wrap round.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PauseExitTests : IslandTest
{
	[Fact]
	public void Pausing_stops_time_until_continued_the_settings_lead_back_to_it_and_quitting_returns_to_the_main_menu_with_time_running()
	{
		Open();
		PauseMenu pause = Scene.sceneControls.pauseMenu;
		Key("y");                                        // the bottom bar; a click on its Pause and at once on Continue, while the menu slides in
		Scene.sceneControls.bottomActionMenu.pauseButton.onClick.Invoke();
		((Button)pause.menu.rows[0].buttons[0]).onClick.Invoke();
		// After three frames the menu is still open and time is stopped, even though Continue was
		// clicked while the menu slid in.
		Play(3);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(MenuManager.currentManager.isOpen(pause.menu));
		Key("confirm");                                  // Continue
		Assert.Equal(1f, Time.timeScale);
		Assert.False(MenuManager.currentManager.isOpen(pause.menu));
		// Cancel after Continue leaves no menu open at all.
		Key("cancel");
		Assert.False(MenuManager.currentManager.hasMenuOpen());

		Key("pause", "down", "confirm");                 // Settings
		Assert.Same(pause.settingsMenu.menu, MenuManager.currentManager.getCurrentMenu());
		Key("cancel");
		Assert.Same(pause.menu, MenuManager.currentManager.getCurrentMenu());
		Assert.Equal(0f, Time.timeScale);
		Key("down", "down", "confirm");                  // Main menu
		Assert.Equal("MainMenuScene", Engine.activeScene);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void The_credits_scroll_round_and_close_and_exiting_the_main_menu_saves_and_quits()
	{
		Load("MainMenuScene");
		Play(60);
		Key("up", "confirm");
		CreditsMenu credits = Object.FindObjectOfType<CreditsMenu>();
		Assert.True(MenuManager.currentManager.isOpen(credits.creditMenu));
		float y = credits.creditsText.rectTransform.anchoredPosition.y;
		Play(60);
		// The text moves about 30 units in 60 frames, which is half a unit per frame.
		Assert.InRange(credits.creditsText.rectTransform.anchoredPosition.y - y, 29f, 31f);
		// Plays the frames needed to scroll the rest of the text at half a unit per frame, plus
		// 10. Example: height 1000, start y 0 and 30 already moved give 1940 + 10 = 1950 frames.
		// The text then restarts just below, between -100 and -90.
		Play(Mathf.CeilToInt((credits.creditsText.rectTransform.sizeDelta.y - y - 30f) * 2f) + 10);
		Assert.InRange(credits.creditsText.rectTransform.anchoredPosition.y, -100f, -90f);
		Key("cancel");
		Assert.False(credits.gameObject.activeSelf);
		Assert.True(MenuManager.currentManager.isOpen(MainMenuScene.instance.mainMenu));

		// The expected 192 saved gold is the slot's 150 plus these 42, so the check fails unless
		// exiting saves.
		Profile.getInstance().sessions[1].resources.ChangeMoneyBy(42);
		Key("up", "up", "confirm");
		bool quit = Engine.quitRequested;
		// The flag is cleared before the assertion, so it does not stay set even if the assertion
		// fails.
		Engine.quitRequested = false;
		Assert.True(quit);
		Assert.Equal(192, NewProfile().sessions[1].resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
	}
}
