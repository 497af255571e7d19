/*
 * Gives a spice field tile its menu actions. While the tile can be scouted it offers gathering a
 * pre-rolled stock of spices; otherwise it offers harvesting spices with the baskets module. The
 * constructor rolls that scouted stock and loads the descriptor prefab, which all instances share
 * through a static field. Harvesting happens in the callback handed to the interaction menu's
 * CloseMenu: it spends basket durability, then passes the gathering to the local map scene.
 */
using UnityEngine;

public class SpiceFieldProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor 
{
    /// <summary>
    /// Loaded on the first construction only, then reused by every later instance and by
    /// getDescriptor.
    /// </summary>
    public static GameObject spiceFieldDescriptorPrefab;
    private const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.BASKETS;
    private const float DURABILITY_TAKEN = 0.17f;

    private ResourceContainer scoutedItemContainer;

    public SpiceFieldProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) 
    {
        if (canScout())
            GenerateScoutedItems();

        if(SpiceFieldProcessor.spiceFieldDescriptorPrefab == null)
            SpiceFieldProcessor.spiceFieldDescriptorPrefab = Resources.Load("buildinginfo/spiceField", typeof(GameObject)) as GameObject; 
    }

    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList result = new BuildingOptionList(TranslationHandler.Translate("coldwild_spice_isle"), tile);

        if(canScout())
        {
            if(scoutingValidityPassed(result, scoutedItemContainer))
                result.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), () =>
                {
                    StartExplorationGathering(scoutedItemContainer);
                }, null));
        }
        else if (craftingValidityPassed(result, "res_spices", necessaryModule))
                result.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_harvesting_spices"), StartHarvesting, null));
        
        return result;
    }

    public GameObject getDescriptor()
    {
        GameObject result = ColdwildPoolManager.Create(SpiceFieldProcessor.spiceFieldDescriptorPrefab, Vector3.zero, Quaternion.identity);
        result.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_spice_isle");
        return result;
    }

    public void StartHarvesting()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            // Only one such action per day: if the session's daily action is already taken,
            // closing the menu does nothing more.
            if(!Profile.getInstance().activeSession.dailyActionTaken)
            {
                // The durability cost shrinks with the tool durability skill: at an effect of 15
                // percent it is 0.17 * 0.85 = 0.1445.
                ShipData.ModuleUseResponse result = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(necessaryModule, DURABILITY_TAKEN * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                // Without a baskets module on the ship nothing is gathered.
                if(result.modulefound)
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_spices", 3, 1, 3, result);
            }
        });
    }

    public void GenerateScoutedItems()
    {
        this.scoutedItemContainer = new ResourceContainer(1);
        // Integer Random.Range excludes its upper bound, so this rolls 2 to 5 spices plus the
        // gatherer skill level; at level 1 that is 3 to 6.
        this.scoutedItemContainer.Add("res_spices", UnityEngine.Random.Range(2, 6) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_spices"));
    }
}
