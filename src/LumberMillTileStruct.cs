/*
 * Island tile for a building that, on each day it can operate with its production toggle on,
 * crafts lumber into the island's first storage tile. The toggle is saved after the base tile
 * data, and switching it off also zeroes the reported output.
 */
using System.IO;
public class LumberMillTileStruct : IslandTileStruct {
    public bool lumberProductionTurnedOn = true;

    public LumberMillTileStruct() {
    }

    public LumberMillTileStruct(string _buildingType, int _buildingLevel, int _islandId) :
    base(_buildingType, _buildingLevel, _islandId, 2) {
    }

    /// <summary>
    /// Must read in the same order Save writes: base fields first, then the toggle bool.
    /// </summary>
    public override void Load(BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        this.lumberProductionTurnedOn = reader.ReadBoolean();
    }

    public override void Save(BinaryWriter writer) {
        base.Save(writer);
        writer.Write(this.lumberProductionTurnedOn);
    }

    public override void NewDay(int dayNum) {
        if(this.canOperate()) {
            if(!this.lumberProductionTurnedOn) return;

            // Without a storage tile on the island, nothing is crafted that day.
            StorageTileStruct storage = Profile.getInstance().activeSession.currentMap.islands[this.islandId].GetFirstTileWithType(STORAGE_IDENTIFICATOR, false) as StorageTileStruct;
            if(storage != null)
                CraftResource("res_lumber", this.buildingLevel + 1, storage.inventory, 0);
        }
    }

    /// <summary>
    /// Reports zero when understaffed or switched off. Otherwise it is the recipe output times
    /// level plus one, e.g. output 2 at level 1 gives 4.
    /// </summary>
    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() {
        return new ResourceCostHint.ResourceCostRecord[] {
            new ResourceCostHint.ResourceCostRecord(
                (this.peopleAssigned < this.peopleToOperate || !this.lumberProductionTurnedOn ? 0 : GetRecipeOutput("res_lumber") * (buildingLevel + 1)),
                ResourceCostHint.ResourceCostRecord.resType.item,
                "res_lumber")
        };
    }
}
