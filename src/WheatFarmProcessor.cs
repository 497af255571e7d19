/*
 * Gives the wheat farm's menu and descriptor. The menu holds only the title and no actions. The
 * descriptor is the shared production display, loaded once into a static field and filled with the
 * farm's title and its current output from getGoodsProduced.
 */
using UnityEngine;

public class WheatFarmProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor 
{
    public static GameObject wheatFarmDescPrefab;
    public WheatFarmProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) 
    { 
        if(WheatFarmProcessor.wheatFarmDescPrefab == null)
            WheatFarmProcessor.wheatFarmDescPrefab = Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject)) as GameObject; 
    }

    public BuildingOptionList getBuildingOptions()
    {
		return new BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);
	}

	public GameObject getDescriptor()
	{
		GameObject result = ColdwildPoolManager.Create(WheatFarmProcessor.wheatFarmDescPrefab, Vector3.zero, Quaternion.identity);
		result.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(tile), tile.getGoodsProduced());
		return result;
	}
}
