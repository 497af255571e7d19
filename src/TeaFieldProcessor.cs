/*
 * Interaction logic for a tea field, in the same pattern as other gathering sites. A scoutable
 * field offers a pre-rolled tea stack. Otherwise, if the crafting validity check passes, the field
 * offers basket harvesting, which uses the daily action and basket durability. The descriptor
 * prefab is loaded once into a static field.
 */
using UnityEngine;

public class TeaFieldProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor 
{
    public static GameObject teaFieldDescriptorPrefab;
    private const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.BASKETS;
    private const float DURABILITY_TAKEN = 0.17f;

    private ResourceContainer scoutedItemContainer;

    /// <summary>
    /// The scouted stack is rolled once here, so the amount stays the same while this processor
    /// lives.
    /// </summary>
    public TeaFieldProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) 
    {
        if (canScout())
            GenerateScoutedItems();

        if(TeaFieldProcessor.teaFieldDescriptorPrefab == null)
            TeaFieldProcessor.teaFieldDescriptorPrefab = Resources.Load("buildinginfo/teaField", typeof(GameObject)) as GameObject; 
    }

    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList result = new BuildingOptionList(TranslationHandler.Translate("coldwild_tea_isle"), tile);

        // Scouting takes priority; harvesting is offered only when scouting is unavailable and
        // craftingValidityPassed returns true.
        if(canScout())
        {
            if(scoutingValidityPassed(result, scoutedItemContainer))
                result.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), () =>
                {
                    StartExplorationGathering(scoutedItemContainer);
                }));
        }
        else if (craftingValidityPassed(result, "res_tea", ShipData.SHIP_ADDON.BASKETS))
                result.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_harvesting_tea"), StartDigging));
        
        return result;
    }

    public GameObject getDescriptor()
    {
        GameObject result = ColdwildPoolManager.Create(TeaFieldProcessor.teaFieldDescriptorPrefab, Vector3.zero, Quaternion.identity);
        result.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_tea_isle");
        return result;
    }

    public void StartDigging()
    {
        // Runs after the menu closes. It does nothing if today's action is taken. Baskets are the
        // only tool tried, and their cost is 0.17 × (1 − skill percentage), so a 0.2 percentage
        // costs 0.136. Nothing is gathered when no baskets are found.
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            if(!Profile.getInstance().activeSession.dailyActionTaken)
            {
                ShipData.ModuleUseResponse result = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.BASKETS, DURABILITY_TAKEN * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                if(result.modulefound)
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_tea", 3, 3, 4, result);
            }
        });
    }

    /// <summary>
    /// Integer Range gives a base roll of 4 to 9; gatherer level 1 makes that 5 to 10 tea.
    /// </summary>
    public void GenerateScoutedItems()
    {
        this.scoutedItemContainer = new ResourceContainer(1);
        this.scoutedItemContainer.Add("res_tea", UnityEngine.Random.Range(4, 10) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_tea"));
    }
}
