/*
 * Builds the interaction menu for an apple garden tile. When the base class allows scouting, the
 * constructor pre-rolls a container of scouted items, and the menu offers to gather them.
 * Otherwise the menu offers daily apple gathering, which uses up durability on the basket module.
 * The description prefab is loaded once and shared by all instances through a static field.
 */
using UnityEngine;

public class AppleGardenProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject appleDescriptionPrefab;
    ResourceContainer scoutedItemContainer;
    const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.BASKETS;
    /// <summary>
    /// Base durability cost per gathering, reduced by the tool durability skill; with a skill
    /// percentage of 0.2, 0.17 × 0.8 = 0.136 is taken.
    /// </summary>
    const float DURABILITY_TAKEN = 0.17f;
    public AppleGardenProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (canScout())
        {
            GenerateScoutedItems();
        }
        if (appleDescriptionPrefab == null)
        {
            appleDescriptionPrefab = (GameObject)Resources.Load("buildinginfo/appleGarden", typeof(GameObject));
        }
    }

    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList optionList = new BuildingOptionList(TranslationHandler.Translate("apple_garden_welcome_header"), tile);
        if (canScout())
        {
            // The scouted-gather option is added only when this check passes; the list itself is
            // handed to the check.
            if (scoutingValidityPassed(optionList, scoutedItemContainer))
            {
                optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"),
              delegate {
                StartExplorationGathering(scoutedItemContainer);
            }));
            }
        }
        else
        {
            // The apple-gathering option is added only when this check for the item and module
            // passes.
            if (craftingValidityPassed(optionList, "res_apple", necessaryModule))
            {
                optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_gathering_apples"),
              StartGathering));
            }
        }

        return optionList;
    }

    public GameObject getDescriptor()
    {
        GameObject descriptor = ColdwildPoolManager.Create(appleDescriptionPrefab, Vector3.zero, Quaternion.identity);
		descriptor.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_apples");
        return descriptor;
    }

    public void StartGathering()
    {
        // The work runs in the menu's close callback, so it happens after the menu closes. Nothing
        // happens if today's daily action is already taken or the ship has no such module.
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            if (!Profile.getInstance().activeSession.dailyActionTaken)
            {
                ShipData.ModuleUseResponse moduleResponse = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(necessaryModule, DURABILITY_TAKEN * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                if (moduleResponse.modulefound)
                {
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_apple", 10, 1, 2, moduleResponse);
                }
            }
        });
    }

    public void GenerateScoutedItems()
    {
        // Contents are rolled once per processor instance, at construction, so reopening the menu
        // shows the same items.
        scoutedItemContainer = new ResourceContainer(2);
        //1 Wood and 1 Apple guaranteed at start
        scoutedItemContainer.Add("res_apple", 1, ResourceLoader.GetMaxStackSize("res_apple"));
        scoutedItemContainer.Add("res_wood", 1, ResourceLoader.GetMaxStackSize("res_wood"));
        // Random.Range(2, 4) with ints returns 2 or 3, and the condition calls it again on every
        // pass. The bound is therefore rerolled each iteration: with gatherer level 1 it is 3 or 4
        // at each check.
        for (int i = 0; i < Random.Range(2, 4) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level; i++)
        {
            // Range(0, 2) gives 0 or 1, so each roll adds either 1 wood or 2 apples with even
            // odds.
            if (Random.Range(0, 2) == 0)
            {
                scoutedItemContainer.Add("res_wood", 1, ResourceLoader.GetMaxStackSize("res_wood"));
            }
            else
            {
                scoutedItemContainer.Add("res_apple", 2, ResourceLoader.GetMaxStackSize("res_apple"));
            }
        }
    }
}
