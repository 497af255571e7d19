using UnityEngine;
using Xunit;

public class Job01StartupTests : GameTest
{
	[Fact]
	public void The_first_start_asks_the_language_then_opens_the_main_menu_and_a_saved_language_is_not_asked_again()
	{
		Profile.preliminaryLanguage = string.Empty;
		LoadingScene loading = MenuScenes.Loading();
		Frames(3);
		Assert.True(loading.languageChoiceMenu.gameObject.activeSelf);
		Assert.False(Engine.requestedSceneOperation.allowSceneActivation);
		loading.languageChoiceMenu.SelectLanguage("en");
		Assert.Equal("LoadingScene", Engine.requestedScene);

		loading = MenuScenes.Loading();
		Assert.Equal("MainMenuScene", MenuScenes.RequestedScene());
		Assert.False(loading.languageChoiceMenu.gameObject.activeSelf);
		MainMenuScene main = MenuScenes.MainMenu();
		Frames(3);
		Assert.True(MenuManager.currentManager.isOpen(main.mainMenu));
		Assert.Equal("en", TranslationHandler.getInstance().language);
		main.ChooseLanguage();
		Frames(3);
		main.languageMenu.SelectLanguage("en");
		Assert.Equal("LoadingScene", Engine.requestedScene);

		Profile.getInstance().Save(true);
		Profile.preliminaryLanguage = string.Empty;
		loading = MenuScenes.Loading();
		Assert.Equal("MainMenuScene", MenuScenes.RequestedScene());
		Assert.False(loading.languageChoiceMenu.gameObject.activeSelf);
	}
}
