/*
 * Oven tile data with separate on/off flags for bricks and bread, both starting on. It saves the
 * flags after the base fields and reports expected output. Each new day it crafts into the
 * island's first storage tile.
 */
using UnityEngine;
using System.IO;

public class OvenTileStruct : IslandTileStruct {
    public bool brickProductionOn = true;
    public bool breadProductionOn = true;

    public OvenTileStruct():base() { }

    public OvenTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 2)
    {

    }

    /// <summary>
    /// Read order must match Save: base fields, then the brick flag, then the bread flag.
    /// </summary>
    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        brickProductionOn = reader.ReadBoolean();
        breadProductionOn = reader.ReadBoolean();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(this.brickProductionOn);
        writer.Write(this.breadProductionOn);
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Each product reports zero when staffing is below peopleToOperate or its flag is off.
        // Otherwise it reports the recipe output times level+1, so an output of 2 at level 1 shows
        // 4.
        return new ResourceCostHint.ResourceCostRecord[] {
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !brickProductionOn ? 0 : IslandTileStruct.GetRecipeOutput("res_brick", "") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_brick"),
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !breadProductionOn ? 0 : IslandTileStruct.GetRecipeOutput("res_bread", "") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_bread")
        };
    }

	public override void NewDay(int dayNum) {
		if (canOperate ()) {
            // Without a storage tile on the island, nothing is crafted that day, even with
            // production on.
            StorageTileStruct storage = Profile.getInstance().activeSession.currentMap.islands [islandId].GetFirstTileWithType(STORAGE_IDENTIFICATOR) as StorageTileStruct;

            if (storage != null)
            {
                if (brickProductionOn)
                {
                    CraftResource("res_brick", buildingLevel + 1, storage.inventory);
                }

                if (breadProductionOn)
                {
                    int extraAmount = 0;
                    // The baker bonus needs the skill above level 0 and then a uniform roll below
                    // the skill's percentage. A percentage of 0.3 succeeds on roughly three days
                    // in ten.
                    if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BAKER_SKILL_ID].level > 0) {
                        if (Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BAKER_SKILL_ID].getPercentageBasedOnLevelEffects())
                        {
                            // The bonus is twice the level factor, so a level 1 oven passes 2 as
                            // the amount and 4 as the extra.
                            extraAmount = ((buildingLevel + 1) * 2);
                        }
                    }
                    CraftResource("res_bread", buildingLevel + 1, storage.inventory, extraAmount);
                }
            }
        }
    }

}
