/*
 * Runs the pop-up menu for a building tile. It turns a BuildingProcessor.BuildingOptionList into a
 * column of option rows and puts actions for the tile's quests at the top. It then adds crew,
 * upgrade, demolish and cancel rows based on island ownership and staffing. Init opens the panel
 * through MenuManager and calls Refresh, which returns the old rows to the pool, rebuilds them
 * through AddOption and resizes the container and borders to fit. Row callbacks change the stored
 * options.tile and the active profile session (crew, resources, quests), then close the menu.
 * Quest callbacks reach the instance through the static activeMenu, which Awake sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using static FactionRelationship;
using static QuestGenerator;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static ResourceCostHint;

public class BuildingInteractionMenu : MonoBehaviour
{
    public GameObject optionPrefab;

    public GameObject blankTextPrefab;

    public Transform menuContainer;

    public RectTransform leftBorder;

    public RectTransform rightBorder;

    public GamepadMultiRowMenu menu;

    public TextMeshProUGUI header;

    public GraduallyFillingText fillingText;

    /// <summary>
    /// Non-selectable text rows made by AddOption. The gamepad menu tracks only selectable rows, so
    /// Refresh must return these to the pool itself before rebuilding.
    /// </summary>
    public List<GameObject> otherElements = new List<GameObject>();

    public ProductionBuildingDisplay producedGoods;

    /// <summary>
    /// Set in Awake to the last instance that woke. ShowQuestInfo, CompleteQuest and
    /// CompleteQuestPart call through it rather than through this.
    /// </summary>
    public static BuildingInteractionMenu activeMenu;

    /// <summary>
    /// -1 means the container's starting height has not been read yet. The first Refresh stores it,
    /// so later resizes grow from that height and not from one that was already enlarged.
    /// </summary>
    private float baseH = -1f;

    /// <summary>
    /// Off-screen anchored position handed to MenuManager for the open and close animations.
    /// </summary>
    public static Vector2 hiddenPos = new Vector2(0f, -1024f);

    /// <summary>
    /// Rows are laid out from this origin: row n goes at (33, -96 - n * 64). For example, row 2
    /// sits at y = -224.
    /// </summary>
    private const float BASE_OPTION_X = 33f;

    private const float BASE_OPTION_Y = 96f;

    /// <summary>
    /// Gamepad slot for the next selectable row. Refresh resets it, and only selectable rows
    /// advance it, so text-only rows never take a slot.
    /// </summary>
    private int yIndex;

    public CharacterPortrait characterPortrait;

    /// <summary>
    /// The list shown right now. Every row callback reads options.tile from here after Refresh has
    /// stored it.
    /// </summary>
    public BuildingProcessor.BuildingOptionList options;

    private void Awake()
    {
        activeMenu = this;
        // Stays hidden until Init opens it with the overlay.
        base.gameObject.SetActive(value: false);
    }

    public void HideCharacter()
    {
        characterPortrait.gameObject.SetActive(value: false);
    }

    public void ShowCharacter(string key, string text)
    {
        // Show gets the key before the empty check, so it runs even for an empty key. The portrait
        // object is only turned on, and the text only started, when the key is non-empty.
        characterPortrait.Show(key);
        if (!(key == string.Empty))
        {
            characterPortrait.gameObject.SetActive(value: true);
            // Moves the speech text next to each portrait. A key with no case keeps whatever
            // position the text was given last.
            switch (key)
            {
                case "ash":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-175f, 100f);
                    break;
                case "uncle":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-185f, 85f);
                    break;
                case "carrot":
                case "sad_carrot":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-165f, -200f);
                    break;
                case "wiseman":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-180f, 60f);
                    break;
                case "yvo":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-130f, 60f);
                    break;
                case "ora":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-185f, 70f);
                    break;
                case "ian":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-170f, 60f);
                    break;
                case "nea":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-180f, 60f);
                    break;
                case "ira":
                case "ira_grumpy":
                case "sam":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-180f, 60f);
                    break;
            }
            // Starts the gradual fill only after the text has been placed.
            fillingText.Init(text);
        }
    }

    public void AddOption(BuildingProcessor.BuildingOption optionData, Vector2 position, int index)
    {
        GameObject optionTemplate = optionPrefab;
        // A text-only row uses the blank prefab and an x of 0, while keeping the given y.
        if (optionData.blankText)
        {
            optionTemplate = blankTextPrefab;
            position = new Vector2(0f, position.y);
        }
        // Comes from the pool and is then parented to the container. The scale is reset to one
        // after SetParent, because a plain SetParent keeps world scale and can change local scale.
        GameObject optionObject = ColdwildPoolManager.Create(optionTemplate, menuContainer.transform.position, Quaternion.identity);
        optionObject.transform.SetParent(menuContainer);
        optionObject.transform.localScale = Vector3.one;
        (optionObject.transform as RectTransform).anchoredPosition = position;
        // A text row is only labeled and tracked in otherElements. A clickable row gets its icon
        // and callbacks and joins the gamepad menu in the next yIndex slot.
        if (optionData.blankText)
        {
            optionObject.GetComponentInChildren<TextMeshProUGUI>().text = optionData.name;
            otherElements.Add(optionObject);
        }
        else
        {
            optionObject.GetComponent<BuildingOptionUI>().Init(optionData.icon, optionData.name, optionData.clickCallback, optionData.hoverCallback);
            menu.Add(optionObject.GetComponent<Selectable>(), yIndex++);
        }
    }

    public void Init(BuildingProcessor.BuildingOptionList options)
    {
        // Refresh below shrinks the selection indicator to zero (enableIndicator defaults to
        // false). The delegate given to MenuManager sets the scale back to one and redraws the
        // indicator.
        MenuManager.OpenWithOverlay(base.gameObject, menuContainer.gameObject, menu, hiddenPos, delegate
        {
            menu.selectionIndicator.transform.localScale = Vector3.one;
            menu.RefreshIndicator();
        });
        HideCharacter();
        Refresh(options);
    }

    public void CloseMenuNoCallback()
    {
        // Hides the selection indicator before closing. Passing null means nothing runs after the
        // close.
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        CloseMenu(null);
    }

    /// <summary>
    /// Returns false in one case only: the island is owned by the player and the tile has fewer
    /// people assigned than it needs to run. For example, peopleToOperate 3 and peopleAssigned 1
    /// gives false, and Refresh then shows crew rows instead of the tile's options. A null tile or
    /// an island not owned by the player gives true.
    /// </summary>
    public bool CanOperate(BuildingProcessor.BuildingOptionList temporaryOptions)
    {
        if (temporaryOptions.tile == null)
        {
            return true;
        }
        if (Profile.getInstance().activeSession.currentMap.islands[options.tile.islandId].ownership != IslandMapStruct.Ownership.ByPlayer)
        {
            return true;
        }
        if (Profile.getInstance().activeSession.currentMap.islands[options.tile.islandId].ownership == IslandMapStruct.Ownership.ByPlayer && temporaryOptions.tile.peopleToOperate <= temporaryOptions.tile.peopleAssigned)
        {
            return true;
        }
        return false;
    }

    public void CloseMenu(MenuManager.OnActionCallback onCloseCallback)
    {
        // Clears the portrait and any open hint before the 0.33 second close animation. The
        // callback is passed on to MenuManager.
        HideCharacter();
        EffectDirector.activeDirector.HideHint();
        MenuManager.CloseWithOverlay(base.gameObject, menuContainer.gameObject, menu, hiddenPos, onCloseCallback, 0.33f);
    }

    public void Refresh(BuildingProcessor.BuildingOptionList _options, bool enableIndicator = false)
    {
        // Stored first, because CanOperate and every row callback read the field rather than the
        // parameter.
        options = _options;
        if (enableIndicator)
        {
            menu.selectionIndicator.transform.localScale = Vector3.one;
        }
        else
        {
            menu.selectionIndicator.transform.localScale = Vector3.zero;
        }
        // Clears both the gamepad rows and the pooled text rows before building new ones. Without
        // this, rows would stack up across refreshes.
        yIndex = 0;
        menu.selectionIndicator.gameObject.SetActive(value: true);
        menu.ClearButtons(true, true);
        for (int i = 0; i < otherElements.Count; i++)
        {
            ColdwildPoolManager.Return(otherElements[i].gameObject);
        }
        otherElements.Clear();
        // The produced-goods panel is shown only when the tile reports goods. A null result hides
        // its parent.
        ResourceCostRecord[] goodsProduced = _options.tile.getGoodsProduced();
        if (goodsProduced != null)
        {
            producedGoods.transform.parent.gameObject.SetActive(value: true);
            producedGoods.Init(TranslationHandler.Translate("goods_produced"), goodsProduced);
        }
        else
        {
            producedGoods.transform.parent.gameObject.SetActive(value: false);
        }
        // Quests tied to this island and tile. Each quest row is inserted at index 0 of the list
        // that was passed in, so later quests end up above earlier ones. All quest rows come
        // before the tile's own options, and the list itself gains these entries.
        List<Quest> activeQuests = Profile.getInstance().activeSession.GetQuest(options.tile.islandId, options.tile.tileId);
        if (activeQuests != null)
        {
            for (int questIndex = 0; questIndex < activeQuests.Count; questIndex++)
            {
                Quest quest = activeQuests[questIndex];
                if (!(quest == null))
                {
                    switch (quest.CanComplete(Profile.getInstance()))
                    {
                        case Quest.COMPLETION_STATUS.COMPLETE_FULLY:
                            {
                                // Copies the loop index. A C# for-loop variable is shared by all
                                // iterations, so a delegate that captured questIndex would see its
                                // final value.
                                int qIdx = questIndex;
                                // A fully completable quest gets a row unless it is multilayer and
                                // its current step cannot complete automatically.
                                if (quest.qType != QUEST_TYPE.MULTILAYER || ((quest as MultiLayerQuest).GetCurrentStep().CanCompleteAutomatically() ))
                                {
                                    options.options.Insert(0, new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("complete_quest"), quest.GetName()), delegate
                                    {
                                        CompleteQuest(activeQuests[qIdx]);
                                    }, delegate
                                    {
                                        ShowQuestInfo(activeQuests[qIdx]);
                                    }));
                                }
                                break;
                            }
                        case Quest.COMPLETION_STATUS.COMPLETE_CURRENT_STEP:
                            {
                                // This status is treated as multilayer only, so the cast has no
                                // check. The row is labeled with the current step's name rather
                                // than the quest name.
                                MultiLayerQuest qMulti = (MultiLayerQuest)quest;
                                int qIdx = questIndex;
                                if (qMulti.GetCurrentStep().CanCompleteAutomatically())
                                {
                                    options.options.Insert(0, new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, qMulti.GetCurrentStepName(), delegate
                                    {
                                        CompleteQuestPart(activeQuests[qIdx]);
                                    }, delegate
                                    {
                                        ShowQuestInfo(activeQuests[qIdx]);
                                    }));
                                }
                                break;
                            }
                        default:
                            // A quest that cannot be completed gets a text-only "requirements not
                            // met" row. The exception is a multilayer quest whose specialIndex is
                            // "yv1", which gets no row. For other quest types the cast is skipped
                            // by short-circuit.
                            if (quest.qType != QUEST_TYPE.MULTILAYER || (quest as MultiLayerQuest).specialIndex != "yv1")
                            {
                                options.options.Insert(0, new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("requirements_not_met"), quest.GetName()), null, null, _blankText: true));
                            }
                            break;
                    }
                }
            }
        }

        // optionIndex counts placed rows and sets their y positions. It also drives the resize
        // below.
        int optionIndex = 0;
        float optionSpacing = 64f;
        // When the tile can run, every option is listed, then possibly an upgrade row. Otherwise
        // only the staffing rows appear.
        if (CanOperate(options))
        {
            for (optionIndex = 0; optionIndex < options.options.Count; optionIndex++)
            {
                AddOption(options.options[optionIndex], new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - optionIndex * optionSpacing), optionIndex);
            }
            // The upgrade row needs four things: a tile, a player-owned island, a known building
            // type, and a level below that type's maxLevel.
            if (options.tile != null && Profile.getInstance().activeSession.currentMap.islands[options.tile.islandId].ownership == IslandMapStruct.Ownership.ByPlayer && BuildingRequirements.POSSIBLE_BUILDINGS.ContainsKey(options.tile.buildingType) && options.tile.buildingLevel < BuildingRequirements.POSSIBLE_BUILDINGS[options.tile.buildingType].maxLevel)
            {
                // The label shows buildingLevel + 2, while UpgradeBuilding charges the cost for
                // buildingLevel + 1. At level 1 the label reads 3 and the cost is for 2.
                AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.BUILD, string.Format(TranslationHandler.Translate("upgrade_to_level"), TranslationHandler.Translate(options.tile.buildingType), options.tile.buildingLevel + 2), UpgradeBuilding, ShowHoverTooltip), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - optionIndex * optionSpacing), optionIndex);
                // AddOption took optionIndex without incrementing it, so the count moves here.
                optionIndex++;
            }
        }
        else
        {
            GameSession activeSession = Profile.getInstance().activeSession;
            // Shows how many workers are missing. For example, peopleToOperate 5 and
            // peopleAssigned 2 reads 3.
            AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL, string.Format(TranslationHandler.Translate("island_needs_x_crew"), options.tile.peopleToOperate - options.tile.peopleAssigned), null, null, _blankText: true), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - optionIndex * optionSpacing), optionIndex++);
            // Sending crew is offered only when the ship has more than one crew member.
            // SendAllYouCan always leaves at least one aboard.
            if (activeSession.getPlayerShip().crew > 1)
            {
                AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RECRUIT, TranslationHandler.Translate("send_one_worker"), SendOneWorker), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - optionIndex * optionSpacing), optionIndex++);
                if (activeSession.getPlayerShip().crew > 2)
                {
                    // Both labels call SendAllYouCan. The label only shows whether the ship has
                    // more crew than the tile needs.
                    if (activeSession.getPlayerShip().crew > options.tile.getNeededPeopleAmount())
                    {
                        AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RECRUIT, TranslationHandler.Translate("send_all_necessary_workers"), SendAllYouCan), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - optionIndex * optionSpacing), optionIndex++);
                    }
                    else
                    {
                        AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RECRUIT, TranslationHandler.Translate("send_all_you_can"), SendAllYouCan), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - optionIndex * optionSpacing), optionIndex++);
                    }
                }
            }
            else
            {
                AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("island_and_ship_need_crew"), null, null, _blankText: true), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - optionIndex * optionSpacing), optionIndex++);
            }
        }
        // Demolish is offered for any known building type on a player-owned island, whether or not
        // the tile is staffed.
        if (BuildingRequirements.POSSIBLE_BUILDINGS.ContainsKey(options.tile.buildingType) && Profile.getInstance().activeSession.currentMap.islands[options.tile.islandId].ownership == IslandMapStruct.Ownership.ByPlayer)
        {
            AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("demolish_building"), DemolishBuilding, ShowDemolishTooltip), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - optionIndex * optionSpacing), optionIndex);
            optionIndex++;
        }
        // Cancel is always the last row. optionIndex is not increased after it, so the resize
        // below counts only the rows above cancel.
        AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("cancel_interaction"), CloseMenuNoCallback, delegate
        {
            HideCharacter();
        }), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - optionIndex * optionSpacing), optionIndex);
        header.text = options.welcomeMessage;
        // Reads the container's starting height once, on the first Refresh.
        if (baseH == -1f)
        {
            baseH = (menuContainer as RectTransform).sizeDelta.y;
        }
        RectTransform containerRect = menuContainer.transform as RectTransform;
        // Up to four rows fit the base size. Each extra row adds 64 units, and the border uvRect
        // height repeats the texture. For example, optionIndex 6 gives a height of baseH + 128,
        // borders of 398 and a uv height of 7. Four or fewer rows reset to 270 and a uv height of
        // 5.
        if (optionIndex > 4)
        {
            containerRect.sizeDelta = new Vector2(containerRect.sizeDelta.x, baseH + 64f * (optionIndex - 4));
            leftBorder.sizeDelta = new Vector2(leftBorder.sizeDelta.x, 270 + 64 * (optionIndex - 4));
            rightBorder.sizeDelta = new Vector2(rightBorder.sizeDelta.x, 270 + 64 * (optionIndex - 4));
            leftBorder.gameObject.GetComponent<RawImage>().uvRect = new Rect(0f, 0f, 1f, optionIndex + 1);
            rightBorder.gameObject.GetComponent<RawImage>().uvRect = new Rect(0f, 0f, 1f, optionIndex + 1);
        }
        else
        {
            containerRect.sizeDelta = new Vector2(containerRect.sizeDelta.x, baseH);
            leftBorder.sizeDelta = new Vector2(leftBorder.sizeDelta.x, 270f);
            rightBorder.sizeDelta = new Vector2(rightBorder.sizeDelta.x, 270f);
            leftBorder.gameObject.GetComponent<RawImage>().uvRect = new Rect(0f, 0f, 1f, 5f);
            rightBorder.gameObject.GetComponent<RawImage>().uvRect = new Rect(0f, 0f, 1f, 5f);
        }
        // Redrawn after the rows exist so the indicator lands on a valid selection.
        menu.RefreshIndicator();
    }

    /// <summary>
    /// Builds one DOTween sequence that spawns a walking crew figure every 0.2 seconds, one per
    /// worker. Each walks the waypoint path from the docked ship to the tile of this building type.
    /// When its path ends, the figure goes back to the pool. path[0] assumes a non-empty path.
    /// </summary>
    public void SendPeople(int hiredCrew)
    {
        Sequence sequence = DOTween.Sequence();
        for (int i = 0; i < hiredCrew; i++)
        {
            GameObject tileWithType = LocalMapScene.instance.islandRenderer.getTileWithType(options.tile.buildingType);
            List<Waypoint> path = LocalMapScene.instance.islandRenderer.waypointConnector.GetPathTo(LocalMapScene.instance.dockingShip.gameObject, tileWithType, isReturnPath: false, "visitLeft");
            sequence.AppendInterval(0.2f).AppendCallback(delegate
            {
                LocalMapScene.instance.crewRenderer.CreateCustomer(path, path[0].transform.position, delegate (GameObject customer)
                {
                  ColdwildPoolManager.Return(customer);
                });
            });
        }
    }

    public void SendOneWorker()
    {
        // Moves one crew member from the ship to the tile, animates it, and closes the menu.
        Profile.getInstance().activeSession.getPlayerShip().RemoveCrew(1);
        options.tile.peopleAssigned++;
        SendPeople(1);
        CloseMenuNoCallback();
    }

    public void SendAllYouCan()
    {
        ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();
        // If the tile needs fewer than the ship's crew, exactly the needed number is sent and the
        // tile is marked fully staffed. Otherwise crew - 1 are sent so one stays aboard. With crew
        // 4 and 6 needed, 3 go and peopleAssigned rises by 3. With crew 5 and 2 needed, 2 go.
        if (options.tile.getNeededPeopleAmount() < playerShip.crew)
        {
            playerShip.RemoveCrew(options.tile.getNeededPeopleAmount());
            SendPeople(options.tile.getNeededPeopleAmount());
            options.tile.peopleAssigned = options.tile.peopleToOperate;
        }
        else
        {
            // Worked out once before RemoveCrew, so animating before removing does not change the
            // count.
            int workersSent = playerShip.crew - 1;
            SendPeople(workersSent);
            playerShip.RemoveCrew(workersSent);
            options.tile.peopleAssigned += workersSent;
        }
        CloseMenuNoCallback();
    }

    public void DemolishBuilding()
    {
        if (options.tile != null)
        {
            // Asks for confirmation first. Only the yes delegate acts; the null delegate makes
            // cancel do nothing.
            ModalMenu.currentMenu.Show(string.Format(TranslationHandler.Translate("really_demolish"), TranslationHandler.Translate(options.tile.buildingType)), TranslationHandler.Translate("yes_demolish"), TranslationHandler.Translate("cancel"), delegate
            {
                Profile profile = Profile.getInstance();
                // Removes the tile from the island at the session's islandId, then fades out and
                // loads MapScene. The removal happens before the fade starts.
                profile.activeSession.currentMap.islands[profile.activeSession.islandId].RemoveTile(options.tile.tileId);
                SingletonTemplate<Fader>.instance.FadeNormalCallback(transform.parent.transform as RectTransform, 0f, 1f, 0.33f, triggerExpectedWebEvent: true, delegate
                {
                    SceneManager.LoadScene("MapScene");
                });
            }, null, showNoBtn: true);
        }
    }

    /// <summary>
    /// Uses the same cost formula as ShowHoverTooltip: the cost of level buildingLevel + 1, reduced
    /// by the captain's upgrade-efficiency skill. Both must change together so the hint matches the
    /// charge. The menu closes whether or not the upgrade went through.
    /// </summary>
    public void UpgradeBuilding()
    {
        if (options.tile != null)
        {
            Profile profile = Profile.getInstance();
            ResourceCostRecord[] upgradeCost = BuildingRequirements.POSSIBLE_BUILDINGS[options.tile.buildingType].getUpgradeCost(options.tile.buildingLevel + 1, profile.activeSession.captain.gameSkills.availableSkills[GameSkills.UPGRADE_EFFICIENCY_SKILL_ID].getPercentageBasedOnLevelEffects());
            // CanAfford and Purchase come from the static ResourceCostHint import. They check and
            // spend both session resources and the main ship container.
            if (CanAfford(upgradeCost, profile.activeSession.resources, profile.activeSession.getPlayerShip().mainShipContainer))
            {
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1f, 1f, 0.15f, stackable: true);
                Purchase(upgradeCost, profile.activeSession.resources, profile.activeSession.getPlayerShip().mainShipContainer);
                options.tile.Upgrade();
            }
            else
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_building_upgrade"));
            }
        }
        CloseMenuNoCallback();
    }

    /// <summary>
    /// Opens a resource cost hint beside the menu. It shows the same level label as the upgrade row
    /// and the same cost that UpgradeBuilding would charge, compared against current resources and
    /// the ship container.
    /// </summary>
    public void ShowHoverTooltip()
    {
        (EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, menuContainer.transform as RectTransform, menuContainer.transform.position, TranslationHandler.Translate(options.tile.buildingType), string.Empty, closePrevious: true, new Vector2(0f, 0.5f), menuContainer.transform as RectTransform, new Vector2(0.5f, 0f), setParentAsLastSibling: false) as GameObject).GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate(options.tile.buildingType), string.Format(TranslationHandler.Translate("upgrade_to_level"), TranslationHandler.Translate(options.tile.buildingType), options.tile.buildingLevel + 2), BuildingRequirements.POSSIBLE_BUILDINGS[options.tile.buildingType].getUpgradeCost(options.tile.buildingLevel + 1, Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.UPGRADE_EFFICIENCY_SKILL_ID].getPercentageBasedOnLevelEffects()), Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }

    /// <summary>
    /// Hover text for the demolish row, using the error hint prefab in the same placement as the
    /// cost hint.
    /// </summary>
    public void ShowDemolishTooltip()
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, menuContainer.transform as RectTransform, menuContainer.transform.position, TranslationHandler.Translate("demolish_building"), TranslationHandler.Translate("demolish_hint"), closePrevious: true, new Vector2(0f, 0.5f), menuContainer.transform as RectTransform, new Vector2(0.5f, 0f), setParentAsLastSibling: false);
    }

    /// <summary>
    /// Shows the quest giver's portrait and line. In the COMPLETE_QUEST_WAITING tutorial step, the
    /// first quest in the session's list swaps in "ash" with the "ash_take_letter" line. Nothing is
    /// shown when the character name is empty.
    /// </summary>
    public void ShowQuestInfo(Quest activeQuest)
    {
        string charName = activeQuest.GetCharName();
        string lineKey = string.Empty;
        Profile profile = Profile.getInstance();
        if (profile.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.COMPLETE_QUEST_WAITING && profile.activeSession.questList.IndexOf(activeQuest) == 0)
        {
            charName = "ash";
            lineKey = "ash_take_letter";
        }
        if (charName != string.Empty)
        {
            if (lineKey == string.Empty)
            {
                // The quest's own line is used only when the tutorial case did not already pick
                // one.
                lineKey = activeQuest.GetCharLine();
            }
            activeMenu.ShowCharacter(charName, TranslationHandler.Translate(lineKey));
        }
    }

    public void CompleteQuestPart(Quest activeQuest)
    {
        // All the work runs inside the close callback, so it happens after the menu closes. The
        // status is checked again then, since it may have changed while the menu was open.
        activeMenu.CloseMenu(delegate
        {
            GameSession activeSession = Profile.getInstance().activeSession;
            MultiLayerQuest multiLayerQuest = (MultiLayerQuest)activeQuest;
            if (activeQuest != null && multiLayerQuest.CanComplete(Profile.getInstance()) == Quest.COMPLETION_STATUS.COMPLETE_CURRENT_STEP)
            {
                GameObject targetTile = LocalMapScene.instance.islandRenderer.islandList[multiLayerQuest.GetTargetTileId()];
                // The quest effect flies from the target tile's screen position to the quest
                // button, offset by (-32, 32).
                EffectDirector.activeDirector.TakeQuestEffect(Camera.main.WorldToScreenPoint(targetTile.transform.position), ResourceGatheringSceneControls.instance.bottomActionMenu.questButton.transform.position + new Vector3(-32f, 32f));
                QuestAnimator.AnimateQuestStage(multiLayerQuest);
                // The step processor receives currentStep as read before CompleteStep is called.
                QuestAnimator.OnQuestStepProcessor(multiLayerQuest.specialIndex, multiLayerQuest.currentStep);
                multiLayerQuest.CompleteStep(Profile.getInstance());
            }
        });
    }

    public void CompleteQuest(Quest activeQuest)
    {
        GameSession activeSession = Profile.getInstance().activeSession;
        // Rewards are given only when the quest is still fully completable. The menu closes either
        // way.
        if (activeQuest != null && activeQuest.CanComplete(Profile.getInstance()) == Quest.COMPLETION_STATUS.COMPLETE_FULLY)
        {
            QuestAnimator.AnimateQuestStage(activeQuest);
            activeQuest.Complete(Profile.getInstance());
            AchievementWrapper.Complete(AchievementWrapper.AType.COMPLETED_A_QUEST);
            activeSession.resources.ChangeMoneyBy(activeQuest.goldReward);
            activeSession.resources.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET, activeQuest.ticketReward);
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.questDone, 1f, 1f, 1f, stackable: true);
            // Coin and ticket effects start from the island object at options.tile.tileId. Ticket
            // icons are capped at five, so a reward of 12 shows 5.
            EffectDirector.activeDirector.FlyUpCoins(LocalMapScene.instance.islandRenderer.islandList[options.tile.tileId].gameObject, EffectDirector.activeDirector.uiGoldPanel, 7, 1f);
            EffectDirector.activeDirector.FlyUpObject(EffectDirector.activeDirector.flyingTicketPrefab, null, 0.6f, LocalMapScene.instance.islandRenderer.islandList[options.tile.tileId].gameObject, EffectDirector.activeDirector.uiTicketPanel, Mathf.Min(activeQuest.ticketReward, 5), 2f);
            activeSession.captain.captainExp.GainExp(activeQuest.expReward);
            // Reputation goes to the faction of the quest's origin tile. An empty key means no
            // faction and no reputation change.
            string factionKey = activeSession.currentMap.islands[activeQuest.originIslandId].tiles[activeQuest.originIslandTile].getFactionKey();
            Debug.Log("Faction Key?" + factionKey);
            if (factionKey != string.Empty)
            {
                // Reputation rises by expReward, the same amount just given as captain experience.
                // The panel appears only when the gain is above zero.
                Faction.ReputationIncreaseResult reputationIncreaseResult = activeSession.currentMap.factions.availableFactions[factionKey].IncreaseReputation(activeQuest.expReward);
                Debug.Log(string.Concat("New rep?", reputationIncreaseResult.amount, " Got to new level?", reputationIncreaseResult.reachedNewRep));
                if (reputationIncreaseResult.amount > 0)
                {
                    FactionPanel.activeFactionPanel.Show(string.Format(TranslationHandler.Translate("reputation_rank"), activeSession.currentMap.factions.availableFactions[factionKey].factionName, TranslationHandler.Translate(reputationIncreaseResult.repLevel.relationshipLevelNameKey)), 3f, reputationIncreaseResult, continuousUpdatePosition: true);
                }
            }
            // Removed last, after every reward and effect has read the quest's fields.
            activeSession.RemoveQuest(activeQuest);
        }
        activeMenu.CloseMenu(delegate
        {
            // Once the menu has closed, a finished multilayer quest triggers OnQuestOverProcessor
            // with its specialIndex.
            if (activeQuest.qType == QUEST_TYPE.MULTILAYER)
            {
                QuestAnimator.OnQuestOverProcessor((activeQuest as MultiLayerQuest).specialIndex);
            }
        });
    }
}
