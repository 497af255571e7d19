/*
 * Backs the ship workshop building on the local map by supplying its hover descriptor and its
 * interaction menu, whose entries open either the Yvo/Ora quest offer or the ship upgrade screen.
 * The descriptor prefab is loaded once into a static field shared by every instance. The menu
 * actions close the active BuildingInteractionMenu first and do their work in its close callback,
 * so the upgrade screen or quest window opens only after the menu is gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TMPro;
using Random = UnityEngine.Random;

public class ShipWorkshopProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {
    private static DuplicateQuestTracker questTracker = new DuplicateQuestTracker();

    public static GameObject shipWorkshopDescPrefab = null;

    /// <summary>
    /// The Resources.Load is skipped once the shared static is set, so any number of processors
    /// cost a single load.
    /// </summary>
    public ShipWorkshopProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
        if (shipWorkshopDescPrefab == null) {
            shipWorkshopDescPrefab = Resources.Load("buildinginfo/shipWorkshop", typeof(GameObject)) as GameObject;
        }
    }

    public BuildingOptionList getBuildingOptions() {
        BuildingOptionList bOL = new BuildingOptionList(TranslationHandler.Translate("coldwild_ship_workshop"), this.tile);

        // The quest entry comes first and is added only while YvaOraQuestAvailable holds; the
        // upgrade entry below is added every time.
        if (YvaOraQuestAvailable()) {
            bOL.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("quest_8_name_menu"), YvoOraQuestOffer, ExplainYvoOra));
        }

        IslandMapStruct island = Profile.getInstance().activeSession.currentMap.islands[tile.islandId];

        bOL.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.ADD_MODULE, TranslationHandler.Translate("start_ship_upgrade"), StartPurchase));

        return bOL;
    }

    /// <summary>
    /// All four checks must pass: a campaign session, flag "9" not set, no quest "yv1" present yet,
    /// and CanAddQuest true. It is static so it can be asked without a processor instance.
    /// </summary>
    public static bool YvaOraQuestAvailable() {
        return Profile.getInstance().activeSession.isCampaign() 
            && ! Profile.getInstance().activeSession.hasFlag("9") 
            && Profile.getInstance().activeSession.GetQuest("yv1") == null
            && Profile.getInstance().activeSession.CanAddQuest();
    }

    void StartPurchase() {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
            int islandId = this.tile.tileId;
            // The upgrade screen receives this fixed list of nine addons, NONE included, in this
            // order.
            List<ShipData.SHIP_ADDON> addons = new List<ShipData.SHIP_ADDON>();
            addons.Add(ShipData.SHIP_ADDON.NONE);
            addons.Add(ShipData.SHIP_ADDON.AXES);
            addons.Add(ShipData.SHIP_ADDON.BASKETS);
            addons.Add(ShipData.SHIP_ADDON.IRON_PICKAXES);
            addons.Add(ShipData.SHIP_ADDON.STEEL_PICKAXES);
            addons.Add(ShipData.SHIP_ADDON.SAILS);
            addons.Add(ShipData.SHIP_ADDON.SHOVELS);
            addons.Add(ShipData.SHIP_ADDON.CRANE);
            addons.Add(ShipData.SHIP_ADDON.SCYTHES);

            LocalMapScene.instance.OpenShipUpgrade(islandId, addons);
        });
    }

    public GameObject getDescriptor() {
        GameObject hoverDescriptor = ColdwildPoolManager.Create(shipWorkshopDescPrefab, Vector3.zero, Quaternion.identity);
        // Only the first TextMeshProUGUI found under the pooled object gets the translated title.
        hoverDescriptor.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_ship_workshop");

        return hoverDescriptor;
    }

    /*
     * Quest Code
     */
    void YvoOraQuestOffer() {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate{
            // The quest is generated anew each time the offer is taken, from this tile's island
            // and tile ids and the active session.
            LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateYvoOraQuest(this.tile.islandId, this.tile.tileId,Profile.getInstance().activeSession));
        });
    }

    public void ExplainYvoOra() {
        BuildingInteractionMenu.activeMenu.ShowCharacter("yvo", TranslationHandler.Translate("quest_8_intro_menu"));
    }
}
