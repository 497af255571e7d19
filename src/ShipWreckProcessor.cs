/*
 * Drives the shipwreck island's interaction menu and hover card by reading and changing the
 * ShipWreckChickenTileStruct given to its constructor. The menu changes in stages. While the
 * island is wrecked it offers the rescue quest. Once session flag "SE" is set and the island waits
 * for a chicken, it offers delivering 100 wheat, placing an egg, and then waiting out the growth.
 * After the chicken is grown, it offers taking golden eggs, petting and feeding wheat. Actions
 * that change the tile redraw the island through the ShipwreckChicken component on the first
 * rendered island, then rebuild or refresh the menu so its entries match the new state.
 */
using UnityEngine;
using TMPro;

public class ShipWreckProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {
    
    /// <summary>
    /// Both descriptor prefabs are statics, loaded on first construction and shared by all
    /// instances.
    /// </summary>
    public static GameObject shipwreckDescPrefab = null;

    public static GameObject chickenDescPrefab = null;

    private ShipWreckChickenTileStruct shipwreckTile;

    public ShipWreckProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
        // The related struct must be a ShipWreckChickenTileStruct; the members below read
        // shipwreckTile without a null check.
        shipwreckTile = relatedStruct as ShipWreckChickenTileStruct;

        if (shipwreckDescPrefab == null) {
            shipwreckDescPrefab = Resources.Load("buildinginfo/shipwreck", typeof(GameObject)) as GameObject;
        }

        if (chickenDescPrefab == null) {
            chickenDescPrefab = Resources.Load("buildinginfo/chicken", typeof(GameObject)) as GameObject;
        }
    }
    
    public BuildingOptionList getBuildingOptions() {
        BuildingOptionList bOL = new BuildingOptionList(BuildingProcessor.FormatTitle(this.tile), this.tile);

        // The rescue quest entry comes first whenever isShipwreckQuestAvailable passes; the
        // entries after it depend on status.
        if (isShipwreckQuestAvailable(Profile.getInstance().activeSession, this.shipwreckTile)) {
            bOL.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("quest_15_name"), StartIslandRescue, ExplainRescue));
        }

        if (this.shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.NORMAL) {
            // An empty island gets only an informational entry with no action or explanation.
            bOL.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("island_empty"), null, null, true));
        }


        // Chicken-raising entries appear only once flag "SE" is set, and the current stage selects
        // one of three entry sets.
        if (Profile.getInstance().activeSession.hasFlag("SE") && shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN) {
            if (shipwreckTile.chickenStage == ShipWreckChickenTileStruct.CHICKEN_STAGE.NEEDS_EGG) {
                bOL.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("put_an_egg"), PutAnEgg, ExplainEgg));
            } else if (shipwreckTile.chickenStage == ShipWreckChickenTileStruct.CHICKEN_STAGE.NEEDS_WHEAT) {
                bOL.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("deliver_wheat"), DeliverWheat, ExplainCosts));
            } else {
                //Animal got properly delivered, maybe only growing left 
                if (shipwreckTile.chickenGrowth > 3) { // the first 3 days are busy
                    bOL.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("pet_chicken"), PetChicken));
                }
                // The remaining days are MAX_CHICKEN_GROWTH minus growth; for example, growth 5
                // shows 15 - 5 = 10 days.
                bOL.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("wait_x_days"), ShipWreckChickenTileStruct.MAX_CHICKEN_GROWTH - shipwreckTile.chickenGrowth), null, null, true));
            }
        }

        if (shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN) {
            //We can only take eggs if there are eggs
            if (shipwreckTile.eggsStored > 0) {
                // The egg count is fixed into the label when the menu is built, but the callback
                // reads eggsStored again when it runs.
                bOL.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TALK, string.Format(TranslationHandler.Translate("take_eggs"), shipwreckTile.eggsStored), delegate () {
                    BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
                        // Eggs are taken all or nothing. If the ship cannot fit the full count,
                        // none move and eggsStored stays as it is.
                        if (Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CanAddItem("res_golden_egg", shipwreckTile.eggsStored, ResourceLoader.GetMaxStackSize("res_golden_egg"))) {
                            Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.Add("res_golden_egg", shipwreckTile.eggsStored, ResourceLoader.GetMaxStackSize("res_golden_egg"));
                            ToastPanel.activeToastPanel.Show(string.Format(TranslationHandler.Translate("golden_eggs_gathered"), shipwreckTile.eggsStored), true);
                            // The count is cleared only after the toast, because the toast formats
                            // the number taken.
                            shipwreckTile.eggsStored = 0;
                        } else {
                            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("dont_have_enough_storage_space"), false);
                        }
                    });
                }));
            } else {
                bOL.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("wait_until_lays"), null, null, true));
            }


            bOL.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("pet_chicken"), PetChicken));

            // The amount shown repeats ShipWreckChickenTileStruct.ProvideWheat's rule,
            // min(MAX_WHEAT - wheatStored, wheat aboard), so the label names what will be moved.
            // With the store already full, no wheat entry appears.
            if (shipwreckTile.wheatStored < ShipWreckChickenTileStruct.MAX_WHEAT) {

                int wheatAvailable = Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CountAmount("res_wheat");

                if (wheatAvailable > 0) {
                    int wheatToProvide = ShipWreckChickenTileStruct.MAX_WHEAT - shipwreckTile.wheatStored;

                    if (wheatAvailable < wheatToProvide) {
                        wheatToProvide = wheatAvailable;
                    }

                    bOL.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.STORE, string.Format(TranslationHandler.Translate("provide_wheat"), wheatToProvide), ProvideWheat, ExplainWheat));
                } else {
                    bOL.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.STORE, TranslationHandler.Translate("bring_wheat_to_the_chicken"), null, null, true));
                }
            }

        }

        return bOL;
    }

    private void ExplainWheat() {
        ExplainAction(TranslationHandler.Translate("provide_wheat_tip"), TranslationHandler.Translate("provide_wheat_explanation"));
    }

    /// <summary>
    /// After the menu closes, feeds through the tile struct and then reinitialises the menu with
    /// freshly built options, so the wheat entry reflects the new store.
    /// </summary>
    public void ProvideWheat() {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
            GameSession session = Profile.getInstance().activeSession;

            int toProvide = shipwreckTile.ProvideWheat(session.getPlayerShip().mainShipContainer);

            BuildingInteractionMenu.activeMenu.Init(this.getBuildingOptions());
        });
    }



    /// <summary>
    /// Chooses the hover card by status. The first two states use the shipwreck prefab with an
    /// "empty island" or "shipwreck" caption. The chicken states use the chicken card bound to the
    /// tile, except while quest "swq" is present, when the shipwreck caption is shown instead.
    /// </summary>
    public GameObject getDescriptor() {
        GameObject hoverDescriptor = null;

        if (shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.NORMAL) {
            hoverDescriptor = ColdwildPoolManager.Create(shipwreckDescPrefab, Vector3.zero, Quaternion.identity);
            hoverDescriptor.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("empty_island");
        } else if (shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.SHIPWRECKED) {
            hoverDescriptor = ColdwildPoolManager.Create(shipwreckDescPrefab, Vector3.zero, Quaternion.identity);
            hoverDescriptor.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("shipwreck");
        } else if (shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN || shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN) {
            if (Profile.getInstance().activeSession.GetQuest("swq") != null) {
                hoverDescriptor = ColdwildPoolManager.Create(shipwreckDescPrefab, Vector3.zero, Quaternion.identity);
                hoverDescriptor.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("shipwreck");
            } else {
                hoverDescriptor = ColdwildPoolManager.Create(chickenDescPrefab, Vector3.zero, Quaternion.identity);
                hoverDescriptor.GetComponentInChildren<ChickenInfoDisplay>().Init(this.shipwreckTile);
            }            
        }

        return hoverDescriptor;
    }

    public void StartIslandRescue() {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate {
            // The quest is generated from this tile's island and tile ids each time the option is
            // taken.
            LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateShipWreckQuest(this.tile.islandId,this.tile.tileId));
        });
    }

    public void ExplainRescue() {
        BuildingInteractionMenu.activeMenu.ShowCharacter("nea", TranslationHandler.Translate("quest_15_intro_menu"));
    }

    /// <summary>
    /// Requires a campaign session where CanAddQuest is true, a tile still SHIPWRECKED, and a
    /// player ship with maxCrew above 20, so 21 passes and 20 does not.
    /// </summary>
    public static bool isShipwreckQuestAvailable(GameSession session, ShipWreckChickenTileStruct tile) {
        return session.isCampaign() 
            && session.CanAddQuest() 
            && tile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.SHIPWRECKED
            && session.getPlayerShip().maxCrew > 20;
    }

    public void PutAnEgg() {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
            // Moves NEEDS_EGG to GROWING, the only stage in which NewDay counts chickenGrowth. No
            // item is taken from the ship here.
            shipwreckTile.chickenStage = ShipWreckChickenTileStruct.CHICKEN_STAGE.GROWING;

            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("egg_delivered"), true);

            // Redraws the island so the growing chick appears; this expects the first rendered
            // island to carry the ShipwreckChicken component.
            LocalMapScene.instance.islandRenderer.islandList[0].GetComponent<ShipwreckChicken>().Refresh();
        });
    }

    /// <summary>
    /// The cost that ExplainCosts shows. Its amount has to equal the 100 written into DeliverWheat,
    /// or the hint and the charge would disagree.
    /// </summary>
    private static readonly ResourceCostHint.ResourceCostRecord[] costs = new ResourceCostHint.ResourceCostRecord[] {
        new ResourceCostHint.ResourceCostRecord(100, ResourceCostHint.ResourceCostRecord.resType.item, "res_wheat")
    };

    /// <summary>
    /// Unlike the other actions, this runs with the menu still open. On success it charges 100
    /// wheat, moves the stage to NEEDS_EGG, hides the cost hint and refreshes the menu in place.
    /// Otherwise only a toast is shown and the tile is unchanged.
    /// </summary>
    public void DeliverWheat() {
        GameSession session = Profile.getInstance().activeSession;

        if (session.getPlayerShip().mainShipContainer.hasAmount("res_wheat", 100)) {
            session.getPlayerShip().mainShipContainer.RemoveItem("res_wheat", 100, false);
            shipwreckTile.chickenStage = ShipWreckChickenTileStruct.CHICKEN_STAGE.NEEDS_EGG;

            EffectDirector.activeDirector.HideHint();

            BuildingInteractionMenu.activeMenu.Refresh(this.getBuildingOptions(), true);

            LocalMapScene.instance.islandRenderer.islandList[0].GetComponent<ShipwreckChicken>().Refresh();
        } else {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("not_enough_wheat_in_the_storage"), false);
        }
    }

    public void ExplainCosts() {
        // The hint is anchored to the menu container, and ResourceCostHint is then given the costs
        // together with the session resources and the ship container to compare against.
        GameObject hintObj = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, BuildingInteractionMenu.activeMenu.menuContainer.transform.position, TranslationHandler.Translate("deliver_wheat"), string.Empty, true, new Vector2(0, 0.5f), BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, new Vector2(0.5f, 0), false);

        hintObj.GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate("deliver_wheat"), string.Format(TranslationHandler.Translate("deliver_x_wheat_for_egg_prep"), costs[0].amount), costs, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }

    public void ExplainEgg() {
        // Shows the egg explanation in an error-style hint anchored to the menu container; no tile
        // state changes.
        GameObject hintObj = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, BuildingInteractionMenu.activeMenu.menuContainer.transform.position, TranslationHandler.Translate("deliver_egg"), TranslationHandler.Translate("deliver_egg_explanation"), true, new Vector2(0, 0.5f), BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, new Vector2(0.5f, 0), false);
    }

    public void PetChicken() {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
            // The heart spawns 24 units above walkingChicken, which ShipwreckChicken.Refresh sets
            // only when it spawns a chick.
            GameObject heart = ColdwildPoolManager.Create(EffectDirector.activeDirector.heartEffect, LocalMapScene.instance.islandRenderer.islandList[0].GetComponent<ShipwreckChicken>().walkingChicken.transform.position + new Vector3(0, 24), Quaternion.identity);
        });
    }
}
