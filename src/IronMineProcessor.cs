/*
 * Drives the interaction for an iron mine tile in one of two modes, chosen by canScout. In
 * scouting mode the constructor rolls a one-slot container of iron, and the menu offers to gather
 * it through StartExplorationGathering. Otherwise the menu offers mining when
 * gatheringValiditypassed accepts any of the iron, steel or sturdy pickaxe modules. StartMining
 * closes the menu and, unless today's action is already taken, wears the first pickaxe found in
 * iron, steel, sturdy order and gathers iron with it. The wear amount is scaled down by the
 * captain's tool durability skill.
 */
using System.IO;
using UnityEngine;

public class IronMineProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject ironMineDescriptionPrefab;

    ResourceContainer scoutedItemContainer;
	/// <summary>
	/// Base wear per use for iron pickaxes; steel takes half and sturdy a quarter of it.
	/// </summary>
	const float DURABILITY_TAKEN = 0.20f;
    const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.IRON_PICKAXES;

	public IronMineProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // Rolled once per processor instance, so the scouted amount stays fixed for this
        // processor's lifetime.
        if (canScout())
        {
            GenerateScoutedItems();
        }
		if (ironMineDescriptionPrefab == null)
		{
			ironMineDescriptionPrefab = (GameObject)Resources.Load("buildinginfo/ironMine", typeof(GameObject));
		}
    }


    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList bos = new BuildingOptionList(TranslationHandler.Translate("iron_mine_welcome_header"), tile);
        if (canScout())
        {
            if (scoutingValidityPassed(bos, scoutedItemContainer))
            {
                // The gather option is added only when the scouting check passes, and it gathers
                // from the container rolled earlier.
                bos.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), delegate
                {
                    StartExplorationGathering(scoutedItemContainer);
                }));
            }
        }
        else
        {
            if (gatheringValiditypassed(bos, "res_iron", ShipData.SHIP_ADDON.IRON_PICKAXES, ShipData.SHIP_ADDON.STEEL_PICKAXES, ShipData.SHIP_ADDON.STURDY_PICKAXES))
            {
                bos.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_mining_iron"), StartMining));
            }
        }
        return bos;
    }

    public GameObject getDescriptor()
    {
        GameObject descriptionObj = ColdwildPoolManager.Create(ironMineDescriptionPrefab, Vector3.zero, Quaternion.identity);
        descriptionObj.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_iron");
        return descriptionObj;
    }

    public void StartMining()
    {
        // The mining work runs in the close callback, so the daily-action check happens after the
        // menu has closed.
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate
        {
            if (!Profile.getInstance().activeSession.dailyActionTaken)
            {
                // Wear is the base times one minus the skill percentage; at 0.5 the iron pickaxe
                // loses 0.1, steel 0.05 and sturdy 0.025.
                ShipData.ModuleUseResponse mdr = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.IRON_PICKAXES, DURABILITY_TAKEN * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                if (mdr.modulefound)
                {
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_iron", 3, 1, 1, mdr);
                    // Returning here means only the first pickaxe found loses durability.
                    return;
                }
                mdr = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.STEEL_PICKAXES, DURABILITY_TAKEN/2 * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                if (mdr.modulefound)
                {
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_iron", 3, 1, 1, mdr);
                    return;
                }
                // If none of the three pickaxes is found, no gathering starts.
                mdr = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.STURDY_PICKAXES, DURABILITY_TAKEN/4 * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                if (mdr.modulefound)
                {
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_iron", 3, 1, 1, mdr);
                    return;
                }
            }
        });
    }

    public void GenerateScoutedItems()
    {
        scoutedItemContainer = new ResourceContainer(1);
        // Random.Range with ints excludes its upper bound, so the roll is 1 to 3; with gatherer
        // skill level 2 the container holds 3 to 5 iron.
        scoutedItemContainer.Add("res_iron", UnityEngine.Random.Range(1, 4) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_iron"));
    }
}
