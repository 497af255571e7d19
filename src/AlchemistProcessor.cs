/*
 * Drives the alchemist building's interaction menu, with one option each for medicine and juice
 * production, and builds its production descriptor. A toggle flips the flag on the alchemist tile,
 * rebuilds the active menu from getBuildingOptions, and then shows the matching explanation, so
 * the label and the text reflect the new state.
 */
using UnityEngine;

public class AlchemistProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    AlchemistTileStruct alchemistTile;

    public static GameObject alchemistDescPrefab;

    public AlchemistProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // The cast gives null when the struct is of another type.
        alchemistTile = relatedStruct as AlchemistTileStruct;

        // The prefab is loaded once and shared by every alchemist processor through the static
        // field.
        if (alchemistDescPrefab == null)
        {
            alchemistDescPrefab = Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject)) as GameObject;
        }
    }

    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList retVal = new BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);

        retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("medicine_production_status"), (alchemistTile.medicineProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off"))), ToggleMedicine, ExplainMedicine));
        retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.LIQUIDS, string.Format(TranslationHandler.Translate("juice_production_status"), (alchemistTile.juiceProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off"))), ToggleJuice, ExplainJuice));

        return retVal;
    }

    public GameObject getDescriptor()
    {
        GameObject retVal = ColdwildPoolManager.Create(alchemistDescPrefab, Vector3.zero, Quaternion.identity);
        retVal.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(tile), tile.getGoodsProduced());
        return retVal;
    }

    public void ToggleMedicine()
    {
        alchemistTile.medicineProductionOn = !alchemistTile.medicineProductionOn;
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        ExplainMedicine();
    }

    public void ToggleJuice()
    {
        alchemistTile.juiceProductionOn = !alchemistTile.juiceProductionOn;
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        ExplainJuice();
    }

    public void ExplainMedicine()
    {
        // The level-based numbers are (level+1)*2 and three times level+1; for example,
        // buildingLevel 2 gives 6, 3, 3, 3.
        ExplainAction(string.Format((!alchemistTile.medicineProductionOn ? TranslationHandler.Translate("turn_item_production_on") : TranslationHandler.Translate("turn_item_production_off")), TranslationHandler.Translate("res_medicine")),
                            string.Format(TranslationHandler.Translate("medicine_production_description"), (tile.buildingLevel + 1) * 2, tile.buildingLevel + 1, tile.buildingLevel + 1, tile.buildingLevel + 1));
    }

    public void ExplainJuice()
    {
        // Here the numbers are (level+1)*3 and twice level+1; for example, buildingLevel 1 gives
        // 6, 2, 2.
        ExplainAction(string.Format((!alchemistTile.juiceProductionOn ? TranslationHandler.Translate("turn_item_production_on") : TranslationHandler.Translate("turn_item_production_off")), TranslationHandler.Translate("res_apple_juice")),
                            string.Format(TranslationHandler.Translate("juice_production_description"), (tile.buildingLevel + 1) * 3, tile.buildingLevel + 1, tile.buildingLevel + 1));
    }
}
