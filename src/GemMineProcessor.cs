/*
 * Runs the gem mine building on an island tile. It offers either a scouting option that gathers a
 * pre-rolled amount of gems or a mining option that uses pickaxe modules. Scouted gems are rolled
 * once in the constructor, which also loads the shared description prefab on first use. Choosing
 * mining closes the interaction menu, and the mining runs in the close callback: it wears down
 * steel pickaxes, or sturdy pickaxes at half the cost when no steel ones are found, then hands the
 * durability response to LocalMapScene's gathering.
 */
using System;

using UnityEngine;

public class GemMineProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    /// <summary>
    /// Shared by all gem mines; loaded from Resources by the first constructor to find it null.
    /// </summary>
    public static GameObject gemMineDescriptionPrefab = null;
    /// <summary>
    /// Holds gems only when canScout was true at construction; otherwise it stays null.
    /// </summary>
    ResourceContainer scoutedItemContainer = null;

    /// <summary>
    /// Base durability cost of one mining action with steel pickaxes; sturdy pickaxes are charged
    /// half of it.
    /// </summary>
    public const float DURABILITY_TAKEN = 0.17f;

    public const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.STEEL_PICKAXES;
    public GemMineProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (canScout())
            GenerateScoutedItems();
        if (gemMineDescriptionPrefab == null)
        {
            gemMineDescriptionPrefab = (GameObject)Resources.Load("buildinginfo/gemMine", typeof(GameObject));
        }
    }
    /// <summary>
    /// handles a building's specific UI layout and what options appear
    /// </summary>
    /// <returns>specific behaviors with a generic structure providing uniformity</returns>
    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList optionList = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("gem_mine_welcome_header"), tile);

        // When scouting is possible, the mining option is never offered, even if the scouting
        // checks fail.
        if (canScout())
        {
            if (scoutingValidityPassed(optionList, scoutedItemContainer))
            {
                optionList.options.Add(new BuildingProcessor.BuildingOption(
                    BuildingProcessor.BuildingOption.ICON_TYPE.TRADE,
                    TranslationHandler.Translate("scout_gather_resources"),
                    () => { StartExplorationGathering(scoutedItemContainer); },
                    null, false
                ));
            }
        }
        else if (gatheringValiditypassed(optionList, "res_gem", ShipData.SHIP_ADDON.STEEL_PICKAXES, ShipData.SHIP_ADDON.STURDY_PICKAXES))
        {
            // Mining is offered only after gatheringValiditypassed has checked gems against both
            // steel and sturdy pickaxes.
            optionList.options.Add(new BuildingProcessor.BuildingOption(
                BuildingProcessor.BuildingOption.ICON_TYPE.TRADE,
                TranslationHandler.Translate("start_mining_gems"),
                StartChopping,
                null, false
            ));
        }

        return optionList;
    }
    /// <summary>
    /// the flavor text for your settlement
    /// </summary>
    public GameObject getDescriptor()
    {
        // The panel comes from ColdwildPoolManager rather than being instantiated directly.
        GameObject descriptionPanel = ColdwildPoolManager.Create(gemMineDescriptionPrefab, Vector3.zero, Quaternion.identity);
        descriptionPanel.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_gems");
        return descriptionPanel;
    }
    /// <summary>
    /// All the work waits for the menu to finish closing and is skipped if the session's daily
    /// action is already taken. If neither pickaxe module is found, nothing is gathered.
    /// </summary>
    public void StartChopping()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(
            () =>
            {
                if (!Profile.getInstance().activeSession.dailyActionTaken)
                {
                    // Cost is 0.17 × (1 − the tool durability skill's percentage); if that
                    // percentage were 0.25, the cost would be 0.1275.
                    ShipData.ModuleUseResponse response = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.STEEL_PICKAXES, DURABILITY_TAKEN * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                    if (response.modulefound)
                    {
                        LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_gem", 3, 1, 1, response);
                    }
                    else
                    {
                        // Reached only when no steel pickaxes were found. Sturdy pickaxes cost
                        // 0.085 × (1 − the same percentage), for example 0.06375 at 0.25.
                        response = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.STURDY_PICKAXES, 0.17f * .5f * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                        if (response.modulefound)
                        {
                            LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_gem", 3, 1, 1, response);
                        }
                    }
                }
            }

        );
    }

    public void GenerateScoutedItems()
    {
        scoutedItemContainer = new ResourceContainer(1);
        // Random.Range with ints excludes the upper bound, so the roll is 1 or 2, plus the
        // gatherer skill level; at level 2, the container gets 3 or 4 gems.
        scoutedItemContainer.Add("res_gem", UnityEngine.Random.Range(1, 3) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_gem"));
    }
}
