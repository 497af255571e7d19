/*
 * Shows an iron quarry's title and production figure and offers no actions; the tile struct
 * produces iron each day the quarry can operate. The processor's option list holds only the title,
 * and the descriptor passes getGoodsProduced to a generic production display. IronQuarryTileStruct
 * produces buildingLevel plus one iron, with a chance of one more from the mine supervisor skill.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class IronQuarryProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
	public static GameObject ironQuarryDescPrefab;

    public IronQuarryProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
		if (ironQuarryDescPrefab == null)
		{
			// A generic production display prefab, loaded once and shared by all quarry
			// processors.
			ironQuarryDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
		}
    }

    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList bos = new BuildingOptionList(FormatTitle(tile), tile);
        return bos;
    }

	public GameObject getDescriptor()
	{
		GameObject descriptionObj = ColdwildPoolManager.Create(ironQuarryDescPrefab, Vector3.zero, Quaternion.identity);
		descriptionObj.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(tile), tile.getGoodsProduced());
		return descriptionObj;
	}
}

public class IronQuarryTileStruct : IslandTileStruct
{
    public IronQuarryTileStruct()
    {

    }

    public IronQuarryTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 3)
    {

    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Displayed output is 0 while fewer than peopleToOperate are assigned, and it leaves out
        // the possible skill bonus.
        return new ResourceCostHint.ResourceCostRecord[]
        {
            new ResourceCostHint.ResourceCostRecord(peopleAssigned >= peopleToOperate ? (buildingLevel + 1) : 0, ResourceCostHint.ResourceCostRecord.resType.item, "res_iron")
        };
    }

    public override void NewDay(int dayNum)
    {

        if (canOperate())
        {
            int bonus = 0;
            if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].level > 0)
            {
                // The skill percentage is the chance of one extra; at 0.3, a level 1 quarry yields
                // 2 iron, or 3 iron 30 percent of the time.
                if (UnityEngine.Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].getPercentageBasedOnLevelEffects())
                {
                    bonus = 1;
                }
            }
            ProduceResource("res_iron", buildingLevel + 1 + bonus);
        }
    }
}
