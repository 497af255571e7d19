/*
 * Runs LoadingScene with no language set, answers the language choice, then asks for it again from
 * the main menu and finally restarts after a save. An empty preliminaryLanguage stands for a first
 * start; once the profile is saved, the loading scene goes on to the main menu without asking.
 */
using UnityEngine;
using Xunit;

public class StartupTests : GameTest
{
	[Fact]
	public void The_first_start_asks_the_language_the_main_menu_asks_it_again_on_demand_and_a_saved_language_is_not_asked()
	{
		Profile.preliminaryLanguage = string.Empty;
		Load("LoadingScene");
		Play(10);
		Assert.True(Object.FindObjectOfType<LoadingScene>().languageChoiceMenu.gameObject.activeSelf);
		// While the choice is open, the next scene is loaded but held from activating.
		Assert.False(Engine.requestedSceneOperation.allowSceneActivation);
		Key("confirm");
		Play(120);
		Assert.True(MenuManager.currentManager.isOpen(MainMenuScene.instance.mainMenu));
		Assert.Equal("en", TranslationHandler.getInstance().language);
		Assert.Equal("Language: en", MainMenuScene.instance.languageText.text);

		MainMenuScene first = MainMenuScene.instance;
		Key("down", "down", "down", "confirm");
		Assert.True(MenuManager.currentManager.isOpen(first.languageMenu.menu));
		Key("confirm");
		Play(120);
		// Only the log after the press is searched, so the LoadingScene entry must come from
		// choosing the language again.
		Assert.Contains("Loading scene LoadingScene", log.ToString().Substring(log.ToString().IndexOf("Pressed Language")));
		Assert.NotSame(first, MainMenuScene.instance);
		Assert.True(MenuManager.currentManager.isOpen(MainMenuScene.instance.mainMenu));

		Profile.getInstance().Save(true);
		Profile.preliminaryLanguage = string.Empty;
		Load("LoadingScene");
		Play(120);
		Assert.Equal("MainMenuScene", Engine.activeScene);
		Assert.Equal("en", TranslationHandler.getInstance().language);
	}
}
