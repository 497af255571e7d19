/*
 * Builds the interaction menu for a water tower tile and moves water from the player's ship into
 * it. getBuildingOptions always shows the stored amount first, then exactly one of three rows:
 * full, a deliver action when the ship carries water, or a disabled prompt to bring water.
 * DeliverWater changes both the tile and the ship, then rebuilds the open menu through
 * getBuildingOptions so the rows match the new amounts.
 */
using UnityEngine;

// Water tower: the player fills it from the ship's water barrel
public class WaterTowerProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject waterTowerDescPrefab;

    WaterTowerTileStruct waterTile;

    public WaterTowerProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        waterTile = relatedStruct as WaterTowerTileStruct;
        if (waterTowerDescPrefab == null)
        {
            // Loaded once and then shared by every water tower processor, because the field is
            // static.
            waterTowerDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
        }
    }

    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList options = new BuildingOptionList(FormatTitle(tile), tile);
        ShipData ship = Profile.getInstance().activeSession.getPlayerShip();

        options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, string.Format(TranslationHandler.Translate("water_tower_water_left"), waterTile.waterLeft, waterTile.getMaxWater()), null, ExplainWater, true));
        // The full check comes before the ship's water, so a full tower never offers delivery even
        // when the ship has water.
        if (waterTile.waterLeft >= waterTile.getMaxWater())
        {
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("water_tower_full"), null, null, true));
        }
        else if (ship.waterStored > 0)
        {
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("deliver_water"), DeliverWater, ExplainWater));
        }
        else
        {
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("bring_water"), null, null, true));
        }

        return options;
    }

    public void DeliverWater()
    {
        ShipData ship = Profile.getInstance().activeSession.getPlayerShip();
        // Moves no more than fits. With 30 in the ship and 250 of 300 stored, amount is min(30,
        // 50) = 30. With 80 in the ship, it is min(80, 50) = 50 and the ship keeps 30.
        int amount = Mathf.Min(ship.waterStored, waterTile.getMaxWater() - waterTile.waterLeft);
        waterTile.waterLeft += amount;
        ship.AddWater(-amount);
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        ExplainWater();
    }

    public void ExplainWater()
    {
        // The capacity shown here is computed from the level with the same formula as getMaxWater.
        ExplainAction(FormatTitle(tile), string.Format(TranslationHandler.Translate("water_tower_description"), WaterTowerTileStruct.WATER_PER_LEVEL * (tile.buildingLevel + 1), WaterTowerTileStruct.WATER_USED_PER_DAY));
    }

    public GameObject getDescriptor()
    {
        GameObject descriptor = ColdwildPoolManager.Create(waterTowerDescPrefab, Vector3.zero, Quaternion.identity);
        descriptor.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(tile), tile.getGoodsProduced());
        return descriptor;
    }
}
