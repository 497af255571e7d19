/*
 * Forest building handler: depending on canScout(), it offers either gathering a pre-rolled
 * scouting haul or chopping wood with the ship's axes module.
 */
using UnityEngine;

public class ForestProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
	public static GameObject forestDescriptionPrefab;
	ResourceContainer scoutedItemContainer;
	private const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.AXES;
	private const float CHOP_DURABILITY_AMOUNT_TAKEN = .34f;

	public ForestProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
		// The haul is rolled once at construction, so reopening the menu offers the same amounts.
		if (canScout())
		{
			GenerateScoutedItems();
		}

		// The descriptor prefab is static and loaded only on the first construction.
		if (forestDescriptionPrefab == null)
		{
			forestDescriptionPrefab = Resources.Load("buildinginfo/forest", typeof(GameObject)) as GameObject;
		}
	}

	/// <inheritdoc />
	public BuildingOptionList getBuildingOptions()
	{
		BuildingOptionList retVal = new BuildingOptionList(TranslationHandler.Translate("coldwild_forest"), tile);

		if (canScout())
		{
			if (scoutingValidityPassed(retVal, scoutedItemContainer))
			{
				retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"),
				delegate
				{
					StartExplorationGathering(scoutedItemContainer);
				}, null));
			}
		}
		else
		{
			if (craftingValidityPassed(retVal, "res_wood", necessaryModule))
			{
				retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_lumberjacking"), StartChopping, null));
			}
		}

		return retVal;
	}

	/// <inheritdoc />
	public GameObject getDescriptor()
	{
		GameObject retVal = ColdwildPoolManager.Create(forestDescriptionPrefab, Vector3.zero, Quaternion.identity);
		retVal.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_forest");

		return retVal;
	}

	public void StartChopping()
	{
		BuildingInteractionMenu.activeMenu.CloseMenu( delegate{
			if (!Profile.getInstance().activeSession.dailyActionTaken)
			{
				// Chopping costs axes durability of 0.34 × (1 − tool skill percentage), e.g. 0.255
				// at 25%. Nothing is gathered when the daily action is already taken or the module
				// is not found.
				ShipData.ModuleUseResponse response = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(necessaryModule,
				CHOP_DURABILITY_AMOUNT_TAKEN * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
		
				if (response.modulefound)
				{
					LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_wood", 4, 1, 2, response);
				}
			}
		});
	}

	public void GenerateScoutedItems()
	{
		scoutedItemContainer = new ResourceContainer(1);
		// Integer Random.Range excludes its upper bound, so the haul is 2 to 5 wood plus the
		// gatherer skill level, e.g. 3 to 6 at level 1.
		scoutedItemContainer.Add("res_wood",
			Random.Range(2,6) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_wood"));
	}
}
