/*
 * A building tile that holds two production switches and each day crafts medicine and apple juice
 * into the first storage on its island. Save writes the switches after the base fields, and Load
 * reads them back in the same order. getGoodsProduced reports what a day yields: the recipe output
 * times buildingLevel+1, or 0 when the tile is understaffed or the switch is off.
 */
using System.IO;

// Brews medicine (tea, spices, bottle) and apple juice (apples, bottle) from the island's storage (MerchantCraftingRecipes)
public class AlchemistTileStruct : IslandTileStruct
{
    public bool medicineProductionOn = true;
    public bool juiceProductionOn = true;

    public AlchemistTileStruct() : base() { }

    public AlchemistTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 2)
    {
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // The read order must match the write order in Save, with medicine first and then juice.
        medicineProductionOn = reader.ReadBoolean();
        juiceProductionOn = reader.ReadBoolean();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(medicineProductionOn);
        writer.Write(juiceProductionOn);
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // For example, at buildingLevel 1 with a recipe output of 2, the tile reports 4 medicine;
        // with fewer people than peopleToOperate, it reports 0 for both goods.
        return new ResourceCostHint.ResourceCostRecord[] {
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !medicineProductionOn ? 0 : GetRecipeOutput("res_medicine") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_medicine"),
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !juiceProductionOn ? 0 : GetRecipeOutput("res_apple_juice") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_apple_juice")
        };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            // When the island has no storage tile, nothing is crafted that day.
            StorageTileStruct storage = Profile.getInstance().activeSession.currentMap.islands[islandId].GetFirstTileWithType(STORAGE_IDENTIFICATOR, false) as StorageTileStruct;

            if (storage != null)
            {
                if (medicineProductionOn)
                {
                    CraftResource("res_medicine", buildingLevel + 1, storage.inventory);
                }

                if (juiceProductionOn)
                {
                    CraftResource("res_apple_juice", buildingLevel + 1, storage.inventory);
                }
            }
        }
    }
}
