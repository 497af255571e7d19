/*
 * Builds the interaction menu for a house tile, where the player hires crew with gold or takes a
 * generated travel quest, and carries out those choices. The constructor loads the shared
 * descriptor prefab once. It may also replace the static proposedQuest, which every house then
 * offers. getBuildingOptions reads the tile, ship, gold and recruiter skill to pick its options.
 * Hire and HireAllYouCan spend gold, add crew and spawn walking figures, then refresh or close the
 * menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using TMPro;
using DG.Tweening;

//processes the houses, where crew can be hired and passengers picked up
public class HouseProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
	/// <summary>
	/// Shared by all house processors: the quest from the latest constructor that passed
	/// canHaveQuest, shown by OfferQuest.
	/// </summary>
	public static QuestGenerator.Quest proposedQuest = null;
	/// <summary>
	/// Records the island id and session of the last replacement; passed to canHaveQuest together
	/// with proposedQuest.
	/// </summary>
	private static DuplicateQuestTracker questTracker = new DuplicateQuestTracker();
	public static GameObject giantDescPrefab = null;

	public HouseProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
		if (giantDescPrefab == null)
		{
			giantDescPrefab = (GameObject)Resources.Load("buildinginfo/house");
		}

		// When canHaveQuest allows it, the tracker records the active session and its island id,
		// then a travel quest from this tile replaces the shared one.
		if (canHaveQuest(proposedQuest, questTracker))
		{
			questTracker.lastProposedIslandId = Profile.getInstance().activeSession.islandId;
			questTracker.lastSession = Profile.getInstance().activeSession;

			proposedQuest =
				QuestGenerator.GenerateTravelQuest(
					relatedStruct.islandId,
					relatedStruct.tileId,
					Profile.getInstance().activeSession);
		}
	}

	public BuildingProcessor.BuildingOptionList getBuildingOptions()
	{
		HouseTileStruct target = tile as HouseTileStruct;

		// An abandoned house gets only a disabled notice and returns early, so no hiring or quest
		// option is built.
		bool isAbandoned = target.abandoned;
		BuildingProcessor.BuildingOptionList options = new BuildingOptionList(
			isAbandoned ?
				TranslationHandler.Translate("abandoned_house") :
				TranslationHandler.Translate("house_welcome_header"),
			tile);

		if (isAbandoned)
		{
			options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("building_abandoned"), null, null, true));
			return options;
		}

		ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();
		// Hire price after the recruiter discount, truncated to a byte: costToHire 20 with a skill
		// value of 0.25 gives 20 * 0.75 = 15. Hire and HireAllYouCan repeat this formula, so they
		// charge what the menu shows.
		byte realCostToHire = (byte)((tile as HouseTileStruct).costToHire * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.RECRUITER_SKILL_ID].getPercentageBasedOnLevelEffects()));
		int availableSlots = playerShip.maxCrew - playerShip.crew;

		int currentGold = Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);

		// While the Ian quest is available its option comes first and the travel quest option
		// below is suppressed.
		if (IanQuestAvailable(tile))
		{
			options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.RECRUIT, TranslationHandler.Translate("quest_11_name"),
				delegate () 
				{
					BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
					{
						LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateIanQuest(tile.islandId, tile.tileId, Profile.getInstance().activeSession));
					});
				},
				IanQuestIntro,
				false));
		}

		if (availableSlots > 0 && realCostToHire <= currentGold)
		{
			// Offers every free slot when affordable, otherwise as many as gold covers: price 15,
			// 4 slots and 50 gold give 60 > 50, so 50 / 15 = 3 crew for 45 gold.
			if ((realCostToHire * availableSlots) <= currentGold)
			{
				options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.RECRUIT, string.Format(TranslationHandler.Translate("action_hire_all"), availableSlots, realCostToHire * availableSlots),
					HireAllYouCan,
					ExplainHumans,
					false));
			}
			else
			{
				int doableCrew = currentGold / realCostToHire;
				options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.RECRUIT, string.Format(TranslationHandler.Translate("action_hire_all"), doableCrew, realCostToHire * doableCrew),
					HireAllYouCan,
					ExplainHumans,
					false));
			}

			options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.RECRUIT, string.Format(TranslationHandler.Translate("action_hire_one"), realCostToHire),
				Hire,
				ExplainHumans,
				false));
		}
		else if (realCostToHire > Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD))
		{
			// Reached when there is no free slot or the price exceeds gold; lack of gold is
			// checked first, so a full ship with too little gold still shows no_gold.
			options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.RECRUIT, TranslationHandler.Translate("no_gold"), null, null, true));
		}
		else
		{
			options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.RECRUIT, TranslationHandler.Translate("no_place_for_crew"), null, null, true));
		}



		// Disabled when the session already holds a quest for this tile or cannot take another.
		if (!IanQuestAvailable(tile) && proposedQuest != null)
		{
			if (!Profile.getInstance().activeSession.HasQuest(tile.islandId, tile.tileId) && Profile.getInstance().activeSession.CanAddQuest())
			{
				options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("take_tourist_onboard"), OfferQuest, null, false));
			}
			else
			{
				options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("complete_quest_first"), null, null, true));
			}
		}

		return options;
	}

	/// <summary>
	/// Charges one discounted recruit, adds one crew member and sends a figure along the waypoint
	/// path between the coldwild_house tile and the docking ship, returned to the pool by its
	/// callback. The menu is then rebuilt so prices and counts match the new gold and crew.
	/// </summary>
	public void Hire()
	{
		byte realCostToHire = (byte)((tile as HouseTileStruct).costToHire * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.RECRUITER_SKILL_ID].getPercentageBasedOnLevelEffects()));
		ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();

		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1.0f, 1.0f, 0.15f, true);
		Profile.getInstance().activeSession.resources.ChangeMoneyBy(-realCostToHire);
		playerShip.AddCrew(1);

		GameObject destinationHold = LocalMapScene.instance.islandRenderer.getTileWithType("coldwild_house");
		List<Waypoint> path = LocalMapScene.instance.islandRenderer.waypointConnector.GetPathTo(destinationHold, LocalMapScene.instance.dockingShip.gameObject);
		LocalMapScene.instance.crewRenderer.CreateCustomer(path, path[0].transform.position, delegate (GameObject obj)
		{
			ColdwildPoolManager.Return(obj);
		});

		BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
	}

	public void HireAllYouCan()
	{
		byte realCostToHire = (byte)((tile as HouseTileStruct).costToHire * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.RECRUITER_SKILL_ID].getPercentageBasedOnLevelEffects()));

		ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();
		int availableSlots = playerShip.maxCrew - playerShip.crew;

		int currentGold = Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
		int hireCount;

		// Same rule as the hire-all option, charged in a single deduction.
		if ((realCostToHire * availableSlots) <= currentGold)
		{
			Profile.getInstance().activeSession.resources.ChangeMoneyBy(-realCostToHire * availableSlots);
			playerShip.AddCrew(availableSlots);
			hireCount = availableSlots;
		}
		else
		{
			int doableCrew = currentGold / realCostToHire;
			Profile.getInstance().activeSession.resources.ChangeMoneyBy(-realCostToHire * doableCrew);
			playerShip.AddCrew(doableCrew);
			hireCount = doableCrew;
		}

		Sequence crewAppears = DOTween.Sequence();
		// One figure per recruit, each preceded by 0.2 seconds so they appear in turn; path is
		// declared inside the loop, so each callback keeps its own.
		for (int i = 0; i < hireCount; i++)
		{
			GameObject destinationHold = LocalMapScene.instance.islandRenderer.getTileWithType("coldwild_house");

			List<Waypoint> path = LocalMapScene.instance.islandRenderer.waypointConnector.GetPathTo(destinationHold, LocalMapScene.instance.dockingShip.gameObject);
			crewAppears.AppendInterval(0.2f);
			crewAppears.AppendCallback(delegate ()
			{
				LocalMapScene.instance.crewRenderer.CreateCustomer(path, path[0].transform.position, delegate (GameObject obj)
				{
					ColdwildPoolManager.Return(obj);
				});
			});
			
		}

		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1.0f, 1.0f, 0.15f, true);
		// Closes the menu instead of refreshing it as Hire does.
		BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
	}

	public GameObject getDescriptor()
	{
		GameObject displayUI = ColdwildPoolManager.Create(giantDescPrefab);
		displayUI.GetComponentInChildren<TextMeshProUGUI>().text = (tile as HouseTileStruct).abandoned ?
			TranslationHandler.Translate("abandoned_house") :
			TranslationHandler.Translate("coldwild_house");
		return displayUI;
	}

	public void ExplainHumans()
	{
		ExplainAction(TranslationHandler.Translate("crew_hint_header"), TranslationHandler.Translate("crew_hint_desc"));
	}

	public void IanQuestIntro()
	{
		BuildingInteractionMenu.activeMenu.ShowCharacter("ian", TranslationHandler.Translate("quest_11_intro_menu"));
	}

	//this should look familiar by now
	public void OfferQuest()
	{
		// The shared proposedQuest is shown only after the menu has closed, through the close
		// callback.
		BuildingInteractionMenu.activeMenu.CloseMenu(
			delegate
			{
				LocalMapScene.instance.questWindow.Show(proposedQuest);
			});
	}

	/// <summary>
	/// True only in a campaign, off snow biomes, with a ship other than the starter, while flag 13
	/// is unset and the session can add a quest.
	/// </summary>
	public static bool IanQuestAvailable(IslandTileStruct tile)
	{
		GameSession session = Profile.getInstance().activeSession;
		return
			session.isCampaign() &&
			tile.biome != IslandBiome.SNOW &&
			session.getPlayerShip().shipType != ShipData.SHIP_TYPE.STARTER &&
			!session.hasFlag("13") &&
			session.CanAddQuest();
	}
}
