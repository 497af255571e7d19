/*
 * A wheat farm tile that needs 3 assigned people and yields (level + 1) × 7 wheat per day, scaled
 * by the island's water bonus and rounded. getGoodsProduced reports this amount for display and
 * gives 0 when understaffed; NewDay produces it when canOperate allows.
 */
using UnityEngine;


[System.Serializable]
public class WheatFarmTileStruct : IslandTileStruct 
{
    // a level's daily harvest feeds one flour recipe (7 wheat) of a windmill of the same level
    public const int WHEAT_PER_LEVEL = 7;

	#region Constructors
	public WheatFarmTileStruct(): base() { }
	public WheatFarmTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 3) { }
	#endregion

    #region Game Logic
    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Example: level 1 with a water bonus of 2.0 gives round(2 × 7 × 2.0) = 28 wheat.
        return new ResourceCostHint.ResourceCostRecord[] 
        { 
            new ResourceCostHint.ResourceCostRecord( (peopleAssigned < peopleToOperate ? 0: Mathf.RoundToInt((buildingLevel + 1) * WHEAT_PER_LEVEL * getWaterBonus())),
                                                     ResourceCostHint.ResourceCostRecord.resType.item,
                                                     "res_wheat")
        };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            ProduceResource("res_wheat", Mathf.RoundToInt((buildingLevel + 1) * WHEAT_PER_LEVEL * getWaterBonus()), true);
        }
    }
    #endregion
}
