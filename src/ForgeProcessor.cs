/*
 * Forge building handler: two menu options switch iron-ingot and glass production on or off on the
 * linked ForgeTileStruct, and each one is explained with numbers scaled by building level.
 */
using UnityEngine;

public class ForgeProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    ForgeTileStruct forgeTile;

    public static GameObject forgeDescPrefab;

    /// <inheritdoc />
    public ForgeProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // The related struct must be a ForgeTileStruct; otherwise the as-cast yields null, and
        // every option and toggle reads forgeTile.
        forgeTile = relatedStruct as ForgeTileStruct;

        if (forgeDescPrefab == null)
        {
            forgeDescPrefab = Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject)) as GameObject;
        }
    }

    /// <inheritdoc />
    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList retVal = new BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);

        retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.MINE, string.Format(TranslationHandler.Translate("iron_ingot_production_status"), (forgeTile.ingotProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")) ), ToggleIron, ExplainIron));
        retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.REFUEL, string.Format(TranslationHandler.Translate("glass_production_status"), (forgeTile.glassProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off"))), ToggleGlass, ExplainGlass));

        return retVal;
    }

    /// <inheritdoc />
    public GameObject getDescriptor()
    {
        GameObject retVal = ColdwildPoolManager.Create(forgeDescPrefab, Vector3.zero, Quaternion.identity);

        ProductionBuildingDisplay display = retVal.GetComponentInChildren<ProductionBuildingDisplay>();
        display.Init(BuildingProcessor.FormatTitle(tile), tile.getGoodsProduced());

        return retVal;
    }
    
    /// <summary>
    /// Flips the flag and rebuilds the menu with fresh options so the on/off label updates. The
    /// explanation that follows then offers the opposite action.
    /// </summary>
    public void ToggleGlass()
    {
        forgeTile.glassProductionOn = !forgeTile.glassProductionOn;

        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        ExplainGlass();
    }

    public void ToggleIron()
    {
        forgeTile.ingotProductionOn = !forgeTile.ingotProductionOn;

        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        ExplainIron();
    }

    /// <summary>
    /// The action text names the next toggle. The description receives (level + 1) × 2 and level +
    /// 1, e.g. 2 and 1 at level 0.
    /// </summary>
    public void ExplainIron()
    {
        ExplainAction( string.Format( (!forgeTile.ingotProductionOn ? TranslationHandler.Translate("turn_item_production_on") : TranslationHandler.Translate("turn_item_production_off")),
                            TranslationHandler.Translate("res_iron_ingot")),
                            string.Format(TranslationHandler.Translate("iron_ingot_production_description"), (tile.buildingLevel + 1) * 2, tile.buildingLevel + 1));
    }

    /// <summary>
    /// Same layout for glass, using (level + 1) × 5 and (level + 1) × 2, e.g. 10 and 4 at level 1.
    /// </summary>
    public void ExplainGlass()
    {
        ExplainAction(string.Format((!forgeTile.glassProductionOn ? TranslationHandler.Translate("turn_item_production_on") : TranslationHandler.Translate("turn_item_production_off")),
                            TranslationHandler.Translate("res_glass")),
                            string.Format(TranslationHandler.Translate("glass_production_description"), (tile.buildingLevel + 1) * 5, (tile.buildingLevel + 1) * 2));
    }
}
