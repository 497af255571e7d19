/*
 * Interaction logic for a stone mine tile. Each mine offers one of two actions. If scouting is
 * possible, it offers to collect a pre-rolled stack of stone. Otherwise it offers to mine with
 * pickaxes, which uses up the daily action and some pickaxe durability. The description prefab is
 * loaded once into a static field and reused by every instance.
 */
using UnityEngine;

public class StoneMineProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor 
{
    public static GameObject stoneMineDescriptionPrefab;
    private const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.IRON_PICKAXES;
    private const float DURABILITY_TAKEN = 0.17f;

    private ResourceContainer scoutedItemContainer;

    /// <summary>
    /// The scouted stack is rolled here, once per processor, so reopening the menu on the same
    /// processor shows the same amount.
    /// </summary>
    public StoneMineProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) 
    { 
        if (canScout())
            GenerateScoutedItems();

        // Loaded lazily on first construction and kept in a static field; later instances skip the
        // Resources.Load call.
        if(StoneMineProcessor.stoneMineDescriptionPrefab == null)
            StoneMineProcessor.stoneMineDescriptionPrefab = Resources.Load("buildinginfo/stoneMine", typeof(GameObject)) as GameObject;
    }

    /// <summary>
    /// Scouting takes priority. The pickaxe mining option is checked only when canScout() is false,
    /// and each branch adds its option only if its validity check returns true.
    /// </summary>
    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList result = new BuildingOptionList(TranslationHandler.Translate("stone_mine_welcome_header"), tile);

        if(canScout())
        {
            if(scoutingValidityPassed(result, scoutedItemContainer))
                result.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), () =>
                {
                    StartExplorationGathering(scoutedItemContainer);
                }));
        }
        else if(gatheringValiditypassed(result, "res_stone", ShipData.SHIP_ADDON.IRON_PICKAXES, ShipData.SHIP_ADDON.STEEL_PICKAXES, ShipData.SHIP_ADDON.STURDY_PICKAXES))
                result.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_mining_stone"), StartMining));
        
        return result;
    }

    /// <summary>
    /// Takes a pooled instance of the shared prefab and sets its first TextMeshPro text to the
    /// translated stone label.
    /// </summary>
    public GameObject getDescriptor()
    {
        GameObject result = ColdwildPoolManager.Create(StoneMineProcessor.stoneMineDescriptionPrefab, Vector3.zero, Quaternion.identity);
        result.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_stone");
        return result;
    }

    /// <summary>
    /// The menu closes first and the work runs in its callback. Nothing happens if today's action
    /// is already taken. Pickaxes are tried in the order iron, steel, sturdy. A tier is tried only
    /// when the one before it was not found, and each tier costs half the durability of the one
    /// before. For example, with a durability skill percentage of 0.2, the costs are 0.136, 0.068
    /// and 0.034. Every tier gathers with the same arguments.
    /// </summary>
    public void StartMining()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            if(!Profile.getInstance().activeSession.dailyActionTaken)
            {
                ShipData.ModuleUseResponse result = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.IRON_PICKAXES, DURABILITY_TAKEN * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                if(result.modulefound)
                {
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_stone", 5, 1, 1, result); 
                }
                else 
                {
                     // Steel pickaxes cost DURABILITY_TAKEN / 2 before the skill reduction.
                     result = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.STEEL_PICKAXES, DURABILITY_TAKEN / 2 * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                    if (result.modulefound)
                    {
						LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_stone", 5, 1, 1, result);
					}
                    else
                    {
                        // Sturdy pickaxes cost DURABILITY_TAKEN / 4. If this tier is missing too,
                        // nothing is gathered.
                        result = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.STURDY_PICKAXES, DURABILITY_TAKEN / 4 * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                        if(result.modulefound)
							LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_stone", 5, 1, 1, result);
						}
					}
                }
        });
    }

    /// <summary>
    /// Integer Random.Range excludes its upper bound, so the base roll is 1 to 4; a gatherer skill
    /// level of 2 gives 3 to 6 stone.
    /// </summary>
    public void GenerateScoutedItems()
    {
        this.scoutedItemContainer = new ResourceContainer(1);
        this.scoutedItemContainer.Add("res_stone", UnityEngine.Random.Range(1,5) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_stone"));
    }
}
