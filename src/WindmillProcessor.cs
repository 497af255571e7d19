/*
 * Builds the interaction menu and info panel for a windmill tile. The menu holds two options,
 * flour and dyes, each with a click handler and a hover handler. A click flips the matching flag
 * on the shared WindmillTileStruct, rebuilds the active menu so its on/off label is current, and
 * then shows the hover text again for the new state. The descriptor prefab is loaded into a static
 * field once and reused by every instance.
 */
using UnityEngine;

public class WindmillProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
	public static GameObject windmillDescPrefab;

	WindmillTileStruct windmillTile;

	public WindmillProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
		windmillTile = relatedStruct as WindmillTileStruct;
		// The prefab is static, so only the first processor created pays for the Resources.Load
		// call.
		if (windmillDescPrefab == null)
		{
			windmillDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
		}
	}

	public BuildingOptionList getBuildingOptions()
	{
		BuildingOptionList retVal = new BuildingOptionList(FormatTitle(tile), tile);

		// The label shows the current state, and the callbacks read windmillTile when they run, so
		// the same option works across repeated toggles.
		retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("flour_production_status"), (((tile as WindmillTileStruct).flourProductionTurnedOn) ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off"))), new BuildingOption.Callback(ToggleFlour), new BuildingOption.HoverCallback(ExplainFlour)));
		retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("dye_production_status"), (((tile as WindmillTileStruct).dyeProductionTurnedOn) ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off"))), new BuildingOption.Callback(ToggleDyes), new BuildingOption.HoverCallback(ExplainDyes)));

		return retVal;
	}

	public void ToggleFlour()
	{
		windmillTile.flourProductionTurnedOn = !windmillTile.flourProductionTurnedOn;
		// The menu must be refreshed before the explanation is shown, or the label would still
		// show the old state.
		BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(),true);
		ExplainFlour();
	}

	public void ToggleDyes()
	{
		windmillTile.dyeProductionTurnedOn = !windmillTile.dyeProductionTurnedOn;
		BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(),true);
		ExplainDyes();
	}

	public void ExplainFlour()
	{
		// The title offers the opposite of the current state. The figures scale with buildingLevel
		// + 1; for example, level 2 passes 21 and 6 to the format.
		ExplainAction(string.Format(((!windmillTile.flourProductionTurnedOn) ? TranslationHandler.Translate("turn_item_production_on") : TranslationHandler.Translate("turn_item_production_off")), TranslationHandler.Translate("res_flour")),
			string.Format(TranslationHandler.Translate("flour_production_description"), 7 * (tile.buildingLevel + 1), (tile.buildingLevel + 1) * 2));
	}

	public void ExplainDyes()
	{
		// The same pattern as flour, but the first figure is 3 per level step; for example, level
		// 0 passes 3 and 2.
		ExplainAction(string.Format(((!windmillTile.dyeProductionTurnedOn) ? TranslationHandler.Translate("turn_item_production_on") : TranslationHandler.Translate("turn_item_production_off")), TranslationHandler.Translate("res_dyes")),
			string.Format(TranslationHandler.Translate("dye_production_description"), 3 * (tile.buildingLevel + 1), (tile.buildingLevel + 1) * 2));
	}

	public GameObject getDescriptor()
	{
		// Instances come from the pool. The figures shown are zero for any good that is switched
		// off or understaffed.
		GameObject retVal = ColdwildPoolManager.Create(windmillDescPrefab, Vector3.zero, Quaternion.identity);

		retVal.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(tile), tile.getGoodsProduced());

		return retVal;
	}
}
