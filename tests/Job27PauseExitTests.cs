using UnityEngine;
using Xunit;

public class Job27PauseExitTests : GameTest
{
	[Fact]
	public void Pausing_stops_time_until_continued_and_quitting_returns_to_the_main_menu_with_time_running()
	{
		Engine.BeginScene("MapScene");
		MenuScenes.Common();
		MenuScenes.Make<EffectDirector>("EffectDirector");
		Canvas canvas = MenuScenes.Make<Canvas>("Canvas");
		PauseMenu pause = MenuScenes.Make<PauseMenu>("PauseMenu", canvas.transform, false);
		pause.canvas = canvas;
		pause.menu = MenuScenes.Menu("Pause", pause.transform, 3);
		Engine.EndScene();

		pause.Show();
		pause.Continue();
		Frames(3);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(MenuManager.currentManager.isOpen(pause.menu));
		pause.Continue();
		Frames(3);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(MenuManager.currentManager.hasMenuOpen());
		pause.Show();
		Frames(3);
		pause.Quit();
		Assert.Equal("MainMenuScene", MenuScenes.RequestedScene());
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void The_credits_scroll_round_and_close_and_exiting_the_main_menu_saves_and_quits()
	{
		MainMenuScene main = MenuScenes.MainMenu();
		Frames(3);
		CreditsMenu credits = MenuScenes.Make<CreditsMenu>("Credits", main.transform, false);
		credits.creditMenu = MenuScenes.Menu("CreditsMenu", credits.transform, 1);
		credits.creditsText.rectTransform.sizeDelta = new Vector2(0f, 50f);
		credits.Open();
		Frames(61);
		Assert.InRange(credits.creditsText.rectTransform.anchoredPosition.y, -75f, -65f);
		Frames(250);
		Assert.InRange(credits.creditsText.rectTransform.anchoredPosition.y, -100f, -90f);
		credits.Close();
		Frames(3);
		Assert.False(credits.gameObject.activeSelf);

		Profile.getInstance().sessions[1].resources.ChangeMoneyBy(42);
		main.ExitGame();
		bool quit = Engine.quitRequested;
		Engine.quitRequested = false;
		Assert.True(quit);
		Assert.Equal(192, NewProfile().sessions[1].resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
	}
}
