/*
 * Stone quarry tile. It produces buildingLevel + 1 stone each day while it can operate. A mine
 * supervisor skill can add one more stone on a lucky roll.
 */
using UnityEngine;


[System.Serializable]
public class StoneQuarryTileStruct : IslandTileStruct 
{
	#region Constructors
	public StoneQuarryTileStruct(): base() { }
	/// <summary>
	/// Passes 2 to the base constructor as its fourth argument.
	/// </summary>
	public StoneQuarryTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 2) { }
	#endregion

    #region Game Logic
    /// <summary>
    /// Preview output: 0 when fewer people are assigned than needed, otherwise buildingLevel + 1,
    /// so level 2 shows 3 stone.
    /// </summary>
    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        return new ResourceCostHint.ResourceCostRecord[] 
        { 
            new ResourceCostHint.ResourceCostRecord( (peopleAssigned < peopleToOperate ? 0: buildingLevel + 1),
                                                     ResourceCostHint.ResourceCostRecord.resType.item,
                                                     "res_stone")
        };
    }

    /// <summary>
    /// Runs once per day and produces nothing when canOperate() is false.
    /// </summary>
    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            int adjust = 0;
            // The bonus needs the skill to have at least one level and a roll in [0, 1] below its
            // percentage. A percentage of 0.25 adds the extra stone on about a quarter of days.
            if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].level > 0 && Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].getPercentageBasedOnLevelEffects())
                adjust = 1;
            ProduceResource("res_stone", buildingLevel + 1 + adjust);
        }
    }
    #endregion
}
