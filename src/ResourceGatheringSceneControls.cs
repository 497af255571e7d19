/*
 * Runs the island scene's controls. Each frame, Update reads input from Rewired player 0, sends
 * the first matching button press to a menu, scrolls the main camera sideways, and tracks which
 * building lies under the camera. Horizontal scroll input comes from GetAcceleration, which merges
 * the stick and scroll axes, mouse hovering at the screen edges and the mouse wheel. Accelerate
 * and a per-frame decay step shape hAcceleration, the extra speed added on top of that input.
 * Buying the island and building tiles spend from the active session and then refresh the bottom
 * action menu. As an observer listener, Receive advances tutorial steps and schedules menu
 * refreshes when fuel, quest, building and game-end messages arrive.
 */
using DG.Tweening;
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ResourceGatheringSceneControls : MonoBehaviour, ObserverEngine.ObserverListener
{
    //Declarations
    public static ResourceGatheringSceneControls instance;
    public QuestList questList;
    public PriceComparer priceComparer;
    public Button ffButton;
    public MansionTileSelector mansionTileSelector;

    /// <summary>
    /// While true, the pointer handlers do nothing and Update stops right after the fast-forward
    /// release check, so no scrolling or button input is handled.
    /// </summary>
    [HideInInspector]
    public bool disableControls;

    public GameObject anchorObject;
    public RectTransform resourcePanel;

    public Canvas mainCanvas;
    public ContainerControls containerControls;
    public ShipInfoMenu shipInfoMenu;
    public ShipPurchaseMenu shipPurchaseMenu;
    public ShipFleetMenu shipFleetMenu;
    public ShipModuleUpgradeMenu shipUpgradeMenu;
    public NavigationMenu navMenu;
    public GameObject quickNavButton;

    public CurrentBuildingInfoDisplay selectedBuildingDisplay;
    public CharacterSkillWindow characterPerkWindow;

    public Dictionary<string, int> sceneFlags = new Dictionary<string, int>();
    public BuildTileMenu buildTileMenu;
    public IntroDialogMenu tutorialIntroMenu;
    public PauseMenu pauseMenu;
    /// <summary>
    /// Holds -1 when no building is under the camera; otherwise it is an index into both
    /// islandRenderer.islandList and the current island's tiles, refreshed at the end of every
    /// unblocked Update.
    /// </summary>
    int currentSelectedBuilding = -1;

    Rewired.Player inputHandler;
    public MapWindow mapWindow;

    public float hMoveSensitivity = 10.0f;

    /// <summary>
    /// Holds only the size of the boost, never the direction, which comes from hInput. Accelerate
    /// raises it toward MAX_ACCELERATION, the mouse wheel bumps it, and Update decays it while
    /// docked with no input. Keyboard and edge scrolling move the camera only while it is above
    /// 0.1.
    /// </summary>
    public float hAcceleration = 0.0f;
    const float MAX_ACCELERATION = 400.0f;

    [HideInInspector] public bool inputEnabled;

    /// <summary>
    /// While the ship is still docking, the fast-forward press only stops the docking animation and
    /// leaves the time scale alone; once docked, the game runs at 5x until ONFFUp sets it back to
    /// 1.
    /// </summary>
    public void OnFFDown()
    {
        if (!Profile.getInstance().activeSession.getPlayerShip().docked)
        {
            LocalMapScene.instance.StopDockingAnimation();
            return;
        }

        Time.timeScale = 5.0f;
    }

    public void ONFFUp()
    {
        Time.timeScale = 1.0f;
    }

    public AndroidControls androidControls;

    public float rightBorder;

    Profile p;
    public BottomActionMenu bottomActionMenu;
    public DefeatMenu defeatMenu;
    /// <summary>
    /// Subscribes to the empty key as well, which is the key ConfirmIslandPurchase uses to send
    /// ISLAND_PURCHASED_KEY back into Receive.
    /// </summary>
    private void Awake()
    {
        p = Profile.getInstance();
        instance = this;


        RefreshControlsMenu();
        SingletonTemplate<ObserverEngine>.instance.AddListener("fuel", this);
        SingletonTemplate<ObserverEngine>.instance.AddListener(string.Empty, this);
        SingletonTemplate<ObserverEngine>.instance.AddListener("GAME_STATE", this);
        SingletonTemplate<ObserverEngine>.instance.AddListener("mail", this);
    }

    private void Start()
    {
        // BackToNavigation starts a matching fade on mainCanvas before it leaves the scene.
        inputHandler = inputHandler = ReInput.players.GetPlayer(0);
        SingletonTemplate<Fader>.instance.SetColor(Color.black);
        SingletonTemplate<Fader>.instance.Fade(mainCanvas.transform as RectTransform, 1.0f, 0.0f, 1.0f, true);
    }

    /// <summary>
    /// These are the drag baseline: while dragging, the camera x is set from the camera x at press
    /// time plus the pointer's travel since the press, not built up frame by frame.
    /// </summary>
    bool isMouseDown;
    Vector2 mousePressStartPos;
    float mousePressTimeStart;
    Vector2 mousePressCameraPos;

    /// <summary>
    /// Ignored while a menu is open, so a click on a menu does not start a camera drag.
    /// </summary>
    public void OnPointerDown()
    {
        if (disableControls) return;
        if (MenuManager.currentManager.hasMenuOpen()) return;

        isMouseDown = true;

        mousePressStartPos = Input.mousePosition;
        mousePressTimeStart = Time.realtimeSinceStartup;
        mousePressCameraPos = Camera.main.transform.position;
    }

    /// <summary>
    /// Unlike OnPointerDown, there is no menu check here, so releasing the button ends a drag even
    /// over a menu.
    /// </summary>
    public void OnPointerUp()
    {
        if (disableControls) return;

        isMouseDown = false;
    }

    /// <summary>
    /// The camera may scroll up to this many units past rightBorder, but never below x = 0.
    /// </summary>
    public const int BORDER_TRESHOLD = 150;
    bool objectsHasbeenDisabled = false;

    private void Update()
    {
        // This check runs before the menu and disabled check, so releasing cancel still restores
        // normal speed if a menu opened during fast-forward.
        if (inputHandler.GetButtonUp(PlayerInputAxes.GetCancelButtonName()) && Time.timeScale > 1.0f)
        {
            ONFFUp();
        }

        // Clearing isMouseDown here stops a drag from resuming after the menu closes. Everything
        // below, including building tracking and cheat keys, is skipped.
        if (MenuManager.currentManager.hasMenuOpen() || disableControls)
        {
            isMouseDown = false;
            return;
        }

        // This is an else-if chain, so only the first matching button in this order is handled
        // each frame.
        if (inputHandler.GetButtonDown(PlayerInputAxes.GetXSpecialButtonName()))
        {
            ShowQuickNavMenu();
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetPauseButtonName()))
        {
            pauseMenu.Show();
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
        {
            if (bottomActionMenu.gameObject.activeInHierarchy)
            {
                ShowTravelMenu();
            }
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName()) && currentSelectedBuilding != -1)
        {
            // The confirm button needs a selected building. During docking it only skips the
            // animation; once docked, it acts as a click on that building's interaction icon, if
            // the building has one.
            if (!Profile.getInstance().activeSession.getPlayerShip().docked)
            {
                LocalMapScene.instance.StopDockingAnimation();
            }
            else
            {
                var interactIcon = LocalMapScene.instance.islandRenderer.islandList[currentSelectedBuilding].GetComponentInChildren<BuildingInteractionIcon>();
                if (interactIcon != null)
                {
                    interactIcon.OnMouseDown();
                }
            }
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetR1SpecialName()))
        {
            Debug.Log("Showing ship info menu. Current manager menu count?" + MenuManager.currentManager.CountOpen());
            shipInfoMenu.Show(Profile.getInstance().activeSession.getPlayerShip());
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
        {
            // Fast-forward starts only while its button is visible.
            if (ffButton.gameObject.activeInHierarchy)
            {
                OnFFDown();
            }
        }
        else if (inputHandler.GetButtonUp(PlayerInputAxes.GetCancelButtonName()))
        {
            if (ffButton.gameObject.activeInHierarchy)
            {
                ONFFUp();
            }
        }

        // This must run before the speed check below, because mouse-wheel input inside
        // GetAcceleration raises hAcceleration in the same frame.
        float hInput = GetAcceleration();

        if (Mathf.Abs(hAcceleration) > 0.1f || isMouseDown)
        {
            // Input scrolling wins over dragging while hAcceleration is above 0.1. For example,
            // with sensitivity 10, boost 400, hInput 1 and a setting of 1, at 60 fps the camera
            // moves 410 / 60, about 6.8 units per frame.
            if (Mathf.Abs(hAcceleration) > 0.1f)
            {
                Camera.main.transform.Translate((hMoveSensitivity + hAcceleration) * Time.deltaTime * hInput * Profile.getInstance().settings.islandScrollSensitivity, 0.0f, 0.0f);
            }
            else if (isMouseDown)
            {
                // Pointer pixels become world units divided by 10 and inverted. Moving the pointer
                // 100 px left with a setting of 1 puts the camera 10 units right of its position
                // at press time.
                Camera.main.transform.position = new Vector3(mousePressCameraPos.x + (mousePressStartPos.x - Input.mousePosition.x) * Profile.getInstance().settings.islandScrollSensitivity / 10.0f, Camera.main.transform.position.y, Camera.main.transform.position.z);
            }

            // Clamps the camera x to the range 0 to rightBorder + BORDER_TRESHOLD after either
            // kind of movement.
            if (Camera.main.transform.position.x < 0.0f)
            {
                Camera.main.transform.position = new Vector3(0.0f, Camera.main.transform.position.y, Camera.main.transform.position.z);
            }
            else if (Camera.main.transform.position.x > rightBorder + BORDER_TRESHOLD)
            {
                Camera.main.transform.position = new Vector3(rightBorder + BORDER_TRESHOLD, Camera.main.transform.position.y, Camera.main.transform.position.z);
            }
        }

        // Acceleration, decay and mouse-driven dragging happen only while docked; when not docked,
        // this block never changes hAcceleration.
        if (Profile.getInstance().activeSession.getPlayerShip().docked)
        {
            // Both directions accelerate the same way, because the direction is carried by hInput,
            // not by hAcceleration.
            if (hInput > 0.33f)
            {
                Accelerate();
            }
            else if (hInput < -0.33f)
            {
                Accelerate();
            }
            else
            {
                // Decays by 40 or by half, whichever is larger, clamped at 0. Starting from 400,
                // the values go 200, 100, 50, 10, 0 over five frames.
                hAcceleration -= Mathf.Max(40.0f, hAcceleration / 2);
                if (hAcceleration < 0.0f)
                    hAcceleration = 0.0f;
            }


            // The left mouse button is polled directly here, in addition to the public
            // OnPointerDown and OnPointerUp.
            if (Input.GetMouseButtonDown(0))
            {
                OnPointerDown();
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnPointerUp();
            }
        }

        // Selects the building at the camera's x (probed at height 40). The title display is
        // rebuilt only when the id changes, using the same index into the island's tiles.
        int buildingId = LocalMapScene.instance.islandRenderer.GetBuildingAt(Camera.main.transform.position.x, 40.0f);
        if (buildingId != currentSelectedBuilding)
        {
            if (buildingId == -1)
            {
                currentSelectedBuilding = buildingId;
                selectedBuildingDisplay.Close();
            }
            else
            {
                currentSelectedBuilding = buildingId;
                selectedBuildingDisplay.Open(BuildingProcessor.FormatTitle(p.activeSession.currentMap.islands[p.activeSession.islandId].tiles[currentSelectedBuilding]));
            }
        }

        // Reached only when no menu is open and controls are enabled, because of the early return
        // above.
        HandleCheatKeys();
    }

    public void ShowTravelMenu()
    {
        LocalMapScene.instance.StopDockingAnimation();
        bottomActionMenu.Show();
    }
    public void HideNavigationMenu()
    {
        bottomActionMenu.Hide();
    }
    /// <summary>
    /// Tries the movement axis, then the scroll axis, treating anything under 0.33 as idle.
    /// Mouse-and-keyboard users in a focused window then get edge scrolling and wheel input, and a
    /// pointer outside the viewport returns 0. The edge zones are 1/20 of the screen width. On a
    /// 1920 px screen that is 96 px: x = 48 gives 48 / 96 - 1 = -0.5, and x = 1900 gives 1 - 20 /
    /// 96, about 0.79.
    /// </summary>
    float GetAcceleration()
    {
        float hValue = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());

        if (Mathf.Abs(hValue) < 0.33f)
            hValue = inputHandler.GetAxis(PlayerInputAxes.GetHScrollAxis());

        if (Mathf.Abs(hValue) < 0.33f)
        {
            if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD && Application.isFocused)
            {
                Vector2 viewPortPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
                if (viewPortPos.x < 0.0f || viewPortPos.x > 1.0f || viewPortPos.y < 0.0f || viewPortPos.y > 1.0f)
                {
                    return 0.0f;
                }

                float screenX = inputHandler.controllers.Mouse.screenPosition.x;
                if (screenX < Screen.width / 20)
                {
                    // Edge results return before the fixed-speed mapping at the bottom, so each
                    // edge branch applies fixed speed itself, as a full -1 or 1.
                    if (Profile.getInstance().settings.fixedIslandScrollSpeed)
                        return -1.0f;

                    float leftMod = Screen.width / 20.0f;
                    return (screenX / leftMod) - 1.0f;
                }
                if (screenX > Screen.width * 19 / 20.0f)
                {
                    if (Profile.getInstance().settings.fixedIslandScrollSpeed)
                        return 1.0f;

                    float rightMod = Screen.width / 20.0f;
                    float rightOffset = Screen.width - screenX;
                    return 1.0f - rightOffset / rightMod;
                }

                // The wheel also raises hAcceleration so the above-0.1 check in Update passes. Its
                // return value is the wheel sign times the wheel sensitivity, and fixed speed does
                // not change it.
                if (Mathf.Abs(Input.mouseScrollDelta.y) > 0.1f)
                {
                    hAcceleration += Mathf.Abs(Input.mouseScrollDelta.y);
                    return Mathf.Sign(Input.mouseScrollDelta.y) * Profile.getInstance().settings.mouseScrollwheelSensitivity;
                }

            }
        }

        // In fixed-speed mode the axis becomes -1, 0 or 1 with the same 0.33 dead zone; otherwise
        // smaller values are returned as they are.
        if (Profile.getInstance().settings.fixedIslandScrollSpeed)
        {
            if (Mathf.Abs(hValue) < 0.33f)
                return 0.0f;

            return Mathf.Sign(hValue);
        }
        return hValue;
    }

    /// <summary>
    /// With fixed speed, the boost jumps straight to the maximum. Otherwise each call adds 2 *
    /// deltaTime and multiplies by 1.1. At 60 fps, starting from 0, this gives 0.037, 0.077, 0.121,
    /// so the camera first moves on the third frame and reaches 400 after about 73 frames.
    /// </summary>
    public void Accelerate()
    {
        if (Profile.getInstance().settings.fixedIslandScrollSpeed)
        {
            hAcceleration = MAX_ACCELERATION;
            return;
        }

        if (hAcceleration < MAX_ACCELERATION)
        {
            hAcceleration += Time.deltaTime * 2.0f;
            hAcceleration *= 1.1f;
            if (hAcceleration > MAX_ACCELERATION)
            {
                hAcceleration = MAX_ACCELERATION;
            }
        }
    }

    /// <summary>
    /// Leaving is refused until the tutorial is past FUEL_THE_SHIP_WAIT. It is also refused for a
    /// ship without fuel, but only on an island that has a fuel depot tile. NavigationScene loads
    /// from the fader's completion action, after the music and ambient sounds start fading out.
    /// </summary>
    public void BackToNavigation()
    {
        GameSession active = Profile.getInstance().activeSession;
        if ((int)active.tutorialStep <= (int)GameSession.TUTORIAL_STEP.FUEL_THE_SHIP_WAIT)
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("complete_uncles_task_first"), false, false);
            return;
        }
        if (!Profile.getInstance().activeSession.getPlayerShip().hasFuel())
        {
            if (active.currentMap.islands[active.islandId].HasTile("coldwild_fueldepot"))
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("refuel_first"), false, false);
                return;
            }
        }

        EffectDirector.activeDirector.HideHint();
        SingletonTemplate<Fader>.instance.SetColor(Color.black);
        UnityEngine.Events.UnityEvent action = new UnityEngine.Events.UnityEvent();
        action.AddListener(() => { UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("NavigationScene"); });
        MusicHandler.currentHandler.FadeOutMusic(0.5f);
        AmbientPlayer.instance.FadeOutSounds();
        SingletonTemplate<Fader>.instance.Fade(mainCanvas.transform as RectTransform, 0.0f, 1.0f, 0.5f, true, action);
    }

    public void RefreshControlsMenu()
    {

        Profile p = Profile.getInstance();
        // Each branch differs only in the first argument. It is false before COMPLETE_QUEST and
        // between COMPLETE_QUEST_WAITING and TUTORIAL_OVER_COMPLETELY. It is also false after
        // COMPLETE_QUEST up to COMPLETE_QUEST_WAITING while on the first quest's target island. In
        // every other case, including exactly COMPLETE_QUEST, it comes from canLeave. All of these
        // comparisons depend on the declaration order of TUTORIAL_STEP. The last argument is true
        // for every island type except Mansion.
        if (p.activeSession.tutorialStep < GameSession.TUTORIAL_STEP.COMPLETE_QUEST || (p.activeSession.tutorialStep > GameSession.TUTORIAL_STEP.COMPLETE_QUEST_WAITING && p.activeSession.tutorialStep < GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY))
        {
            bottomActionMenu.Refresh(false, p.activeSession.currentMap.islands[p.activeSession.islandId].ownership, false, false, p.activeSession.currentMap.islands[p.activeSession.islandId].islandType != IslandMapStruct.IslandType.Mansion);
        }
        else if (p.activeSession.tutorialStep > GameSession.TUTORIAL_STEP.COMPLETE_QUEST && p.activeSession.tutorialStep <= GameSession.TUTORIAL_STEP.COMPLETE_QUEST_WAITING && p.activeSession.questList.Count > 0 && p.activeSession.islandId == p.activeSession.questList[0].targetIslandId)
        {
            bottomActionMenu.Refresh(false, p.activeSession.currentMap.islands[p.activeSession.islandId].ownership, false, false, p.activeSession.currentMap.islands[p.activeSession.islandId].islandType != IslandMapStruct.IslandType.Mansion);
        }
        else
        {
            bottomActionMenu.Refresh(LocalMapScene.instance.canLeave, p.activeSession.currentMap.islands[p.activeSession.islandId].ownership, false, false, p.activeSession.currentMap.islands[p.activeSession.islandId].islandType != IslandMapStruct.IslandType.Mansion);
        }


    }

    public void OpenQuestList()
    {
        questList.Show();
    }

    public void OpenPriceComparer()
    {

        LocalMapScene.instance.StopDockingAnimation();
        // The map window is passed along only while it is visible.
        if (mapWindow.gameObject.activeInHierarchy)
        {
            priceComparer.Show(Profile.getInstance().activeSession.getPlayerShip().mapPosition, mapWindow);
        }
        else
        {
            priceComparer.Show(Profile.getInstance().activeSession.getPlayerShip().mapPosition);
        }
    }

    public void OpenIslandManagement()
    {
        LocalMapScene.instance.StopDockingAnimation();
        Profile p = Profile.getInstance();
        // An island the player doesn't own opens a purchase confirmation showing its price; an
        // owned island opens the build menu, which calls BuildTile with the chosen tile name.
        if (p.activeSession.currentMap.islands[p.activeSession.islandId].ownership != IslandMapStruct.Ownership.ByPlayer)
        {
            ModalMenu.currentMenu.Show(string.Format(TranslationHandler.Translate("purchase_island_message"), getIslandPrice()), TranslationHandler.Translate("confirm_purchase"), TranslationHandler.Translate("cancel_purchase"), ConfirmIslandPurchase, CancelIslandPurchase, true);
        }
        else
        {
            buildTileMenu.Show(BuildTile);
        }
    }

    /// <summary>
    /// Reads the field p set in Awake. Types not listed cost 200; for example, a Forest island
    /// costs 425.
    /// </summary>
    double getIslandPrice()
    {
        switch (p.activeSession.currentMap.islands[p.activeSession.islandId].islandType)
        {
            case IslandMapStruct.IslandType.Apples:
                return 500;
            case IslandMapStruct.IslandType.Forest:
                return 425;
            case IslandMapStruct.IslandType.Sand:
                return 250;
            case IslandMapStruct.IslandType.Wheat:
                return 725;
            case IslandMapStruct.IslandType.Tea:
                return 950;
            case IslandMapStruct.IslandType.Spices:
                return 1500;
            case IslandMapStruct.IslandType.GemMine:
                return 4250;
            case IslandMapStruct.IslandType.IronMine:
                return 1050;
            case IslandMapStruct.IslandType.StoneMine:
                return 600;
            case IslandMapStruct.IslandType.Mansion:
                return 7500;
            //everything else 200
            default:
                return 200;
        }
    }

    public void ConfirmIslandPurchase()
    {
        Profile p = Profile.getInstance();
        // The price is computed twice, once for the check and once for the charge, and is cast to
        // int when charged. After ownership changes, the menu is refreshed so it reflects the
        // owned island, and the purchase message is sent for Receive to forward to
        // CheckPlotQuests.
        if (p.activeSession.resources.HasMoney(getIslandPrice()))
        {
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1.0f, 1.0f, 0.15f, true, false, false, false, 0.1f);
            p.activeSession.resources.ChangeMoneyBy(-(int)getIslandPrice());
            p.activeSession.currentMap.islands[p.activeSession.islandId].ownership = IslandMapStruct.Ownership.ByPlayer;
            RefreshControlsMenu();
            AchievementWrapper.Complete(AchievementWrapper.AType.BOUGHT_AN_ISLAND);
            SingletonTemplate<ObserverEngine>.instance.SendGameMessage(string.Empty, new ObserverEngine.ObserverMessage("ISLAND_PURCHASED_KEY"));
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_to_purchase_this_island"), false, false);
        }

        // The interaction menu closes whether or not the purchase succeeded.
        if (BuildingInteractionMenu.activeMenu.gameObject.activeInHierarchy)
        {
            BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        }

    }

    public void CancelIslandPurchase()
    {
        if (BuildingInteractionMenu.activeMenu.gameObject.activeInHierarchy)
        {
            BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        }
    }

    /// <summary>
    /// Once paid from both the session resources and the ship's main container, the new tile is
    /// added to the island data and to the renderer. rightBorder is then updated so the camera
    /// clamp reaches it, and the camera tweens over 0.25 s to the last entry of islandList.
    /// </summary>
    public void BuildTile(string tileName)
    {
        BuildingRequirements building = BuildingRequirements.POSSIBLE_BUILDINGS[tileName];
        if (building != null)
        {
            Profile p = Profile.getInstance();
            if (ResourceCostHint.CanAfford(building.costs, p.activeSession.resources, p.activeSession.getPlayerShip().mainShipContainer))
            {
                ResourceCostHint.Purchase(building.costs, p.activeSession.resources, p.activeSession.getPlayerShip().mainShipContainer);

                buildTileMenu.Close();
                IslandTileStruct tile = BuildingProcessorFactory.CreateTileStruct(tileName, 0, p.activeSession.islandId);
                p.activeSession.currentMap.islands[p.activeSession.islandId].AddTile(tile);
                LocalMapScene.instance.islandRenderer.AddTile(tile);
                rightBorder = LocalMapScene.instance.islandRenderer.rightBorder;
                Camera.main.transform.DOMoveX(LocalMapScene.instance.islandRenderer.islandList[LocalMapScene.instance.islandRenderer.islandList.Count - 1].transform.position.x, 0.25f);
            }
            else
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_building"), false, false);
            }
        }
    }

    /// <summary>
    /// Tutorial transitions each happen only from their waiting step: fuel moves to GET_GUILD_TASK,
    /// and QUEST_ACCEPTED moves to GOT_GUILD_TASK. QUEST_COMPLETED moves to TASK_SELL if the ship
    /// carries wood, otherwise to TASK_SELL_DONE. The menu refresh and tutorial check are passed to
    /// MenuManager.ScheduleOpen instead of running here.
    /// </summary>
    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if (message.key == "fuel")
        {
            if (Profile.getInstance().activeSession.tutorialStep == GameSession.TUTORIAL_STEP.FUEL_THE_SHIP_WAIT)
            {
                Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.GET_GUILD_TASK);
            }
            MenuManager.ScheduleOpen(delegate ()
            {
                RefreshControlsMenu();
                LocalMapScene.instance.CheckShowTutorial();
            });
        }
        else if (message.key == "QUEST_ACCEPTED")
        {
            if (Profile.getInstance().activeSession.tutorialStep == GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT)
            {
                Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.GOT_GUILD_TASK);
            }
            MenuManager.ScheduleOpen(delegate ()
            {
                RefreshControlsMenu();
                LocalMapScene.instance.CheckShowTutorial();
            });
        }
        else if (message.key == "QUEST_COMPLETED")
        {
            if (Profile.getInstance().activeSession.tutorialStep == GameSession.TUTORIAL_STEP.COMPLETE_QUEST_WAITING)
            {
                if (Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CountAmount("res_wood") > 0)
                {
                    Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.TASK_SELL);
                }
                else
                {
                    Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.TASK_SELL_DONE);
                }
            }

            MenuManager.ScheduleOpen(delegate ()
            {
                RefreshControlsMenu();
                LocalMapScene.instance.CheckShowTutorial();
            });
        }
        else if (message.key == "QUEST_PART_COMPLETED")
        {
            // Expects data[0] to hold the finished intermediate step; its name is shown wrapped in
            // s tags.
            QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP step = (QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP)message.data[0];
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.questDone, 1.0f, 1.0f, 1.0f, true, false, false, false, 0.1f);
            ToastPanel.activeToastPanel.Show("<s>" + step.GetName() + "</s>", true, false);
        }
        else if (message.key == "BUILDING_BUILT_KEY" || message.key == "ISLAND_PURCHASED_KEY" || message.key == "mailbox_built")
        {
            Profile.getInstance().activeSession.CheckPlotQuests(message.key);
        }
        else if (message.key == "GAME_VICTORY" || message.key == "GAME_DEFEAT")
        {
            // The building title display is hidden before either the defeat or the victory menu
            // opens.
            selectedBuildingDisplay.gameObject.SetActive(false);
            if (message.key == "GAME_DEFEAT") defeatMenu.Show(true, 0);
            else LocalMapScene.instance.campaignVictoryMenu.Show();
        }
    }

    /// <summary>
    /// Remembers what the cheat toggle hid, so the second press can re-enable exactly those
    /// objects.
    /// </summary>
    List<GameObject> disabledObjects = new List<GameObject>();
    public void HandleCheatKeys()
    {
        // H pressed while both left and right Control are held toggles hiding the object named
        // Canvas and every active BuildingInteractionIcon. The scene captain is toggled directly
        // rather than through the list.
        if (inputHandler.controllers.Keyboard.GetKeyDown(KeyCode.H) && inputHandler.controllers.Keyboard.GetKey(KeyCode.LeftControl) && inputHandler.controllers.Keyboard.GetKey(KeyCode.RightControl))
        {
            if (!objectsHasbeenDisabled)
            {
                GameObject canvas = GameObject.Find("Canvas").gameObject;
                disabledObjects.Add(canvas);
                canvas.SetActive(false);
                BuildingInteractionIcon[] interactionIcons = GameObject.FindObjectsOfType<BuildingInteractionIcon>();
                for (int i = 0; i < interactionIcons.Length; i++)
                {
                    disabledObjects.Add(interactionIcons[i].gameObject);
                    interactionIcons[i].gameObject.SetActive(false);
                }
                if (LocalMapScene.instance.sceneCaptain != null)
                {
                    LocalMapScene.instance.sceneCaptain.gameObject.SetActive(false);
                }

                objectsHasbeenDisabled = true;
            }
            else
            {
                for (int i = 0; i < disabledObjects.Count; i++)
                {
                    disabledObjects[i].gameObject.SetActive(true);
                }
                disabledObjects.Clear();
                if (LocalMapScene.instance.sceneCaptain != null)
                {
                    LocalMapScene.instance.sceneCaptain.gameObject.SetActive(true);
                }

                objectsHasbeenDisabled = false;
            }
        }
    }

    public void ShowQuickNavMenu()
    {
        LocalMapScene.instance.StopDockingAnimation();
        // The quick navigation button is hidden and then handed to the nav menu together with the
        // island renderer.
        quickNavButton.SetActive(false);
        navMenu.Show(LocalMapScene.instance.islandRenderer, quickNavButton);
    }

    public void ShowCharacterInfoMenu()
    {
        characterPerkWindow.Show(false);
    }

    public void DisableFFButton()
    {
        // Resets the time scale as well, so hiding the button during a held fast-forward does not
        // leave the game at 5x.
        Time.timeScale = 1.0f;
        ffButton.gameObject.SetActive(false);
    }

    public void EnableFFButton()
    {
        ffButton.gameObject.SetActive(true);
        // DOTween fades the button's image alpha to 1 over 0.5 seconds.
        ffButton.image.DOFade(1.0f, 0.5f);
    }
}
