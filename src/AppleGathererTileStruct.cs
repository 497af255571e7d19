/*
 * A serializable island tile for apple gatherers. The production preview and the daily production
 * both compute (buildingLevel + 1) × 2 × water bonus, and the preview reports zero while
 * understaffed. NewDay can also double the base amount through the farmer skill, which the preview
 * leaves out.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AppleGathererTileStruct : IslandTileStruct
{
	public AppleGathererTileStruct() : base()
	{
	}

	public AppleGathererTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 2)
	{
	}

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Level 1 with a water bonus of 1.5 previews (1+1) × 2 × 1.5 = 6 apples, rounded to the
        // nearest integer.
        return new ResourceCostHint.ResourceCostRecord[1] { new ResourceCostHint.ResourceCostRecord((peopleAssigned < peopleToOperate) ? 0 : Mathf.RoundToInt(((buildingLevel + 1) * 2) * getWaterBonus()),ResourceCostHint.ResourceCostRecord.resType.item,"res_apple")};
    }

    public override void NewDay(int dayNum)
    {
        if (peopleAssigned >= peopleToOperate)
        {
            //base delivery of 2 is multiplied by (building level+1)
            //chance exists for 2x multiplier at farmer level 1
            int failChance = 0;
            float quantityToAdd = 2f;
            if(Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.FARMER_SKILL_ID].level > 0)
            {
                // The farmer skill's percentage becomes a whole-number chance; 0.25 gives 25.
                failChance = (int)(100 * Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.FARMER_SKILL_ID].getPercentageBasedOnLevelEffects());
            }
            // Range(1, 101) yields 1 to 100, and doubling needs a roll strictly below failChance,
            // so 25 gives a 24% chance. At farmer level 0 the chance stays 0 and doubling never
            // happens.
            if(UnityEngine.Random.Range(1,101) < failChance)
            {
                quantityToAdd *= 2;
            }

            quantityToAdd *= getWaterBonus();

            ProduceResource("res_apple", Mathf.RoundToInt((buildingLevel + 1) * quantityToAdd), true);
        }
    }
}
