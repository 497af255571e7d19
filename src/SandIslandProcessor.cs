/*
 * Sandpit building logic. The constructor rolls a scouted sand stash when canScout allows it, and
 * loads the shared descriptor prefab if it is not loaded yet. getBuildingOptions offers either
 * gathering that stash or digging, depending on canScout. StartDigging runs after the menu closes
 * and only when no daily action was taken yet: it wears shovels, or sturdy shovels at half the
 * wear, and then gathers sand.
 */
using UnityEngine;

public class SandIslandProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor 
{
    public static GameObject sandIslandDescriptorPrefab;
    private const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.SHOVELS;
    /// <summary>
    /// Share of a shovel module's durability one dig takes, before the tool durability skill lowers
    /// it.
    /// </summary>
    private const float DURABILITY_TAKEN = 0.17f;

    private ResourceContainer scoutedItemContainer;

    public SandIslandProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) 
    {
        if (canScout())
            GenerateScoutedItems();

        // The prefab is static, so the first sandpit built loads it and later ones reuse it.
        if(SandIslandProcessor.sandIslandDescriptorPrefab == null)
            SandIslandProcessor.sandIslandDescriptorPrefab = Resources.Load("buildinginfo/sandpit", typeof(GameObject)) as GameObject; 
    }

    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList result = new BuildingOptionList(TranslationHandler.Translate("coldwild_sandpit"), tile);

        if(canScout())
        {
            if(scoutingValidityPassed(result, scoutedItemContainer))
                result.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), () =>
                {
                    StartExplorationGathering(scoutedItemContainer);
                }, null));
        }
        else if (gatheringValiditypassed(result, "res_sand", new ShipData.SHIP_ADDON[] { ShipData.SHIP_ADDON.SHOVELS, ShipData.SHIP_ADDON.STURDY_SHOVELS }))
                result.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_digging_sand"), StartDigging, null));
        
        return result;
    }

    public GameObject getDescriptor()
    {
        GameObject result = ColdwildPoolManager.Create(SandIslandProcessor.sandIslandDescriptorPrefab, Vector3.zero, Quaternion.identity);
        result.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_sandpit");
        return result;
    }

    public void StartDigging()
    {
        // The digging runs in the close callback, so it only happens once the menu has finished
        // closing.
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            if(!Profile.getInstance().activeSession.dailyActionTaken)
            {
                // For example, if the skill returns 0.5, one dig takes 0.17 × 0.5 = 0.085.
                float durabilityTaken = DURABILITY_TAKEN * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects());
                ShipData.ModuleUseResponse result = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(necessaryModule, durabilityTaken);
                // Plain shovels are tried first; sturdy shovels are worn only when there are none,
                // at half the wear (0.0425 in the example above).
                if(!result.modulefound)
                    result = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.STURDY_SHOVELS, durabilityTaken / 2);
                // With neither module on the ship, nothing is gathered.
                if(result.modulefound)
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_sand", 5, 2, 4, result);
            }
        });
    }

    public void GenerateScoutedItems()
    {
        this.scoutedItemContainer = new ResourceContainer(1);
        // Random.Range(4, 10) on ints gives 4 to 9, and the gatherer skill level is added to it;
        // for example, a roll of 6 at level 2 gives 8 sand.
        this.scoutedItemContainer.Add("res_sand", UnityEngine.Random.Range(4, 10) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_sand"));
    }
}
