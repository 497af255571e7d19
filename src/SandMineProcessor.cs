/*
 * Supplies the sand mine's building menu and info panel. The panel prefab is loaded once into a
 * static field on the first construction, and each descriptor is a pooled copy filled with the
 * title and the tile's produced goods.
 */
using UnityEngine;

public class SandMineProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor 
{
    public static GameObject sandMineDescPrefab;
    public SandMineProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) 
    { 
        if(SandMineProcessor.sandMineDescPrefab == null)
            SandMineProcessor.sandMineDescPrefab = Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject)) as GameObject; 
    }

    public BuildingOptionList getBuildingOptions()
    {
		return new BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);
	}

	public GameObject getDescriptor()
	{
		GameObject result = ColdwildPoolManager.Create(SandMineProcessor.sandMineDescPrefab, Vector3.zero, Quaternion.identity);
		// Init gets the current getGoodsProduced result, so an understaffed mine shows zero
		// output.
		result.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(tile), tile.getGoodsProduced());
		return result;
	}
}
