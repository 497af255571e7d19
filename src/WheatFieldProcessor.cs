/*
 * Handles a wild wheat field. When scouting applies, it offers gathering a pre-rolled amount of
 * wheat; otherwise it offers harvesting with the ship's scythes. The scouted amount is rolled once
 * in the constructor, so every menu built by the same processor shows the same amount. Harvesting
 * first closes the menu, then wears the scythes and starts the gathering scene.
 */
using UnityEngine;

public class WheatFieldProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor 
{
    public static GameObject wheatFieldDescriptorPrefab;
    private const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.SCYTHES;
    /// <summary>
    /// This is the base scythe wear per harvest, reduced by the captain's tool durability skill
    /// percentage.
    /// </summary>
    private const float DURABILITY_TAKEN = 0.17f;

    private ResourceContainer scoutedItemContainer;

    public WheatFieldProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) 
    {
        if (canScout())
            GenerateScoutedItems();

        if(WheatFieldProcessor.wheatFieldDescriptorPrefab == null)
            WheatFieldProcessor.wheatFieldDescriptorPrefab = Resources.Load("buildinginfo/wheatField", typeof(GameObject)) as GameObject; 
    }

    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList result = new BuildingOptionList(TranslationHandler.Translate("coldwild_wheat_field"), tile);

        // Scouting takes precedence: while canScout is true the harvest option is never offered,
        // even when the scouting check fails.
        if(canScout())
        {
            if(scoutingValidityPassed(result, scoutedItemContainer))
                result.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), () =>
                {
                    StartExplorationGathering(scoutedItemContainer);
                }, null));
        }
        else if (craftingValidityPassed(result, "res_wheat", necessaryModule))
                result.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_harvesting_wheat"), StartHarvesting, null));
        
        return result;
    }

    public GameObject getDescriptor()
    {
        GameObject result = ColdwildPoolManager.Create(WheatFieldProcessor.wheatFieldDescriptorPrefab, Vector3.zero, Quaternion.identity);
        result.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_wheat_field");
        return result;
    }

    public void StartHarvesting()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            // The daily action flag is checked only after the menu has closed; if it is already
            // set, nothing happens.
            if(!Profile.getInstance().activeSession.dailyActionTaken)
            {
                // Example: with the skill giving 0.3, the scythes lose 0.17 × 0.7 = 0.119.
                // Gathering starts only if the ship has the module.
                ShipData.ModuleUseResponse result = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(necessaryModule, DURABILITY_TAKEN * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                if(result.modulefound)
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_wheat", 4, 3, 5, result);
            }
        });
    }

    public void GenerateScoutedItems()
    {
        this.scoutedItemContainer = new ResourceContainer(1);
        // Random.Range with ints excludes its upper bound, so the base is 5 to 11, plus the
        // gatherer skill level. For example, a roll of 8 at level 2 gives 10 wheat in a one-slot
        // container.
        this.scoutedItemContainer.Add("res_wheat", UnityEngine.Random.Range(5, 12) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_wheat"));
    }
}
