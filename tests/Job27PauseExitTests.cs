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
		Load("MainMenuScene");
		Play(60);
		Key("up", "confirm");
		CreditsMenu credits = Object.FindObjectOfType<CreditsMenu>();
		Assert.True(MenuManager.currentManager.isOpen(credits.creditMenu));
		float y = credits.creditsText.rectTransform.anchoredPosition.y;
		Play(60);
		Assert.InRange(credits.creditsText.rectTransform.anchoredPosition.y - y, 29f, 31f);
		Play(Mathf.CeilToInt((credits.creditsText.rectTransform.sizeDelta.y - y - 30f) * 2f) + 10);
		Assert.InRange(credits.creditsText.rectTransform.anchoredPosition.y, -100f, -90f);
		Key("cancel");
		Assert.False(credits.gameObject.activeSelf);
		Assert.True(MenuManager.currentManager.isOpen(MainMenuScene.instance.mainMenu));

		Profile.getInstance().sessions[1].resources.ChangeMoneyBy(42);
		Key("up", "up", "confirm");
		bool quit = Engine.quitRequested;
		Engine.quitRequested = false;
		Assert.True(quit);
		Assert.Equal(192, NewProfile().sessions[1].resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
	}
}
