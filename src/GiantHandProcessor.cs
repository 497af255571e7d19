/*
 * Builds the menu for the giant hands tile, which has two phases keyed on the session flag "HR".
 * Before "HR" is set, the menu offers to play a note sequence if "AD" is set, and otherwise shows
 * a disabled notice. Finishing that sequence calls RestoreHands, which adds "HR" and starts the
 * arms' rebuild animation. After "HR" is set, a battery giveout is offered when the tile's
 * countdown is zero and the ship has room. Starting the giveout resets the countdown, which
 * GiantHandsTileStruct lowers by one each day.
 */
using System.IO;
using Rewired;
using UnityEngine;

public class GiantHandProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {
    public static GameObject handDescPrefab;

    public GiantHandProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
        if(handDescPrefab == null) {
            handDescPrefab = (GameObject)Resources.Load("buildinginfo/hands", typeof(GameObject));
        }
    }

    public BuildingOptionList getBuildingOptions() {
        BuildingOptionList list = new BuildingOptionList(TranslationHandler.Translate("coldwild_hands"), this.tile);
        Profile profile = Profile.getInstance();
        // The two phase checks are separate ifs rather than else. Since "HR" cannot be both absent
        // and present, only one of them ever adds options.
        if(!profile.activeSession.hasFlag("HR")) {
            if(profile.activeSession.hasFlag("AD")) {
                list.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("play_duduk"), this.StartPlaying, null, false));
            } else {
                list.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("hands_look_abandoned"), null, null, true));
            }
        }

        if(profile.activeSession.hasFlag("HR")) {
            if((this.tile as GiantHandsTileStruct).daysLeft == 0) {
                // The ship's main container must be able to take ten batteries within the
                // resource's stack size. Otherwise a disabled storage notice replaces the giveout
                // option.
                if(!Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CanAddItem("res_battery", 10, ResourceLoader.GetMaxStackSize("res_battery"))) {
                    list.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("storage_full"), null, null, true));
                } else {
                    list.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_battery_giveout"), this.StartGiveout, null, false));
                }
            } else {
                // While the countdown runs, a disabled entry shows the days left through the
                // translated format string.
                list.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("come_back_in_x_days"), (this.tile as GiantHandsTileStruct).daysLeft), null, null, true));
            }
        }

        return list;
    }

    public GameObject getDescriptor() {
        GameObject go = ColdwildPoolManager.Create(GiantHandProcessor.handDescPrefab, Vector3.zero, Quaternion.identity);
        go.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_hands");
        return go;
    }

    public void StartGiveout() {
        // The countdown reset and the battery loading both run only once the menu has finished
        // closing.
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate {
            (this.tile as GiantHandsTileStruct).daysLeft = GiantHandsTileStruct.RELOAD_TIME;
            LocalMapScene.instance.LoadBatteries();
        });
    }

    public void StartPlaying() {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate {
            // RestoreHands is passed as the callback for when the note sequence is completed.
            LocalMapScene.instance.StartSpellPlay(LocalMapScene.NOTE_SEQUENCE_TYPE.HANDS, new Util.VoidCallback(this.RestoreHands));
        });
    }

    public void RestoreHands() {
        Profile.getInstance().activeSession.flagList.Add("HR");
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.handRestoredSound, 1f, 1f, 1f, true, false, false, false, 0.1f);
        // The rebuild is played on the GiantArms component of the first island object in the
        // renderer's list.
        LocalMapScene.instance.islandRenderer.islandList[0].GetComponent<GiantArms>().Rebuild();
    }
}
