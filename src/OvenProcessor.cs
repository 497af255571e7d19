/*
 * Builds the oven's menu with two toggles, one for bricks and one for bread, each showing its
 * current state and an explanation. Toggling flips the flag on the shared OvenTileStruct, rebuilds
 * the menu from getBuildingOptions and then explains the new state.
 */
using UnityEngine;

public class OvenProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{

    public static GameObject ovenDescPrefab;
    OvenTileStruct ovenTile;

    public OvenProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
        // The processor expects an OvenTileStruct, because the as-cast yields null for any other
        // tile type.
        ovenTile = (relatedStruct as OvenTileStruct);
        if (ovenDescPrefab == null) {
            ovenDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
        }
    }

    public BuildingOptionList getBuildingOptions() {

        BuildingOptionList options = new BuildingOptionList(FormatTitle(tile), tile);
        options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.MINE, string.Format(TranslationHandler.Translate("brick_production_status"), (!ovenTile.brickProductionOn ? TranslationHandler.Translate("off") : TranslationHandler.Translate("on"))), ToggleBricks, ExplainBricks));
        
        options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.STORE, string.Format(TranslationHandler.Translate("bread_production_status"), (!ovenTile.breadProductionOn ? TranslationHandler.Translate("off") : TranslationHandler.Translate("on"))), ToggleBread, ExplainBread));
       
        return options;
    }

    public GameObject getDescriptor() {
        GameObject descriptor = ColdwildPoolManager.Create(ovenDescPrefab, Vector3.zero, Quaternion.identity);
        descriptor.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(tile), tile.getGoodsProduced());
        return descriptor;
    }

    public void ToggleBricks() {
        ovenTile.brickProductionOn = !ovenTile.brickProductionOn;
        // Rebuilding the options after the flip makes the status line read the new on/off value.
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        ExplainBricks();
    }

    public void ToggleBread() {
        ovenTile.breadProductionOn = !ovenTile.breadProductionOn;
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        ExplainBread();
    }

    public void ExplainBread() {
        // The title names the action the next toggle would perform, so it offers to turn
        // production on while it is off. The description gets level+1 and four times that: a level
        // 0 oven shows 1 and 4, and level 2 shows 3 and 12.
        ExplainAction(string.Format(!ovenTile.breadProductionOn ? TranslationHandler.Translate("turn_item_production_on") : TranslationHandler.Translate("turn_item_production_off"), TranslationHandler.Translate("res_bread")), string.Format(TranslationHandler.Translate("bread_production_description"), tile.buildingLevel + 1, (tile.buildingLevel + 1) * 4));
    }

    public void ExplainBricks() {
        // The brick text receives twice the level factor, followed by the factor twice more. For
        // example, level 1 gives 4, 2 and 2.
        ExplainAction(string.Format(!ovenTile.brickProductionOn ? TranslationHandler.Translate("turn_item_production_on") : TranslationHandler.Translate("turn_item_production_off"), TranslationHandler.Translate("res_brick")), string.Format(TranslationHandler.Translate("brick_production_description"), (tile.buildingLevel + 1) * 2, tile.buildingLevel + 1, tile.buildingLevel + 1));
    }
}
