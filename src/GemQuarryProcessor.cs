/*
 * Shows a gem quarry tile to the player. The constructor loads one shared descriptor prefab. The
 * option list holds only the formatted title. The descriptor is a pooled display filled with that
 * title and the tile's current output.
 */
using UnityEngine;

public class GemQuarryProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {
	public static GameObject gemQuarryDescPrefab;

	public GemQuarryProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
		if(GemQuarryProcessor.gemQuarryDescPrefab == null) {
			// The prefab sits in a static field, so only the first constructor loads it and later
			// processors reuse it.
			GemQuarryProcessor.gemQuarryDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
		}
	}

	public BuildingOptionList getBuildingOptions() {
		return new BuildingOptionList(BuildingProcessor.FormatTitle(this.tile), this.tile);
	}

	public GameObject getDescriptor() {
		GameObject go = ColdwildPoolManager.Create(GemQuarryProcessor.gemQuarryDescPrefab, Vector3.zero, Quaternion.identity);
		go.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(this.tile), this.tile.getGoodsProduced());
		return go;
	}
}
