/*
 * Supplies the interaction menu and the info panel for Ora's workshop tile. Before the workshop is
 * built, a build option appears only once the quest keyed yv1 is past its first step. Its click
 * handler checks costs, marks the tile built, updates the rendered workshop, advances the quest
 * and closes the menu. Once the workshop is built, the menu instead offers a ship upgrade, which
 * opens after the menu closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class OraWorkshopProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{

    public static GameObject shipWorkshopDescPrefab = null;

    static DuplicateQuestTracker questTracker = new DuplicateQuestTracker();

    public OraWorkshopProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
        // The prefab is static and loaded only on first construction, so every processor shares
        // one instance.
        if (shipWorkshopDescPrefab == null) {
            shipWorkshopDescPrefab = (GameObject)Resources.Load("buildinginfo/shipWorkshop", typeof(GameObject));
        }
    }

    public BuildingOptionList getBuildingOptions() {
        BuildingOptionList options = new BuildingOptionList(TranslationHandler.Translate("coldwild_ora_workshop"), tile);

        // A session holding this flag forces the tile into the built state before the menu is
        // assembled.
        if (Profile.getInstance().activeSession.hasFlag("SA"))
        {
            (tile as OrasWorkshopTileStruct).isBuilt = true;
        }

        if ((tile as OrasWorkshopTileStruct).isBuilt)
        {
            IslandMapStruct island = Profile.getInstance().activeSession.currentMap.islands[tile.islandId];
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.ADD_MODULE, TranslationHandler.Translate("start_ship_upgrade"), StartPurchase));
        }
        else
        {
            QuestGenerator.MultiLayerQuest mlq = Profile.getInstance().activeSession.GetQuest("yv1");
            // currentStep > 0 means the quest has advanced at least one step. Without such a
            // quest, no option is added and the returned list is empty.
            if (mlq != null && mlq.currentStep > 0)
            {
                options.options.Add(new BuildingOption(
                    BuildingOption.ICON_TYPE.BUILD,
                    string.Format(TranslationHandler.Translate("build_building"), TranslationHandler.Translate(tile.buildingType)),
                    delegate {
                        GameSession session = Profile.getInstance().activeSession;
                        // Affordability counts both the session resources and the main ship
                        // container against this quest step's completion costs. If the check
                        // fails, only a toast is shown and nothing changes.
                        if (ResourceCostHint.CanAfford(QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_ORA_WORKSHOP.COMPLETION_COSTS, session.resources, session.getPlayerShip().mainShipContainer)) {
                            (tile as OrasWorkshopTileStruct).isBuilt = true;
                            // The rendered object is looked up by tile.tileId in the island
                            // renderer's list. Without an OraWorkshop component, the tile still
                            // counts as built, but the sprite is not changed and an error is
                            // logged.
                            OraWorkshop workshop = LocalMapScene.instance.islandRenderer.islandList[tile.tileId].GetComponent<OraWorkshop>();
                            if (workshop != null)
                            {
                                workshop.MarkAsBuilt();
                            }
                            else
                            {
                                Debug.LogError(string.Format("OraWorkshop component not found in {0}", LocalMapScene.instance.islandRenderer.islandList[tile.tileId].gameObject.name));
                            }
                            // After the tile flag and sprite are set, the quest step is completed
                            // and reported to the active menu. The menu is then closed without
                            // running a close callback.
                            mlq.CompleteStep(Profile.getInstance());
                            BuildingInteractionMenu.activeMenu.CompleteQuest(mlq);
                            BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
                        }
                        else
                        {
                            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_building"), false, false);
                        }
                    },
                    delegate {
                        //Show hint
                        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, BuildingInteractionMenu.activeMenu.menuContainer.transform.position, TranslationHandler.Translate(tile.buildingType), "", true, new Vector2(0, 0.5f), BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, new Vector2(0.5f, 0)).GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate(tile.buildingType), string.Format(TranslationHandler.Translate("build_building"), TranslationHandler.Translate(tile.buildingType), 1), QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_ORA_WORKSHOP.COMPLETION_COSTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
                    },
                    false
                    )
                );
            }
        }

		return options;
	}

    void StartPurchase() {
        // The upgrade screen is opened inside CloseMenu's callback, so it appears only after the
        // menu has finished closing.
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
            LocalMapScene scene = LocalMapScene.instance;
            int islandId = this.tile.tileId;
            // These addon values, cast from integers, are passed to OpenShipUpgrade as the items
            // this workshop excludes. The tile's tileId travels as the island id.
            List<ShipData.SHIP_ADDON> excludedItems = new List<ShipData.SHIP_ADDON>
            {
                (ShipData.SHIP_ADDON)0,
                (ShipData.SHIP_ADDON)3,
                (ShipData.SHIP_ADDON)2,
                (ShipData.SHIP_ADDON)4,
                (ShipData.SHIP_ADDON)5,
                (ShipData.SHIP_ADDON)9,
                (ShipData.SHIP_ADDON)10,
                (ShipData.SHIP_ADDON)16,
                (ShipData.SHIP_ADDON)20,
            };
            scene.OpenShipUpgrade(islandId, excludedItems);
        }
        );
    }

	public GameObject getDescriptor() {
        // Descriptors come from the pool, so the title text is rewritten on every call.
        GameObject descriptor = ColdwildPoolManager.Create(shipWorkshopDescPrefab, Vector3.zero, Quaternion.identity);
		descriptor.GetComponentInChildren<TMPro.TextMeshProUGUI> ().text = TranslationHandler.Translate ("coldwild_ora_workshop");
		return descriptor;
	}
}
