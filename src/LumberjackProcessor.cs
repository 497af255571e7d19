/*
 * Interaction adapter for a production building. The first construction loads the shared display
 * prefab into a static field. The option list carries only the formatted title, and the descriptor
 * is a pooled copy of that prefab initialised with the tile's title and getGoodsProduced records.
 */
using UnityEngine;
public class LumberjackProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {
    public static GameObject lumberjackDescPrefab = null;
    public LumberjackProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
        if(lumberjackDescPrefab == null)
            lumberjackDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions() {
        return new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
    }

    public GameObject getDescriptor() {
        GameObject desc = ColdwildPoolManager.Create(lumberjackDescPrefab, Vector3.zero, Quaternion.identity);
        desc.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(this.tile), this.tile.getGoodsProduced());
        return desc;
    }
}
