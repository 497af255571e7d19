/*
 * Tile state for a forge: two production switches saved after the base tile data, the production
 * figures shown to the player, and daily crafting of iron ingots and glass into the island's
 * storage.
 */
using System;
using UnityEngine;

public class ForgeTileStruct : IslandTileStruct
{
    /// <summary>
    /// Both switches start on; Load overwrites them from the save.
    /// </summary>
    public bool glassProductionOn = true;
    public bool ingotProductionOn = true;

    public ForgeTileStruct()
    {
        //serialization ctor    
    }

    /// <summary>
    /// Needs two assigned people to operate.
    /// </summary>
    public ForgeTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 2 /* 2 peeps needed to operate */)
    {
    }

    /// <inheritdoc />
    public override void Load(System.IO.BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // Read order must match Save: the ingot flag first, then glass.
        ingotProductionOn = reader.ReadBoolean();
        glassProductionOn = reader.ReadBoolean();
    }

    /// <inheritdoc />
    public override void Save(System.IO.BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(ingotProductionOn);
        writer.Write(glassProductionOn);
    }

    /// <inheritdoc />
    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Each good shows 0 when fewer than peopleToOperate people are assigned or its switch is
        // off. Otherwise it shows recipe output × (level + 1), e.g. output 2 at level 1 gives 4.
        return new ResourceCostHint.ResourceCostRecord[] {  new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !ingotProductionOn ? 0 : GetRecipeOutput("res_iron_ingot") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_iron_ingot"),
                                                            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !glassProductionOn ? 0 : GetRecipeOutput("res_glass") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_glass")};
    }

    /// <inheritdoc />
    public override void NewDay(int dayNum)
    {
         if (canOperate())
        {
            // Output goes to the first storage tile on this island; with none, nothing is crafted.
            StorageTileStruct storageTile= Profile.getInstance().activeSession.currentMap.islands[islandId].GetFirstTileWithType(STORAGE_IDENTIFICATOR, false) as StorageTileStruct;
            //keep in mind that no storage on this island or no storing capacity will just cause the item not to be produced silently

            if (storageTile != null)
            {
                if (ingotProductionOn)
                {
                    int extraIngots = 0;
                    // With blacksmithy learned, a roll below the skill percentage adds level + 1
                    // extra ingots. Glassmaking below instead adds exactly 1 extra glass.
                    if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BLACKSMITHY_SKILL_ID].level > 0 &&
                        UnityEngine.Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BLACKSMITHY_SKILL_ID].getPercentageBasedOnLevelEffects())
                    {
                        extraIngots = buildingLevel + 1;
                    }
                    CraftResource("res_iron_ingot", buildingLevel + 1, storageTile.inventory, extraIngots);
                }
                
                if (glassProductionOn)
                {
                    int extraGlass = 0;
                    if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GLASSMAKER_SKILL_ID].level > 0 &&
                        UnityEngine.Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GLASSMAKER_SKILL_ID].getPercentageBasedOnLevelEffects())
                    {
                        extraGlass = 1;
                    }
                    CraftResource("res_glass", buildingLevel + 1, storageTile.inventory, extraGlass);
                }
            }
        }
    }
}
