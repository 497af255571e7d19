using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameSession.TUTORIAL_STEP;

public class Job28TutorialTests : GameTest
{
	[Fact]
	public void Refuelling_taking_the_task_and_completing_it_advance_the_tutorial_steps()
	{
		Profile p = Profile.getInstance();
		p.SetSession(0);
		GameSession s = p.activeSession;
		Engine.BeginScene("MapScene");
		ResourceGatheringSceneControls controls = MenuScenes.Make<ResourceGatheringSceneControls>("Controls");
		controls.bottomActionMenu = MenuScenes.Make<BottomActionMenu>("BottomActionMenu");
		Engine.EndScene();

		s.SetStep(FUEL_THE_SHIP_WAIT);
		Assert.Equal("tutorial_fuel_the_ship_objective", s.GetTutorialStepName());
		s.getPlayerShip().AddFuel(5f);
		Assert.Equal(GET_GUILD_TASK, s.tutorialStep);
		Assert.Equal("tutorial_visit_post_office", s.GetTutorialStepName());
		s.SetStep(GET_GUILD_TASK_WAIT);
		s.getPlayerShip().AddFuel(5f);
		Assert.Equal(GET_GUILD_TASK_WAIT, s.tutorialStep);
		ObserverEngine.instance.SendGameMessage(QuestGenerator.QUEST_CHANNEL, new ObserverEngine.ObserverMessage(QuestGenerator.QUEST_ACCEPTED_KEY));
		Assert.Equal(GOT_GUILD_TASK, s.tutorialStep);

		QuestGenerator.Quest quest = new QuestGenerator.TravelQuest(s.islandId, 0, 1, 0, 100, 10, 0);
		s.SetStep(COMPLETE_QUEST_WAITING);
		s.getPlayerShip().mainShipContainer.Add("res_wood", 2, 50);
		quest.Complete(p);
		Assert.Equal(TASK_SELL, s.tutorialStep);
		Assert.Equal("tutorial_sell_objective", s.GetTutorialStepName());
		s.SetStep(COMPLETE_QUEST_WAITING);
		s.getPlayerShip().mainShipContainer.RemoveAt(s.getPlayerShip().mainShipContainer.getRawItems().FindIndex(i => i != null && i.key == "res_wood"), 2);
		quest.Complete(p);
		Assert.Equal(TASK_SELL_DONE, s.tutorialStep);
		s.SetStep(TUTORIAL_OVER_COMPLETELY);
		Assert.Equal(string.Empty, s.GetTutorialStepName());
	}

	[Fact]
	public void During_the_tutorial_only_the_building_of_the_current_task_opens_its_menu()
	{
		Profile p = Profile.getInstance();
		p.SetSession(0);
		GameSession s = p.activeSession;
		Engine.BeginScene("MapScene");
		MenuScenes.Common();
		ToastPanel toast = MenuScenes.Make<ToastPanel>("Toast");
		BuildingInteractionMenu menu = MenuScenes.Make<BuildingInteractionMenu>("BuildingInteractionMenu");
		menu.menu = MenuScenes.Menu("Options", menu.transform, 0);
		menu.menuContainer = menu.menu.transform.GetChild(0);
		menu.leftBorder.gameObject.AddComponent<RawImage>();
		menu.rightBorder.gameObject.AddComponent<RawImage>();
		menu.fillingText = MenuScenes.Make<GraduallyFillingText>("Text", menu.transform);
		menu.producedGoods = MenuScenes.Make<ProductionBuildingDisplay>("Goods", MenuScenes.Obj("GoodsPanel", menu.transform).transform);
		menu.characterPortrait = MenuScenes.Make<CharacterPortrait>("Portrait", menu.transform);
		BuildingOptionUI option = MenuScenes.Make<BuildingOptionUI>("OptionPrefab");
		option.gameObject.AddComponent<Button>();
		menu.optionPrefab = option.gameObject;
		MenuScenes.Make<TextMeshProUGUI>("Text", menu.blankTextPrefab.transform);
		Engine.EndScene();

		BuildingInteractionIcon depot = Icon(s, "coldwild_fueldepot"), post = Icon(s, "coldwild_postoffice"), trade = Icon(s, "coldwild_tradepost");
		s.SetStep(FUEL_THE_SHIP);
		post.ShowMenu();
		Assert.Equal(TranslationHandler.Translate("fuel_the_ship_first"), toast.messageText.text);
		Assert.Null(menu.options.tile);
		depot.ShowMenu();
		Assert.Same(depot.islandTile, menu.options.tile);
		s.SetStep(GET_GUILD_TASK_WAIT);
		trade.ShowMenu();
		Assert.Equal(TranslationHandler.Translate("get_the_postoffice_task_first_new"), toast.messageText.text);
		s.SetStep(TASK_SELL_WAITING);
		post.ShowMenu();
		Assert.Equal(TranslationHandler.Translate("purchase_wood_at_the_trade_post"), toast.messageText.text);
		Assert.Same(depot.islandTile, menu.options.tile);
		s.SetStep(TUTORIAL_OVER_COMPLETELY);
		post.ShowMenu();
		Assert.Same(post.islandTile, menu.options.tile);
	}

	private static BuildingInteractionIcon Icon(GameSession s, string building)
	{
		BuildingInteractionIcon icon = MenuScenes.Obj(building).AddComponent<BuildingInteractionIcon>();
		icon.gameObject.AddComponent<SpriteRenderer>();
		icon.glow = MenuScenes.Obj("Glow", icon.transform).AddComponent<SpriteRenderer>();
		icon.Init(s.currentMap.capitalIsland.tiles.Find(t => t.buildingType == building));
		return icon;
	}
}
