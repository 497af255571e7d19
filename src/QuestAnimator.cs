/*
 * Drives quest presentation on the local map. Static entry points turn a quest's start, current
 * stage, step or completion into either animated customers walking waypoint paths or chains of
 * dialog boxes. The animation methods read the quest's type and current step, then call StartVisit
 * or Repopulate. Those fetch a path from the island renderer's waypoint connector and queue
 * customer spawns on a DOTween sequence, 0.1 s apart. The processor methods switch on a quest key
 * string, append entries to the active session's flag list, edit island tiles and show dialogs
 * nested through completion callbacks. Everything is reached through the LocalMapScene.instance
 * and Profile singletons, so both must be ready before any call.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class QuestAnimator : MonoBehaviour
{
    /// <summary>
    /// Acts only on a MultiLayerQuest whose start animation type is TAKE_PASSENGER; any other quest
    /// passes through with no effect.
    /// </summary>
    public static void AnimateQuestStart(QuestGenerator.Quest quest)
    {
        if (quest is QuestGenerator.MultiLayerQuest){
            Debug.Log("Animating quest start");
            QuestGenerator.MultiLayerQuest multiLayerQuest = (QuestGenerator.MultiLayerQuest)quest;
            if (multiLayerQuest.questStartAnimationType == QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER) {
                // Customers walk from the islandList entry at index originIslandTile to the
                // docking ship. For special index "swq" 24 are spawned instead of 1, which at 0.1
                // s spacing spreads them over about 2.4 s.
                QuestAnimator.StartVisit(LocalMapScene.instance.islandRenderer.islandList[multiLayerQuest.originIslandTile], LocalMapScene.instance.dockingShip.gameObject, false, false, (multiLayerQuest.specialIndex == "swq")?24:1);
            }
        }
    }

    /// <summary>
    /// Picks an animation from the current step type of a MultiLayerQuest. A non-multilayer quest,
    /// a null current step, or any step type other than the three cases below does nothing.
    /// </summary>
    public static void AnimateQuestStage(QuestGenerator.Quest quest)
    {
        if (quest is QuestGenerator.MultiLayerQuest mlq){
            if (mlq.GetCurrentStep() != null){
                switch(mlq.GetCurrentStep().stepType){
                    // The passenger leaves the ship for the target island on a circular path and
                    // pauses at its midpoint to think.
                    case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS:
                        StartVisit(LocalMapScene.instance.dockingShip.gameObject, LocalMapScene.instance.islandRenderer.islandList[mlq.GetTargetTileId()], true, true);
                        break;
                    // The reverse direction: a customer walks from the target island to the
                    // docking ship, with no circular path and no pause.
                    case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER:
                        QuestAnimator.StartVisit(LocalMapScene.instance.islandRenderer.islandList[mlq.GetTargetTileId()], LocalMapScene.instance.dockingShip.gameObject, false, false);
                        break;
                    case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER:
                        // For "swq", Repopulate sends 8 customers to every island instead of one
                        // customer to the target island.
                        if (mlq.specialIndex == "swq"){
                            QuestAnimator.Repopulate(LocalMapScene.instance.dockingShip.gameObject, LocalMapScene.instance.islandRenderer);
                        } else {
                            QuestAnimator.StartVisit(LocalMapScene.instance.dockingShip.gameObject, LocalMapScene.instance.islandRenderer.islandList[mlq.GetTargetTileId()], false, false);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Fetches a waypoint path from `from` to `to` and queues `amount` customer spawns at its first
    /// waypoint, each 0.1 s after the previous one; for example, amount 3 spawns at 0, 0.1 and 0.2
    /// s. An amount of 0 or less queues nothing. The path must hold at least one waypoint, because
    /// path[0] is read for the spawn position and path[Count/2] for the pause.
    /// </summary>
    public static void StartVisit(GameObject from, GameObject to, bool circular, bool stopAndContemplate, int amount = 1){
        List<Waypoint> path = LocalMapScene.instance.islandRenderer.waypointConnector.GetPathTo(from, to, circular);
        if (stopAndContemplate){
            // The callback is stored on the midpoint Waypoint object itself (index Count/2, e.g. 2
            // for a five-waypoint path). Any customer reaching that waypoint runs it, not only
            // those spawned here.
            path[path.Count/2].reachWaypointCallback = (GameObject obj) =>{
                // Holds the follower for 3 s. A thinking effect appears 10 units above it at once,
                // then again with a sound 1.5 s later, halfway through the hold.
                obj.GetComponent<WaypointFollower>().HoldUp(3f);
                ColdwildPoolManager.Create(EffectDirector.activeDirector.thinkingPrefab, obj.transform.position + new Vector3(0, 10f), Quaternion.identity);
                DOTween.Sequence().AppendInterval(1.5f).AppendCallback(delegate {
                    MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.touristHmm, 0.8f, 1.2f, 1f, true, false, false, false, 0.1f);
                    ColdwildPoolManager.Create(EffectDirector.activeDirector.thinkingPrefab, obj.transform.position + new Vector3(0, 10f), Quaternion.identity);
                });
            };
        }
        // The sequence is not kept; DOTween plays new sequences automatically, so the spawns
        // continue after this method returns.
        Sequence sequence = DOTween.Sequence();
        for (var i = 0; i < amount; i++){
            sequence.AppendCallback(delegate {
                // Each customer gets an end callback that hands its GameObject to
                // ColdwildPoolManager.Return, so finished customers go back to the pool.
                LocalMapScene.instance.crewRenderer.CreateCustomer(path, path[0].transform.position,delegate(GameObject obj) {
                    ColdwildPoolManager.Return(obj);
                });
            });
            sequence.AppendInterval(0.1f);
        }
        
    }

    /// <summary>
    /// For each island in list order, gets a path from `from` to that island and queues 8 spawns
    /// 0.1 s apart on one shared sequence, so islands are served one after another. With 3 islands,
    /// that is 24 spawns over about 2.4 s. An empty island list queues nothing.
    /// </summary>
    public static void Repopulate(GameObject from, IslandRenderer islandRenderer){
        Sequence sequence = DOTween.Sequence();

        for (var i = 0; i < islandRenderer.islandList.Count; i++){
            // path is declared inside the loop, so each island's callbacks capture their own list.
            // Moving it outside the loop would make every delayed callback see the last island's
            // path.
            List<Waypoint> path = LocalMapScene.instance.islandRenderer.waypointConnector.GetPathTo(from, islandRenderer.islandList[i]);
            for (var j = 0; j < 8; j++){
                sequence.AppendCallback(delegate {
                    LocalMapScene.instance.crewRenderer.CreateCustomer(path, path[0].transform.position,delegate(GameObject obj) {
                    ColdwildPoolManager.Return(obj);
                    });
                });
                sequence.AppendInterval(0.1f);
            }
        }
    }

    /// <summary>
    /// Runs start effects keyed by quest key; unknown keys do nothing. Multi-line dialogs are
    /// chained by passing the next Show call as the previous one's completion callback, so later
    /// lines appear only after that callback fires.
    /// </summary>
    public static void OnQuestStartProcessor(string questKey){
        if (questKey == "sck"){
            // Flags are appended to the session's flag list at the moment the quest starts, before
            // the player has read the dialog.
            Profile.getInstance().activeSession.flagList.Add("0");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ash", TranslationHandler.Translate("ash_name"), TranslationHandler.Translate("quest_5_intro"), TranslationHandler.Translate("button_will_do"), delegate {});
        } else if (questKey == "med"){
            Profile.getInstance().activeSession.flagList.Add("5");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ash", TranslationHandler.Translate("ash_name"), TranslationHandler.Translate("quest_4_intro_1"), TranslationHandler.Translate("button_response_i_see"), delegate {
                 LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ash", TranslationHandler.Translate("ash_name"), TranslationHandler.Translate("quest_4_intro_2"), TranslationHandler.Translate("button_will_do"), delegate {});
            });
        } else if (questKey == "mbx"){
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("quest_13_intro_1"), TranslationHandler.Translate("button_response_i_see"), delegate {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("quest_13_intro_2"), TranslationHandler.Translate("button_will_do"), delegate {
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("quest_13_intro_3"), TranslationHandler.Translate("button_will_do"), delegate {});
                });
            });
        } else if (questKey == "yv1"){
            Profile p = Profile.getInstance();
            // For "yv1" a workshop tile is created for the quest's target island and added to it
            // before the dialog opens, so the tile exists however the dialog is closed.
            IslandTileStruct tileStruct = BuildingProcessorFactory.CreateTileStruct("coldwild_ora_workshop", 0, p.activeSession.GetQuest("yv1").targetIslandId);
            p.activeSession.currentMap.islands[p.activeSession.GetQuest("yv1").targetIslandId].AddTile(tileStruct);
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("yvo", TranslationHandler.Translate("yvo_name"), TranslationHandler.Translate("quest_8_intro_1"), TranslationHandler.Translate("button_help_how"), delegate{
                // The second line inserts the target island's name into the translated text,
                // looking the quest and island up again when the callback runs.
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("yvo", TranslationHandler.Translate("yvo_name"), string.Format(TranslationHandler.Translate("quest_8_intro_2"), p.activeSession.currentMap.islands[p.activeSession.GetQuest("yv1").targetIslandId].name), TranslationHandler.Translate("button_will_do"), null);
            });
        } else if (questKey == "ian"){
            Profile.getInstance().activeSession.flagList.Add("13");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_intro"), TranslationHandler.Translate("button_lets_go"), delegate{});
        } else if (questKey == "gr4"){
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("new_island_discovery_quest_intro"), TranslationHandler.Translate("button_lets_go"), delegate{});
        } else if (questKey == "swq"){
            QuestGenerator.MultiLayerQuest mlq = Profile.getInstance().activeSession.GetQuest(questKey);
            (Profile.getInstance().activeSession.currentMap.islands[mlq.originIslandId].tiles[mlq.originIslandTile] as ShipWreckChickenTileStruct).status = ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN;
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("nea", TranslationHandler.Translate("nea_name"), TranslationHandler.Translate("quest_15_intro_1"), TranslationHandler.Translate("button_what_happened"), delegate{
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("nea", TranslationHandler.Translate("nea_name"), TranslationHandler.Translate("quest_15_intro_2"), TranslationHandler.Translate("button_lets_go"), delegate{});
            });
        } else if (questKey == "ira"){
            Profile.getInstance().activeSession.GetQuest(questKey);
            Profile.getInstance().activeSession.flagList.Add("14");
            // The first line is spoken by "uncle" and the second by "ira"; the second is shown
            // only from the first's callback.
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("quest_16_intro_1"), TranslationHandler.Translate("button_tell_me_more"), delegate{
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_intro_2"), TranslationHandler.Translate("button_lets_go"), delegate{});
            });
        }
    }

    /// <summary>
    /// Runs completion effects per quest key. Flags are added immediately, while the item menu
    /// reward opens only from the callback of the last dialog in its chain. "med" and "gr4" only
    /// show a line, with no flag or item.
    /// </summary>
    public static void OnQuestOverProcessor(string questKey){
        if (questKey == "sck"){
            Profile.getInstance().activeSession.flagList.Add("SB");
            Profile.getInstance().activeSession.flagList.Add("6");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ash", TranslationHandler.Translate("ash_name"), TranslationHandler.Translate("quest_5_over"), TranslationHandler.Translate("button_thanks_ash"), delegate {
                LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.scrollBSprite);
            });
        } else if (questKey == "med"){
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ash", TranslationHandler.Translate("ash_name"), TranslationHandler.Translate("quest_4_over"), TranslationHandler.Translate("button_see_you"), delegate {});
        } else if (questKey == "mbx"){
            Profile.getInstance().activeSession.flagList.Add("8");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("quest_13_over"), TranslationHandler.Translate("button_see_you"), delegate {});
        } else if (questKey == "yv1"){
            Profile p = Profile.getInstance();
            p.activeSession.flagList.Add("9");
            p.activeSession.flagList.Add("SA");
            p.activeSession.flagList.Add("FM");
            // Two dialogs in a row; only after the second's callback does the item menu show
            // scrollASprite.
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ora", TranslationHandler.Translate("ora_name"), TranslationHandler.Translate("quest_8_end_1"), TranslationHandler.Translate("button_happy_to_help"), delegate {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ora", TranslationHandler.Translate("ora_name"), TranslationHandler.Translate("quest_8_end_2"), TranslationHandler.Translate("button_thank_you_generic"), delegate {
                    LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.scrollASprite);
                });
            });
        } else if (questKey == "ian"){
            Profile.getInstance().activeSession.flagList.Add("S3");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_end_1"), TranslationHandler.Translate("button_happy_to_help"), delegate {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_end_2"), TranslationHandler.Translate("button_thank_you_generic"), delegate {
                    LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.seed3Sprite);
                });
            });
        } else if (questKey == "gr4"){
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("new_island_discovery_quest_exit"), TranslationHandler.Translate("button_surprise"), delegate{});
        } else if (questKey == "swq"){
            Profile p = Profile.getInstance();
            p.activeSession.flagList.Add("SE");
            // The tile changes are made inside the dialog callback, so they wait until it fires.
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("nea", TranslationHandler.Translate("nea_name"), TranslationHandler.Translate("quest_15_outro"), TranslationHandler.Translate("button_happy_to_help"), delegate{
                (p.activeSession.currentMap.islands[p.activeSession.islandId].GetFirstTileWithType("coldwild_house", true) as HouseTileStruct).abandoned = false;
                (p.activeSession.currentMap.islands[p.activeSession.islandId].GetFirstTileWithType("coldwild_shipshop", true) as ShipVendorTileStruct).abandoned = false;
                (p.activeSession.currentMap.islands[p.activeSession.islandId].GetFirstTileWithType("coldwild_tradepost", true) as TradePostTileStruct).abandoned = false;
                LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.eggSprite);
            });
        } else if (questKey == "ira"){
            Profile.getInstance().activeSession.flagList.Add("SC");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_return_final"), TranslationHandler.Translate("button_happy_to_help"), delegate {
                 LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.scrollCSprite);
            });
        }
    }

    /// <summary>
    /// Shows the dialog for one intermediate step. "yv1" shows the same line for every step, "ian"
    /// handles steps 0 to 2 and "ira" steps 0 to 8; any other key or step shows nothing.
    /// </summary>
    public static void OnQuestStepProcessor(string questKey, int step){
        if (questKey == "yv1"){
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ora", TranslationHandler.Translate("ora_name"), TranslationHandler.Translate("quest_8_ora_arrived"), TranslationHandler.Translate("button_sure"));
        } else if (questKey == "ian"){
            if (step == 0){
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_statue_1"), TranslationHandler.Translate("button_response_i_see"));
            } else if (step == 1){
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_statue_2"), TranslationHandler.Translate("button_response_i_see"));
            } else if (step == 2){
                // Step 2 opens its second line from the first line's callback; the inner Show
                // passes no callback.
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_statue_3_1"), TranslationHandler.Translate("button_tell_me_more"), delegate {
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_statue_3_2"), TranslationHandler.Translate("button_response_i_see"));
                });
            }
        } else if (questKey == "ira"){
            if (step == 0){
                // The first argument alternates between "ira_grumpy" and "ira" across steps, while
                // the name line always uses ira_name.
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira_grumpy", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_1"), TranslationHandler.Translate("button_sorry"),()=>{});
            } else if (step == 1){
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_2_1"), TranslationHandler.Translate("button_understood"),()=>{
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_2_2"), TranslationHandler.Translate("button_response_i_see"),()=>{
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_2_3"), TranslationHandler.Translate("button_interesting"),()=>{});
                    });
                });
            } else if(step == 2){
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira_grumpy", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_3"), TranslationHandler.Translate("button_response_i_see"),()=>{});
            } else if (step == 3){
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_4_1"), TranslationHandler.Translate("button_interesting"),()=>{
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_4_2"), TranslationHandler.Translate("button_understood"),()=>{
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_4_3"), TranslationHandler.Translate("button_response_i_see"),()=>{});
                    });
                });
            } else if(step == 4){
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira_grumpy", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_5"), TranslationHandler.Translate("button_sorry"),()=>{});
            } else if (step == 5){
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_6"), TranslationHandler.Translate("button_interesting"),()=>{});
            } else if(step == 6){
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira_grumpy", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_7"), TranslationHandler.Translate("button_response_i_see"),()=>{});
            } else if (step == 7){
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_8"), TranslationHandler.Translate("button_amazing"),()=>{});
            } else if(step == 8){
                // Step 8 chains five "wiseman" lines, each opened from the previous one's
                // callback, ending with an empty callback.
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_16_visit_9_1"), TranslationHandler.Translate("button_interesting"),()=>{
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_16_visit_9_2"), TranslationHandler.Translate("button_response_i_see"),()=>{
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_16_visit_9_3"), TranslationHandler.Translate("button_understood"),()=>{
                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_16_visit_9_4"), TranslationHandler.Translate("button_response_i_see"),()=>{
                                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_16_visit_9_5"), TranslationHandler.Translate("button_wiseman_thanks"),()=>{});
                            });
                        });
                    });
                });
            }
        }
    }
}
