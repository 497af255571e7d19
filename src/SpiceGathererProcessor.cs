/*
 * Gives the spice gatherer tile an option list with only a title and an info card built from the
 * generic production display, which lists the tile's goods produced. The display prefab is loaded
 * from Resources on the first construction and shared through the static field.
 */
using UnityEngine;

public class SpiceGathererProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor 
{
    public static GameObject spiceGathererDescPrefab;
    public SpiceGathererProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) 
    { 
        if(SpiceGathererProcessor.spiceGathererDescPrefab == null)
            SpiceGathererProcessor.spiceGathererDescPrefab = Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject)) as GameObject; 
    }

    public BuildingOptionList getBuildingOptions()
    {
		// No options are added, so the menu shows only the formatted title.
		return new BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);
	}

	public GameObject getDescriptor()
	{
		GameObject result = ColdwildPoolManager.Create(SpiceGathererProcessor.spiceGathererDescPrefab, Vector3.zero, Quaternion.identity);
		result.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(tile), tile.getGoodsProduced());
		return result;
	}
}
