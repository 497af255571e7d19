/*
 * Interaction logic for a stone quarry. It offers no actions beyond the menu title, and its
 * descriptor shows the shared generic production display filled with the tile's title and expected
 * output.
 */
using UnityEngine;

public class StoneQuarryProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor 
{
    public static GameObject stoneQuarryDescPrefab;
    /// <summary>
    /// Lazily loads the generic production display prefab into a static field shared by all quarry
    /// processors.
    /// </summary>
    public StoneQuarryProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) 
    { 
        if(StoneQuarryProcessor.stoneQuarryDescPrefab == null)
            StoneQuarryProcessor.stoneQuarryDescPrefab = Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject)) as GameObject; 
    }

    public BuildingOptionList getBuildingOptions()
    {
		// The list contains only the title, so the menu has no options to choose from.
		return new BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);
	}

	public GameObject getDescriptor()
	{
		GameObject result = ColdwildPoolManager.Create(StoneQuarryProcessor.stoneQuarryDescPrefab, Vector3.zero, Quaternion.identity);
		// Shows the preview from getGoodsProduced, which never includes the supervisor bonus
		// applied in NewDay.
		result.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(tile), tile.getGoodsProduced());
		return result;
	}
}
