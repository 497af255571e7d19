/*
 * Menu and info card for the tool workshop. Two options show whether gear and bottle production
 * are on, and each one toggles its flag. A toggle flips the flag on the tile, rebuilds the menu so
 * the label reads the new state, then shows the explanation. The tile is kept as its typed struct
 * to reach those flags, and the descriptor prefab is loaded once into a static field.
 */
using UnityEngine;

public class ToolWorkshopProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    ToolWorkshopTileStruct workshopTile;

    public static GameObject toolWorkshopDescPrefab;

    public ToolWorkshopProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // Typed view of the same struct, used for reading and flipping the two production flags.
        workshopTile = relatedStruct as ToolWorkshopTileStruct;

        if (toolWorkshopDescPrefab == null)
        {
            toolWorkshopDescPrefab = Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject)) as GameObject;
        }
    }

    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList retVal = new BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);

        // The label is the translated status with the on or off word placed in it. Tapping the
        // option runs ToggleGears, and ExplainGears is passed as the second callback.
        retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.BUILD, string.Format(TranslationHandler.Translate("gear_production_status"), (workshopTile.gearProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off"))), ToggleGears, ExplainGears));
        retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.LIQUIDS, string.Format(TranslationHandler.Translate("bottle_production_status"), (workshopTile.bottleProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off"))), ToggleBottles, ExplainBottles));

        return retVal;
    }

    public GameObject getDescriptor()
    {
        GameObject retVal = ColdwildPoolManager.Create(toolWorkshopDescPrefab, Vector3.zero, Quaternion.identity);
        retVal.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(tile), tile.getGoodsProduced());
        return retVal;
    }

    public void ToggleGears()
    {
        workshopTile.gearProductionOn = !workshopTile.gearProductionOn;
        // Refresh is given a freshly built list, because each option's label is fixed when the
        // option is created.
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        ExplainGears();
    }

    public void ToggleBottles()
    {
        workshopTile.bottleProductionOn = !workshopTile.bottleProductionOn;
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        ExplainBottles();
    }

    public void ExplainGears()
    {
        // The title offers the opposite of the current state, so while production is on it reads
        // as turning it off. The description gets level + 1 and (level + 1) × 3; for example,
        // level 2 gives 3 and 9.
        ExplainAction(string.Format((!workshopTile.gearProductionOn ? TranslationHandler.Translate("turn_item_production_on") : TranslationHandler.Translate("turn_item_production_off")), TranslationHandler.Translate("res_gear")),
                            string.Format(TranslationHandler.Translate("gear_production_description"), tile.buildingLevel + 1, (tile.buildingLevel + 1) * 3));
    }

    public void ExplainBottles()
    {
        // Same as ExplainGears, with the bottle flag and texts.
        ExplainAction(string.Format((!workshopTile.bottleProductionOn ? TranslationHandler.Translate("turn_item_production_on") : TranslationHandler.Translate("turn_item_production_off")), TranslationHandler.Translate("res_bottle")),
                            string.Format(TranslationHandler.Translate("bottle_production_description"), tile.buildingLevel + 1, (tile.buildingLevel + 1) * 3));
    }
}
