/*
 * Builds the interaction menu for a mansion tile and carries out each chosen option.
 * getBuildingOptions checks whether the player owns the tile's island. If so, it offers building,
 * expanding, item exchange and, when the first ship needs fuel, refuelling. Otherwise it offers
 * only a purchase option that opens island management. Most actions run inside the menu's close
 * callback, so the menu is closed before the scene changes. The expansion cost comes from
 * getStepCosts using the tile's partsBought, and that same figure feeds both the cost tooltip and
 * the purchase.
 */
using UnityEngine;

public class MansionProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    /// <summary>
    /// Shared by every instance. The first constructor that finds it null loads it from Resources,
    /// and later instances reuse it.
    /// </summary>
    public static GameObject mansionDescPrefab;

    public MansionTileStruct mansionTile;

    public MansionProcessor(IslandTileStruct relatedStruct)
        : base(relatedStruct)
    {
        // The as cast leaves mansionTile null when the struct is not a MansionTileStruct, and the
        // members that read it would then fail.
        this.mansionTile = (relatedStruct as MansionTileStruct);
        if (MansionProcessor.mansionDescPrefab == null)
        {
            MansionProcessor.mansionDescPrefab = (Resources.Load("buildinginfo/mansion", typeof(GameObject)) as GameObject);
        }
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList buildingOptionList = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate(new object[]
        {
            "coldwild_mansion"
        }), this.tile);
        if (Profile.getInstance().activeSession.currentMap.islands[this.mansionTile.islandId].ownership == IslandMapStruct.Ownership.ByPlayer)
        {
            buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate((object)"build_mansion"), new BuildingProcessor.BuildingOption.Callback(BuildMansion), new BuildingProcessor.BuildingOption.HoverCallback(ShowBuildMansionTooltip), false));
            buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate((object)"expand_mansion"), new BuildingProcessor.BuildingOption.Callback(UpgradeMansion), new BuildingProcessor.BuildingOption.HoverCallback(ShowMansionUpgradeCostTooltip), false));

            buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate((object)"start_item_exchange"), new BuildingProcessor.BuildingOption.Callback(this.StartExchange), null, false));
        
            // Only ships[0] is checked, which is the same ship that Refuel fills.
            if (Profile.getInstance().activeSession.ships[0].needsFuel())
            {
                buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.POWER, string.Format(TranslationHandler.Translate((object)"action_refuel"), new object[]
                {
                    0
                }), new BuildingProcessor.BuildingOption.Callback(Refuel), null, false));
            }
        }
        else
        {
            buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate((object)"purchase_island"), new BuildingProcessor.BuildingOption.Callback(delegate
            {
                LocalMapScene.instance.sceneControls.OpenIslandManagement();
            }), null, false));
        }
        return buildingOptionList;
    }

    /// <summary>
    /// Refills ships[0] entirely and plays the charge sound. It then flies fuel particles from the
    /// rendered mansion tile to the UI fuel panel and closes the menu without running a close
    /// callback.
    /// </summary>
    public void Refuel()
    {
        Profile.getInstance().activeSession.ships[0].TotalRefill();
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpSound, 0.95f, 1.05f, 0.25f, true, false, false, false, 0.1f);
        GameObject activeFuelDest = LocalMapScene.instance.islandRenderer.getTileWithType("coldwild_mansion");
        
        EffectDirector.activeDirector.FlyUpObject(EffectDirector.activeDirector.flyingFuelPrefab, MusicHolder.instance.chargeUpParticleCollisionSound, 1f, activeFuelDest, EffectDirector.activeDirector.uiFuelPanel, 8, 1f);
        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();       
    }

    public GameObject getDescriptor()
    {
        // Takes an instance from the pool at the origin and fills its storage display with the
        // mansion inventory under the translated mansion title.
        GameObject gameObject = ColdwildPoolManager.Create(MansionProcessor.mansionDescPrefab, Vector3.zero, Quaternion.identity);
        gameObject.GetComponentInChildren<StorageInfoDisplay>().Init(this.mansionTile.inventory, TranslationHandler.Translate((object) "coldwild_mansion"));
        return gameObject;
    }

    public void Upgrade()
    {
        // Only closes the menu with an empty callback, and nothing is upgraded here.
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate
        {
        });
    }

    /// <summary>
    /// The cost is one gold record of 5000 per step, so step 0 costs 0 gold and step 3 costs 15000.
    /// </summary>
    public static ResourceCostHint.ResourceCostRecord[] getStepCosts(int step)
    {
        return new ResourceCostHint.ResourceCostRecord[]
        {
            new ResourceCostHint.ResourceCostRecord(5000 * step, ResourceCostHint.ResourceCostRecord.resType.resource, "gold")
        };
    }

    public void UpgradeMansion()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate
        {
            Profile instance = Profile.getInstance();
            // Costs are taken from partsBought before LevelUp runs, so the player pays for the
            // current step. The tooltip uses the same call and shows the same amount.
            ResourceCostHint.ResourceCostRecord[] stepCosts = MansionProcessor.getStepCosts(this.mansionTile.partsBought);
      
            // Affordability is checked against both the session resources and the player ship's
            // main container, the same pair that Purchase draws from.
            if (ResourceCostHint.CanAfford(stepCosts, instance.activeSession.resources, instance.activeSession.getPlayerShip().mainShipContainer))
            {
                this.mansionTile.LevelUp();
                // Each expansion widens the island renderer's right border by 32 units.
                LocalMapScene.instance.islandRenderer.rightBorder += 32f;
                ResourceCostHint.Purchase(stepCosts, instance.activeSession.resources, instance.activeSession.getPlayerShip().mainShipContainer);
                ObserverEngine.ObserverMessage msg = new ObserverEngine.ObserverMessage("mansion_expanded");
                // Listeners on the mansion_updates channel learn of the expansion through a
                // mansion_expanded message.
                SingletonTemplate<ObserverEngine>.instance.SendGameMessage("mansion_updates", msg);
            }
            else
            {
                // When the player can't afford the step, nothing is charged or changed and only a
                // toast is shown.
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate((object)"cant_afford_mansion_expansion"), false, false);
            }
        });
    }

    public void BuildMansion()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate
        {
            LocalMapScene.instance.StartMansionPlanning();
        });
    }
    
    public void ShowBuildMansionTooltip()
    {
        this.ExplainAction(TranslationHandler.Translate((object)"build_mansion"), TranslationHandler.Translate((object)"build_mansion_desc"));
    }

    public void ShowMansionUpgradeCostTooltip()
    {
        // Shows a resource cost hint anchored to the menu container. The hint is initialised with
        // the current step's costs and with the player's resources and ship container to compare
        // against.
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, BuildingInteractionMenu.activeMenu.menuContainer.transform.position, TranslationHandler.Translate(this.tile.buildingType), string.Empty, true, new Vector2(0f, 0.5f), BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, new Vector2(0.5f, 0f), false).GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate((object)this.tile.buildingType), TranslationHandler.Translate((object)"expand_mansion_grounds"), MansionProcessor.getStepCosts(this.mansionTile.partsBought), Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }

    private void StartExchange()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate
        {
			// Opens the mansion inventory in the storage view, passing 0 as the second argument.
			LocalMapScene.instance.OpenStorage(mansionTile.inventory, 0);
        });
    }
}
