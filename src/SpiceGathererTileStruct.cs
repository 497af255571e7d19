/*
 * A spice gatherer tile. On each new day it can operate, it adds spices: (level + 1) × 3, scaled
 * by the water bonus and rounded. The production hint uses the same formula.
 */
using UnityEngine;


[System.Serializable]
public class SpiceGathererTileStruct : IslandTileStruct 
{
	#region Constructors
	public SpiceGathererTileStruct(): base() { }
	public SpiceGathererTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 4) { }
	#endregion

    #region Game Logic
    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Reports 0 while fewer people are assigned than needed. For example, level 1 with a water
        // bonus of 1.5 gives round(2 × 3 × 1.5) = 9.
        return new ResourceCostHint.ResourceCostRecord[] 
        { 
            new ResourceCostHint.ResourceCostRecord( (peopleAssigned < peopleToOperate ? 0: Mathf.RoundToInt((buildingLevel + 1) * 3 * getWaterBonus())),
                                                     ResourceCostHint.ResourceCostRecord.resType.item,
                                                     "res_spices")
        };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            ProduceResource("res_spices", Mathf.RoundToInt((buildingLevel + 1) * 3 * getWaterBonus()), true);
        }
    }
    #endregion
}
