/*
 * Interaction logic for a tea gatherer. It offers no actions beyond the menu title, and its
 * descriptor fills the shared generic production display with the tile's title and expected
 * output.
 */
using UnityEngine;

public class TeaGathererProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor 
{
    public static GameObject teaGathererDescPrefab;
    /// <summary>
    /// Lazily loads the shared generic production display prefab into this class's static field.
    /// </summary>
    public TeaGathererProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) 
    { 
        if(TeaGathererProcessor.teaGathererDescPrefab == null)
            TeaGathererProcessor.teaGathererDescPrefab = Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject)) as GameObject; 
    }

    public BuildingOptionList getBuildingOptions()
    {
		return new BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);
	}

	public GameObject getDescriptor()
	{
		GameObject result = ColdwildPoolManager.Create(TeaGathererProcessor.teaGathererDescPrefab, Vector3.zero, Quaternion.identity);
		// Shows the same output that NewDay produces, as reported by getGoodsProduced.
		result.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(tile), tile.getGoodsProduced());
		return result;
	}
}
