/*
 * Fuel depot handler: chooses which refuel or bankruptcy options to offer from the first ship's
 * fuel need and the player's gold. For the chosen option it charges gold and adds fuel, then plays
 * a sound and flies particles from the depot tile to the fuel panel.
 */
using UnityEngine;

public class FuelDepotProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject fuelDepotDesc;
    private const int FUEL_PARTICLE_AMOUNT = 6;

    /// <inheritdoc />
    public FuelDepotProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (fuelDepotDesc == null)
        {
            fuelDepotDesc = Resources.Load("buildinginfo/fuelDepot", typeof(GameObject)) as GameObject;
        }
    }

    /// <inheritdoc />
    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList retVal = new BuildingOptionList(TranslationHandler.Translate("fuel_depot_welcome_header"), tile);

        // Only the first ship in the session is refuelled. Total cost is price per unit × units
        // needed, e.g. 3 × 10 = 30 with a half of 15.
        ShipData ship = Profile.getInstance().activeSession.ships[0];
        int totalCost = (tile as FuelDepotTileStruct).costPerFuel * ship.getFuelNeeded();

        // An empty tank with gold below one unit's price offers only bankruptcy. Gold at most half
        // the total offers refuelling with everything. Otherwise both a full and a half refuel are
        // offered. For a total of 30, gold 15 gets the all-you-can option and gold 16 gets both.
        if (ship.needsFuel())
        {
            if (!ship.hasFuel() && Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) < (tile as FuelDepotTileStruct).costPerFuel)
            {
                retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.POWER, string.Format(TranslationHandler.Translate("action_declare_bankrupcy"), (int)Mathf.Round(totalCost/2f)), DeclareBankrupcy, null));
            }
            else if (Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) <= (int)Mathf.Round(totalCost / 2f))
            {
                retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.POWER, string.Format(TranslationHandler.Translate("action_refuel_all_you_can")), RefuelAllYouCan, null));
            }
            else
            {
                retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.POWER, string.Format(TranslationHandler.Translate("action_refuel"), totalCost), Refuel, null));

                // Mathf.Round rounds halves to even, so a total of 1 halves to 0 and hides this
                // option, and a total of 5 halves to 2.
                if ((int)Mathf.Round(totalCost / 2f) > 0)
                    retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.POWER, string.Format(TranslationHandler.Translate("action_refuel_half"), (int)Mathf.Round(totalCost / 2f)), RefuelHalf, null));
            }
        }
        else
        {
            retVal.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.POWER, TranslationHandler.Translate("already_full_fuel"), null, null, true));
        }

        return retVal;
    }

    /// <inheritdoc />
    public GameObject getDescriptor()
    {
        GameObject retVal = ColdwildPoolManager.Create(fuelDepotDesc, Vector3.zero, Quaternion.identity);

        RefuelStationInfoDisplay display = retVal.GetComponentInChildren<RefuelStationInfoDisplay>();
        display.Init(TranslationHandler.Translate("coldwild_fueldepot"), (tile as FuelDepotTileStruct).costPerFuel);

        return retVal;
    }

    /// <summary>
    /// Gold is charged and the tank filled only when gold covers the whole cost; the menu closes in
    /// every case, and the achievement completes before the check.
    /// </summary>
    public void Refuel()
    {
        AchievementWrapper.Complete(AchievementWrapper.AType.FUELED_A_SHIP);

        ShipData ship = Profile.getInstance().activeSession.ships[0];
        int totalCost = (tile as FuelDepotTileStruct).costPerFuel * ship.getFuelNeeded();
        if (totalCost <= Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD))
        {
            Profile.getInstance().activeSession.resources.ChangeMoneyBy(-totalCost);
            ship.TotalRefill();
            PlayRechargeAnim(FUEL_PARTICLE_AMOUNT);
        }        

        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
    }

    public void RefuelAllYouCan()
    {
        AchievementWrapper.Complete(AchievementWrapper.AType.FUELED_A_SHIP);

        ShipData ship = Profile.getInstance().activeSession.ships[0];
        int totalCost = (tile as FuelDepotTileStruct).costPerFuel * ship.getFuelNeeded();

        // Repeats the menu's condition. All gold is spent and fuel grows by gold divided by unit
        // price, e.g. 12 gold at 3 per unit adds 4.
        if ((int)Mathf.Round(totalCost / 2f) >= Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD))
        {
            float refuelRatio = Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) / (tile as FuelDepotTileStruct).costPerFuel;
            Profile.getInstance().activeSession.resources.ChangeMoneyBy(-Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
            ship.AddFuel(refuelRatio);
            PlayRechargeAnim(FUEL_PARTICLE_AMOUNT / 2);
        }


        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
    }

    public void RefuelHalf()
    {
        AchievementWrapper.Complete(AchievementWrapper.AType.FUELED_A_SHIP);

        ShipData ship = Profile.getInstance().activeSession.ships[0];
        int totalCost = (tile as FuelDepotTileStruct).costPerFuel * ship.getFuelNeeded();
        int halfTotalCost = (int)Mathf.Round(totalCost / 2f);

        if (halfTotalCost <= Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD))
        {
            Profile.getInstance().activeSession.resources.ChangeMoneyBy(-halfTotalCost);
            // Adds exactly half the needed units, which can be fractional. For example, 7 units
            // needed at 1 per unit adds 3.5 and charges 4 gold.
            ship.AddFuel((ship.getFuelNeeded() / 2f));
            PlayRechargeAnim(FUEL_PARTICLE_AMOUNT / 2);
        }

        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
    }

    public void DeclareBankrupcy()
    {        
        // Defeat is sent on the GAME_STATE channel only after the menu has finished closing.
        BuildingInteractionMenu.activeMenu.CloseMenu( delegate(){
            SingletonTemplate<ObserverEngine>.instance.SendGameMessage("GAME_STATE", new ObserverEngine.ObserverMessage("GAME_DEFEAT"));
        });      
    }

    /// <summary>
    /// Shared by every refuel path: a full refuel flies 6 particles and partial refuels fly 3.
    /// </summary>
    public static void PlayRechargeAnim(int particleAmount)
    {
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpSound, .95f, 1.05f, 0.25f);
        GameObject fuelDepotTile = LocalMapScene.instance.islandRenderer.getTileWithType("coldwild_fueldepot");
        EffectDirector.activeDirector.FlyUpObject(EffectDirector.activeDirector.flyingFuelPrefab, MusicHolder.instance.chargeUpParticleCollisionSound, 1f, fuelDepotTile, EffectDirector.activeDirector.uiFuelPanel, particleAmount);
    }
}
