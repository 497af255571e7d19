/*
 * Holds two on/off flags, saved after the base data. Each day an operating workshop crafts every
 * enabled item in a batch of level + 1 into the inventory of the island's first storage tile; with
 * no storage, nothing is crafted. The hint reports the recipe output × (level + 1) for each item,
 * or 0 when the workshop is understaffed or that item is switched off.
 */
using System.IO;

// Crafts gears from iron ingots and bottles from glass (MerchantCraftingRecipes) into the island's storage
public class ToolWorkshopTileStruct : IslandTileStruct
{
    /// <summary>
    /// Both flags start on, so a new workshop produces both items.
    /// </summary>
    public bool gearProductionOn = true;
    public bool bottleProductionOn = true;

    public ToolWorkshopTileStruct() : base() { }

    public ToolWorkshopTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 2)
    {
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // Read in the same order Save writes them, right after the base fields; changing either
        // order breaks loading of existing saves.
        gearProductionOn = reader.ReadBoolean();
        bottleProductionOn = reader.ReadBoolean();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(gearProductionOn);
        writer.Write(bottleProductionOn);
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // For example, a recipe output of 2 at level 1 gives 2 × 2 = 4 gears in the hint.
        return new ResourceCostHint.ResourceCostRecord[] {
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !gearProductionOn ? 0 : GetRecipeOutput("res_gear") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_gear"),
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !bottleProductionOn ? 0 : GetRecipeOutput("res_bottle") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_bottle")
        };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            StorageTileStruct storage = Profile.getInstance().activeSession.currentMap.islands[islandId].GetFirstTileWithType(STORAGE_IDENTIFICATOR, false) as StorageTileStruct;

            if (storage != null)
            {
                if (gearProductionOn)
                {
                    CraftResource("res_gear", buildingLevel + 1, storage.inventory);
                }

                if (bottleProductionOn)
                {
                    CraftResource("res_bottle", buildingLevel + 1, storage.inventory);
                }
            }
        }
    }
}
