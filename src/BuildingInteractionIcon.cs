/*
 * Shows a tappable building sprite on an island tile, opens that building's option menu when it is
 * pressed, and pulses a glow behind it when something there needs the player's attention. Init
 * must run first: it caches the renderer, hides the sprite by zeroing its alpha, registers with
 * the observer engine and sets up the glow child. A press shows the pressed sprite for half a
 * second, which Update counts down. ShowMenu then applies tutorial gates and one-time character
 * dialogues before ConfirmMenuShow asks the tile's processor for options. Each frame Update drives
 * the glow from the tile's quests, or from glowNeeded when the tile has no quest list, and a
 * "ship_docked" message fades the icon in.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class BuildingInteractionIcon : MonoBehaviour, ObserverEngine.ObserverListener
{
    /// <summary>
    /// Stays null until Init runs, and Update skips all glow work while it is null.
    /// </summary>
    public IslandTileStruct islandTile { get; protected set; }

    public Sprite pressedSprite;
    /// <summary>
    /// Captured from the renderer in Init so that Update can restore the normal sprite after a
    /// press.
    /// </summary>
    [HideInInspector] public Sprite unpressedSprite;
    /// <summary>
    /// Seconds left before the pressed sprite is swapped back; OnMouseDown sets it to 0.5 and
    /// Update counts it down.
    /// </summary>
    private float pressedTime;

    SpriteRenderer sr;
    /// <summary>
    /// If no glow is assigned in the inspector, Init takes one from the pool. Its alpha is scaled
    /// by sr's alpha, so the glow stays invisible until the icon has faded in.
    /// </summary>
    public SpriteRenderer glow;

    public void Init(IslandTileStruct _islandTile)
    {
        sr = this.GetComponent<SpriteRenderer>();

        // Alpha 0 hides the icon until FadeIn tweens it to opaque white.
        sr.color = new Color(1, 1, 1, 0);

        // This must happen before any press, because OnMouseDown overwrites sr.sprite.
        unpressedSprite = sr.sprite;
        this.islandTile = _islandTile;

        SingletonTemplate<ObserverEngine>.instance.AddListener("ship_info", this);

        if (glow == null)
        {
            glow = ColdwildPoolManager.Create(UILookup.instance.glowPrefab, transform.position, Quaternion.identity).GetComponent<SpriteRenderer>();

            // Parenting the glow makes it follow the icon, and copying the sprite makes its
            // outline match the building.
            glow.transform.SetParent(this.transform);
            glow.GetComponent<SpriteRenderer>().sprite = sr.sprite;
        }
    }

    public void OnMouseDown()
    {
        // While another menu is open, a press is ignored entirely: no sound, no sprite swap and no
        // menu.
        if(!MenuManager.currentManager.hasMenuOpen())
        {
            MusicHolder.instance.PlayButtonConfirm();

            pressedTime = 0.5f;
            sr.sprite = pressedSprite;

            ShowMenu();
        }
    }

    public void ShowMenu()
    {
        Profile p = Profile.getInstance();

        // Only the first matching gate applies. For example, at any tutorial step up to
        // FUEL_THE_SHIP_WAIT, tapping anything except the fuel depot shows a toast and returns, so
        // no dialogue or menu opens.
        if(p.activeSession.tutorialStep <= GameSession.TUTORIAL_STEP.FUEL_THE_SHIP_WAIT && this.islandTile.buildingType != "coldwild_fueldepot")
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("fuel_the_ship_first"));
            return;
        }
        else if (p.activeSession.tutorialStep > GameSession.TUTORIAL_STEP.FUEL_THE_SHIP_WAIT && p.activeSession.tutorialStep <= GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT && this.islandTile.buildingType != "coldwild_postoffice")
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("get_the_postoffice_task_first_new"));
            return;
        }
        else if (p.activeSession.tutorialStep >= GameSession.TUTORIAL_STEP.TASK_SELL_WAITING && p.activeSession.tutorialStep < GameSession.TUTORIAL_STEP.TASK_SELL_DONE && this.islandTile.buildingType != "coldwild_tradepost")
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("purchase_wood_at_the_trade_post"));
            return;
        }

        if (this.islandTile.buildingType == "coldwild_wisemen")
        {
            if (p.activeSession.isCampaign())
            {
                if (!p.activeSession.hasFlag("1"))
                {
                    // Flag "1" is added only in the second dialogue's callback, so until that
                    // callback runs, each press replays the intro before the menu opens.
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wiseman_intro_1"), TranslationHandler.Translate("button_wiseman_thanks"), delegate
                    {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wiseman_intro_2"), TranslationHandler.Translate("button_wiseman_i_will"), () =>
                        {
                            p.activeSession.flagList.Add("1");
                            ConfirmMenuShow();
                        });
                    });
                }
                else
                {
                    ConfirmMenuShow();
                }
            }
            else
            {
                ConfirmMenuShow();
            }
        }
        else if (this.islandTile.buildingType == "coldwild_hugefish")
        {
            // Set to false whenever a dialogue takes over, because the dialogue's last callback
            // opens the menu itself; otherwise the menu opens directly below.
            bool shouldShowMenu = true;
            if (!p.activeSession.hasFlag("15"))
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sam", TranslationHandler.Translate("coldwild_hugefish"), TranslationHandler.Translate("fish_intro_1"), TranslationHandler.Translate("button_what"), delegate
                {
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sam", TranslationHandler.Translate("coldwild_hugefish"), TranslationHandler.Translate("fish_intro_2"), TranslationHandler.Translate("button_help_how"), delegate
                    {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sam", TranslationHandler.Translate("coldwild_hugefish"), TranslationHandler.Translate("fish_intro_3"), TranslationHandler.Translate("button_will_do"), () =>
                        {
                            // Reveals the FEED_THE_MONSTER win condition in the map's gamemode
                            // settings before the menu opens.
                            p.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.FEED_THE_MONSTER).revealed = true;
                            p.activeSession.flagList.Add("15");
                            ConfirmMenuShow();
                        });
                    });
                });
                shouldShowMenu = false;
            }
            else if (!p.activeSession.hasFlag("16"))
            {
                var feedTheMonsterCondition = p.activeSession.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER) as FeedTheMonsterCondition;

                // With targetProgress 100, a progress of 30 exceeds 100 / 4 = 25 and shows the
                // clarification. A progress of 20 opens the menu directly and leaves flag "16"
                // unset, so this check runs again on the next press.
                if (feedTheMonsterCondition.progress > (feedTheMonsterCondition.targetProgress / 4))
                {
                    shouldShowMenu = false;
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sam", TranslationHandler.Translate("coldwild_hugefish"), TranslationHandler.Translate("fish_clarification_1"), TranslationHandler.Translate("button_why"), delegate
                    {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sam", TranslationHandler.Translate("sam_name"), TranslationHandler.Translate("fish_clarification_2"), TranslationHandler.Translate("button_understood"), () =>
                        {
                            p.activeSession.flagList.Add("16");
                            ConfirmMenuShow();
                        });
                    });
                }
            }

            if(shouldShowMenu)
            {
                ConfirmMenuShow();
            }
        }
        else if (this.islandTile.buildingType == "coldwild_carrot")
        {
            if (p.activeSession.isCampaign())
            {
                if (!p.activeSession.hasFlag("12"))
                {
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sad_carrot", TranslationHandler.Translate("coldwild_carrot"), TranslationHandler.Translate("carrot_intro_1"), TranslationHandler.Translate("button_whats_wrong"), delegate
                    {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sad_carrot", TranslationHandler.Translate("coldwild_carrot"), TranslationHandler.Translate("carrot_intro_2"), TranslationHandler.Translate("button_i_can_play"), () =>
                        {
                            p.activeSession.flagList.Add("12");
                            // Unlike the other dialogues, this one ends by calling WakeUpCarrot(0)
                            // instead of ConfirmMenuShow, so the first conversation opens no menu.
                            LocalMapScene.instance.WakeUpCarrot(0);
                        });
                    });
                }
                else
                {
                    ConfirmMenuShow();
                }
            }
            else
            {
                ConfirmMenuShow();
            }
        }
        else
        {
            ConfirmMenuShow();
        }
    }

    void ConfirmMenuShow()
    {
        // When no processor is returned for the tile, nothing opens.
        var activeInteractor = BuildingProcessorFactory.GetTileProcessor(this.islandTile);

        if (activeInteractor != null)
        {
            // If the camera is more than 25 units away horizontally, it moves to the building's x
            // over 0.1 s, and the menu opens only when the tween completes.
            if (Mathf.Abs(Camera.main.transform.position.x - transform.position.x) > 25)
            {
                Camera.main.transform.DOMoveX(transform.position.x, 0.1f).OnComplete(delegate { 
                    BuildingInteractionMenu.activeMenu.Init(activeInteractor.getBuildingOptions()); 
                });
            }
            else
                BuildingInteractionMenu.activeMenu.Init(activeInteractor.getBuildingOptions());
        }
    }

    public void Update()
    {
        if (pressedTime > 0)
        {
            // At 60 fps, the 0.5 s set on a press lasts about 30 frames before the unpressed
            // sprite returns.
            pressedTime -= Time.deltaTime;

            if (pressedTime <= 0)
            {
                this.GetComponent<SpriteRenderer>().sprite = unpressedSprite;
            }
        }

        if (islandTile != null)
        {
            Profile p = Profile.getInstance();

            var quests = p.activeSession.GetQuest(islandTile.islandId, islandTile.tileId);
            if (quests != null)
            {
                for (var i = 0; i < quests.Count; i++)
                {
                    // The glow turns on as soon as any quest on this tile reports a completion
                    // status other than NONE. The early return keeps the glow active for this
                    // frame.
                    if (quests[i].CanComplete(p) != QuestGenerator.Quest.COMPLETION_STATUS.NONE)
                    {
                        glow.gameObject.SetActive(true);
                        // |sin(4t)| ranges from 0 to 1, so the factor pulses between 0.25 and 1
                        // with a period of π/4 ≈ 0.79 s, and it is multiplied by the icon's own
                        // alpha. With the icon fully shown, alpha is 1.0 at a peak and 0.25 at a
                        // zero crossing.
                        glow.color = new Color(1, 1, 1, sr.color.a * (0.25f + 0.75f * (Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 4)))));
                        return;
                    }

                    glow.gameObject.SetActive(false);
                }
            }
            else
            {
                // Without a quest list, glowNeeded decides. The glow is deactivated only when it
                // is currently active in the hierarchy.
                if (glowNeeded(p))
                {
                    glow.gameObject.SetActive(true);
                    glow.color = new Color(1, 1, 1, sr.color.a * (0.25f + 0.75f * (Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 4)))));
                }
                else if (glow != null && glow.gameObject.activeInHierarchy)
                {
                    glow.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// During the tutorial, only the building tied to the current step can glow. After the
    /// tutorial, each building type has its own rule, and any other type returns false.
    /// </summary>
    bool glowNeeded(Profile p)
    {
        if (p.activeSession.tutorialStep < GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY)
        {
            if ((p.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT && this.islandTile.buildingType == "coldwild_postoffice") ||
                (p.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.FUEL_THE_SHIP_WAIT && this.islandTile.buildingType == "coldwild_fueldepot") ||
                (p.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.VISIT_MARKET && this.islandTile.buildingType == "coldwild_tradepost") ||
                (p.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.TASK_SELL_WAITING && this.islandTile.buildingType == "coldwild_tradepost"))
            {
                return true;
            }
        }
        else if (this.islandTile.buildingType == "coldwild_tradeguild")
        {
            // A trade guild glows when a quest slot is free and a medicine or supply-chain quest
            // is available. Otherwise, a guild with a mailbox glows when there is new mail; a
            // guild without one returns false.
            if (p.activeSession.CanAddQuest())
            {
                if (TradeGuildProcessor.MedicineQuestAvailable(islandTile, Profile.getInstance()))
                {
                    return true;
                }

                if (TradeGuildProcessor.SupplyChainQuestAvailable(islandTile, Profile.getInstance()))
                {
                    return true;
                }
            }

            if ((this.islandTile as TradeGuildTileStruct).hasMailbox)
            {
                return (Profile.getInstance().activeSession.getNewMail() != null);
            }
        }
        else if (this.islandTile.buildingType == "coldwild_postoffice")
        {
            // Any one of the four post office offers is enough. Otherwise, new mail alone makes it
            // glow.
            if (PostOfficeProcessor.MailQuestAvailable(p) ||
                PostOfficeProcessor.GrietteVisitQuestAvailable(p) ||
                PostOfficeProcessor.NewspaperArticleQuestAvailable(p) ||
                PostOfficeProcessor.SeedAvailable(p))
            {
                return true;
            }

            return (Profile.getInstance().activeSession.getNewMail() != null);
        }
        else if (this.islandTile.buildingType == "coldwild_ship_workshop")
        {
            return ShipWorkshopProcessor.YvaOraQuestAvailable();
        }
        else if (this.islandTile.buildingType == "coldwild_house")
        {
            return HouseProcessor.IanQuestAvailable(islandTile);
        }
        else if (this.islandTile.buildingType == "coldwild_carrot")
        {
            if (!p.activeSession.hasFlag("S4"))
            {
                var faction = "coldwild_carrot";
                var carrot = p.activeSession.currentMap.factions.availableFactions[faction];
                // Glows once the carrot faction's relationship level reaches its number of tiers,
                // for example level 3 with 3 tiers. After flag "S4" is set, this branch falls
                // through to false.
                return carrot.relationshipLevel >= carrot.relationshipTiers.Count;
            }
        }
        else if (this.islandTile.buildingType == "coldwild_hands")
        {
            return !p.activeSession.hasFlag("HR") && p.activeSession.hasFlag("AD");
        }
        else if (this.islandTile.buildingType == "coldwild_giants")
        {
            // Spare captain points alone make the giants glow. Without them, flag "10" and a
            // campaign session are both required.
            if (p.activeSession.captain.HasSparePoints())
            {
                return true;
            }

            if (!p.activeSession.hasFlag("10") || !p.activeSession.isCampaign())
            {
                return false;
            }

            // Reaches false only when, for each of the pairs SA/AD, SB/BD and SC/CD, the first
            // flag is missing or the second is present. For example, SB set without BD reaches
            // true.
            if (!p.activeSession.hasFlag("SA") || p.activeSession.hasFlag("AD"))
            {
                if (!p.activeSession.hasFlag("SB") || p.activeSession.hasFlag("BD"))
                {
                    if (!p.activeSession.hasFlag("SC") || p.activeSession.hasFlag("CD"))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        else if (this.islandTile.buildingType == "coldwild_griette_explorer")
        {
            // Each of the four variants requires flag "BD", a campaign session and the absence of
            // its own flag.
            return (p.activeSession.hasFlag("BD") && !p.activeSession.hasFlag("G1") && p.activeSession.isCampaign());
        }
        else if (this.islandTile.buildingType == "coldwild_griette_builder")
        {
            return (p.activeSession.hasFlag("BD") && !p.activeSession.hasFlag("G3") && p.activeSession.isCampaign());
        }
        else if (this.islandTile.buildingType == "coldwild_griette_merchant")
        {
            return (p.activeSession.hasFlag("BD") && !p.activeSession.hasFlag("G2") && p.activeSession.isCampaign());
        }
        else if (this.islandTile.buildingType == "coldwild_griette_musician")
        {
            return (p.activeSession.hasFlag("BD") && !p.activeSession.hasFlag("G4") && p.activeSession.isCampaign());
        }
        else if (this.islandTile.buildingType == "coldwild_shipwreck")
        {
            // The cast means a tile that is not a ShipWreckChickenTileStruct reaches the processor
            // as null.
            return ShipWreckProcessor.isShipwreckQuestAvailable(p.activeSession, this.islandTile as ShipWreckChickenTileStruct);
        }

        return false;
    }

    public void Receive(ObserverEngine.ObserverMessage message)
    {
        // Only the "ship_docked" key has an effect; every other message is ignored.
        if(message.key == "ship_docked")
        {
            this.FadeIn();
        }
    }

    public void FadeIn()
    {
        // Tweens the icon to opaque white over 2.5 s. The glow's alpha follows it because Update
        // scales the glow by sr's alpha.
        sr.DOColor(Color.white, 2.5f);
    }
}
