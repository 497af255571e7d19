using System.Linq;
using UnityEngine;
using Xunit;
using static GameSession.TUTORIAL_STEP;

/// <summary>The first campaign's tutorial as the island view runs it: the uncle's dialogs (closed by keys) and the buildings each step opens.</summary>
public class TutorialTests : IslandTest
{
	static IslandMapStruct Capital => Session.currentMap.capitalIsland;

	static IslandTileStruct Tile(IslandMapStruct island, string key) => island.GetFirstTileWithType(key);

	/// <summary>The tutorial's dialog: the first confirm shows the whole text, the second closes it.</summary>
	void Dialog() => Key("confirm", "confirm");

	/// <summary>The tutorial's letter quest taken at the capital's post office, the ship docked at the town it goes to (one whose trade post deals in wood, as the post office picks it) with the wood given.</summary>
	IslandMapStruct Delivering(int wood)
	{
		// This matches the post office's choice: not the capital, with a trade guild and a post
		// that deals in wood.
		IslandMapStruct town = Session.currentMap.islands.First(i => i != Capital && i.HasTile("coldwild_tradeguild") && Tile(i, "coldwild_tradepost") is TradePostTileStruct post && post.tradeableItems.Any(t => t.key == "res_wood"));
		Session.questList.Add(QuestGenerator.GenerateLetterQuest(Capital.islandId, Tile(Capital, "coldwild_postoffice").tileId, town.islandId, Tile(town, "coldwild_tradeguild").tileId));
		// The quest is added directly, and the step is set as if the ship had just landed.
		Session.SetStep(COMPLETE_QUEST_LANDED, false);
		Stow("res_wood", wood);
		Dock(town, false);
		Open();
		// Opening the island moves the step on to waiting.
		Assert.Equal(COMPLETE_QUEST_WAITING, Session.tutorialStep);
		Dialog();
		Tap(Tile(town, "coldwild_tradeguild"));
		// This confirm hands over the letter.
		Key("confirm");
		return town;
	}

	[Fact]
	public void On_the_capital_the_tutorial_leads_from_refuelling_to_the_post_office_task_and_buying_at_the_trade_post_to_travelling()
	{
		Dock(Capital, false);
		Session.SetStep(START_SHOW_INTRO, false);
		Open();
		Dialog();
		Dialog();
		Assert.Equal(FUEL_THE_SHIP_WAIT, Session.tutorialStep);
		Assert.Equal("tutorial_fuel_the_ship_objective", Session.GetTutorialStepName());
		Tap(Tile(Capital, "coldwild_postoffice"));
		// Before refuelling, the post office only shows this toast and opens no menu.
		Assert.Equal(T("fuel_the_ship_first"), Toast);
		Assert.False(MenuManager.currentManager.hasMenuOpen());

		Tap(Tile(Capital, "coldwild_fueldepot"));
		Key("confirm");
		Assert.Equal(GET_GUILD_TASK_WAIT, Session.tutorialStep);
		Assert.Equal("tutorial_visit_post_office", Session.GetTutorialStepName());
		Dialog();
		Tap(Tile(Capital, "coldwild_tradepost"));
		Assert.Equal(T("get_the_postoffice_task_first_new"), Toast);

		Tap(Tile(Capital, "coldwild_postoffice"));
		Choose(T("letter_delivery_task"));
		Key("confirm");
		Assert.Equal(VISIT_MARKET, Session.tutorialStep);
		Assert.Single(Session.questList);
		Dialog();
		// The bottom action menu stays hidden during the market step.
		Assert.False(Scene.sceneControls.bottomActionMenu.gameObject.activeSelf);

		Tap(Tile(Capital, "coldwild_tradepost"));
		Choose(T("start_trading"));
		Key("right", "right", "right", "right", "right", "right", "confirm", "y"); // from the ship's window over the purchase to the merchant's, his first good, done
		Assert.Equal(COMPLETE_QUEST_LANDED, Session.tutorialStep);
		Dialog();
		Key("y", "confirm");
		Assert.Equal("NavigationScene", Engine.activeScene);
	}

	[Fact]
	public void Delivering_the_letter_with_wood_aboard_leads_to_selling_it_at_the_trade_post_which_ends_the_tutorial()
	{
		// With wood aboard the tutorial asks to sell it; without wood it ends right away.
		IslandMapStruct town = Delivering(2);
		Assert.Equal(TASK_SELL_WAITING, Session.tutorialStep);
		Assert.Equal("tutorial_sell_objective", Session.GetTutorialStepName());
		Dialog();
		Dialog();
		Tap(Tile(town, "coldwild_tradeguild"));
		// During the sell step the guild refuses with a toast.
		Assert.Equal(T("purchase_wood_at_the_trade_post"), Toast);
		Assert.False(MenuManager.currentManager.hasMenuOpen());

		Tap(Tile(town, "coldwild_tradepost"));
		Choose(T("start_trading"));
		Key("x", "y");                                  // sell all that can be sold, done
		Assert.Equal(0, Cargo("res_wood"));
		Assert.Equal(TUTORIAL_OVER_COMPLETELY, Session.tutorialStep);
		Assert.True(Session.hasFlag("SD"));
		Dialog();
		Dialog();
		Assert.True(MenuManager.currentManager.isOpen(Scene.itemMenu.choiceMenu));
		Key("confirm");                                 // the grandmother's duduk
		Assert.Equal(string.Empty, Session.GetTutorialStepName());
		Tap(Tile(town, "coldwild_tradeguild"));
		// Once the tutorial is over, the guild opens its own menu again.
		Assert.Same(Tile(town, "coldwild_tradeguild"), BuildingInteractionMenu.activeMenu.options.tile);
	}

	[Fact]
	public void Delivering_the_letter_without_wood_ends_the_tutorial()
	{
		Delivering(0);
		Assert.Equal(TUTORIAL_OVER_COMPLETELY, Session.tutorialStep);
	}
}
