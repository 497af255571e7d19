/*
 * Sand mine tile whose daily sand output grows by SAND_PER_LEVEL per building level;
 * getGoodsProduced reports that amount for display and NewDay actually produces it.
 */
using UnityEngine;


[System.Serializable]
public class SandMineTileStruct : IslandTileStruct 
{
    // a level's daily yield feeds one glass recipe (5 sand) of a forge of the same level
    public const int SAND_PER_LEVEL = 5;

	#region Constructors
	public SandMineTileStruct(): base() { }
	public SandMineTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 2) { }
	#endregion

    #region Game Logic
    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Shows 0 until peopleToOperate people are assigned; otherwise level 0 yields 5 and level
        // 2 yields 15.
        return new ResourceCostHint.ResourceCostRecord[] 
        { 
            new ResourceCostHint.ResourceCostRecord( (peopleAssigned < peopleToOperate ? 0: (buildingLevel + 1) * SAND_PER_LEVEL),
                                                     ResourceCostHint.ResourceCostRecord.resType.item,
                                                     "res_sand")
        };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            int adjust = 0;
            // With the captain's mine supervisor skill learned, a roll below its level-based
            // percentage adds one extra sand for that day.
            if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].level > 0 && Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].getPercentageBasedOnLevelEffects())
                adjust = 1;
            // E.g. a level 1 mine with a successful skill roll produces 2 * 5 + 1 = 11 sand.
            ProduceResource("res_sand", (buildingLevel + 1) * SAND_PER_LEVEL + adjust, true);
        }
    }
    #endregion
}
