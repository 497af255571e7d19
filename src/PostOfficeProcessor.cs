/*
 * Supplies the interaction menu and descriptor for a post office tile on the local map.
 * getBuildingOptions reads the active GameSession's campaign state, flags, tutorial step and quest
 * board, and adds an option for each offer that currently applies. Each option runs a callback
 * here that closes the building menu and then shows a quest window, a mail reader or a dialog,
 * while hover callbacks show a character line explaining it. The static availability checks read
 * the same session flags. letterQuest and proposedQuest cache generated letter quests on the
 * instance, so repeated visits offer the same target.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using TMPro;
using UnityEngine.UI;

public class PostOfficeProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    /// <summary>
    /// Shared by all instances; only the first constructor call loads it from Resources, and later
    /// instances reuse it.
    /// </summary>
    public static GameObject tradeGuildDescriptorPrefab;

    public PostOfficeProcessor(IslandTileStruct relatedStruct) : base (relatedStruct)
    {
        if (tradeGuildDescriptorPrefab == null)
        {
            tradeGuildDescriptorPrefab = (GameObject)Resources.Load("buildinginfo/postOffice", typeof(GameObject));
        }
    }


    public BuildingOptionList getBuildingOptions()
    {
        // Options are appended in a fixed order: seed delivery, new mail, island quest, tutorial
        // letter task, mailbox or article quest, then the regular letter task. Each appears only
        // when its check passes.
        BuildingOptionList optionList = new BuildingOptionList(TranslationHandler.Translate("coldwild_postoffice"), tile);
        GameSession activeSession = Profile.getInstance().activeSession;

        // Same test as SeedAvailable; once ReceiveSeedOne adds flag S1, this option is gone on the
        // next menu build.
        if (activeSession.isCampaign() && activeSession.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS).triggered && !activeSession.hasFlag("S1"))
        {
            optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("seed1_delivery"), new BuildingOption.Callback(ReceiveSeedOne), new BuildingOption.HoverCallback(SeedOneExplain)));
        }

        // Captured by the lambda below, so the callback receives the mail that was current when
        // the menu was built.
        Mail mail = activeSession.getNewMail();
        if (mail != null)
        {
            optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.CHECK_MAIL, TranslationHandler.Translate("check_mail"), new BuildingOption.Callback(() => { MailChecker.ReceiveMail(mail); })));
        }
        //island quest
        if (GrietteVisitQuestAvailable(Profile.getInstance()))
        {
            optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("new_island_discovery_quest_name"), new BuildingOption.Callback(GrietteVisitQuest), new BuildingOption.HoverCallback(IslandQuestExplain)));
        }
        //check for tutorial
        if (activeSession.tutorialStep == GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT)
        {
            optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE,
                TranslationHandler.Translate("letter_delivery_task"),
                new BuildingOption.Callback(OfferQuest), new BuildingOption.HoverCallback(ShowTutorialTip)));
        }
        //mailbox quest
        if (MailQuestAvailable(Profile.getInstance()))
        {
            // MailQuestAvailable requires flag 8 to be absent and NewspaperArticleQuestAvailable
            // requires it to be present, so at most one of these options is offered.
            optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("mailbox_install_quest"), new BuildingOption.Callback(MailboxQuest), new BuildingOption.HoverCallback(MailboxQuestExplain)));
        }
        else if (NewspaperArticleQuestAvailable(Profile.getInstance()))
        {
            optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("quest_16_name_menu"), new BuildingOption.Callback(ArticleQuest), new BuildingOption.HoverCallback(ArticleQuestExplain)));
        }
        //check for letter quest
        if (((int)activeSession.tutorialStep) >= (int)GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY && !activeSession.HasQuest(tile.islandId, tile.tileId) && activeSession.CanAddQuest())
        {
            // The quest is generated only while letterQuest is null, so later menu builds on this
            // processor reuse the same target island and guild tile.
            if(letterQuest == null)
            {
                List<IslandMapStruct> islands = activeSession.currentMap.getIslandsWithBuilding("coldwild_tradeguild", tile.biome);
                if(islands.Count > 0)
                {
                    // Random.Range with int arguments excludes the upper bound, so with 3 islands
                    // the index is 0, 1 or 2.
                    IslandMapStruct isl = islands[UnityEngine.Random.Range(0, islands.Count)];
                    letterQuest = QuestGenerator.GenerateLetterQuest(tile.islandId, tile.tileId, isl.islandId, isl.GetFirstTileWithType("coldwild_tradeguild").tileId);
                }
            }
            optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.CHECK_MAIL, TranslationHandler.Translate("letter_delivery_task"), new BuildingOption.Callback(() => {
                // Showing the quest window is deferred to the callback handed to CloseMenu, the
                // same pattern every option callback here uses.
                BuildingInteractionMenu.activeMenu.CloseMenu(() => {
                    LocalMapScene.instance.questWindow.Show(letterQuest);
                });
            })));
        }
        return optionList;
    }

    public QuestGenerator.Quest letterQuest;

    private QuestGenerator.Quest proposedQuest;

    public void OfferQuest()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            // proposedQuest is built once per processor; later calls skip the search and show the
            // same quest.
            if (proposedQuest == null)
            {
                GameMap map = Profile.getInstance().activeSession.currentMap;
                //get all of the islands as yet unvisited
                int islandId = tile.islandId;
                // Starts from unvisited guild islands near the player ship's map position, passing
                // 594f along, then keeps only those whose first tile has this tile's biome.
                List<IslandMapStruct> guildIslands = map.getUnvisitedIslandsWithBuilding("coldwild_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, 594f);
                for(int i = guildIslands.Count - 1; i >=0; i--)
                {
                    if (guildIslands[i].tiles[0].biome != tile.biome)
                        guildIslands.RemoveAt(i);
                }
                // Widening fallback: with fewer than two candidates, switch to all guild islands
                // of this biome, visited or not. If that still gives fewer than two, switch to
                // guild islands of any biome. For example, one unvisited same-biome island leads
                // to the second list.
                if (guildIslands.Count < 2) guildIslands = map.getIslandsWithBuilding("coldwild_tradeguild", tile.biome);
                if (guildIslands.Count < 2)
                {
                    Debug.Log(" No relevant unvisited islands found ");
                    guildIslands = map.getIslandsWithBuilding("coldwild_tradeguild");
                }
                Profile p = Profile.getInstance();

                // islandId starts as this tile's island, so the loop repeats until a different
                // island is chosen; choices are made only while the tutorial step is below
                // TUTORIAL_OVER_COMPLETELY.
                while (islandId == tile.islandId)
                {
                    if (p.activeSession.tutorialStep < GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY)
                    {
                        // islandFound stays true when no candidate's trade post sells res_wood.
                        // The scan does not stop at a match, so the last matching island in list
                        // order wins.
                        bool islandFound = true;
                        for (int i = 0; i < guildIslands.Count; i++)
                        {
                            if (guildIslands[i].HasTile("coldwild_tradepost"))
                            {
                                TradePostTileStruct theStruct = guildIslands[i].GetFirstTileWithType("coldwild_tradepost") as TradePostTileStruct;
                                for (int t = 0; t < theStruct.tradeableItems.Length; t++)
                                {
                                    if (theStruct.tradeableItems[t].key == "res_wood" && guildIslands[i].islandId != tile.islandId)
                                    {
                                        islandId = guildIslands[i].islandId;
                                        islandFound = false;
                                    }
                                }
                            }
                        }

                        // Picks a random other candidate island with a trade post and appends a
                        // res_wood entry with priceIndex 2 to its tradeable items, changing the
                        // map data so the chosen target sells wood. With no such island, the
                        // lambda returns early, proposedQuest stays null and no window is shown.
                        if (islandFound)
                        {
                            Debug.LogWarning("ISLAND WITH NECESSARY CRITERIA NOT FOUND");
                            List<IslandMapStruct> postIslands = guildIslands.FindAll(g => g.islandId != tile.islandId && p.activeSession.currentMap.islands[g.islandId].HasTile("coldwild_tradepost"));
                            if (postIslands.Count == 0) return;
                            int randomIndex = UnityEngine.Random.Range(0, postIslands.Count);
                            islandId = postIslands[randomIndex].islandId;
                            TradePostTileStruct tradeStruct = p.activeSession.currentMap.islands[islandId].GetFirstTileWithType("coldwild_tradepost") as TradePostTileStruct;
                            // Array.Resize replaces the field's array with one a slot longer and
                            // keeps the existing entries; the new last slot is filled below.
                            Array.Resize(ref tradeStruct.tradeableItems, tradeStruct.tradeableItems.Length + 1);
                            tradeStruct.tradeableItems[tradeStruct.tradeableItems.Length - 1] = new TradePostTileStruct.ItemSaleRecord();
                            tradeStruct.tradeableItems[tradeStruct.tradeableItems.Length - 1].key = "res_wood";
                            tradeStruct.tradeableItems[tradeStruct.tradeableItems.Length - 1].priceIndex = 2;
                        }
                    }
                }

                // The quest targets the first trade guild tile on the chosen island.
                int guildTile = map.GetIslandWithId(islandId).GetFirstTileWithType("coldwild_tradeguild").tileId;
                proposedQuest = QuestGenerator.GenerateLetterQuest(tile.islandId, tile.tileId, islandId, guildTile);
            }
            LocalMapScene.instance.questWindow.Show(proposedQuest);
        });
    }

    /// <summary>
    /// MailboxQuest, ArticleQuest and GrietteVisitQuest generate a fresh quest on every call,
    /// unlike the cached letter quests.
    /// </summary>
    public void MailboxQuest()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateMailboxQuest(tile.islandId, tile.tileId));
        });
    }

    public void ArticleQuest()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateIraTalesQuest(tile.islandId, tile.tileId));
        });
    }

    public void GrietteVisitQuest()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateLastGrietteQuest(tile.islandId, tile.tileId));
        });
    }

    /// <summary>
    /// Hover callbacks: each shows the uncle character with a translated line in the active
    /// building menu.
    /// </summary>
    public void MailboxQuestExplain()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("uncle", TranslationHandler.Translate("quest_13_intro_menu"));

    }

    public void ArticleQuestExplain()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("uncle", TranslationHandler.Translate("quest_16_menu_intro"));
    }

    public void SeedOneExplain()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("uncle", TranslationHandler.Translate("seed_1_explain"));
    }

    public void IslandQuestExplain()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("uncle", TranslationHandler.Translate("new_island_quest_menu_intro"));
    }
    
    /// <summary>
    /// Takes a pooled copy of the shared prefab and sets the first TextMeshProUGUI among its
    /// children to the translated post office name.
    /// </summary>
    public GameObject getDescriptor()
    {
        GameObject descriptor = ColdwildPoolManager.Create(tradeGuildDescriptorPrefab, Vector3.zero, Quaternion.identity);
        descriptor.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_postoffice");
        return descriptor;
    }

    public void ShowTutorialTip()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("uncle", TranslationHandler.Translate("uncle_take_letter"));
    }

    /// <summary>
    /// Calls getUnvisitedIslandsWithBuilding with only a zero vector, unlike the distance-limited
    /// call in OfferQuest.
    /// </summary>
    public static bool GrietteVisitQuestAvailable(Profile profile)
    {
        return (profile.activeSession.isCampaign() &&  //it's a campaign
            profile.activeSession.CanAddQuest() &&                //and the quest board has room
            profile.activeSession.hasFlag("G1") && profile.activeSession.hasFlag("G2") &&  //and the decision has been made to help Griette
            profile.activeSession.hasFlag("G3") && profile.activeSession.currentMap.getUnvisitedIslandsWithBuilding("coldwild_griette_musician", UnityEngine.Vector2.zero).Count > 0 &&  
            profile.activeSession.GetQuest("gr4") == null ); //and there are unvisited islands with the griette quest available
    }

    public static bool MailQuestAvailable(Profile profile)
    {
        return (profile.activeSession.isCampaign() &&  //it's a campaign
            ((int)profile.activeSession.tutorialStep) >= (int)GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY &&   //the letter quest is over
            profile.activeSession.CanAddQuest() &&                //and the quest board has room
            profile.activeSession.hasFlag("6") &&               //and the lighthouse delivery quest is over
            profile.activeSession.GetQuest("mbx") == null &&  //the mailbox quest isn't in progress
            !profile.activeSession.hasFlag("8")); //and the quest hasn't been completed
    }

    public static bool NewspaperArticleQuestAvailable(Profile profile)
    {
        return (profile.activeSession.isCampaign() &&  //it's a campaign
                profile.activeSession.CanAddQuest() &&                //and the quest board has room
                profile.activeSession.hasFlag("8") &&               //and the mailbox delivery quest is over
                !profile.activeSession.hasFlag("14")); //and the quest hasn't been completed
    }

    /// <summary>
    /// Same condition that getBuildingOptions writes out inline for the seed option.
    /// </summary>
    public static bool SeedAvailable(Profile profile)
    {
        return (profile.activeSession.isCampaign() &&         //the quest is in campaign mode
                profile.activeSession.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS).triggered &&     //the supply inns trigger has been triggered
                !profile.activeSession.hasFlag("S1"));        //and we haven't receieved the seed yet
    }

    /// <summary>
    /// Flag S1 is added when the menu closes and before the dialog appears, so SeedAvailable and
    /// the menu check fail from then on. The dialog's callback then shows the seed item through
    /// itemMenu.
    /// </summary>
    public void ReceiveSeedOne()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(()=> {
            Profile.getInstance().activeSession.flagList.Add("S1");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("quest_18_end"), TranslationHandler.Translate("button_happy_to_help"), () =>
            {
                LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.seed1Sprite, null);
            });
        });
    }
}
