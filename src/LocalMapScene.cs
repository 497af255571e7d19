/*
 * Drives the island scene shown after the player sails to an island. It reads the session's
 * current island from the Profile singleton and spawns a docking ship that matches the player's
 * ship type. It picks backgrounds and music by island type and map zone, and answers the island's
 * building actions: trading, storage, gathering, feeding, note playing and mansion planning. Awake
 * builds the scene, Start starts the audio, and ShipDocked, which is handed to the docking ship as
 * its callback, enables input and runs the arrival checks. The trade, gathering, feeding, song and
 * note-playing actions set canLeave to false, and their completion callbacks set it back to true.
 * When the scene is destroyed, the profile is saved and all tweens are cleared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Events;
using System.Linq;

/// <summary>
/// Scene controller for one island visit. Awake stores it in the static instance, so other scripts
/// and this class's own closures reach it through LocalMapScene.instance.
/// </summary>
public class LocalMapScene : MonoBehaviour
{
    /// <summary>
    /// Starts true. It is cleared whenever a trade, gathering, feeding, carrot song or note-playing
    /// action begins, and restored in that action's completion callback. Every change is followed
    /// by sceneControls.RefreshControlsMenu(), so the controls are rebuilt against the new value.
    /// </summary>
    public bool canLeave = true;

    /// <summary>
    /// Assigned in Awake with no check, so the most recently woken scene replaces any earlier one.
    /// CheckShowNewTradepost, StartFeeding and LoadBatteries read it instead of this.
    /// </summary>
    public static LocalMapScene instance;
	public IslandRenderer islandRenderer;
	public ResourceGatheringSceneControls sceneControls;
	public CrewRenderer crewRenderer;
	public QuestOfferWindow questWindow;
	public GameObject tradePostInfoDisplay;
    public ItemGainedMenu itemMenu;
	public GameObject sceneCaptain;
    public CampaignVictoryMenu campaignVictoryMenu;
    public TMPro.TextMeshProUGUI islandName;

    public GameTip gameTip;

    /// <summary>
    /// Assigned in Awake from the pooled prefab whose type matches the player's ship. Trading,
    /// gathering, feeding and battery loading use its position as the start or target of paths and
    /// effects.
    /// </summary>
    public Docking dockingShip;
    public SpriteRenderer staticBackground;
    public Sprite giantBackground;
    public Sprite redZoneBackground;
    public Sprite yellowZoneBackground;
    public Sprite lightblueZoneBackground;
    /// <summary>
    /// Tints applied in order to the ParallaxBackground children under giantCloudLayers when the
    /// island sits in a red zone. Child i gets entry i, so that object may have at most six such
    /// children.
    /// </summary>
    private static readonly UnityEngine.Color[] redZoneColors = new UnityEngine.Color[]
    {
        new UnityEngine.Color32(223, 160, 147, 255),
        new UnityEngine.Color32(196, 122, 128, 176),
        new UnityEngine.Color32(196, 122, 128, 255),
        new UnityEngine.Color32(152, 85, 111, 255),
        new UnityEngine.Color32(152, 85, 111, 255),
        new UnityEngine.Color32(152, 85, 111, 255),
    };
    /// <summary>
    /// Same per-child tint table as redZoneColors, used for yellow-zone islands.
    /// </summary>
    private static readonly UnityEngine.Color[] yellowZoneColors = new UnityEngine.Color[]
    {
            new UnityEngine.Color32(255, 255, 255, 255),
            new UnityEngine.Color32(251, 239, 193, 176),
            new UnityEngine.Color32(251, 239, 193, 255),
            new UnityEngine.Color32(251, 239, 193, 255),
            new UnityEngine.Color32(255, 229, 145, 255),
            new UnityEngine.Color32(255, 229, 145, 255),
    };
    /// <summary>
    /// Same per-child tint table, used for light-blue-zone islands.
    /// </summary>
    private static readonly UnityEngine.Color[] lightblueZoneColors = new UnityEngine.Color[]
    {
        new UnityEngine.Color32(251, 239, 193, 255),
        new UnityEngine.Color32(229, 227, 191, 176),
        new UnityEngine.Color32(229, 227, 191, 255),
        new UnityEngine.Color32(207, 216, 190, 255),
        new UnityEngine.Color32(207, 216, 190, 255),
        new UnityEngine.Color32(207, 216, 190, 255),
    };

    public GameObject overlayStorm;
    public LetterDisplay letterDisplay;
    public UINavHelper uiNavHelper;
    public void ShowMail(Mail mail)
    {
        letterDisplay.Show(mail);
    }
    public SpellPlaying spellPlayMenu;
    public SoundSheet sheet;
    /// <summary>
    /// Indices into backgrounds that get re-initialised with a tint in the yellow and light-blue
    /// zones. Indices 1 and 2 are absent, so those layers are skipped in both zones.
    /// </summary>
    private static readonly System.Collections.Generic.List<int> NON_CLOUD_LAYERS = new System.Collections.Generic.List<int> { 0,3,4,5,6 };
    public ParallaxBackground[] backgrounds;
    public ParallaxBackground[] cloudLayers;
    public GameObject giantCloudLayers;
    public RectTransform referenceBottomPixel;
    /// <summary>
    /// Set to true at the very end of Start. ShipDocked checks it so that the tutorial, trade-post
    /// and purchase-tip checks are not run before Start.
    /// </summary>
    private bool started;
    /// <summary>
    /// Builds the scene. It reads the island, marks the island screen as current, renders the
    /// tiles, spawns and starts the docking ship, sets the fast-forward button, chooses backgrounds
    /// and reveals win conditions. islandRenderer.Init runs before the docking ship is created
    /// because Docking.Init reads islandList[0], firstCalculatedCameraPos and rightBorder comes
    /// from the renderer too.
    /// </summary>
    private void Awake()
    {
        instance = this;
        LoadingIndicator.Hide();
        Profile pr = Profile.getInstance();
        // The current island is looked up by index: islands[islandId] of the session's current
        // map.
        activeIslandStruct = pr.activeSession.currentMap.islands[pr.activeSession.islandId];
        pr.activeSession.currentScreen = GameSession.CURRENT_SCREEN.ISLAND;
		islandName.text = activeIslandStruct.name;
		islandRenderer.Init(activeIslandStruct);
        // Scans every selector. If more than one entry matches the ship type, dockingShip ends up
        // holding the last match. If none matches, dockingShip keeps whatever was serialised on
        // the component.
        for (int i = 0; i < possibleDockingShips.Length; i++)
        {
            if (possibleDockingShips[i].dockingShipType == Profile.getInstance().activeSession.getPlayerShip().shipType)
            {
                // The ship is taken from the pool at x = -700, keeping the prefab's own y, with z
                // = 5.
                dockingShip = ColdwildPoolManager.Create(possibleDockingShips[i].dockingShipPrefab, new Vector3(-700, possibleDockingShips[i].dockingShipPrefab.transform.position.y, 5), Quaternion.identity).GetComponent<Docking>();
            }
        }
        // The docking ship gets the player's ship, the first rendered island tile, the renderer's
        // starting camera position, ShipDocked as its callback, and whether this island type
        // requires docking.
        dockingShip.Init(pr.activeSession.getPlayerShip(), islandRenderer.islandList[0], islandRenderer.firstCalculatedCameraPos, ShipDocked, MustDock(activeIslandStruct));

        // A ship that is already docked starts with fast-forward disabled. Otherwise the button
        // stays enabled until ShipDocked disables it.
        if (Profile.getInstance().activeSession.getPlayerShip().docked)
		{
			sceneControls.DisableFFButton();
		}
		else
		{
			sceneControls.EnableFFButton();
		}

        InitBackgrounds(activeIslandStruct);

        // Visiting an island with a lighthouse tile sets the lighthouse win condition's revealed
        // flag. Nothing here ever sets it back to false.
        if (activeIslandStruct.HasTile("coldwild_lighthouse"))
        {
            pr.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE).revealed = true;
        }
        // The inn condition is revealed only when the map's game mode actually defines it, checked
        // through the non-null test.
        if (activeIslandStruct.HasTile("coldwild_inn") && pr.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS)!=null)
        {
            pr.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS).revealed = true;
        }
        // Runs last, after the island screen has been recorded as current in the session.
        Mail.CheckReceiveMail(Profile.getInstance().activeSession);
    }
    /// <summary>
    /// Jumps the docking tween to its end. Complete(true) also fires the sequence's callbacks, so
    /// whatever completion hook the docking ship registered still runs. The docked guard skips this
    /// once the ship has already docked.
    /// </summary>
    public void StopDockingAnimation()
    {
        if (!Profile.getInstance().activeSession.getPlayerShip().docked)
        {
            dockingShip.dockingSequence.Complete(true);
        }
    }
    /// <summary>
    /// Returns true for every island type except the six listed. The result is passed to
    /// Docking.Init as its last argument.
    /// </summary>
    public bool MustDock(IslandMapStruct mapStruct)
    {
        return mapStruct.islandType != IslandMapStruct.IslandType.Lake && 
            mapStruct.islandType != IslandMapStruct.IslandType.HugeFish && 
            mapStruct.islandType != IslandMapStruct.IslandType.Carrot &&
            mapStruct.islandType != IslandMapStruct.IslandType.GiantHands &&
            mapStruct.islandType != IslandMapStruct.IslandType.Wisemen &&
            mapStruct.islandType!=IslandMapStruct.IslandType.Botanical;
    }
    /// <summary>
    /// Picks the static background sprite, the camera clear colour and the parallax layers. Giants
    /// and GiantHands islands get the giant sprite, a dark camera colour, the storm overlay and
    /// untinted giant cloud layers. Every other island is classed by its map tile id as red,
    /// yellow, light-blue or default.
    /// </summary>
    private void InitBackgrounds(IslandMapStruct mapStruct)
    {
        // Integer, so parallaxOverlaySize / 2 below is integer division and evaluates to 2, not
        // 2.5.
        int parallaxOverlaySize = 5;
        // The left end of every parallax range is one screen width to the left of the origin. For
        // example, a 1920-pixel-wide screen gives -1920.
        float yDeltaLeft = -Screen.width;
        if(mapStruct.islandType == IslandMapStruct.IslandType.Giants || mapStruct.islandType == IslandMapStruct.IslandType.GiantHands)
        {
            staticBackground.sprite = giantBackground;
            Camera.main.backgroundColor = new Color32(47, 55, 82, 255);
            overlayStorm.SetActive(true);
        }
        // Viewport x = -1 is one view width left of the camera's left edge, and viewport y = 0 is
        // the bottom edge of the view. So topLeft.y is the world y of the camera's lower edge,
        // which the cloud layers are aligned to.
        UnityEngine.Vector3 topLeft = Camera.main.ViewportToWorldPoint(new UnityEngine.Vector3(-1f, 0f));
        if (mapStruct.islandType != IslandMapStruct.IslandType.Giants && mapStruct.islandType != IslandMapStruct.IslandType.GiantHands)
        {
            // The zone is decided from the map tile under the island's map position, and the zone
            // checks are tried in the order red, yellow, light blue.
            int id = Profile.getInstance().activeSession.currentMap.GetTileIdByMapCoords(mapStruct.mapPos);
            if (GameMap.TileIsRedZone(id))
			{
				staticBackground.sprite = redZoneBackground;
				Camera.main.backgroundColor = new Color32(72, 153, 172, 255);
                this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, topLeft.y, this.giantCloudLayers.transform.position.z);
                giantCloudLayers.gameObject.SetActive(true);
                this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, topLeft.y, this.giantCloudLayers.transform.position.z);
                // GetComponentsInChildren without arguments skips inactive objects. That is why
                // giantCloudLayers is activated just before the children are collected.
                ParallaxBackground[] parallaxBackgroundsRed = giantCloudLayers.GetComponentsInChildren<ParallaxBackground>();
                for (int i = 0; i < parallaxBackgroundsRed.Length;i++)
                {
                    // The right end of each range is rightBorder + 150 + Screen.width. For
                    // example, a rightBorder of 3000 on a 1920-wide screen gives 5070. Both ends
                    // sit 5 units above the camera's lower edge.
                    parallaxBackgroundsRed[i].Init(new UnityEngine.Vector2(yDeltaLeft, topLeft.y + parallaxOverlaySize),
                        new UnityEngine.Vector2(islandRenderer.rightBorder + 150 + Screen.width,topLeft.y + parallaxOverlaySize),
                        true, redZoneColors[i],0f);
                }
            }
            else if (GameMap.TileIsYellowZone(id))
			{
				staticBackground.sprite = yellowZoneBackground;
				Camera.main.backgroundColor = new Color32(223, 160, 147, 255);
                // Only indices 0, 3, 4, 5 and 6 are re-initialised here. Any other background
                // layers keep their scene setup.
                for (int i = 0; i < backgrounds.Length;i++)
                {
                    if (NON_CLOUD_LAYERS.Contains(i))
                    {
                        Color c = Color.white;
                        // Index 0 keeps white, index 3 is the only listed index that falls in
                        // 1..3, and indices 4 to 6 take the second tint.
                        if (i > 0 && i<4)
                        {
                            c = new Color32(205, 134, 136, 255);
                        }else if (i >3)
                        {
                            c = new Color32(216, 149, 142, 255);
                        }
                        // Upper y is the camera's orthographic size plus 5, lower y is 5 / 2 = 2.
                        // The last argument here is 60, against 100 in the light-blue branch and 0
                        // elsewhere.
                        backgrounds[i].Init(new Vector2(yDeltaLeft, Camera.main.orthographicSize + parallaxOverlaySize),
                            new Vector2(islandRenderer.rightBorder + 150 + Screen.width, parallaxOverlaySize / 2),
                            true, c, 60f);
                    }
                }
                this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, topLeft.y, this.giantCloudLayers.transform.position.z);
                giantCloudLayers.gameObject.SetActive(true);
                this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, topLeft.y, this.giantCloudLayers.transform.position.z);
                ParallaxBackground[] parallaxBackgroundsYellow = giantCloudLayers.GetComponentsInChildren<ParallaxBackground>();
                for (int i = 0; i < parallaxBackgroundsYellow.Length; i++)
                {
                    parallaxBackgroundsYellow[i].Init(new UnityEngine.Vector2(yDeltaLeft, topLeft.y + parallaxOverlaySize),
                        new UnityEngine.Vector2(islandRenderer.rightBorder + 150 + Screen.width, topLeft.y + parallaxOverlaySize),
                        true, yellowZoneColors[i], 0f);
                }
            }
            else if (GameMap.TileIsLightblueZone(id))
			{
				staticBackground.sprite = lightblueZoneBackground;
				Camera.main.backgroundColor = new Color32(128, 158, 162, 255);
                // Same layer selection as the yellow zone, with its own two tints and 100 as the
                // last argument.
                for (int i = 0; i < backgrounds.Length; i++)
                {
                    if (NON_CLOUD_LAYERS.Contains(i))
                    {
                        Color c = Color.white;
                        if (i > 0 && i < 4)
                        {
                            c = new Color32(106, 136, 148, 255);
                        }
                        else if (i > 3)
                        {
                            c = new Color32(118, 148, 155, 255);
                        }
                        backgrounds[i].Init(new Vector2(yDeltaLeft, Camera.main.orthographicSize + parallaxOverlaySize),
                            new Vector2(islandRenderer.rightBorder + 150 + Screen.width, parallaxOverlaySize / 2),
                            true, c, 100f);
                    }
                }
                this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, topLeft.y, this.giantCloudLayers.transform.position.z);
                giantCloudLayers.gameObject.SetActive(true);
                this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, topLeft.y, this.giantCloudLayers.transform.position.z);
                ParallaxBackground[] parallaxBackgroundsLightblue = giantCloudLayers.GetComponentsInChildren<ParallaxBackground>();
                for (int i = 0; i < parallaxBackgroundsLightblue.Length; i++)
                {
                    parallaxBackgroundsLightblue[i].Init(new UnityEngine.Vector2(yDeltaLeft, topLeft.y + parallaxOverlaySize),
                        new UnityEngine.Vector2(islandRenderer.rightBorder + 150 + Screen.width, topLeft.y + parallaxOverlaySize),
                        true, lightblueZoneColors[i], 0f);
                }
            }
            else
            {
                // Default zone: every background layer and every normal cloud layer is initialised
                // untinted with false as the flag, and giantCloudLayers is left as it is in the
                // scene.
                for(int i = 0; i < backgrounds.Length; i++)
                {
                    backgrounds[i].Init(new Vector2(yDeltaLeft, Camera.main.orthographicSize + parallaxOverlaySize),
                        new Vector2(islandRenderer.rightBorder + 150 + Screen.width, parallaxOverlaySize / 2),
                        false, Color.white, 0f);
                }
                for (int i = 0; i < cloudLayers.Length; i++)
                {
                    // Each cloud layer is moved down to the camera's lower edge before Init, so
                    // the layer starts at the same y its range uses.
                    this.cloudLayers[i].transform.position = new Vector3(this.cloudLayers[i].transform.position.x, topLeft.y, this.cloudLayers[i].transform.position.z);
                    cloudLayers[i].Init(new Vector2(yDeltaLeft, topLeft.y + parallaxOverlaySize),
                        new Vector2(islandRenderer.rightBorder + 150 + Screen.width, topLeft.y + parallaxOverlaySize),
                        false, Color.white, 0f);
                }
            }
        }
        else
        {
            // Giant islands use the giant cloud layers untinted, after the sprite, colour and
            // storm overlay set at the top of this method.
            this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, topLeft.y, this.giantCloudLayers.transform.position.z);
            giantCloudLayers.gameObject.SetActive(true);
            this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, topLeft.y, this.giantCloudLayers.transform.position.z);
            ParallaxBackground[] parallaxBackgroundsWhite = giantCloudLayers.GetComponentsInChildren<ParallaxBackground>();
            for (int i = 0; i < parallaxBackgroundsWhite.Length; i++)
            {
                parallaxBackgroundsWhite[i].Init(new UnityEngine.Vector2(yDeltaLeft, topLeft.y + parallaxOverlaySize),
                    new UnityEngine.Vector2(islandRenderer.rightBorder + 150 + Screen.width, topLeft.y + parallaxOverlaySize),
                    false, Color.white, 0f);
            }
        }
    }

    /// <summary>
    /// Set in Awake and read by Start, PlayProperSoundtrack and ShipDocked to branch on island type
    /// and ownership.
    /// </summary>
    private IslandMapStruct activeIslandStruct;

    /// <summary>
    /// Inspector pair that links one ship type to the docking prefab spawned for it in Awake.
    /// </summary>
    [System.Serializable]
    public struct DockingShipSelector
    {
        public GameObject dockingShipPrefab;
        public ShipData.SHIP_TYPE dockingShipType;
    }
    public DockingShipSelector[] possibleDockingShips;

    /// <summary>
    /// Selects both the note array returned by GetNoteSequence and the sheet sprite and layout
    /// chosen in StartSpellPlay.
    /// </summary>
    public enum NOTE_SEQUENCE_TYPE
    {
        HANDS,
        STATUE_ONE,
        STATUE_TWO,
        STATUE_THREE,
        STATUE_LAST,
        BOTANICAL
    }

    // Use this for initialization
    void Start()
	{
        // The music handler is connected to the profile settings before any soundtrack is
        // requested.
        Profile pr = Profile.getInstance();
        MusicHandler.currentHandler.Connect(pr.settings);
        UnityEngine.Debug.Log("is music playing?"+MusicHandler.currentHandler.musicSource.isPlaying);
        PlayProperSoundtrack();

        // Covers a ship that is already docked when Start runs. ShipDocked skips these checks
        // while started is false, and this branch runs them instead. If docking finishes after
        // Start, ShipDocked runs them, so they happen in one place or the other.
        if (Profile.getInstance().activeSession.getPlayerShip().docked)
        {
            CheckShowNewTradepost();
            CheckShowTutorial();
            // The purchase tip is shown at most once per profile: the flag is set before the tip
            // opens and never cleared here.
            if(!Profile.getInstance().islandPurchaseTipShown && activeIslandStruct.ownership == IslandMapStruct.Ownership.Purchasable)
            {
                Profile.getInstance().islandPurchaseTipShown = true;
                gameTip.Show();
            }
        }

        started = true;

        // Island-specific ambience is used only when the DictionaryHolder on the ambient player
        // has a loop for this island type.
        if (AmbientPlayer.instance.GetComponent<DictionaryHolder>().HasLoop(activeIslandStruct.islandType))
        {
            AmbientPlayer.instance.SetLooping( AmbientPlayer.instance.GetComponent<DictionaryHolder>().GetRandomClip(activeIslandStruct.islandType));
        }
        // Generic ambient loops start for every island type except the seven listed. Those seven
        // include some types that the loop check above may also have given their own loop.
        if(!(
            activeIslandStruct.islandType==IslandMapStruct.IslandType.Botanical||
            activeIslandStruct.islandType==IslandMapStruct.IslandType.Carrot||
            activeIslandStruct.islandType==IslandMapStruct.IslandType.GiantHands||
            activeIslandStruct.islandType==IslandMapStruct.IslandType.Giants||
            activeIslandStruct.islandType==IslandMapStruct.IslandType.HiddenTreasure||
            activeIslandStruct.islandType==IslandMapStruct.IslandType.HugeFish||
            activeIslandStruct.islandType==IslandMapStruct.IslandType.Wisemen))
        AmbientPlayer.instance.InitAmbient(MusicHolder.instance.GENERIC_LOOPS);
    }

    /// <summary>
    /// Ownership decides first: a purchasable or player-owned island always gets one of the
    /// purchasable tracks, whatever its type. Otherwise Market, then the two giant types, pick
    /// fixed tracks, and anything else gets a random soundtrack called with 4f.
    /// </summary>
    private void PlayProperSoundtrack()
    {
        if(activeIslandStruct.ownership == IslandMapStruct.Ownership.Purchasable||activeIslandStruct.ownership== IslandMapStruct.Ownership.ByPlayer)
        {
            // Random.Range with integer bounds excludes the maximum. For example, three tracks
            // give an index of 0, 1 or 2.
            MusicHandler.currentHandler.PlayMusic(MusicHolder.instance.purchasableIslandSoundtracks[UnityEngine.Random.Range(0,MusicHolder.instance.purchasableIslandSoundtracks.Length)], 1f, true, 0.5f);
        }
        else
        {
            if (activeIslandStruct.islandType == IslandMapStruct.IslandType.Market)
            {
                MusicHandler.currentHandler.PlayMusic(MusicHolder.instance.marketSoundtrack, 1f, true, 0.5f);
            }else
            if (activeIslandStruct.islandType == IslandMapStruct.IslandType.Giants || activeIslandStruct.islandType == IslandMapStruct.IslandType.GiantHands)
            {
                MusicHandler.currentHandler.PlayMusic(MusicHolder.instance.giantSoundtrack, 1f, true, 0.5f);
            }
            else
            {
                MusicHolder.instance.PlayRandomSoundtrack(4f);
            }
        }
    }

    // Update is called once per frame
    void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			Time.timeScale = 1f;
		}
        if (staticBackground.sprite != null)
        {
            this.staticBackground.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0f);
        }
    }

    /// <summary>
    /// Runs on arrival. It first handles trade-post price discovery, then, if the ship has the
    /// autocharger addon, refuels it from gold at a fuel depot or for free at a mansion.
    /// </summary>
    private void CheckShowNewTradepost()
    {
        GameSession pr = Profile.getInstance().activeSession;
        IslandTileStruct data = pr.currentMap.islands[pr.islandId].GetFirstTileWithType("coldwild_tradepost");
        bool tradepostDiscovered = false;
        // Short-circuit order matters here. Discover is only called when a trade-post tile exists,
        // and it is evaluated before the tutorial test, so it runs even during the tutorial. Only
        // the toast and tradepostDiscovered wait for the tutorial to be completely over.
        if (data != null&& Profile.getInstance().activeSession.priceDiscovery.Discover(data as TradePostTileStruct)&& pr.tutorialStep >= GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY)
        {
            tradepostDiscovered = true;
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("new_trade_post_discovered"), true, false);
        }
        if (Profile.getInstance().activeSession.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.AUTOCHARGER))
        {
            GameSession session = Profile.getInstance().activeSession;
            FuelDepotTileStruct tileData = session.currentMap.islands[session.islandId].GetFirstTileWithType("coldwild_fueldepot") as FuelDepotTileStruct;
            GameObject tile = null;
            // -1 marks that no refuelling source was found. In that case tile stays null and the
            // refuel block below is skipped.
            float costPerFuel = -1;
            if (tileData != null)
            {
                // The autocharger pays 75% of the depot price. For example, a depot price of 4
                // gives 3 gold per fuel.
                costPerFuel = tileData.costPerFuel * 0.75f;
                tile = instance.islandRenderer.getTileWithType("coldwild_fueldepot");
            }
            else if (session.currentMap.islands[session.islandId].islandType==IslandMapStruct.IslandType.Mansion)
            {
                // A mansion refuels for free. With a cost of 0, spending is 0 and can only exceed
                // a negative wallet, which the wallet check already excludes, so the division in
                // the partial branch is never reached.
                costPerFuel = 0;
                tile = instance.islandRenderer.getTileWithType("coldwild_mansion");
            }
            if (tile!=null && session.getPlayerShip().getFuelNeeded() > 0)
            {
                int playerWallet = session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);

                if (playerWallet >= costPerFuel)
                {
                    // Full-tank price, rounded. For example, 3 gold per fuel and 20 fuel needed
                    // give 60.
                    int spending = Mathf.RoundToInt(costPerFuel * session.getPlayerShip().getFuelNeeded());
                    // Partial refuel when gold runs short. With 30 gold at 3 per fuel, goldToFuel
                    // = 10, spending = 30, and AddFuel receives 10 + 1 = 11.
                    if (spending > playerWallet)
                    {
                        int goldToFuel = Mathf.RoundToInt(playerWallet / costPerFuel);
                        spending = Mathf.RoundToInt(goldToFuel * costPerFuel);
                        Profile.getInstance().activeSession.getPlayerShip().AddFuel(goldToFuel + 1);
                        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpSound, 0.95f, 1.05f, 0.25f, true, false, false, false, 0.1f);
                        EffectDirector.activeDirector.FlyUpObject(EffectDirector.activeDirector.flyingFuelPrefab, MusicHolder.instance.chargeUpParticleCollisionSound, 1f, tile, EffectDirector.activeDirector.uiFuelPanel, 3, 1);
                    }
                    else
                    {
                        Profile.getInstance().activeSession.getPlayerShip().AddFuel(session.getPlayerShip().getFuelNeeded());
                        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpSound, 0.95f, 1.05f, 0.25f, true, false, false, false, 0.1f);
                        EffectDirector.activeDirector.FlyUpObject(EffectDirector.activeDirector.flyingFuelPrefab, MusicHolder.instance.chargeUpParticleCollisionSound, 1f, tile, EffectDirector.activeDirector.uiFuelPanel, 3, 1);
                    }
                    // The same deduction closes both branches: spending is the full price or the
                    // rounded cost of the partial amount.
                    Profile.getInstance().activeSession.resources.ChangeMoneyBy(-spending);

                    // At most one toast appears per call. When the trade-post discovery toast was
                    // shown, the refuel toast is suppressed.
                    if (!tradepostDiscovered)
                    {
                        ToastPanel.activeToastPanel.Show(string.Format(TranslationHandler.Translate("refueled_your_ship"), spending), true, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Callback given to the docking ship in Awake. It turns on input, puts the ship's exit path
    /// first in the waypoint connector, marks the ship docked, and runs the arrival checks once
    /// Start has finished. It then updates controls, announces "ship_docked" on the "ship_info"
    /// channel, checks plot quests, and, when the ship's detachTrap is set, walks the captain
    /// ashore.
    /// </summary>
    private void ShipDocked()
    {
		sceneControls.inputEnabled = true;
        // Insert at index 0 puts the docked ship's exit path ahead of all paths the renderer
        // already registered.
        islandRenderer.waypointConnector.connectedPaths.Insert(0, dockingShip.GetComponent<DockedShip>().exitPath);
        GameSession pr = Profile.getInstance().activeSession;
        // Set before the checks below, because CheckShowNewTradepost and later docked tests in
        // this class read the session's docked flag.
        pr.getPlayerShip().docked = true;
        if (started ==true)
        {
            CheckShowNewTradepost();
            CheckShowTutorial();
            if(!Profile.getInstance().islandPurchaseTipShown && activeIslandStruct.ownership == IslandMapStruct.Ownership.Purchasable)
            {
                Profile.getInstance().islandPurchaseTipShown = true;
                gameTip.Show();
            }
        }
		sceneControls.DisableFFButton();
        sceneControls.RefreshControlsMenu();
        sceneControls.rightBorder = islandRenderer.rightBorder;
        ObserverEngine.ObserverMessage docked = new ObserverEngine.ObserverMessage("ship_docked");
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage("ship_info", docked);

        pr.CheckPlotQuests(string.Empty);
        if(dockingShip.detachTrap){
            // Path from the docking ship to the first island tile. The captain is created at its
            // first waypoint, on the ship's z.
            System.Collections.Generic.List<Waypoint> path = islandRenderer.waypointConnector.GetPathTo(dockingShip.gameObject, islandRenderer.islandList[0], false, string.Empty);
			UnityEngine.Debug.Log(path[path.Count - 1].transform.parent.parent.gameObject.name + ":" + path[path.Count - 1].transform.position.y);
			sceneCaptain = crewRenderer.CreateCaptain(new Vector3(path[0].transform.position.x, path[0].transform.position.y, dockingShip.transform.position.z), path, delegate (GameObject captain)
			{
                captain.GetComponent<WaypointFollower>().enabled=false;
                captain.GetComponent<CaptainFigure>().enabled=true;
                // When the walk finishes, waypoint following is switched off and CaptainFigure
                // takes over, given the renderer and the y of the path's last waypoint.
                captain.GetComponent<CaptainFigure>().Init(islandRenderer, path[path.Count - 1].transform.position.y);
            }
			);
            if (Profile.getInstance().activeSession.currentMap.islands[Profile.getInstance().activeSession.islandId].islandType == IslandMapStruct.IslandType.Mansion)
            {
                // On mansion islands the captain is drawn on the SpriteUI layer at order 9997.
                // StartMansionPlanning later lowers this to 0, and StopMansionPlanning raises it
                // to 10000.
                this.sceneCaptain.GetComponent<SpriteRenderer>().sortingLayerName = "SpriteUI";
                this.sceneCaptain.GetComponent<SpriteRenderer>().sortingOrder = 9997;
            }
            SpriteRenderer capSprite = sceneCaptain.GetComponent<SpriteRenderer>();
            // The hat is drawn one order above the captain on the same sorting layer, so it stays
            // on top after the mansion override above.
            this.sceneCaptain.GetComponentInChildren<Hat>().SetDrawOrder(capSprite.sortingOrder +1, capSprite.sortingLayerID);

        }
    }
    /// <summary>
    /// Called when a market trade is confirmed. It marks the day's action as taken, hides the
    /// market icon and sets the TRADING scene flag through StartTrade, and sends the crew along a
    /// path to the market. canLeave stays false until the market calls AllowToLeaveMarket.
    /// </summary>
    public void TradeConfirmed(Market activeTradePost, ShipData ship)
    {
		sceneControls.shipInfoMenu.SetMode(true, true);
        // Path from the docking ship to the market, requested with true as the third argument and
        // no visit tag.
        System.Collections.Generic.List<Waypoint> path = islandRenderer.waypointConnector.GetPathTo(dockingShip.gameObject, activeTradePost.gameObject, true, string.Empty);
        GameSession pr = Profile.getInstance().activeSession;
        Profile.getInstance().activeSession.dailyActionTaken = true;
        MarketTileStruct data = pr.currentMap.islands[pr.islandId].GetFirstTileWithType("coldwild_market") as MarketTileStruct;
		StartTrade();
		sceneControls.EnableFFButton();
        // AllowToLeaveMarket is handed over as the completion callback, so the purchased goods are
        // moved onto the ship only when the market's sequence finishes.
        activeTradePost.StartTradePrep(data, ship, null, AllowToLeaveMarket, crewRenderer, path);
        canLeave = false;
        sceneControls.RefreshControlsMenu();
    }

   
    /// <summary>
    /// BuyConfirmed and BuyCancelled do the same thing: restore the ship info menu mode and hide
    /// the trade-post info panel opened by OpenExchange.
    /// </summary>
    public void BuyConfirmed(GameObject origin, ShipData ship)
    {
        sceneControls.shipInfoMenu.SetMode(true, true);
        tradePostInfoDisplay.gameObject.SetActive(false);
    }
    public void BuyCancelled(GameObject origin, ShipData ship)
    {
        sceneControls.shipInfoMenu.SetMode(true, true);
        tradePostInfoDisplay.gameObject.SetActive(false);
    }
	/// <summary>
	/// Completion callback for TradeConfirmed. It moves everything in the market's confirmed
	/// container into the player ship's main container, then ends the action through AllowToLeave.
	/// </summary>
	public void AllowToLeaveMarket(Market market)
	{
		sceneControls.DisableFFButton();
		market.confirmedTradeContainer.MoveItems(Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
		AllowToLeave();
	}
    /// <summary>
    /// Shared ending for trade and gathering: it turns off fast-forward and lets the player leave
    /// again.
    /// </summary>
    public void AllowToLeave()
    {
        sceneControls.DisableFFButton();
        canLeave = true;
        sceneControls.RefreshControlsMenu();
    }


    /// <summary>
    /// Hides the interaction icon on the first island tile and records a TRADING scene flag with
    /// value 1.
    /// </summary>
    public void StartTrade()
	{
		islandRenderer.islandList[0].GetComponentInChildren<BuildingInteractionIcon>().gameObject.SetActive(false);
		sceneControls.sceneFlags.Add("TRADING", 1);
    }

    /// <summary>
    /// Opens the trade panels with the ship at (260, -200) and the tile's market at (600, -200).
    /// TradeConfirmed runs on confirm, BazaarExchangeDone on the other outcome.
    /// </summary>
    public void OpenTrade(int islandTileIndex, int shipIndex)
    {
		sceneControls.containerControls.OpenTrade(Profile.getInstance().activeSession.ships[shipIndex], new Vector3(260f, -200f), islandRenderer.islandList[islandTileIndex].GetComponent<Market>(), new Vector3(600f, -200f), TradeConfirmed, BazaarExchangeDone);
    }

    /// <summary>
    /// Starts the carrot song on the given tile. The value passed to SingMe is the carrot faction's
    /// relationship level plus 2, so level 1 gives 3. The callback re-enables leaving when the song
    /// completes.
    /// </summary>
    public void StartCarrotSong(int islandTileIndex)
    {
        SingingCarrot.OnComplete callback = delegate
        {
            canLeave = true;
            sceneControls.RefreshControlsMenu();
        };

        islandRenderer.islandList[islandTileIndex].GetComponent<SingingCarrot>().SingMe(callback, Profile.getInstance().activeSession.currentMap.factions.availableFactions["coldwild_carrot"].relationshipLevel+2, 3);
        canLeave = false;
        sceneControls.RefreshControlsMenu();
    }
    public void WakeUpCarrot(int islandTileIndex)
    {
        islandRenderer.islandList[islandTileIndex].GetComponent<SingingCarrot>().WakeUp();
    }

    /// <summary>
    /// The three statue types share one array. STATUE_LAST and BOTANICAL each have their own, and a
    /// value outside the six enum members returns null.
    /// </summary>
    public static int[] GetNoteSequence(NOTE_SEQUENCE_TYPE nt)
    {
        if (nt == NOTE_SEQUENCE_TYPE.HANDS)
        {
            return NOTE_SEQUENCE_HANDS;
        }
        else if (nt == NOTE_SEQUENCE_TYPE.STATUE_ONE || nt == NOTE_SEQUENCE_TYPE.STATUE_TWO || nt == NOTE_SEQUENCE_TYPE.STATUE_THREE)
        {
            return NOTE_SEQUENCE_STATUES;
        }
        else if (nt == NOTE_SEQUENCE_TYPE.STATUE_LAST)
        {
            return NOTE_SEQUENCE_GRIETTE_FINAL;
        }
        else if (nt == NOTE_SEQUENCE_TYPE.BOTANICAL)
        {
            return BOTANICAL_NOTE_SEQUENCE;
        }
        return null;
    }

    /// <summary>
    /// Forwards the new garden level to the BotanicalDisplay on the first island tile.
    /// </summary>
    public void RestoreGarden(int newLvl)
    {
        islandRenderer.islandList[0].GetComponent<BotanicalDisplay>().Bump(newLvl);
    }
    /// <summary>
    /// Starts the botanical note game. Controls stay disabled until the cancel path restores them.
    /// On success it completes the achievement, plays the garden's Appear animation, bumps
    /// upgradeProgress, broadcasts "br" on the "botanical" channel and shows the campaign victory
    /// menu.
    /// </summary>
    public void PlayBotanicalNotes()
    {
        if (sceneControls.shipInfoMenu.isOpen)
        {
            sceneControls.shipInfoMenu.Close();
        }
        islandRenderer.islandList[0].GetComponent<BotanicalDisplay>().targetIcon.gameObject.SetActive(false);
        sceneControls.disableControls = true;
        StartSpellPlay(LocalMapScene.NOTE_SEQUENCE_TYPE.BOTANICAL, delegate {
            AchievementWrapper.Complete(AchievementWrapper.AType.BOTANICAL);
            islandRenderer.islandList[0].GetComponent<BotanicalDisplay>().Appear(
                delegate
                {
                    (Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("coldwild_botanical", -1)[0].tiles[0] as BotanicalGardenTileStruct).upgradeProgress++;
                    ObserverEngine.ObserverMessage botanicalMsg = new ObserverEngine.ObserverMessage("br");
                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("botanical", botanicalMsg);
                    campaignVictoryMenu.Show();
                });
        });
    }

    /// <summary>
    /// Opens the note-playing menu for one sequence type. The defaults below apply unless the
    /// switch overrides them: the sheet's default note position, bounds of -1, a rhythm amount of
    /// 8, no y offset and no trigger message. canLeave is cleared after playing starts, and both
    /// end callbacks restore it.
    /// </summary>
    public void StartSpellPlay(NOTE_SEQUENCE_TYPE nt, Util.VoidCallback onDone)
    {
        spellPlayMenu.gameObject.SetActive(true);
        int[] targetSequence = GetNoteSequence(nt);
        Sprite targetSprite = null;
        Vector2 noteLocation = spellPlayMenu.sheet.DEFAULT_NOTE_POSITIONS;
        int fromBound = -1;
        int toBound = -1;
        int rhithmAmount = 8;
        float yDelta = 0;
        string noteTriggerMessage = string.Empty;
        switch (nt)
        {
            case NOTE_SEQUENCE_TYPE.HANDS:
                targetSprite = UILookup.instance.sheetSpriteGiants;
                noteTriggerMessage = TranslationHandler.Translate("scroll_a_header");
                break;
            case NOTE_SEQUENCE_TYPE.STATUE_ONE:
                targetSprite = UILookup.instance.sheetSpriteStatues3;
                noteLocation = new Vector2(140f, -212f);
                // The three statue ranges, 0–5, 6–11 and 12–17, are consecutive blocks of six that
                // together span the 18 entries of NOTE_SEQUENCE_STATUES, which all three statue
                // types share.
                fromBound = 0;
                toBound = 5;
                yDelta = 12;
                rhithmAmount = 6;
                break;
            case NOTE_SEQUENCE_TYPE.STATUE_TWO:
                targetSprite = UILookup.instance.sheetSpriteStatues3;
                noteLocation = new Vector2(140f, -212f);
                fromBound = 6;
                toBound = 11;
                yDelta = 12;
                rhithmAmount = 6;
                break;
            case NOTE_SEQUENCE_TYPE.STATUE_THREE:
                targetSprite = UILookup.instance.sheetSpriteStatues3;
                noteLocation = new Vector2(140f, -212f);
                fromBound = 12;
                toBound = 17;
                yDelta = 12;
                rhithmAmount = 6;
                break;
            case NOTE_SEQUENCE_TYPE.STATUE_LAST:
                targetSprite = UILookup.instance.sheetSpriteFourthStatue;
                noteLocation = new Vector2(140f, -212f);
                rhithmAmount = 6;
                break;
            case NOTE_SEQUENCE_TYPE.BOTANICAL:
                targetSprite = UILookup.instance.sheetBotanical;
                noteTriggerMessage = TranslationHandler.Translate("scroll_c_header");
                noteLocation = new Vector2(110f, -160f);
                break;
        }
        // Only the botanical game passes a per-note callback. Its cancel path also shows the
        // garden's target icon again and re-enables the controls that PlayBotanicalNotes disabled.
        if (nt == NOTE_SEQUENCE_TYPE.BOTANICAL)
        {
            spellPlayMenu.StartPlaying(targetSequence, targetSprite,
            () =>
            {
                onDone();
                spellPlayMenu.gameObject.SetActive(false);
                canLeave = true;
                sceneControls.RefreshControlsMenu();
            }, () =>
            {
                    islandRenderer.islandList[0].GetComponent<BotanicalDisplay>().targetIcon.gameObject.SetActive(true);
                    spellPlayMenu.gameObject.SetActive(false);
                    canLeave = true;
                    sceneControls.disableControls = false;
                    sceneControls.RefreshControlsMenu();
                },
                noteLocation, yDelta,fromBound,toBound,rhithmAmount, noteTriggerMessage,
                delegate (int noteIdx)
                {
                    // When GrowTree returns true, play is held after 0.25 s and the sheet slides
                    // down 1200 units over 0.75 s and is hidden. The callback given to GrowTree
                    // re-shows it and slides it back up by the same 1200 before ContinuePlay, so
                    // its anchored y ends where it started.
                    if(islandRenderer.islandList[0].GetComponent<BotanicalDisplay>().GrowTree(noteIdx, () =>
                    {
                        spellPlayMenu.sheet.gameObject.SetActive(true);
                        RectTransform rect = spellPlayMenu.sheet.transform as RectTransform;
                                    DG.Tweening.TweenSettingsExtensions.OnComplete<DG.Tweening.Tweener>(DG.Tweening.TweenSettingsExtensions.SetEase<DG.Tweening.Tweener>(DG.Tweening.DOTweenModuleUI.DOAnchorPosY(rect, rect.anchoredPosition.y + 1200, 0.75f, false), DG.Tweening.Ease.OutCubic), delegate
                        {
                            spellPlayMenu.ContinuePlay();
                        });
                    }))
                    {
                        DG.Tweening.TweenSettingsExtensions.OnComplete<DG.Tweening.Sequence>(DG.Tweening.TweenSettingsExtensions.AppendInterval(DG.Tweening.DOTween.Sequence(), 0.25f), delegate
                        {
                            spellPlayMenu.HoldupPlay();
                            RectTransform rect = spellPlayMenu.sheet.transform as RectTransform;
                            DG.Tweening.TweenSettingsExtensions.OnComplete<DG.Tweening.Tweener>(DG.Tweening.TweenSettingsExtensions.SetEase<DG.Tweening.Tweener>(DG.Tweening.DOTweenModuleUI.DOAnchorPosY(rect, rect.anchoredPosition.y - 1200, 0.75f, false), DG.Tweening.Ease.InCubic), delegate
                            {
                                spellPlayMenu.sheet.gameObject.SetActive(false);
                            });
                        });
                    }
                });
        }
        else
        {
            // Non-botanical sequences pass null as the per-note callback. Their cancel path only
            // closes the menu and restores leaving, without calling onDone.
            spellPlayMenu.StartPlaying(targetSequence, targetSprite,
            () =>
            {
                onDone();
                spellPlayMenu.gameObject.SetActive(false);
                canLeave = true;
                sceneControls.RefreshControlsMenu();
            }, () =>
            {
                spellPlayMenu.gameObject.SetActive(false);
                canLeave = true;
                sceneControls.RefreshControlsMenu();
            },
                noteLocation, yDelta, fromBound, toBound, rhithmAmount, noteTriggerMessage, null);
        }
        canLeave = false;
        sceneControls.RefreshControlsMenu();
    }

    /// <summary>
    /// Water is deducted before the feeding animation starts, by the full amount passed in. The
    /// FishGod callback then decides between a one-time campaign dialog and simply allowing the
    /// player to leave.
    /// </summary>
    public void StartFeeding(int islandTileIndex, int amount)
    {
        Profile.getInstance().activeSession.getPlayerShip().AddWater(-amount);
        islandRenderer.islandList[islandTileIndex].GetComponent<FishGod>().Feed(dockingShip.transform.position, amount, delegate
        {
            FeedTheMonsterCondition conditionLeft = Profile.getInstance().activeSession.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER) as FeedTheMonsterCondition;
            GameSession session = Profile.getInstance().activeSession;

            // The dialog fires only once: when the feed-the-monster goal has no progress left, in
            // a campaign session, and the S6 flag is not yet set. The flag is added before the
            // dialog opens.
            if (conditionLeft.getRemainingProgress() <= 0 && session.isCampaign() && !session.hasFlag("S6"))
            {
                session.flagList.Add("S6");
                instance.sceneControls.tutorialIntroMenu.Show("sam", TranslationHandler.Translate("sam_name"),
                    TranslationHandler.Translate("fish_fed"),
                    TranslationHandler.Translate("button_happy_to_help"), delegate
                    {

                        instance.itemMenu.Show(instance.itemMenu.seed6Sprite, null);
                        canLeave = true;
                        sceneControls.RefreshControlsMenu();
                    });
            }
            else
            {
                canLeave = true;
                sceneControls.RefreshControlsMenu();
            }
        }    );
        canLeave = false;
        sceneControls.RefreshControlsMenu();
    }

    /// <summary>
    /// The tile is found by the same index in the session's island data that
    /// islandRenderer.islandList uses for rendered tiles, and is cast to a ship vendor to get its
    /// ship list.
    /// </summary>
    public void OpenShipStore(int islandTileIndex)
    {
        Profile pr = Profile.getInstance();
        ShipVendorTileStruct tile = pr.activeSession.currentMap.islands[pr.activeSession.islandId].tiles[islandTileIndex] as ShipVendorTileStruct;
        sceneControls.shipPurchaseMenu.Show(pr.activeSession.getPlayerShip(), tile.availableShipList);
    }
    public void OpenCaravanList(ShippingOfficeTileStruct tile)
    {
        sceneControls.shipFleetMenu.Show(tile);
    }

    public void OpenShipUpgrade(int islandTileIndex, System.Collections.Generic.List<ShipData.SHIP_ADDON> availableAddons)
    {
        Profile pr = Profile.getInstance();
        sceneControls.shipUpgradeMenu.Show(pr.activeSession.getPlayerShip(), availableAddons);
    }


    /// <summary>
    /// Starts crew gathering at a tile. It announces "module_used" on the "fuel" channel and marks
    /// the day's action as taken. A broken module raises a toast and, the first time only, mail
    /// number 16. The crew walks a "visitLeft" path and the gathering ends in AllowToLeave.
    /// </summary>
    public void GatherResources(int islandTileIndex, int shipIndex, string resourceType, int gatherAmount, int gatherAmountMin, int gatherAmountMax, ShipData.ModuleUseResponse moduleResponse)
    {
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("module_used"));
        Profile.getInstance().activeSession.dailyActionTaken = true;
        if (moduleResponse.brokenModule != ShipData.SHIP_ADDON.NONE)
        {
            string moduleNiceName = TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[moduleResponse.brokenModule].name);
            ToastPanel.activeToastPanel.Show(string.Format(TranslationHandler.Translate("module_broke"), moduleNiceName), false, false);
            if(!Profile.getInstance().activeSession.HasMail(16))
            {
                Profile.getInstance().activeSession.ReceiveMail(new Mail(16), true, false);
            }
        }
        sceneControls.EnableFFButton();
        System.Collections.Generic.List<Waypoint> path = islandRenderer.waypointConnector.GetPathTo(dockingShip.gameObject, islandRenderer.islandList[islandTileIndex].gameObject, true, "visitLeft");
        // The requested amount gets the captain's gatherer skill level added, so 5 with level 2
        // becomes 7. The minimum and maximum are passed through unchanged.
        islandRenderer.islandList[islandTileIndex].GetComponent<ResourceGatheringPoint>().StartGathering(Profile.getInstance().activeSession.ships[shipIndex].mainShipContainer, Profile.getInstance().activeSession.ships[shipIndex].crew, crewRenderer, path, resourceType, gatherAmount + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, gatherAmountMin, gatherAmountMax, AllowToLeave);
        canLeave = false;
        sceneControls.RefreshControlsMenu();
    }
    /// <summary>
    /// Like GatherResources, but the tile is first given building flag 111 and the crew collects
    /// the given predefined resources instead of a rolled amount.
    /// </summary>
    public void GatherResourcesExploreIsland(int islandTileIndex, int shipIndex, ResourceContainer preDefinedResources)
    {
        Profile.getInstance().activeSession.dailyActionTaken = true;
        GameSession session = Profile.getInstance().activeSession;
        session.currentMap.islands[session.islandId].tiles[islandTileIndex].buildingFlags.Add(111);
        sceneControls.EnableFFButton();
        System.Collections.Generic.List<Waypoint> path = islandRenderer.waypointConnector.GetPathTo(dockingShip.gameObject, islandRenderer.islandList[islandTileIndex].gameObject, true, "visitLeft");
        islandRenderer.islandList[islandTileIndex].GetComponent<ResourceGatheringPoint>().StartGathering(Profile.getInstance().activeSession.ships[shipIndex].mainShipContainer, preDefinedResources, Profile.getInstance().activeSession.ships[shipIndex].crew, crewRenderer, path, AllowToLeave);
        canLeave = false;
        sceneControls.RefreshControlsMenu();
    }
    public void ExchangeConfirmed(TradePost activeStorage, ShipData ship)
    {
		sceneControls.shipInfoMenu.SetMode(true, true);
        tradePostInfoDisplay.gameObject.SetActive(false);
    }
    public void ExchangeCancelled(TradePost activeStorage, ShipData ship)
    {
		sceneControls.shipInfoMenu.SetMode(true, true);
        tradePostInfoDisplay.gameObject.SetActive(false);
    }

    /// <summary>
    /// Recalc runs before the tile selector opens, so the selector receives an up-to-date
    /// MansionDisplay. While planning, the captain's sortingOrder drops to 0.
    /// </summary>
    public void StartMansionPlanning()
    {
        islandRenderer.islandList[0].GetComponent<MansionDisplay>().Recalc();
        sceneControls.mansionTileSelector.Show(islandRenderer.islandList[0].GetComponent<MansionDisplay>(), true);
        if (sceneCaptain != null)
        {
            this.sceneCaptain.GetComponent<SpriteRenderer>().sortingOrder = 0;
        }
    }
    public void StopMansionPlanning()
    {
        if (sceneCaptain != null)
        {
            this.sceneCaptain.GetComponent<SpriteRenderer>().sortingOrder = 10000;
        }
    }

    /// <summary>
    /// Storage and donation put the ship info menu in mode (false, false) while the exchange is
    /// open, and ExchangeDone sets it back to (true, true).
    /// </summary>
    public void OpenStorage(ResourceContainer inventory, int shipIndex = 0)
    {
		sceneControls.shipInfoMenu.SetMode(false, false);
		Profile pr = Profile.getInstance();
        sceneControls.containerControls.OpenStorageExchange(Profile.getInstance().activeSession.ships[0].mainShipContainer, new Vector3(260f, -200f), new Vector3(635f, -200f), inventory, ExchangeDone);
    }
    public void OpenDonation(ResourceContainer inventory, int shipIndex)
    {
		sceneControls.shipInfoMenu.SetMode(false, false);
        sceneControls.containerControls.OpenDonationExchange(Profile.getInstance().activeSession.ships[0].mainShipContainer, new Vector3(260f, -200f), new Vector3(635f, -200f), inventory, ExchangeDone);
    }
	private void ExchangeDone()
	{
		sceneControls.shipInfoMenu.SetMode(true, true);
	}

    private void BazaarExchangeDone(Market targetTradePost, ShipData ship)
    {
        sceneControls.shipInfoMenu.SetMode(true, true);
    }



	/// <summary>
	/// Shows the trade-post info panel for the tile, with the session's price discovery, before
	/// opening the three-panel exchange at y = -150 and x = 260, 636 and 850.
	/// </summary>
	public void OpenExchange(int islandTileIndex, int shipIndex)
	{
		Profile pr = Profile.getInstance();
		tradePostInfoDisplay.gameObject.SetActive(true);
		tradePostInfoDisplay.GetComponent<TradePostMapSceneInfoDisplay>().Init(pr.activeSession.currentMap.islands[pr.activeSession.islandId].tiles[islandTileIndex] as TradePostTileStruct, pr.activeSession.priceDiscovery);
		sceneControls.containerControls.OpenTradeExchange(Profile.getInstance().activeSession.ships[shipIndex], new Vector3(260f, -150f), islandRenderer.islandList[islandTileIndex].GetComponent<TradePost>(), new Vector3(636f, -150f), new Vector3(850f, -150f), ExchangeConfirmed, ExchangeCancelled);
	}

    public void OpenPurchase(int islandTileIndex, int shipIndex, System.Collections.Generic.Dictionary<string, ResourceCostHint.ResourceCostRecord[]> priceLookup, ResourceContainer container)
    {
        sceneControls.containerControls.OpenPurchaseExchange(Profile.getInstance().activeSession.ships[shipIndex], new Vector3(260f, -150f), container, priceLookup, islandRenderer.islandList[islandTileIndex], new Vector3(636f, -150f), new Vector3(850f, -150f), BuyConfirmed, BuyCancelled);
    }

    /// <summary>
    /// Saves the profile whenever the scene is destroyed. DOTween.Clear then kills every active
    /// tween, so sheet slides, docking and battery sequences cannot run callbacks into the
    /// destroyed scene.
    /// </summary>
    public void OnDestroy()
    {
        Profile.getInstance().Save(false);
		DG.Tweening.DOTween.Clear();
	}

    /// <summary>
    /// Tutorial state machine, run on arrival and from dialog callbacks. Each case shows uncle's
    /// dialog, may point the nav helper at a building, and moves the session to the next step.
    /// Waiting steps have no case, so calling it in those states does nothing.
    /// </summary>
    public void CheckShowTutorial()
    {
		Profile pr = Profile.getInstance();
        if (pr.activeSession.tutorialStep != GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY)
        {
            switch (pr.activeSession.tutorialStep)
            {
                case GameSession.TUTORIAL_STEP.START_SHOW_INTRO:
                    // The intro dialog's callback is this method itself. Closing it re-enters with
                    // FUEL_THE_SHIP, already set on the next line, and immediately shows the
                    // second dialog.
                    sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"),
                    TranslationHandler.Translate("tutorial_1"),
                    TranslationHandler.Translate("button_surprise"), CheckShowTutorial);
                    pr.activeSession.SetStep(GameSession.TUTORIAL_STEP.FUEL_THE_SHIP);
                    break;
                case GameSession.TUTORIAL_STEP.FUEL_THE_SHIP:
                    sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"),
                        TranslationHandler.Translate("tutorial_2"),
                        TranslationHandler.Translate("button_thanks_uncle"), delegate { });
                    // Points the nav helper at the fuel depot's interaction icon. The depot tile
                    // must exist on this island, or the GetComponentInChildren call has nothing to
                    // run on.
                    uiNavHelper.Init(islandRenderer.getTileWithType("coldwild_fueldepot").GetComponentInChildren<BuildingInteractionIcon>().transform.position, false);
                    pr.activeSession.SetStep(GameSession.TUTORIAL_STEP.FUEL_THE_SHIP_WAIT);
                    break;
                case GameSession.TUTORIAL_STEP.GET_GUILD_TASK:
                    uiNavHelper.Init(islandRenderer.getTileWithType("coldwild_postoffice").GetComponentInChildren<BuildingInteractionIcon>().transform.position, false);
                    pr.activeSession.SetStep(GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT);
                    sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"),
                        TranslationHandler.Translate("tutorial_3"),
                        TranslationHandler.Translate("button_thanks_uncle"));
                    break;
                case GameSession.TUTORIAL_STEP.GOT_GUILD_TASK:
                    uiNavHelper.Init(islandRenderer.getTileWithType("coldwild_tradepost").GetComponentInChildren<BuildingInteractionIcon>().transform.position,false);
                    pr.activeSession.SetStep(GameSession.TUTORIAL_STEP.VISIT_MARKET);
                    sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"),
                        string.Format(TranslationHandler.Translate("purchase_market_task"),pr.activeSession.currentMap.islands[pr.activeSession.questList[0].targetIslandId].name),
                        TranslationHandler.Translate("button_thanks_uncle"), sceneControls.RefreshControlsMenu);
                    break;
                case GameSession.TUTORIAL_STEP.COMPLETE_QUEST:
                    // The hint is placed 32 left and 32 above the bottom action menu, since
                    // subtracting (32, -32) adds -32 to x and +32 to y.
                    uiNavHelper.Init(sceneControls.bottomActionMenu.transform.position - new Vector3(32, -32),true);
                    pr.activeSession.SetStep(GameSession.TUTORIAL_STEP.COMPLETE_QUEST_LANDED);
                    sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"),
                        string.Format(TranslationHandler.Translate("off_to_travel_task"), pr.activeSession.currentMap.islands[pr.activeSession.questList[0].targetIslandId].name),
                        TranslationHandler.Translate("button_onwards"), sceneControls.RefreshControlsMenu);
                    break;
                case GameSession.TUTORIAL_STEP.COMPLETE_QUEST_LANDED:
                    // On the quest's target island the step advances. On the capital the nav hint
                    // is shown again. On any other island nothing happens.
                    if (pr.activeSession.islandId == pr.activeSession.questList[0].targetIslandId)
                    {
                        pr.activeSession.SetStep(GameSession.TUTORIAL_STEP.COMPLETE_QUEST_WAITING);
                        sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"),
                        string.Format(TranslationHandler.Translate("complete_quest_task_city_visit"), pr.activeSession.currentMap.islands[pr.activeSession.questList[0].targetIslandId].name),
                        TranslationHandler.Translate("button_thanks_uncle"),
                        sceneControls.RefreshControlsMenu);
                    }else if(pr.activeSession.islandId == pr.activeSession.currentMap.capitalIsland.islandId)
                    {
                        uiNavHelper.Init(sceneControls.bottomActionMenu.transform.position - new Vector3(32, -32), true);
                    }
                    break;
                case GameSession.TUTORIAL_STEP.TASK_SELL:
                    pr.activeSession.SetStep(GameSession.TUTORIAL_STEP.TASK_SELL_WAITING);
                    sceneControls.tutorialIntroMenu.Show("ash", TranslationHandler.Translate("ash_name"),
                        TranslationHandler.Translate("tutorial_ash"),
                        TranslationHandler.Translate("button_thanks_ash"), delegate {
                            sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"),
                                TranslationHandler.Translate("complete_quest_task_done"),
                                TranslationHandler.Translate("button_thanks_uncle"));
                            sceneControls.RefreshControlsMenu();
                        });

                    break;
                // Ends the tutorial before the dialogs open, adds the SD flag, and after the
                // second dialog refreshes the controls and shows the duduk item.
                case GameSession.TUTORIAL_STEP.TASK_SELL_DONE:
                    pr.activeSession.SetStep(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY);
                    Profile.getInstance().activeSession.flagList.Add("SD");
                    sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"),
                        TranslationHandler.Translate("tutorial_uncle_final_new_1"),
                        TranslationHandler.Translate("button_thanks_uncle"), delegate {
                            sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"),
                      TranslationHandler.Translate("tutorial_uncle_final_new_2"),
                      TranslationHandler.Translate("button_thanks_uncle"), delegate {

                          sceneControls.RefreshControlsMenu();

                          itemMenu.Show(itemMenu.dudukSprite, null);
                      });
                        });
                    break;
            }
        }
    }
    /// <summary>
    /// Twenty notes, each value in 0..3. The existing letters are the keys they stand for.
    /// </summary>
    private static readonly int[] NOTE_SEQUENCE_HANDS = new int[]
    {
        0,//Q
		1,//S
		0,//Q
		3,//D
		2,//Z
		1,//S
		3,//D
		0,//Q
		0,//Q
		1,//S
		0,//Q
		3,//D
		2,//Z
		1,//S
		0,//Q
		3,//D
		2,//Z
		1,//S
		2,//Z
		3,//D
    };

    /// <summary>
    /// Eighteen notes shared by the three statue types. StartSpellPlay gives each type its own
    /// six-note bounds.
    /// </summary>
    private static readonly int[] NOTE_SEQUENCE_STATUES = new int[]
    {
         0,//Q
		 1,//S
		 3,//D
		 0,//Q
		 1,//S
		 3,//D
		 2,//Z
		 0,//Q
		 1,//S
		 3,//D
		 0,//Q
		 1,//S
		 2,//Z
		 3,//D
		 2,//Z
		 3,//D
		 2,//Z
		 3 //D
	};
	/// <summary>
	/// Eighteen notes in the same 0..3 range, used for STATUE_LAST with no bounds.
	/// </summary>
	private static readonly int[] NOTE_SEQUENCE_GRIETTE_FINAL = new int[]
	{
		 3,//D
		2,//Z
		3,//D
		2,//Z
		3,//D
		2,//Z
		1,//S
		 0,//Q
		 3,//D
		 1,//S
		 0,//Q
		2,//Z
		 3,//D
		 1,//S
		 0,//Q
		 3,//D
		 1,//S
		 0 //Q
	};

    /// <summary>
    /// Thirty-one notes in the same 0..3 range. The botanical per-note callback in StartSpellPlay
    /// receives a note index while this sequence plays.
    /// </summary>
    private static readonly int[] BOTANICAL_NOTE_SEQUENCE = new int[]{
        3,2,1,2,0,3,2,1,3,0,3,2,3,2,1,2,0,3,2,3,2,1,2,3,3,2,0,1,0,2,3
    };

	/// <summary>
	/// Pooled through ColdwildPoolManager in LoadBatteries. The prefab needs a FeedingApple and a
	/// SpriteRenderer.
	/// </summary>
	public GameObject flyingRewardPrefab;
    /// <summary>
    /// Only acts when the island has a hands tile. Ten batteries go into the ship's main container
    /// at once, capped by the resource's max stack size. Then, one every 0.25 s, ten battery icons
    /// fly from the hands tile to the docking ship, taking 2.5 s in total.
    /// </summary>
    public void LoadBatteries()
	{
        GameObject batteryTarget = islandRenderer.getTileWithType("coldwild_hands");
        if (batteryTarget != null)
        {
            Vector3 from = batteryTarget.transform.position;
            Vector3 to = dockingShip.transform.position;
            Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.Add("res_battery", 10, ResourceLoader.activeLoader.GetResource("res_battery").maxStackSize);
            Sequence seq = DOTween.Sequence();
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.lightningThunder, 0.95f, 1.05f, 0.25f, true, false, false, true, 0.1f);
            int amount = 10;
            for (int i = 0; i < amount; i++)
            {
                seq.AppendInterval(0.25f);
                seq.AppendCallback(delegate
                {
                    FeedingApple apl = ColdwildPoolManager.Create(flyingRewardPrefab, from, Quaternion.identity).GetComponent<FeedingApple>();
                    // The target is read from instance.dockingShip when each icon spawns, not when
                    // the sequence was built.
                    apl.Init(instance.dockingShip.transform.position, 0.9f);
                    apl.rewardClip = MusicHolder.instance.chargeUpParticleCollisionSound;
                    apl.GetComponent<SpriteRenderer>().sprite = ResourceLoader.activeLoader.GetResource("res_battery").icon;
                });
            }
        }
    }
}
