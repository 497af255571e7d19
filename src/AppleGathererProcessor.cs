/*
 * Supplies the menu and info panel for an apple gatherer building. The menu holds only the
 * formatted title and no options. The descriptor reuses the generic production display, filled
 * with the tile's produced-goods list. The prefab is loaded once into a static field.
 */
using UnityEngine;

public class AppleGathererProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
	public static GameObject appleGathererDescPrefab;
	public AppleGathererProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
		if(appleGathererDescPrefab == null)
		{
			appleGathererDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
		}
	}

	public BuildingOptionList getBuildingOptions()
	{
		return new BuildingOptionList(FormatTitle(tile), tile);
	}

	public GameObject getDescriptor()
	{
		GameObject descriptor = ColdwildPoolManager.Create(appleGathererDescPrefab, Vector3.zero, Quaternion.identity);
		descriptor.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(tile), tile.getGoodsProduced());
		return descriptor;
	}
}
