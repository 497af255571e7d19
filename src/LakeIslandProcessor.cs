/*
 * Builds a lake tile's interaction menu and info panel. The menu offers to fill the player ship's
 * water barrel. Choosing that option closes the menu first, and then a water-taking effect runs
 * from the island to the docked ship.
 */
using UnityEngine;

public class LakeIslandProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {

  public static GameObject lakeDescPrefab;

  public LakeIslandProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
    // The prefab is loaded once and shared by all instances through the static field.
    if (lakeDescPrefab == null) {
      lakeDescPrefab = (GameObject)Resources.Load("buildinginfo/lake", typeof(GameObject)); 
    }
  }

  public BuildingProcessor.BuildingOptionList getBuildingOptions() {
    BuildingOptionList options = new BuildingOptionList(TranslationHandler.Translate("lake_welcome_header"), tile);
    ShipData ship = Profile.getInstance().activeSession.getPlayerShip();

    // There are three outcomes: no barrel module, barrel already at its maximum, or room left.
    // Only the last one carries the TakeWater action.
    if (ship.hasAddon(ShipData.SHIP_ADDON.WATER_BARREL)) {
      if (ship.waterStored < ship.getMaxWaterStored()) {
        options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("take_water"), TakeWater));
      } else {
        options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("water_barrel_full"), null, null, true));
      }
    } else {
      options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("need_barrel_module_installed"), null, null, true));
    }

    return options;
  }

  public GameObject getDescriptor() {
    GameObject go = ColdwildPoolManager.Create(lakeDescPrefab, Vector3.zero, Quaternion.identity);
    go.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate(IslandTileStruct.LAKE_FISH_IDENTIFICATOR);
    return go;
  }

  public void TakeWater() {
    BuildingInteractionMenu.activeMenu.CloseMenu(delegate {
      ShipData data = Profile.getInstance().activeSession.getPlayerShip();
      // Runs after the menu has closed. It passes the amount of water the ship still needs, with
      // the effect going from the first rendered island to the docking ship.
      EffectDirector.activeDirector.TakeWater(data.getWaterNeeded(), LocalMapScene.instance.islandRenderer.islandList[0].transform.position, LocalMapScene.instance.dockingShip.gameObject.transform.position, data);
    });
  }
}
