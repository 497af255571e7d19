/*
 * Interaction adapter for the lumber mill tile. Its one option shows whether lumber production is
 * on; activating it flips the tile's toggle, rebuilds the open interaction menu and explains the
 * next action. The descriptor shows the tile's expected output, which drops to zero while the
 * toggle is off.
 */
using UnityEngine;
public class LumbermillProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {
    public static GameObject lumbermillDescPrefab = null;
    /// <summary>
    /// Same object as tile, typed as the lumber mill; set once in the constructor and read by the
    /// toggle, explanation and descriptor.
    /// </summary>
    private LumberMillTileStruct lumberTile;
    public LumbermillProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
        this.lumberTile = relatedStruct as LumberMillTileStruct;

        if(lumbermillDescPrefab == null)
            lumbermillDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions() {
        BuildingProcessor.BuildingOptionList boxes = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);

        boxes.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CHOP, string.Format(TranslationHandler.Translate("lumber_production_status"),
            (!(this.tile as LumberMillTileStruct).lumberProductionTurnedOn ? TranslationHandler.Translate("off") : TranslationHandler.Translate("on"))
            ), this.ToggleLumber, this.ExplainLumber, false));

        return boxes;
    }

    public void ToggleLumber() {
        // Flip before Refresh so the rebuilt option label and the following explanation both
        // reflect the new state.
        this.lumberTile.lumberProductionTurnedOn = !this.lumberTile.lumberProductionTurnedOn;
        BuildingInteractionMenu.activeMenu.Refresh(this.getBuildingOptions());
        this.ExplainLumber();
    }

    public void ExplainLumber() {
        // The action text offers the opposite of the current state. The description gets level
        // plus one and twice that, e.g. 2 and 4 at level 1.
        ExplainAction(string.Format(!this.lumberTile.lumberProductionTurnedOn ? TranslationHandler.Translate("turn_item_production_on") : TranslationHandler.Translate("turn_item_production_off"), TranslationHandler.Translate("res_lumber")),
            string.Format(TranslationHandler.Translate("lumber_production_description"), (this.tile.buildingLevel + 1), ((this.tile.buildingLevel + 1) * 2)));
    }

    public GameObject getDescriptor() {
        GameObject desc = ColdwildPoolManager.Create(lumbermillDescPrefab, Vector3.zero, Quaternion.identity);
        desc.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(this.tile), this.lumberTile.getGoodsProduced());
        return desc;
    }
}
