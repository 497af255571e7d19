/// <summary>
/// Island tile producing wood: on each new day it can operate it yields level plus one wood (level
/// 0 gives 1), and its production report shows that amount only when assigned people reach
/// peopleToOperate, else 0.
/// </summary>
public class LumberjackTileStruct : IslandTileStruct {
    public LumberjackTileStruct() {
    }

    public LumberjackTileStruct(string _buildingType, int _buildingLevel, int _islandId) :
    base(_buildingType, _buildingLevel, _islandId, 2) {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() {
        return new ResourceCostHint.ResourceCostRecord[]{
            new ResourceCostHint.ResourceCostRecord(
                this.peopleAssigned >= this.peopleToOperate ? this.buildingLevel + 1 : 0,
                ResourceCostHint.ResourceCostRecord.resType.item,
                "res_wood"
                )
            };
    }

    public override void NewDay(int dayNum) {
        if(this.canOperate()) {
            this.ProduceResource("res_wood", this.buildingLevel + 1, true);
        }
    }
}
