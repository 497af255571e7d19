/*
 * Builds the menu and info card for this workshop tile. The menu holds one option which, once the
 * building menu has finished closing, opens the ship upgrade screen for this tile with a fixed
 * list of nine addons. The descriptor prefab is loaded from Resources once and kept in a static
 * field that every instance shares. Each card is taken from the pool, and only its first text
 * label is set.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

// The trade hub's workshop: installs the special modules (the guild ticket ones and the water barrel) that the other workshops don't offer
public class SpecialShipWorkshopProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    /// <summary>
    /// Static, so the Resources load runs once for all instances of this processor; it stays null
    /// until the first constructor runs.
    /// </summary>
    public static GameObject shipWorkshopDescPrefab = null;

    public SpecialShipWorkshopProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (shipWorkshopDescPrefab == null)
        {
            shipWorkshopDescPrefab = (GameObject)Resources.Load("buildinginfo/shipWorkshop", typeof(GameObject));
        }
    }

    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList options = new BuildingOptionList(TranslationHandler.Translate("coldwild_special_workshop"), tile);
        options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.ADD_MODULE, TranslationHandler.Translate("start_ship_upgrade"), StartPurchase, null));
        return options;
    }

    /// <summary>
    /// The upgrade screen is opened from the close callback, so it appears only after the building
    /// menu is gone. The addon list is built fresh on each call and handed over with the tile id.
    /// </summary>
    void StartPurchase()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
        {
            List<ShipData.SHIP_ADDON> addons = new List<ShipData.SHIP_ADDON>
            {
                ShipData.SHIP_ADDON.STURDY_SHOVELS,
                ShipData.SHIP_ADDON.STURDY_PICKAXES,
                ShipData.SHIP_ADDON.SPYGLASS,
                ShipData.SHIP_ADDON.AUTOCHARGER,
                ShipData.SHIP_ADDON.SAILS_2,
                ShipData.SHIP_ADDON.LIGHTNING_CATCHER,
                ShipData.SHIP_ADDON.SCRAP_PROCESSOR,
                ShipData.SHIP_ADDON.SCRAP_MAGNET,
                ShipData.SHIP_ADDON.WATER_BARREL,
            };
            LocalMapScene.instance.OpenShipUpgrade(tile.tileId, addons);
        });
    }

    public GameObject getDescriptor()
    {
        GameObject descriptor = ColdwildPoolManager.Create(shipWorkshopDescPrefab, Vector3.zero, Quaternion.identity);
        descriptor.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_special_workshop");
        return descriptor;
    }
}
