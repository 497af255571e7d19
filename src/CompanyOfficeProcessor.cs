/*
 * Builds the interaction menu and info panel for a company office tile, which it treats as a
 * ShippingOfficeTileStruct. When every ship slot is free, it offers only two disabled hint lines.
 * Otherwise it offers a navigation option that opens the caravan list for this tile. getDescriptor
 * fills a pooled panel with the title, the stored ship count against the maximum, and the number
 * of unused ships.
 */
using System;
using UnityEngine;

public class CompanyOfficeProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
	public static GameObject companyOfficePrefab;

	public CompanyOfficeProcessor(IslandTileStruct relatedStruct)
		: base(relatedStruct)
	{
		// The prefab is loaded once and shared by every processor through the static field.
		if (companyOfficePrefab == null)
		{
			companyOfficePrefab = (GameObject)Resources.Load("buildinginfo/companyOffice", typeof(GameObject));
		}
	}

	public BuildingOptionList getBuildingOptions()
	{
		BuildingOptionList buildingOptionList = new BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);
		ShippingOfficeTileStruct officeTile = tile as ShippingOfficeTileStruct;
		// Free slots equal to the maximum means no ship is assigned, for example 3 free of 3.
		if (officeTile.GetFreeShipSlots() == officeTile.GetMaxShips())
		{
			_ = Profile.getInstance().activeSession.currentMap.islands[tile.islandId];
			buildingOptionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.CARAVAN, TranslationHandler.Translate("no_ships_assigned"), null, null, _blankText: true));
			buildingOptionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.STORE, TranslationHandler.Translate("buy_ships_at_shipwright"), null, null, _blankText: true));
		}
		else
		{
			_ = Profile.getInstance().activeSession.currentMap.islands[tile.islandId];
			buildingOptionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.STORE, TranslationHandler.Translate("navigate_caravans"), StartNavigation, null));
		}
		return buildingOptionList;
	}

	private void StartNavigation()
	{
		LocalMapScene.instance.OpenCaravanList(tile as ShippingOfficeTileStruct);
	}

	public GameObject getDescriptor()
	{
		ShippingOfficeTileStruct officeTile = tile as ShippingOfficeTileStruct;
		GameObject descriptor = ColdwildPoolManager.Create(companyOfficePrefab, Vector3.zero, Quaternion.identity);
		descriptor.GetComponentInChildren<CompanyOfficeDisplay>().Init(BuildingProcessor.FormatTitle(tile), string.Format(TranslationHandler.Translate("ships_stored"), officeTile.availableShipList.Count, officeTile.GetMaxShips()), string.Format(TranslationHandler.Translate("ships_unused"), officeTile.GetUnusedShips()));
		return descriptor;
	}
}
