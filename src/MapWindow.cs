/*
 * Drives the sailing map screen. It lays out the tile grid and island markers from the active
 * session's map, moves the player ship by stick, click or tow while burning fuel and advancing
 * game time, and runs every caravan along its route in step with that time. Show builds the island
 * point list so that each index matches the map's island list, and islands[i], messageYIndex and
 * the gamepad indicator all rely on that alignment. Update sends each frame to caravan controls or
 * ship movement, then to camera scrolling, and every camera move goes through FocusMap's clamped
 * target. Confirming a visit fades out and loads MapScene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using System.IO;
using Rewired;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Serves as a menu for the menu manager and as an observer listener; Receive turns resource, money
/// and island messages into flying text above island points.
/// </summary>
public class MapWindow : MonoBehaviour, MenuManager.Menu, ObserverEngine.ObserverListener {
	public RectTransform mapWindow;
	public GameObject mapPoint;
	public GameObject starMarkPrefab;
	public GameObject starMarkPrefabFollowing;
	public GameObject ownedIslandPrefab;
	public GameObject mainObjectiveIslandPrefab;
    public GameObject bankTargetPrefab;
    public GameObject notVisitedYetPrefab;

	public GameObject caravanLineRendererPrefab;
	public GameObject caravanPointPrefab;
	public GameObject caravanShipPrefab;

	public GameObject mapPointContainer;
	public RectTransform mapPointOverlayContainer;
	public RectTransform fogOverlayContainer;
	public RectTransform caravanOverlayContainer;

	public GameObject quickNavButton;
	public MapQuickNavMenu mapNavMenu;

	public GameObject ffButton;

	public Image islandSelector;
	public Image caravanSelector;

	public GameObject objectivePointerPrefab;
	public Color objectivePointerColor;

	public AnimatedLineRenderer playerPathRenderer;
	public RectTransform uiEffectHolder;

	private      GameObject toShipPointer;

	public       Image      shipImage;
	public       Image      targetCross;
	public       FogOfWar   fogOfWar;
	public       Canvas     mainCanvas;

	/// <summary>
	/// Off-screen anchored position the window slides in from; Hide rewrites its x to the window's
	/// x when the slide-out finishes, so the next animated Show starts from there.
	/// </summary>
	private Vector3 hiddenMapPos = new Vector3(-115, -2048);

	public      Button eventInteractButton;
	private     bool   isInteractable;
	/// <summary>
	/// True from TowToPort until the ship reaches the port; while set, fuel is not burned, map
	/// point entries and leaves are ignored and visit targeting is suspended.
	/// </summary>
	private     bool   towing;

	public ShipInfoMenu infomenu;
	public DefeatMenu defeatMenu;

	public List<GameObject> islands = new List<GameObject>();

	/// <summary>
	/// getCurrentMouseSelection reports a hovered island only after it has been hovered this many
	/// seconds.
	/// </summary>
	const float MOUSE_SELECTION_DELAY = 0.15f;
	/// <summary>
	/// Used both as the cooldown in seconds between gamepad island jumps and as the stick dead
	/// zone, so a deflection must exceed 0.33 to count.
	/// </summary>
	const float GAMEPAD_SELECTION_DELAY = 0.33f;
	/// <summary>
	/// Real-time stamp of the last hover or gamepad selection; both delays above are measured from
	/// it.
	/// </summary>
	private float lastSelectionTime;
	/// <summary>
	/// Island index under the mouse, or -1; only visited islands, or any island when the ship has
	/// the spyglass, are recorded.
	/// </summary>
	private int currentAnticipatedIslandSelectionWithMouse = -1;
	/// <summary>
	/// Island chosen with the gamepad during caravan island choice; reset to -1 on every mode
	/// change.
	/// </summary>
	private int caravanSelectedIslandIndex = -1;

	/// <summary>
	/// Shipping offices found on the map. An office's position in this list, combined with a ship's
	/// position in that office's list, forms the key into the two dictionaries below.
	/// </summary>
	public List<ShippingOfficeTileStruct> caravanOffices;

    private MapMode currentMapMode;

	/// <summary>
	/// Route line per caravan, keyed by caravanLookupId; AdvanceMoveTime pings route points through
	/// it, so it must have been built with the same office and ship order.
	/// </summary>
	private Dictionary<int, AnimatedLineRenderer>  lineRenderers = new Dictionary<int, AnimatedLineRenderer>();
	/// <summary>
	/// Ship marker per caravan under the same key; RefreshCaravanPoints without a rebuild only
	/// repositions these entries.
	/// </summary>
	private Dictionary<int, GameObject> caravanShips             = new Dictionary<int, GameObject>();

	[Serializable]
	public struct MapPointImage {
		public IslandMapStruct.IslandType islandType;
		public Sprite                     uiIcon;
	}

	public MapPointImage[] islandIcons;

	/// <summary>
	/// Navigation moves the player ship, CaravanOverview shows a caravan's menu,
	/// CaravanIslandChoice lets the player pick route islands with the target cross, and Locked
	/// only shows the cross.
	/// </summary>
	public enum MapMode {
		Navigation,
		CaravanOverview,
		CaravanIslandChoice,
		Locked,
	}

	public EventFactory eventFactory;

	public IslandDescriptor islandInfoDisplay;
	public CaravanMenu      caravanMenu;

	private Vector2 moveTowards;
	private bool    isMovingTo;
	private Profile profile;
	private Player  inputHandler;
	private float   lastButtonPress;
	const float BUTTON_PRESS_DELAY = 0.25f;

	public Button          visitButton;
	public TextMeshProUGUI visitText;
	public Button          towButton;
	public TextMeshProUGUI towButtonText;

	/// <summary>
	/// Makes idx the caravan island choice: it hides the caravan menu, puts the target cross on the
	/// point, eases the camera to center on it, shows its info and restarts the gamepad cooldown.
	/// </summary>
	public void FocusIslandWithGamepad(int idx) {
		caravanMenu.gameObject.SetActive(false);
		caravanSelectedIslandIndex = idx;
		MarkIsland(caravanSelectedIslandIndex);
		FocusMap(
			(islands[caravanSelectedIslandIndex]
					.transform as RectTransform)
				.anchoredPosition, true, false);
		DisplayIslandInfo(caravanSelectedIslandIndex, false, false);
		lastSelectionTime = Time.realtimeSinceStartup;
	}

	private bool initialized;

	/// <summary>
	/// Returns the icon of the first entry whose type matches; an unmatched type falls back to the
	/// None entry.
	/// </summary>
	public Sprite getIcon(IslandMapStruct.IslandType iType) {
		for (int i = 0; i < islandIcons.Length; i++) {
			if (islandIcons[i].islandType == iType) {
				return islandIcons[i].uiIcon;
			}
		}
		return getIcon(IslandMapStruct.IslandType.None);
	}

	/// <summary>
	/// Returns the hovered island only after MOUSE_SELECTION_DELAY and only when player 0 uses
	/// mouse and keyboard. For example, a hover starting at 10.00 s yields -1 until just after
	/// 10.15 s. Gamepad users always get -1.
	/// </summary>
	public int getCurrentMouseSelection() {
		if (Time.realtimeSinceStartup - lastSelectionTime >
		    MOUSE_SELECTION_DELAY &&
		    SingletonTemplate<ControllerEngine>
			    .instance.activeControllerType[0] ==
		    ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD) {
			return currentAnticipatedIslandSelectionWithMouse;
		}
		return -1;
	}

	public GameObject[]  tilePrefabs;
	public GameObject[]  borderTiles;
	public RectTransform tileContainer;
	public GameObject    leftBorderPrefab;
	public GameObject    bottomBorderPrefab;
	public GameObject    cornerPrefab;
	const float BORDER_DIST = 30f;

	/// <summary>
	/// Builds the ocean from the map's tile type grid and frames it with mirrored border pieces. It
	/// then sizes the map display and derives the camera clamp bounds that FocusMap applies.
	/// </summary>
	private void FillTiles() {
		GameMap currentMap = Profile.getInstance().activeSession.currentMap;
		for (int x = 0; x < currentMap.mapTileWidth; x++) {
			for (int y = 0; y < currentMap.mapTileHeight; y++) {
				// Each cell picks its prefab by tile type index and sits at x times TILE_W and y
				// times TILE_H inside the container.
				GameObject       g  = ColdwildPoolManager.Create(tilePrefabs[currentMap.tileTypes[x][y]], Vector3.one);
				RectTransform rect = g.transform as RectTransform;
				rect.SetParent(tileContainer);
				g.transform.localScale = Vector3.one;
				rect.anchoredPosition  = new Vector2(x * MapGenerator.TILE_W, y * MapGenerator.TILE_H);
				g.GetComponent<UIMapTile>().Init(x, y);

				// The left and right columns get a side border piece for every row but the last.
				// Each piece sits BORDER_DIST outside the map edge, and the right-hand ones are
				// mirrored by a negative x scale.
				if (x == 0 || x == currentMap.mapTileWidth - 1) {
					if (y < currentMap.mapTileHeight - 1) {
						g                   = ColdwildPoolManager.Create(leftBorderPrefab, Vector3.one);
						RectTransform rect2 = g.transform as RectTransform;
						rect2.SetParent(tileContainer);
						g.transform.localScale = new Vector3((x == 0 ? 1 : -1), 1);
						rect2.anchoredPosition = new Vector2(x == 0 ? -BORDER_DIST : currentMap.GetMapW() + BORDER_DIST, y * MapGenerator.TILE_H);
					}
				}

				// The bottom and top rows get edge pieces for every column but the last, and the
				// top ones are mirrored by a negative y scale.
				if (y == 0 || y == currentMap.mapTileHeight - 1) {
					if (x < currentMap.mapTileWidth - 1) {
						g                   = ColdwildPoolManager.Create(bottomBorderPrefab, Vector3.one);
						RectTransform rect3 = g.transform as RectTransform;
						rect3.SetParent(tileContainer);
						g.transform.localScale = new Vector3(1, (y == 0 ? 1 : -1));
						rect3.anchoredPosition = new Vector2(x * MapGenerator.TILE_W, y == 0 ? -BORDER_DIST : currentMap.GetMapH() + BORDER_DIST);
					}
				}
			}

			// Corner pieces are placed only on the first and last columns, BORDER_DIST beyond both
			// edges, with x and y scales flipped so each faces its own corner.
			if (x == 0) {
				GameObject g                    = ColdwildPoolManager.Create(cornerPrefab, Vector3.one);
				RectTransform rect              = g.transform as RectTransform;
				rect.SetParent(tileContainer);
				g.transform.localScale = Vector3.one;
				rect.anchoredPosition           = new Vector2(-BORDER_DIST, -BORDER_DIST);
				g                               = ColdwildPoolManager.Create(cornerPrefab, Vector3.one);
				RectTransform rect2             = g.transform as RectTransform;
				rect2.SetParent(tileContainer);
				rect2.anchoredPosition = new Vector2(-BORDER_DIST, currentMap.GetMapH() + BORDER_DIST);
				g.transform.localScale = new Vector3(1, -1);
			}

			if (x == currentMap.mapTileWidth - 1) {
				GameObject g                    = ColdwildPoolManager.Create(cornerPrefab, Vector3.one);
				RectTransform rect              = g.transform as RectTransform;
				rect.SetParent(tileContainer);
				g.transform.localScale = new Vector3(-1, 1);
				rect.anchoredPosition = new Vector2(currentMap.GetMapW() + BORDER_DIST, -BORDER_DIST);
				GameObject g2                   = ColdwildPoolManager.Create(cornerPrefab, Vector3.one);
				RectTransform rect2             = g2.transform as RectTransform;
				rect2.SetParent(tileContainer);
				rect2.anchoredPosition = new Vector2(
					currentMap.GetMapW() + BORDER_DIST,
					currentMap.GetMapH() + BORDER_DIST);
				g2.transform.localScale = new Vector3(-1, -1);
			}
		}
		// Camera bounds come from the canvas reference resolution. With 1920 by 1080, leftBorder
		// is 1920/8 − 10 = 230 and bottomBorder is 180; rightBorder is 1320 minus the map width
		// and topBorder is 1012.5 minus the map height.
		mapDisplay.sizeDelta = new Vector2(currentMap.GetMapW(), currentMap.GetMapH());

		uiScaler    = mainCanvas.GetComponent<CanvasScaler>();
		leftBorder  = (uiScaler.referenceResolution.x / 8f) - 10;
		rightBorder = -mapDisplay.sizeDelta.x + (uiScaler.referenceResolution.x * 11) / 16f;
		topBorder   = -mapDisplay.sizeDelta.y + (uiScaler.referenceResolution.y * 15) / 16f;
		bottomBorder = (uiScaler.referenceResolution.y / 6f);
	}

	Vector2 visitButtonBasePos;
	public Vector2 basePos;
	/// <summary>
	/// Caches the start positions, hides the window until the menu manager shows it, and builds the
	/// tiles once. The later steps read the player ship, so an active session must already exist.
	/// </summary>
	void Awake() {
		visitButtonBasePos = (visitButton.transform as RectTransform).anchoredPosition;

		basePos    = mapWindow.anchoredPosition;
		profile    = Profile.getInstance();
		gameObject.SetActive(false);
		visitButton.gameObject.SetActive(false);

		if (!initialized) {
			FillTiles();
			initialized = true;
		}

		// The spyglass raises the ship's reveal radius by half, so a sight of 10 becomes 15.
		if (Profile.getInstance().activeSession.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.SPYGLASS)) {
			shipImage.GetComponent<Revealer>().sight =
				shipImage.GetComponent<Revealer>().sight * 3 / 2;
		}

		// A ship that wakes with no fuel is offered a tow straight away.
		if (!Profile.getInstance().activeSession.getPlayerShip().hasFuel()) {
			TowToPortOffer();
		}

		// In NavigationScene the map opens at once, without the slide, connected to resource
		// production and with no caravan.
		if (SceneManager.GetActiveScene().name == "NavigationScene") Show(false, true, true, -1, null);
	}

	bool closing;

	const float MAP_APPEAR_TIME = 0.75f;
	public bool     caravanOfficeModeHideEnabled;
	public ShipData selectedCaravan;

	/// <summary>
	/// Rebuilds the whole map view each time it opens. It registers for messages, places the ship
	/// and camera, and recreates all island points and their markers from pooled objects. It then
	/// enters caravan overview for _caravan, or navigation with objective pointers when there is
	/// none. selectedCaravanColorIdx picks the target cross color; -1 keeps the current one.
	/// </summary>
	public void Show(
		bool _hideEnabled, bool instant, bool connectToResourceProduction, int selectedCaravanColorIdx, ShipData _caravan) {
		closing                  = false;
		caravanOfficeModeHideEnabled = _hideEnabled;
		MenuManager.AttemptOpen(this, true);
		selectedCaravan = _caravan;
		// The animated opening starts at hiddenMapPos and slides to basePos over 0.75 s; only the
		// instant path subscribes to ISLAND_DATA.
		if (!instant) {
			mapWindow.anchoredPosition = hiddenMapPos;
			mapWindow.DOAnchorPos(basePos, 0.75f).SetEase(Ease.OutQuad);
		} else {
			mapWindow.anchoredPosition = basePos;
			SingletonTemplate<ObserverEngine>.instance.AddListener(
				"ISLAND_DATA", this);
		}
		SingletonTemplate<ObserverEngine>.instance.AddListener("IN_GAME_DAY_TIMER", this);
		if (connectToResourceProduction)
			Profile.getInstance().activeSession.currentMap.ConnectToTimeEvents();

		shipImage.rectTransform.anchoredPosition = Profile.getInstance().activeSession.getPlayerShip().mapPosition;
		FocusMap(shipImage.rectTransform.anchoredPosition, true, true);

		// The point and marker containers are returned to the pool first, so a repeated Show does
		// not stack duplicates.
		Util.ReturnAllChildren(mapPointContainer.transform);
		Util.ReturnAllChildren(mapPointOverlayContainer);
		Util.ReturnAllChildren(fogOverlayContainer);

		Profile profile = Profile.getInstance();

		// Passed by ref, so the fog works on the session's own reveal array.
		fogOfWar.LoadRevealMap(ref profile.activeSession.currentMap.revealMap);
		// Cleared and refilled in map order, so index i here is island i of the map;
		// getIslandWithid, Receive, MarkIsland and the caravan code depend on this.
		islands.Clear();
		for (int i = 0;
		     i < profile.activeSession.currentMap.islands.Count;
		     i++) {

			GameObject newMapPoint = ColdwildPoolManager.Create(mapPoint);
			newMapPoint.transform.SetParent(mapPointContainer.transform);
			(newMapPoint.transform as RectTransform).anchoredPosition =
				new Vector2(
					profile.activeSession.currentMap.islands[i].mapPos.x,
					profile.activeSession.currentMap.islands[i].mapPos.y);
            if(profile.activeSession.currentMap.islands[i].islandType == IslandMapStruct.IslandType.HiddenTreasure
               && (!profile.activeSession.hasFlag("G1") || !profile.activeSession.hasFlag("G2") || !profile.activeSession.hasFlag("G3")))
            {
                //keep the hidden island's point, inactive, so list indices match map island indices
                newMapPoint.SetActive(false);
                islands.Add(newMapPoint);
                continue;
            }

			// Unvisited islands show the None icon, so their type stays unknown until the island
			// is visited.
			newMapPoint.GetComponent<MapIcon>()
				.Init(
					i, profile.activeSession.currentMap.islands[i].name,
					getIcon(profile.activeSession.currentMap.islands[i].visited
						? profile.activeSession.currentMap.islands[i]
							.islandType
						: IslandMapStruct.IslandType.None),
					OnMapPointEntry,
					OnMapPointLeave, OnMapPointSelected,
					OnMapPointDeselected, OnIslandClick);
			islands.Add(newMapPoint);

			//Mark quest targets.
			if (profile.activeSession.IsQuestTarget(i)) {
				GameObject newQuestTargetIndicator;
				// These two island types get a star that follows its map point, so it keeps up
				// when a reposition message tweens the point. Other stars are placed once, 21
				// units below the island position.
				if (profile.activeSession.currentMap.islands[i]
					    .islandType ==
				    IslandMapStruct.IslandType.Wisemen ||
				    profile.activeSession.currentMap.islands[i]
					    .islandType ==
				    IslandMapStruct.IslandType.HugeFish) {
					newQuestTargetIndicator = ColdwildPoolManager.Create(starMarkPrefabFollowing);
					newQuestTargetIndicator.GetComponent<ObjectFollower>()
						.Init(newMapPoint);
				} else {
					newQuestTargetIndicator = ColdwildPoolManager.Create(starMarkPrefab);
				}
				newQuestTargetIndicator.transform.SetParent(
					fogOverlayContainer);
				newQuestTargetIndicator.transform.localScale = Vector3.one;
				(newQuestTargetIndicator.transform as RectTransform)
					.anchoredPosition =
					new Vector2(
						profile.activeSession.currentMap
							.islands[i].mapPos.x,
						profile.activeSession.currentMap
						    .islands[i].mapPos.y - 21f);
			}

			//Mark islands that belong to the player
			if (profile.activeSession.currentMap.islands[i].ownership ==
			    IslandMapStruct.Ownership.ByPlayer) {
				// The ownership and win-goal markers sit one point height below the island
				// position, in the overlay above the points.
				GameObject newMarkerForOwnedIsland = ColdwildPoolManager.Create(ownedIslandPrefab);
				newMarkerForOwnedIsland.transform.SetParent(
					mapPointOverlayContainer);
				newMarkerForOwnedIsland.transform.localScale =
					Vector3.one;
				(newMarkerForOwnedIsland.transform as RectTransform)
					.anchoredPosition =
					new Vector2(
						profile.activeSession.currentMap
							.islands[i].mapPos.x,
						profile.activeSession.currentMap
							.islands[i].mapPos.y -
						(newMapPoint.transform as RectTransform)
						.sizeDelta.y);
			}

			//Mark win condition goal island
			if (profile.activeSession.currentMap.gamemodeSettings.wincondition != null &&
			    profile.activeSession.currentMap.gamemodeSettings.wincondition.IsGoalIsland(profile.activeSession, profile.activeSession.currentMap.islands[i], true)) {
				GameObject newMarkerForMainObjectiveIsland =
					ColdwildPoolManager.Create(mainObjectiveIslandPrefab);
				newMarkerForMainObjectiveIsland.transform.SetParent(
					mapPointOverlayContainer);
				newMarkerForMainObjectiveIsland.transform.localScale =
					Vector3.one;
				(newMarkerForMainObjectiveIsland.transform as RectTransform)
					.anchoredPosition =
					new Vector2(
						profile.activeSession.currentMap
							.islands[i].mapPos.x,
						profile.activeSession.currentMap
							.islands[i].mapPos.y -
						(newMapPoint.transform as RectTransform)
							.sizeDelta.y);
			}

            // The first tile of a Bank island is read as its bank tile, and the target effect
            // shows while that tile's investment is under the bankruptcy threshold.
            if(profile.activeSession.currentMap.islands[i].islandType == IslandMapStruct.IslandType.Bank
               && ((profile.activeSession.currentMap.islands[i].tiles[0] as BankTileStruct).investment < BankTileStruct.BANKRUPCY_BEGINNING_VALUE)){ //has not yet got the cash (account for floating point errors)
                //player currently targeting this bank
                GameObject targetEffect =
                    ColdwildPoolManager.Create(bankTargetPrefab);
                targetEffect.transform.SetParent(
                    fogOverlayContainer);
                targetEffect.transform.localScale =
                    Vector3.one;
                (targetEffect.transform as RectTransform)
                    .anchoredPosition =
                    new Vector2(
                        profile.activeSession.currentMap
                            .islands[i].mapPos.x,
                        profile.activeSession.currentMap
                                .islands[i].mapPos.y - 21f);
            }

            if(profile.activeSession.currentMap.islands[i].islandType == IslandMapStruct.IslandType.HugeFish
               && profile.activeSession.currentMap.islands[i].mapPos.x >= profile.activeSession.currentMap.GetMapW()*0.9f)
            {
                //perma cover this fish island cause its OP for now
                newMapPoint.transform.localScale = Vector3.zero;
            }
		}

		// One stacking counter per island for flying text, sized to the island count just built.
		messageYIndex = new int[profile.activeSession.currentMap.islands.Count];

		// The gamepad indicator restarts on island 0, so the map must have at least one island.
		pointIndex = 0;
		RefreshIndicator();

		// True forces a full rebuild of caravan lines and ships for the current office list.
		UpdateCaravanInfo(true);
		// In office mode the window fades in a dark backdrop and hides the ship and its pointer;
		// otherwise the unused caravan count is broadcast.
		if (caravanOfficeModeHideEnabled) {
			Util.FadeColor(
				gameObject.GetComponent<Image>(), 0.25f, new Color(0, 0, 0, 0),
				new Color(0, 0, 0, 0.5f));
			shipImage.gameObject.SetActive(false);
			if (toShipPointer != null) {
				toShipPointer.gameObject.SetActive(false);
			}
		} else {
			SendCaravanStatusMessage();
		}

		// With a caravan the view switches to caravan overview. Without one, the objective
		// pointers are rebuilt under the ship image and the mode returns to navigation.
		if (selectedCaravan != null) {
			SetCaravanData(selectedCaravan, selectedCaravanColorIdx);
		} else {
			// Clears the pointers left by the previous Show before new ones are parented to the
			// ship image.
			Util.ReturnAllChildren(shipImage.transform);

			for (int index = 0;
			     index < Profile.getInstance().activeSession.questList.Count;
			     index++) {
				QuestGenerator.Quest quest = Profile.getInstance().activeSession.questList[index];
				// Only quests with a target island, an id other than -1, get a pointer.
				if (quest.GetTargetIslandId() != -1) {
					GameObject newObjectiveIndicator = ColdwildPoolManager.Create(objectivePointerPrefab);
					newObjectiveIndicator.transform.SetParent(shipImage.transform);
					(newObjectiveIndicator.transform as RectTransform).anchoredPosition = Vector2.zero;
					newObjectiveIndicator.GetComponent<ObjectivePointer>().Init(getIslandWithid(quest.GetTargetIslandId()), false, 0.75f);
				}
			}
			SetMapMode(MapMode.Navigation);

            // Adds a pointer to the first island holding the bank building, while that bank's
            // investment is under the threshold.
            if (Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("coldwild_bank").Count > 0 
                && ( (Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("coldwild_bank")[0].tiles[0] as BankTileStruct).investment < BankTileStruct.BANKRUPCY_BEGINNING_VALUE)) { //if bank exists, and it hasnt been paid back yet (account for floating point errors)            
                GameObject newObjectiveIndicator =
                    ColdwildPoolManager.Create(objectivePointerPrefab);
                newObjectiveIndicator.transform.SetParent(
                    shipImage.transform);
                (newObjectiveIndicator.transform as RectTransform).anchoredPosition =
                    Vector2.zero;
                newObjectiveIndicator.GetComponent<ObjectivePointer>()
                    .Init(getIslandWithid(Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("coldwild_bank")[0].islandId),
                        false, 0.75f);
            }

			// A pointer aimed at the ship itself, kept in the fog overlay; Update moves it to the
			// mouse or the screen center each frame.
			toShipPointer = ColdwildPoolManager.Create(objectivePointerPrefab);
			toShipPointer.transform.SetParent(fogOverlayContainer);
			toShipPointer.gameObject.SetActive(true);
			toShipPointer.GetComponent<ObjectivePointer>().Init(
				shipImage.gameObject, true, 2, 1000);
		}
	}

	/// <summary>
	/// Switches between navigation, for a null caravan, and caravan overview. For a caravan it
	/// finds the office and list position, and snaps a caravan without route points onto its office
	/// island. It then reuses or creates the ship marker under the shared key and puts the caravan
	/// selector on it.
	/// </summary>
	public void SetCaravanData(ShipData _caravan, int selectedCaravanColorIdx = -1) {
		// The cross is colored while briefly active and then hidden until a mode shows it.
		if (selectedCaravanColorIdx != -1) {
			targetCross.gameObject.SetActive(true);
			targetCross.color = UILookup.instance.caravanColors[selectedCaravanColorIdx];
			targetCross.gameObject.SetActive(false);
		}

		selectedCaravan = _caravan;
		if (selectedCaravan == null) {
			caravanSelector.DOComplete();
			caravanSelector.DOFade(0, 0.25f)
				.OnComplete(() => {
					            caravanSelector.gameObject.SetActive(false);
				            });
			SetMapMode(MapMode.Navigation);
			return;
		}
		SetMapMode(MapMode.CaravanOverview);
		PopulateCaravanMenu(selectedCaravan, true);
		GameObject shipObject = null;
		if (caravanOffices != null) {
			for (int i = 0;
			     i < caravanOffices.Count && shipObject == null;
			     i++) {
				int idx = 0;
				foreach (ShipData s in caravanOffices[i].availableShipList) {
					if (s == selectedCaravan) {
						// A caravan with no route, or an empty one, waits at its office island.
						if (selectedCaravan.activeCaravanRoute == null ||
						    selectedCaravan.activeCaravanRoute.routePoints.Count < 1) {
							selectedCaravan.mapPosition =
								Profile.getInstance().activeSession
									.currentMap.islands[
									caravanOffices[i].islandId].mapPos;
						}
						// The office index and the ship's list position give the key, so office 1,
						// ship 3 gives 103. A new marker uses the list position as its color
						// index.
						if (caravanShips.ContainsKey(
							caravanLookupId(i, idx))) {
							shipObject =
								caravanShips[
									caravanLookupId(i, idx)];
						} else {
							shipObject = createCaravanShip(
								selectedCaravan, idx);
							caravanShips.Add(
								caravanLookupId(i, idx), shipObject);
						}
						break;
					}
					idx++;
				}
			}
		}
		// The selector is shown only when the caravan was found in an office.
		if (shipObject != null) {
			ShowSelector(caravanSelector);
			caravanSelector.gameObject.transform.position = shipObject.transform.position;
		}
	}

	/// <summary>
	/// Reloads the office list when points changed or none is cached, then refreshes the caravan
	/// markers. After a rebuild it also reports the count of caravans without a route.
	/// </summary>
	public void UpdateCaravanInfo(bool addedRemovedPoints) {
		if (addedRemovedPoints || caravanOffices == null) {
			List<IslandTileStruct> newOffices =
				Profile.getInstance()
					.activeSession.currentMap
					.getAllBuildingsOfType(
						"coldwild_caravan_office");
			caravanOffices = new List<ShippingOfficeTileStruct>();
			for (int i = 0; i < newOffices.Count; i++) {
				caravanOffices.Add(
					newOffices[i] as ShippingOfficeTileStruct);
			}
		}
		RefreshCaravanPoints(caravanOffices, addedRemovedPoints);
		if (addedRemovedPoints) {
			SendCaravanStatusMessage();
		}
	}

	/// <summary>
	/// Combines the two indices as office times 100 plus ship, so (2, 5) gives 205. Keys stay
	/// distinct only while every office lists fewer than 100 ships.
	/// </summary>
	private int caravanLookupId(int officeIndex, int caravanindex) {
		return officeIndex * 100 + caravanindex;
	}

	/// <summary>
	/// Sprite and color come from colorShipIdx. The marker is sized to twice the sprite's texture
	/// and starts at the ship's map position.
	/// </summary>
	private GameObject createCaravanShip(ShipData ship, int colorShipIdx) {
		GameObject caravanShipObject =
			ColdwildPoolManager.CreateAndRescale(caravanShipPrefab);
		caravanShipObject.GetComponent<Image>().sprite =
			UILookup.instance.caravanSprites[colorShipIdx];
		caravanShipObject.transform.SetParent(
			caravanOverlayContainer);
		(caravanShipObject.GetComponent<Image>().rectTransform).sizeDelta =
			new Vector2(
				UILookup.instance.caravanSprites[colorShipIdx].texture.width * 2,
				UILookup.instance.caravanSprites[colorShipIdx].texture.height * 2);
		caravanShipObject.transform.localScale = Vector3.one;
		caravanShipObject.GetComponent<CaravanMapShip>().Init(ship, this, colorShipIdx);
		(caravanShipObject.transform as RectTransform).anchoredPosition = ship.mapPosition;
		return caravanShipObject;
	}

	/// <summary>
	/// Draws each caravan that has a route. With addedRemovedPoints true it returns all caravan
	/// objects to the pool and rebuilds lines and ships. With false it only moves the existing ship
	/// markers, so a rebuild with the same offices must have run first or the dictionary lookup
	/// throws.
	/// </summary>
	public void RefreshCaravanPoints(
		List<ShippingOfficeTileStruct> shippingOfficeList, bool addedRemovedPoints) {
		//end whole routine and rebuild everything for now
		if (addedRemovedPoints) {
			Util.ReturnAllChildren(caravanOverlayContainer);
			caravanShips.Clear();
			lineRenderers.Clear();
		}

		// i and j here must follow the same order as in AdvanceMoveTime and SetCaravanData, since
		// all three build keys from them.
		for (int i = 0;
		     i < shippingOfficeList.Count;
		     i++) { //for each shipping office
			int j = 0;
			foreach (ShipData ship in shippingOfficeList[i]
				.availableShipList) { //get all caravans of the office
				if (ship
					.HasRoute()) { //if caravan has a route running
					GameObject caravanShipObject;
					if (!addedRemovedPoints) {
						caravanShipObject =
							caravanShips[
								caravanLookupId(i, j)];
					} else {
						//display route of caravan
						GameObject lineRenderer =
							ColdwildPoolManager.CreateAndRescale(caravanLineRendererPrefab);
						lineRenderer.transform.SetParent(
							caravanOverlayContainer);
						lineRenderer.transform.localScale =
							Vector3.one;
						(lineRenderer.transform as RectTransform)
							.offsetMax = Vector2.zero;
						(lineRenderer.transform as RectTransform)
							.offsetMin = Vector2.zero;
						AnimatedLineRenderer lineRendererComponent =
							lineRenderer
								.GetComponent<
									AnimatedLineRenderer>();
						// The route color comes from the ship's position in its office list,
						// matching the ship sprite.
						lineRendererComponent.color =
							UILookup.instance.caravanColors[j];
						List<Vector2> points =
							new List<Vector2>();
						foreach (ShipRoute.RoutePoint point in ship
							.activeCaravanRoute.routePoints) {
							// Each route point lies one point height below its island's map point.
							RectTransform t =
								getIslandWithid(
									point.targetIslandId)
									.transform as RectTransform;
							points.Add(
								t.anchoredPosition +
								new Vector2(0, -t.sizeDelta.y));
						}
						lineRendererComponent.points = points;
						lineRendererComponent.Refresh();
						lineRenderers.Add(
							caravanLookupId(i, j),
							lineRendererComponent);

						//display ship
						caravanShipObject =
							createCaravanShip(
								ship, j);
						caravanShips.Add(
							caravanLookupId(i, j), caravanShipObject);
					}
					(caravanShipObject.transform as RectTransform)
						.anchoredPosition = ship.mapPosition;
				}
				j++;
			}
		}
	}

	/// <summary>
	/// Scans the map's island list for the id and returns the point at the same index; returns null
	/// when no island has that id.
	/// </summary>
	public GameObject getIslandWithid(int id) {
		GameSession gameSession = Profile.getInstance().activeSession;
		for (int index = 0; index < islands.Count; index++) {
			if (gameSession.currentMap.islands[index].islandId == id) {
				return islands[index];
			}
		}
		return null;
	}
	public void RenderCaravanPoint() {

	}

	public MapMode GetMapMode() {
		return currentMapMode;
	}

	/// <summary>
	/// The visit button is hidden on every call. The rest runs only on a real mode change, which
	/// also clears the gamepad caravan selection.
	/// </summary>
	public void SetMapMode(MapMode newMapMode) {
		visitButton.gameObject.SetActive(false);
		if (currentMapMode != newMapMode) {
			currentMapMode = newMapMode;
			Debug.Log("Set map mode to " + newMapMode);
			caravanSelectedIslandIndex = -1;
			// Locked and island choice show the target cross, and island choice also reopens this
			// window as the current menu so its input checks pass; every other mode hides the
			// cross.
			switch (currentMapMode) {
				case MapMode.Locked:
					targetCross.gameObject.SetActive(true);
					break;
				case MapMode.CaravanIslandChoice:
					MenuManager.AttemptOpen(this, true);
					targetCross.gameObject.SetActive(true);
					break;
				default:
					targetCross.gameObject.SetActive(false);
					break;
			}
		}
	}

	/// <summary>
	/// Slides the window down to the hidden y, keeping x, while fading the backdrop. The menu is
	/// closed only when the slide finishes; until then, closing blocks caravan controls and
	/// DisableIslandInfo.
	/// </summary>
	public void Hide() {
		closing = true;
		targetCross.gameObject.SetActive(false);
		Util.FadeColor(
			gameObject.GetComponent<Image>(), 0.75f, new Color(0, 0, 0, 0),
			new Color(0, 0, 0, 0.5f));
		mapWindow.DOAnchorPos(
			          new Vector2(
				          mapWindow.anchoredPosition.x, hiddenMapPos.y), 0.75f)
		         .SetEase(Ease.InQuad)
		         .OnComplete(() => {
			                     hiddenMapPos =
				                     new Vector2(
					                     mapWindow.anchoredPosition.x, hiddenMapPos.y);
			                     MenuManager.AttemptClose(this);
		                     });
	}

	void Start() {
		inputHandler = ReInput.players.GetPlayer(0);
	}

	private bool    scaling;
	private Vector3 lastPos;

	/// <summary>
	/// Zooms the map container's parent to half size around the ship. The pivot is the ship's
	/// position as a fraction of the window size, clamped to 0.45–0.75 on x and 0.25–0.75 on y. The
	/// current anchored position is kept in lastPos for Downscale.
	/// </summary>
	private void Upscale() {
		float newCamX = (shipImage.transform as RectTransform)
			               .anchoredPosition.x /
		               mapWindow.sizeDelta.x;
		float newCamY = (shipImage.transform as RectTransform)
			               .anchoredPosition.y /
		               mapWindow.sizeDelta.y;

		if (newCamX < 0.45f) {
			newCamX = 0.45f;
		} else if (newCamX > 0.75f) {
			newCamX = 0.75f;
		}
		if (newCamY < 0.25f) {
			newCamY = 0.25f;
		} else if (newCamY > 0.75f) {
			newCamY = 0.75f;
		}

		lastPos = (mapPointContainer.transform.parent as RectTransform).anchoredPosition;
		(mapPointContainer.transform
			 .parent as RectTransform).pivot = new Vector2(
			newCamX, newCamY);
		(mapPointContainer.transform.parent as RectTransform)
			.anchorMin      =
			new Vector2(0.5f, 0.5f);
		(mapPointContainer.transform.parent as RectTransform)
			.anchorMax      = new Vector2(0.5f, 0.5f);
		(mapPointContainer.transform.parent as RectTransform)
			.anchoredPosition = new Vector2(0, 0);


		((RectTransform) mapPointContainer.transform.parent).DOScale(Vector3.one * 0.5f, 0.15f);
	}

	/// <summary>
	/// Restores the zero pivot and anchors and the saved lastPos, then tweens the scale back to
	/// one; it relies on Upscale having run first.
	/// </summary>
	private void Downscale() {
		(mapPointContainer.transform.parent as RectTransform).pivot =
			Vector2.zero;
		(mapPointContainer.transform.parent as RectTransform).anchorMin =
			Vector2.zero;
		(mapPointContainer.transform.parent as RectTransform).anchorMax =
			Vector2.zero;
		(mapPointContainer.transform.parent as RectTransform).anchoredPosition =
			lastPos;

		((RectTransform) mapPointContainer.transform.parent).DOScale(Vector3.one, 0.15f);
	}

	/// <summary>
	/// Counts down after a resource message; when it drops below zero, every island's flying text
	/// stack restarts at the bottom.
	/// </summary>
	public float floatMsgTimer;
	/// <summary>
	/// Per-island count of recent flying texts; each one raises the next text by 48 scaled units.
	/// </summary>
	public int[] messageYIndex;

	/// <summary>
	/// Each frame it expires text stacks and runs caravan controls when a caravan is selected, ship
	/// controls otherwise. Camera controls run next, and in navigation only the event factory
	/// considers spawns near the ship.
	/// </summary>
	private void Update() {
		// A negative timer means idle; only Receive re-arms it.
		if (floatMsgTimer >= 0) {
			floatMsgTimer -= Time.deltaTime;
			if (floatMsgTimer < 0) {
				for (int i = 0; i < messageYIndex.Length; i++) {
					messageYIndex[i] = 0;
				}
			}
		}

		if (selectedCaravan != null) {
			HandleCaravanControls();
		} else {
			if (toShipPointer != null) {
				if (SingletonTemplate<ControllerEngine>
				    .instance.activeControllerType[0] ==
				    ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD) {
					toShipPointer.transform.position =
						Input.mousePosition;
				} else {
					toShipPointer.transform.position =
						Camera.main.ViewportToScreenPoint(
							new Vector3(0.5f, 0.5f));
				}
			}
			HandleMovementControls();
		}
		HandleCameraControls();
		if (currentMapMode == MapMode.Navigation) {
			eventFactory.EvaluateSpawnNecessity(
				this, shipImage.rectTransform);
		}
	}

	/// <summary>
	/// Input for the two caravan modes, skipped while closing. In overview, hovering an island
	/// swaps the caravan menu for island info, and in office mode cancel hides the window. In
	/// island choice the gamepad steers the target cross between islands and the mouse marks the
	/// hovered one.
	/// </summary>
	public void HandleCaravanControls() {
		if (currentMapMode == MapMode.CaravanOverview) {
			if (!closing) {
				if (MenuManager.currentManager.getCurrentMenu() == this && caravanOfficeModeHideEnabled &&
				    inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName())) {
					Hide();
				}
				if (getCurrentMouseSelection() != -1) {
					caravanMenu.gameObject.SetActive(false);
					DisplayIslandInfo(
						getCurrentMouseSelection(), false, false);
				} else if (!caravanMenu.gameObject.activeInHierarchy) {
					caravanMenu.gameObject.SetActive(true);
					PopulateCaravanMenu(selectedCaravan, false);
				}
			}
		} else if (currentMapMode == MapMode.CaravanIslandChoice) {
			if (!closing) {
				if (MenuManager.currentManager.getCurrentMenu() == caravanMenu.menu ||
				    MenuManager.currentManager.getCurrentMenu() == this) {
					if (SingletonTemplate<ControllerEngine>
					    .instance.activeControllerType[0] ==
					    ControllerEngine.CONTROL_TYPE.GAMEPAD) {
						float yAxis = inputHandler.GetAxis(
							PlayerInputAxes
								.GetVMovementAxis());
						float xAxis = inputHandler.GetAxis(
							PlayerInputAxes
								.GetHMovementAxis());
						// The stick must pass the dead zone, and GAMEPAD_SELECTION_DELAY seconds
						// must have passed since the last jump.
						if (Mathf.Abs(xAxis) >
						    GAMEPAD_SELECTION_DELAY ||
						    Mathf.Abs(yAxis) >
						    GAMEPAD_SELECTION_DELAY) {
							if (Time.realtimeSinceStartup -
							    lastSelectionTime >
							    GAMEPAD_SELECTION_DELAY) {
								targetCross
									.gameObject.SetActive(
										true);
								// Stick direction in degrees, so a stick at (0, 1) gives 90.
								float angle =
									Mathf.Atan2(
										yAxis,
										xAxis) *
									Mathf.Rad2Deg;
								int closestIndex =
									-1; //closest in direction, if dist = closest dist
								for (int i = 0;
								     i <
								     islands.Count;
								     i++) {
									GameObject
										island =
										islands[
											i];
									float
										islandAngle =
										Mathf.Atan2(
											island.transform
												.position.y -
											targetCross
												.transform
												.position
												.y,
											island.transform
												.position.x -
											targetCross
												.transform
												.position
												.x) *
										Mathf
											.Rad2Deg;

									// An island replaces the current best only if it is closer to
									// the cross and within 45 degrees of the stick, giving the
									// nearest island in that cone. With the stick at 90, an island
									// at 120 degrees qualifies and one at 150 does not. The
									// current selection is skipped.
									if (closestIndex ==
									    -1 ||
									    Vector2
										    .Distance(
											    island
												    .transform
												    .position,
											    targetCross
												    .transform
												    .position) <
									    Vector2
										    .Distance(
											    islands[
												    closestIndex]
												    .transform
												    .position,
											    targetCross
												    .transform
												    .position)) {
										if (Mathf.Abs(
											    Mathf.DeltaAngle(
												    islandAngle,
												    angle)) <
										    45 &&
										    i !=
										    caravanSelectedIslandIndex) {
											closestIndex =
												i;
										}
									}
								}
								if (closestIndex !=
								    -1 &&
								    closestIndex !=
								    caravanSelectedIslandIndex) {
									FocusIslandWithGamepad(
										closestIndex);
								}
							}
						}
						// Confirm passes the gamepad-chosen island to the caravan menu; nothing
						// happens while no island is chosen.
						if (inputHandler.GetButtonDown(
								PlayerInputAxes
									.GetConfirmButtonName(
										0)) &&
						    caravanSelectedIslandIndex !=
						    -1) {
							caravanMenu.SetActiveIsland(
								caravanSelectedIslandIndex);
						}
						if (inputHandler.GetButtonDown(
							           PlayerInputAxes
								           .GetXSpecialButtonName())) {
							ShowQuickNavMenu();
						} else if (inputHandler.GetButtonDown(
							           PlayerInputAxes
								           .GetL1SpecialName())) {
							caravanMenu.priceComparer.Show(selectedCaravan.mapPosition, this);
						}


						// While nothing is chosen, the caravan menu comes back.
						if (caravanSelectedIslandIndex == -1 &&
						    !caravanMenu.gameObject
							    .activeInHierarchy) {
							caravanMenu.gameObject.SetActive(
								true);
							PopulateCaravanMenu(
								selectedCaravan, false);
						}
					} else if (SingletonTemplate<ControllerEngine>
					                .instance.activeControllerType[
						           0] ==
					           ControllerEngine.CONTROL_TYPE
						           .MOUSE_AND_KEYBOARD) {
						if (getCurrentMouseSelection() != -1) {
							caravanMenu.gameObject.SetActive(false);
							DisplayIslandInfo(
								getCurrentMouseSelection(), false, false);
							MarkIsland(getCurrentMouseSelection());
						} else if (!caravanMenu.gameObject
							           .activeInHierarchy) {
							caravanMenu.gameObject.SetActive(true);
							PopulateCaravanMenu(
								selectedCaravan, false);
						}
					}
					// Cancel reshows the caravan menu with reset true.
					if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName())) {
						//Cancel;
						PopulateCaravanMenu(selectedCaravan, true);
					}
				}
			}
		}
	}

	const float SCROLLING_PER_SEC = 300f;
	private float yScrollRatio           = 0;
	private float xScrollRatio           = 0;
	const float CAMERA_SPEED = 100f;

	/// <summary>
	/// Moves the map by dx and dy times a speed that grows while the input is held. The ratio gains
	/// 300 per second, so after one second at full deflection the map moves 600 units per second.
	/// Input of 0.1 or less resets the ratio.
	/// </summary>
	private void ScrollCameraBy(bool accumulateRatio, float dx, float dy) {
		if (accumulateRatio) {
			if (Mathf.Abs(dx) > 0.1f) {
				xScrollRatio += 300f * Time.deltaTime;
			} else {
				xScrollRatio = 0;
			}
			if (Mathf.Abs(dy) > 0.1f) {
				yScrollRatio += 300f * Time.deltaTime;
			} else {
				yScrollRatio = 0;
			}
		}

		// Not centered and instant, so FocusMap clamps the result and applies it at once.
		FocusMap(mapDisplay.anchoredPosition +
		         new Vector2(
			         dx * (300 + xScrollRatio) *
			         Time.deltaTime,
			         dy * (300 + yScrollRatio) *
			         Time.deltaTime), false, true);
	}

	private      Vector2 mousePressStartPos;
	private      Vector2 mousePressMapPos;
	private      float   mousePressTimeStart;
	private      bool    isMouseDown;
	/// <summary>
	/// Mouse drag moves the map by half the cursor's travel since the press. Otherwise, a cursor
	/// near a window edge scrolls when the topmost UI hit is tagged map_part. Gamepad scrolling
	/// runs when the mouse is not edge scrolling or when a gamepad is active. Finally the map eases
	/// toward targetCameraFocus at 300 units per second.
	/// </summary>
	public void HandleCameraControls() {
		if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD) {
			if (isMouseDown) {
				Vector2 newPos = Input.mousePosition;
				FocusMap(mousePressMapPos +
				         (newPos - mousePressStartPos) / 2, false,
					true);
			} else {
				//mouse wheel scroll
				Vector2 worldObjectPosition = Input.mousePosition;

				// Cursor position as a fraction of the screen, 0 at the left and bottom.
				float mouseScrollX = worldObjectPosition.x / Screen.width;
				float mouseScrollY = worldObjectPosition.y / Screen.height;

				PointerEventData cursor    = new PointerEventData(EventSystem.current){pointerId = -1};
				cursor.position = Input.mousePosition;
				Vector2 mPvp               = Camera.main.ScreenToViewportPoint(Input.mousePosition);

				if(mPvp.x >= 0 && mPvp.x <= 1 && mPvp.y >= 0 && mPvp.y <= 1){ //mouse is inside the game window - otherwise we have no focus over the game anyways and shouldnt process further (fix for touch input staying on multidisplay when mouse leaves window)
					List<RaycastResult> list = new List<RaycastResult>();
					EventSystem.current.RaycastAll(
						cursor, list);

					if (list.Count > 0) {
						if (list[0].gameObject.tag == "map_part") {
							// Above 92% of the height the map scrolls with dy −1. The bottom band
							// scrolls with dy 1 and covers 8% of the height, or 22% while the
							// bottom ship menu is open.
							if (mouseScrollY > 0.92f) {
								ScrollCameraBy(true, 0, -1);
							} else if (mouseScrollY <
							           (!Profile.getInstance().activeSession.preferences.bottomShipMenuOpen
								           ? 0.08f
								           : 0.22f)) {
								     ScrollCameraBy(
									     true, 0, 1);
							} else {
								yScrollRatio = 0;
							}

							// The right band scrolls with dx −1 and widens from 8% to 30% while
							// the island info panel is shown; the left 4% scrolls with dx 1.
							if (mouseScrollX >
							    (!islandInfoDisplay.gameObject
								    .activeInHierarchy
								    ? 0.92f
								    : 0.7f)) {
								ScrollCameraBy(true, -1, 0);
							} else if (mouseScrollX < 0.04f
								) {
								ScrollCameraBy(
									true, 1, 0);
							} else {
								xScrollRatio = 0;
							}

							// Gamepad scrolling runs only when neither edge scroll is building
							// speed.
							if (xScrollRatio <
							    Mathf.Epsilon &&
							    yScrollRatio <
							    Mathf.Epsilon) {
								ScrollWithGamepad
									();
							}
						}
					}
				}
			}
		} else {
			ScrollWithGamepad();
		}
		// Unless FocusMap applied the target instantly, the map reaches it through this step, and
		// it stops within one unit.
		if (Vector2.Distance(targetCameraFocus, mapDisplay.anchoredPosition) > 1f) {
			mapDisplay.anchoredPosition = Vector2.MoveTowards(
				mapDisplay.anchoredPosition, targetCameraFocus,
				300 * Time.deltaTime);
		}
	}
	/// <summary>
	/// Scrolls with the scroll stick past the dead zone, using negated axes. When this window is
	/// the current menu, cancel recenters on the ship.
	/// </summary>
	public void ScrollWithGamepad() {
		float yAxis = inputHandler.GetAxis(PlayerInputAxes.GetVScrollAxis());
		float xAxis = inputHandler.GetAxis(PlayerInputAxes.GetHScrollAxis());
		if (Mathf.Abs(yAxis) < GAMEPAD_SELECTION_DELAY) {
			yAxis        = 0;
			yScrollRatio = 0;
		}
		if (Mathf.Abs(xAxis) < GAMEPAD_SELECTION_DELAY) {
			xAxis        = 0;
			xScrollRatio = 0;
		}
		if (Mathf.Abs(xAxis) > GAMEPAD_SELECTION_DELAY ||
		    Mathf.Abs(yAxis) > GAMEPAD_SELECTION_DELAY) {
			ScrollCameraBy(true, -xAxis, -yAxis);
		}


		if (MenuManager.currentManager.getCurrentMenu() == this && 
			inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName())) {
			//Cancel;
			FocusMap((shipImage.transform as RectTransform).anchoredPosition, true, false);
		}
	}

	/// <summary>
	/// True only while both scroll ratios are building, as in diagonal edge or stick scrolling.
	/// </summary>
	public bool canScrollBothDirections() {
		return Mathf.Abs(yScrollRatio) > Mathf.Epsilon &&
		       Mathf.Abs(xScrollRatio) > Mathf.Epsilon;
	}

	/// <summary>
	/// Per-frame ship input while this window is the current menu. It stores the ship position in
	/// the session, picks the island to offer for a visit, and handles confirm, tow or quick nav,
	/// and L2 recentering. It then drives movement and fast forward.
	/// </summary>
	public void HandleMovementControls() {
		// Holding Control shrinks the visit button to zero scale without deactivating it.
		if(visitButton.isActiveAndEnabled){
			if (inputHandler.controllers.Keyboard.GetKey(KeyCode.LeftControl) || 
			    inputHandler.controllers.Keyboard.GetKeyDown(KeyCode.RightControl))
			{
				visitButton.transform.localScale = Vector3.zero;
			}
			else {
				visitButton.transform.localScale = Vector3.one;
			}
		}
		

		// The ship image is the source of the first session ship's map position.
		if (MenuManager.currentManager.getCurrentMenu() == this) {
			Profile.getInstance().activeSession
			       .ships[0].mapPosition =
				shipImage.rectTransform.anchoredPosition;

			if (!loading && !towing) {
				if (activeMapPoints.Count > 0 ||
				    getCurrentMouseSelection() != -1) {
					Profile profile =
						Profile.getInstance();
					// Among the reported map points, the one nearest the ship wins.
					int proposedTarget = -1;
					if (activeMapPoints.Count >
					    0) {
						proposedTarget =
							activeMapPoints[
								0];
						for (int i = 1;
						     i <
						     activeMapPoints.Count;
						     i++) {
							if (Vector2.Distance(
								    profile.activeSession
									    .currentMap
									    .islands[
										    activeMapPoints[i]]
									    .mapPos,
								    shipImage
									    .rectTransform
									    .anchoredPosition) <
							    Vector2.Distance(
								    profile.activeSession
									    .currentMap
									    .islands[
										    proposedTarget]
									    .mapPos,
								    shipImage
									    .rectTransform
									    .anchoredPosition)) {
								proposedTarget =
									activeMapPoints[i];
							}
						}
					}

					// The visit button appears over that island unless the mouse hovers a
					// different island; then the hovered island's info shows without a visit
					// offer. With no reported points but a hover, proposedTarget stays -1 and only
					// the hover branch runs.
					if (getCurrentMouseSelection() ==
					    -1 ||
					    getCurrentMouseSelection() ==
					    proposedTarget) {
						visitButton
							.gameObject.SetActive(
								true);
						visitButton.transform
							.position =
							islands[
								proposedTarget]
								.transform
								.position;
						(visitButton.transform as RectTransform).anchoredPosition -=
							new Vector2(-(islands[proposedTarget]
								         .transform as RectTransform).sizeDelta.x / 2,
							         (visitButton
								         .image.rectTransform.sizeDelta.y * 2));
						activeSelection =
							proposedTarget;
					} else {
						visitButton
							.gameObject.SetActive(
								false);
						activeSelection =
							-1;
						proposedTarget =
							getCurrentMouseSelection();
					}

					DisplayIslandInfo(
						proposedTarget, false, false);
				}
			}

			// Confirm visits only when a target is offered and no tow is running. X tows when the
			// tow button is shown and opens quick nav otherwise.
			if (inputHandler.GetButtonDown(
				    PlayerInputAxes
					    .GetConfirmButtonName(0)) &&
			    activeSelection != -1) {
				if (!towing) {
					ConfirmVisit();
				}
			} else if (inputHandler.GetButtonDown(
				           PlayerInputAxes
					           .GetXSpecialButtonName())) {
				if (towButton.gameObject.activeInHierarchy) {
					TowToPort();
				} else {
					ShowQuickNavMenu();
				}
			}

			if (inputHandler.GetButton(
				    PlayerInputAxes.GetL2SpecialName())) {
				FocusMap(
					(shipImage.transform as RectTransform)
					.anchoredPosition, true, false);
			}
		}

		// Movement runs once the button cooldown has expired. While the ship is idle the
		// fast-forward button shows, and holding L1 with R1, or the enabled button, fast-forwards.
		if (ffButton != null) {
			if (!loading) {
				if (lastButtonPress <= 0.01f &&
				    MenuManager.currentManager
					    .getCurrentMenu() == this) {
					if (!MoveThroughMap()) {
						ffButton.gameObject
							.SetActive(true);
						if ((inputHandler.GetButton(
								     PlayerInputAxes
									     .GetL1SpecialName()) &&
						     inputHandler.GetButton(
							     PlayerInputAxes
								     .GetR1SpecialName())) ||
						    ffEnabled) {
							TryFastForward();
						}
					} else {
						ffButton.gameObject
							.SetActive(false);
					}
				} else {
					// Counts down the cooldown that NavigateMap sets.
					lastButtonPress -=
						Time.deltaTime;
				}
			}
		}
	}

	/// <summary>
	/// Set by the fast-forward button's enable and disable callbacks, so holding the button keeps
	/// fast-forwarding.
	/// </summary>
	private bool ffEnabled;

	public void FFEnable() {
		ffEnabled = true;
	}

	public void FFDisable() {
		ffEnabled = false;
	}

	/// <summary>
	/// Advances time four times as fast and, unless the session grants free fast forward, burns
	/// four frames' worth of fuel per frame. A tank that runs dry calls EmergencyFuel with stopMove
	/// true.
	/// </summary>
	public void TryFastForward() {
		float fuelConsumption =
			Profile.getInstance().activeSession.getPlayerShip()
			       .getFuelConsumptionPerSecond(
				       Profile.getInstance());
		if (Profile.getInstance().activeSession.getPlayerShip()
		           .hasFuel() && !towing) {
			if (!Profile.getInstance().activeSession.sessionSettings
			            .freeFF) {
				Profile.getInstance().activeSession.getPlayerShip()
				       .RemoveFuel(fuelConsumption * Time.deltaTime * 4);
			}
			AdvanceMoveTime(Time.deltaTime*4);
			if (!Profile.getInstance().activeSession.getPlayerShip()
				    .hasFuel()) {
				EmergencyFuel(true);
			}
		}

	}

	public string GetId() {
		return name;
	}

	/// <summary>
	/// Reactivates the window whenever the menu manager enables it.
	/// </summary>
	public void MenuEnable(bool maximizing) {
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Minimizing keeps the window active; only a full disable hides it.
	/// </summary>
	public void MenuDisable(bool minimizing) {
		if (!minimizing) {
			gameObject.SetActive(false);
		}
	}

	public GameObject indicator;
	/// <summary>
	/// Island index the gamepad indicator sits on; NavigateMap moves it.
	/// </summary>
	public int        pointIndex;

	/// <summary>
	/// Places the indicator at the island's map position with y negated.
	/// </summary>
	public void RefreshIndicator() {
        (indicator.transform as RectTransform).anchoredPosition = 
            new Vector2(profile.activeSession.currentMap.islands[pointIndex].mapPos.x, 
                        -profile.activeSession.currentMap.islands[pointIndex].mapPos.y);
	}

	/// <summary>
	/// Moves the player ship for one frame and returns whether it moved. A click or tow destination
	/// is followed while the stick is idle or the tank is empty. Otherwise stick input moves the
	/// ship directly, inside the map bounds, burning fuel. Both paths advance game time by the
	/// frame time.
	/// </summary>
	public bool MoveThroughMap() {
		bool isMoving = false;
		float yAxis = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis());
		float xAxis = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());
		Vector2 newDir = new Vector2(xAxis, yAxis);
		// Normalized so diagonal input is no faster; a zero vector stays zero.
		newDir.Normalize();
		float oldX = shipImage.transform.position.x;

		ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();
		bool fuelConsumed = false;
		if (isMovingTo) {
			// An empty tank still follows the destination, which is how a tow reaches port.
			if ((Mathf.Abs(newDir.x) < GAMEPAD_SELECTION_DELAY &&
			     Mathf.Abs(newDir.y) < GAMEPAD_SELECTION_DELAY) || !playerShip.hasFuel()) {
				playerShip.docked = false;

				// The step scales with the canvas scale.
				shipImage.rectTransform.anchoredPosition =
					Vector2.MoveTowards(
						shipImage.rectTransform.anchoredPosition,
						moveTowards, getShipSpeed() * Time.deltaTime * mainCanvas.transform.localScale.x);
				AdvanceMoveTime(Time.deltaTime);
				isMoving = true;

				// Arrival means within one unit; while towing, arrival confirms the visit to the
				// port held in activeSelection.
				if (Vector2.Distance(shipImage.rectTransform.anchoredPosition,
				                     moveTowards) < 1f) {
					playerPathRenderer.gameObject
					                  .SetActive(false);
					isMovingTo = false;
					if (towing) {
						//we are arriving!
						towing = false;
						ConfirmVisit();
					}
				} else {
					// Fuel is burned only while not towing.
					float fuelConsumption =
						playerShip.getFuelConsumptionPerSecond(
							Profile.getInstance());
					if (playerShip.hasFuel() && !towing) {
						playerShip.RemoveFuel(fuelConsumption * Time.deltaTime);
						if (!playerShip.hasFuel()) {
							EmergencyFuel(true);
						}
					}
				}
				// The path's first point follows the ship, so the line shortens as it sails.
				if (playerPathRenderer.gameObject.activeInHierarchy) {
					playerPathRenderer.ChangePointIndex(0,
					                                    shipImage
						                                    .rectTransform
						                                    .anchoredPosition
						                                    .x,
					                                    shipImage
						                                    .rectTransform
						                                    .anchoredPosition
						                                    .y,
					                                    0);
				}
				if (towing) {
					FocusMap((shipImage.transform as RectTransform)
						         .anchoredPosition, true, false);
				}
			}
		}
		// Stick steering needs fuel and cancels any pending destination.
		if (!isMoving && playerShip.hasFuel()) {
			isMovingTo = false;
			if (Mathf.Abs(yAxis) > GAMEPAD_SELECTION_DELAY ||
			    Mathf.Abs(xAxis) > GAMEPAD_SELECTION_DELAY) {
				float fuelConsumption =
					playerShip.getFuelConsumptionPerSecond(
						Profile.getInstance());
				playerShip.docked = false;
				playerPathRenderer.gameObject.SetActive(false);
				AdvanceMoveTime(Time.deltaTime);
				isMoving = true;
				Vector2 where =
					(shipImage.rectTransform.anchoredPosition) +
					(newDir * getShipSpeed() * Time.deltaTime);
				GameSession gameSession =
					Profile.getInstance().activeSession;
				// The step is applied only when the next position keeps x and y at 32 or more and
				// within the map width and height. Outside that, time still advances but no fuel
				// is burned.
				if (where.x >= 32 && where.y >=
				    32 &&
				    where.x <=
				    gameSession.currentMap
				               .GetMapW() &&
				    where.y <=
				    gameSession.currentMap
				               .GetMapH()) {
					playerShip.RemoveFuel(
						fuelConsumption * Time.deltaTime);
					fuelConsumed = true;
					shipImage.rectTransform
					         .anchoredPosition +=
						newDir * getShipSpeed()
						* Time.deltaTime *
						mainCanvas.transform.localScale.x;
				}
			}
			// stopMove is false here because isMovingTo was already cleared above.
			if (!playerShip.hasFuel()) {
				EmergencyFuel(false);
			}
		}

		// A change of more than 0.001 in world x flips the sprite: scale 2 for rising x, −2 for
		// falling x. When x is unchanged, any scale below 2, including −2, resets to 2.
		if (oldX + 0.001f < shipImage.transform.position.x) {
			shipImage.transform.localScale = Vector2.one * 2;
		} else if (oldX - 0.001f > shipImage.transform.position.x) {
			shipImage.transform.localScale = new Vector2(-2, 2);
		} else if (shipImage.transform.localScale.x < 2) {
			shipImage.transform.localScale = Vector2.one * 2;
		}
		// The camera recenters only after a stick move that burned fuel.
		if (fuelConsumed) {
			FocusMap((shipImage.transform as RectTransform)
				         .anchoredPosition, true, false);
		}
		return isMoving;
	}

	/// <summary>
	/// Refills from the ship's storage. If nothing was taken, it optionally clears the destination
	/// and offers the tow; otherwise a toast shows the amount taken.
	/// </summary>
	private void EmergencyFuel(bool stopMove) {
		int fuelStored =
			Profile.getInstance().activeSession
			       .getPlayerShip().TryTakeFuelFromStorage();
		if (fuelStored == 0) {
			if (stopMove) {
				isMovingTo = false;
			}

			TowToPortOffer();
		} else {
			ToastPanel.activeToastPanel.Show(
				string.Format(
					TranslationHandler.Translate(
						"took_fuel_from_storage"),
					fuelStored));
		}
	}

	/// <summary>
	/// Ten gold plus a tenth of current gold, so 1234 gold costs 10 + 123 = 133.
	/// </summary>
	private int getTowCost() {
		return 10 + Profile.getInstance().activeSession.resources
		                   .GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) / 10;

	}
	private void TowToPortOffer() {
		towButton.gameObject.SetActive(true);
		towButtonText.text = string.Format(
			TranslationHandler.Translate("button_tow_back"),
			getTowCost());
	}

	/// <summary>
	/// Tows to the nearest visited island with a fuel depot. It pays the tow cost, which may
	/// trigger defeat, hides island info, and sails one point width right of the port's point with
	/// towing set. activeSelection becomes the port so MoveThroughMap's arrival can confirm the
	/// visit. The point is looked up using islandId as the list index.
	/// </summary>
	public void TowToPort() {
		towButton.gameObject.SetActive(false);
		GameMap gameMap = Profile.getInstance().activeSession.currentMap;
		IslandMapStruct closestPortInUncertainWaters = null;
		towing                                       = true;
		for (int i = 0; i < gameMap.islands.Count; i++) {
			if (gameMap.islands[i].visited &&
			    gameMap.islands[i].HasTile("coldwild_fueldepot")) {
				if (closestPortInUncertainWaters == null ||
				    Vector2.Distance(
					    closestPortInUncertainWaters.mapPos,
					    shipImage.rectTransform.anchoredPosition) >
				    Vector2.Distance(
					    shipImage.rectTransform
					             .anchoredPosition,
					    gameMap.islands[i].mapPos)) {
					closestPortInUncertainWaters =
						gameMap.islands[i];
				}
			}
		}

		Profile.getInstance().activeSession.resources.ChangeMoneyBy(
			-getTowCost());
		CheckForLoss();
		DisableIslandInfo();
		RectTransform islandRt =
			(islands[closestPortInUncertainWaters.islandId].transform as RectTransform);
		MoveTowardsWithRouteDrawn(new Vector2(
			                          islandRt.anchoredPosition.x +
			                          islandRt.sizeDelta.x,
			                          islandRt.anchoredPosition.y));
		activeSelection = closestPortInUncertainWaters.islandId;
	}

	/// <summary>
	/// Gold below zero sends the defeat message and opens the defeat menu.
	/// </summary>
	public void CheckForLoss() {
		if (Profile.getInstance().activeSession.resources
		           .GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) < 0) {
			SingletonTemplate<ObserverEngine>.instance.SendGameMessage(
				"GAME_STATE", new ObserverEngine.ObserverMessage("GAME_DEFEAT"));
			defeatMenu.Show(true, 0);
		}
	}

	//Any modifiers should adjust this
	[HideInInspector]
	public float speedFactor = 1f;
	/// <summary>
	/// bonusShipSpeedIncreasePercentage adds to speedFactor. It is cleared once
	/// shipIcreasePercentageTime runs out, and that timer counts down only inside getShipSpeed.
	/// </summary>
	[HideInInspector]
	public float bonusShipSpeedIncreasePercentage = 0f;
	[HideInInspector]
	public float shipIcreasePercentageTime = 0f;
	/// <summary>
	/// Speed is ship speed × performance ratio × multiplier × (speedFactor + bonus). The multiplier
	/// starts at 1, gains 0.1 per speed skill level and 0.25 per sail addon, so level 3 with both
	/// sails gives 1.8.
	/// </summary>
	private float getShipSpeed() {
		float speed = 1;

		int shipSpeedLevel =
			Profile.getInstance().activeSession.captain.gameSkills
			       .GetSkillLevel(GameSkills.SHIP_SPEED_ID);
		if (shipSpeedLevel > 0) {
			speed += 0.1f * shipSpeedLevel;
		}

		if (Profile.getInstance().activeSession.getPlayerShip()
		           .hasAddon(ShipData.SHIP_ADDON.SAILS)) {
			speed += 0.25f;
		}

		if (Profile.getInstance().activeSession.getPlayerShip()
		           .hasAddon(ShipData.SHIP_ADDON.SAILS_2)) {
			speed += 0.25f;
		}
		if (shipIcreasePercentageTime > 0) {
			shipIcreasePercentageTime -= Time.deltaTime;
		} else {
			bonusShipSpeedIncreasePercentage = 0;
		}

		return Profile.getInstance().activeSession.getPlayerShip()
		              .shipSpeed *
		       Profile.getInstance().activeSession.getPlayerShip()
		              .getPerformanceRatio() * speed *
		       (speedFactor + bonusShipSpeedIncreasePercentage);
	}

	/// <summary>
	/// Moves the gamepad indicator to the nearest island on the chosen side: up picks smaller y,
	/// down larger y, right larger x and left smaller x. If no island lies on that side, the
	/// indicator stays. Each branch sets a 0.25 s cooldown that HandleMovementControls reads.
	/// </summary>
	public void NavigateMap() {
		float yAxis = inputHandler.GetAxis(
			PlayerInputAxes.GetVMovementAxis());
		float xAxis = inputHandler.GetAxis(
			PlayerInputAxes.GetHMovementAxis());
		if (yAxis > GAMEPAD_SELECTION_DELAY) { //up
			IslandMapStruct current = profile.activeSession
			                                 .currentMap.islands[
				                                 pointIndex];
			IslandMapStruct closest = null;
			int   closestID         = -1;
			for (int i =
				0; i < profile.activeSession.currentMap.islands
				              .Count;
			     i++) {
				if (i != pointIndex) {
					IslandMapStruct val =
						profile.activeSession.currentMap.islands[
							i];
					if (val.mapPos.y < current.mapPos.y) {
						if (closest == null ||
						    Vector2.Distance(
							    val.mapPos,
							    current
								    .mapPos) <
						    Vector2.Distance(
							    closest.mapPos,
							    current
								    .mapPos)) {
							closest   = val;
							closestID = i;
						}
					}
				}
			}
			if (closestID != -1) {
				pointIndex = closestID;
				RefreshIndicator();
			}
			lastButtonPress = 0.25f;
		} else if (yAxis < -0.33f) //down
		{
			lastButtonPress = 0.25f;
			IslandMapStruct current = profile.activeSession
			                                 .currentMap.islands[
				                                 pointIndex];
			IslandMapStruct closest = null;
			int   closestID         = -1;
			for (int i =
				0; i < profile.activeSession.currentMap.islands
				              .Count;
			     i++) {
				if (i != pointIndex) {
					IslandMapStruct val =
						profile.activeSession.currentMap.islands[
							i];
					if (val.mapPos.y > current.mapPos.y) {
						if (closest == null ||
						    Vector2.Distance(
							    val.mapPos,
							    current
								    .mapPos) <
						    Vector2.Distance(
							    closest.mapPos,
							    current
								    .mapPos)) {
							closest   = val;
							closestID = i;
						}
					}
				}
			}
			if (closestID != -1) {
				pointIndex = closestID;
				RefreshIndicator();
			}

			lastButtonPress = 0.25f;

			lastButtonPress = 0.25f;
		} else if (xAxis > GAMEPAD_SELECTION_DELAY)
		{
			lastButtonPress = 0.25f;
			IslandMapStruct current = profile.activeSession
			                                 .currentMap.islands[
				                                 pointIndex];
			IslandMapStruct closest = null;
			int   closestID         = -1;
			for (int i =
				0; i < profile.activeSession.currentMap.islands
				              .Count;
			     i++) {
				if (i != pointIndex) {
					IslandMapStruct val =
						profile.activeSession.currentMap.islands[
							i];
					if (val.mapPos.x > current.mapPos.x) {
						if (closest == null ||
						    Vector2.Distance(
							    val.mapPos,
							    current
								    .mapPos) <
						    Vector2.Distance(
							    closest.mapPos,
							    current
								    .mapPos)) {
							closest   = val;
							closestID = i;
						}
					}
				}
			}
			if (closestID != -1) {
				pointIndex = closestID;
				RefreshIndicator();
			}

			lastButtonPress = 0.25f;


		} else if (xAxis < -0.33f)
		{
			lastButtonPress = 0.25f;
			IslandMapStruct current = profile.activeSession
			                                 .currentMap.islands[
				                                 pointIndex];
			IslandMapStruct closest = null;
			int   closestID         = -1;
			for (int i =
				0; i < profile.activeSession.currentMap.islands
				              .Count;
			     i++) {
				if (i != pointIndex) {
					IslandMapStruct val =
						profile.activeSession.currentMap.islands[
							i];
					if (val.mapPos.x < current.mapPos.x) {
						if (closest == null ||
						    Vector2.Distance(
							    val.mapPos,
							    current
								    .mapPos) <
						    Vector2.Distance(
							    closest.mapPos,
							    current
								    .mapPos)) {
							closest   = val;
							closestID = i;
						}
					}
				}
			}
			if (closestID != -1) {
				pointIndex = closestID;
				RefreshIndicator();
			}

			lastButtonPress = 0.25f;


			lastButtonPress = 0.25f;

		}
	}

	const float allowedClickTime = 0.5f;
	const float allowedClickDist = 5f;
	/// <summary>
	/// Set once a visit is confirmed; from then on ship movement, clicks and further visits are
	/// refused.
	/// </summary>
	private bool loading;

	/// <summary>
	/// Records where and when the press started and the map offset, which the drag in
	/// HandleCameraControls moves from.
	/// </summary>
	public void OnPointerDown(BaseEventData eventData) {
		isMouseDown           = true;
		mousePressStartPos    = Input.mousePosition;
		mousePressTimeStart   = Time.realtimeSinceStartup;
		mousePressMapPos      = mapDisplay.anchoredPosition;
	}

	/// <summary>
	/// A release within 5 pixels of the press counts as a click; a longer drag only pans.
	/// </summary>
	public void OnPointerUp(BaseEventData eventData) {
		isMouseDown = false;
		if (Vector2.Distance(mousePressStartPos, Input.mousePosition) <
		    5) {
			OnPointerClick(eventData);
		}
	}

	/// <summary>
	/// Starts automatic sailing to newPos with a two-point path from the ship, which MoveThroughMap
	/// follows.
	/// </summary>
	public void MoveTowardsWithRouteDrawn(Vector2 newPos) {
		playerPathRenderer.gameObject.SetActive(true);
		isMovingTo = true;
		moveTowards = newPos;
		playerPathRenderer.ClearPoints();
		playerPathRenderer.points = new List<Vector2>() {
			shipImage.rectTransform.anchoredPosition, newPos
		};
		playerPathRenderer.Refresh();
	}
	/// <summary>
	/// In navigation with fuel, it sails to the pressed spot: the press position as a fraction of
	/// the screen is scaled to canvas units and shifted by the map offset. A press at x 960 on a
	/// 1920-wide screen and canvas, with map offset −500, targets map x 1460.
	/// </summary>
	public void OnPointerClick(BaseEventData eventData) {
		if (currentMapMode == MapMode.Navigation && !loading &&
		    Profile.getInstance().activeSession.getPlayerShip().hasFuel()) {
			MusicHandler.currentHandler.PlayAudio(
				MusicHolder.instance.confirmSound, 1, 1, 1, true, false, false, false, 0.1f);
			MoveTowardsWithRouteDrawn(-mapDisplay.anchoredPosition +
			                          new Vector2((
				                                      (eventData as
					                                      PointerEventData)
				                                      .pressPosition.x /
				                                      Screen
					                                      .width) *
			                                      (mainCanvas.transform as
				                                      RectTransform).sizeDelta.x,
				                          ((eventData as PointerEventData)
					                          .pressPosition.y /
				                          Screen.height) *
				                          (mainCanvas.transform as
					                          RectTransform).sizeDelta.y));
		}
	}

	/// <summary>
	/// In island choice, the click picks a route island for the caravan. In navigation, a mouse
	/// user sails to the cursor point and other controllers sail one point width right of the
	/// island's point.
	/// </summary>
	public void OnIslandClick(int idx) {
		MusicHandler.currentHandler.PlayAudio(
			MusicHolder.instance.confirmSound, 1, 1, 1, true, false, false, false, 0.1f);
		if (currentMapMode == MapMode.CaravanIslandChoice) {
			PopulateCaravanMenu(selectedCaravan, false);
			caravanMenu.SetActiveIsland(idx);
			return;
		}

		if (currentMapMode == MapMode.Navigation && !loading &&
		    Profile.getInstance().activeSession.getPlayerShip().hasFuel()) {
			if (SingletonTemplate<ControllerEngine>
			    .instance.activeControllerType[0] ==
			    ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD) {
				MoveTowardsWithRouteDrawn(
					-mapDisplay.anchoredPosition +
					new Vector2((
							            (Input
								            .mousePosition.x /
							             Screen.width)) *
					            (mainCanvas.transform as
						            RectTransform)
					            .sizeDelta.x,
					            (Input.mousePosition.y /
					             Screen.height) *
					            (mainCanvas.transform as
						            RectTransform)
					            .sizeDelta
					            .y));
			} else {
				RectTransform island =
					(islands[idx].transform as RectTransform);
				MoveTowardsWithRouteDrawn(new Vector2(
					                          island.anchoredPosition
					                                .x +
					                          island.sizeDelta.x,
					                          island
						                          .anchoredPosition.y));
			}
		}
	}

	/// <summary>
	/// Island offered for a visit, or -1; ConfirmVisit acts on it.
	/// </summary>
	private int activeSelection = -1;
	/// <summary>
	/// Island ids reported by the map point entry callbacks and not yet left; the list is frozen
	/// while towing. Each leave removes one occurrence.
	/// </summary>
	private List<int> activeMapPoints = new List<int>();

	public void OnMapPointEntry(int id) {
		if (!towing) {
			activeMapPoints.Add(id);
		}
	}

	/// <summary>
	/// An island's contents are visible if it was visited or the ship carries the spyglass.
	/// </summary>
	public bool canSeeIslandInfo(int islandId) {
		GameSession session = Profile.getInstance().activeSession;
		return session.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.SPYGLASS) ||
		       session.currentMap.islands[islandId].visited;
	}

	/// <summary>
	/// Finishes earlier tweens, then fades the selector from transparent to opaque over 0.25 s.
	/// </summary>
	private void ShowSelector(Image selector) {
		selector.gameObject.SetActive(true);
		selector.DOComplete();
		selector.color = new Color(1, 1, 1, 0);
		selector.DOFade(1, 0.25f);
	}


	private int lastInfoDisplayed = -1;
	/// <summary>
	/// Fills the info panel for island id; repeat calls for the shown island return early unless
	/// forced. Known islands list a description per tile, plus upgrade costs for the player's
	/// upgradable buildings. Unknown islands get a not-visited warning, and both kinds list any
	/// quests aimed at the island.
	/// </summary>
	public void DisplayIslandInfo(
		int id, bool forced = false, bool instant = false) {
		if (id == lastInfoDisplayed && !forced &&
		    islandInfoDisplay.gameObject.activeInHierarchy) {
			return;
		}

		lastInfoDisplayed = id;
		Profile profile = Profile.getInstance();
		islandInfoDisplay.DOComplete();
		islandInfoDisplay.gameObject.SetActive(true);
        islandInfoDisplay.GetComponent<Image>().DOFade(1, 0.25f);
		islandInfoDisplay.Reset(
			!canSeeIslandInfo(id),
			profile.activeSession.currentMap.islands[id].name, instant);
		ShowSelector(islandSelector);
		islandSelector.gameObject.transform.position =
			getIslandWithid(id).transform
			                   .position;
		// Shifts the selector left by half the width difference and down by half the summed
		// heights, minus 10.
		islandSelector.rectTransform.anchoredPosition -= new Vector2(
			(islandSelector.rectTransform.sizeDelta.x -
			 (getIslandWithid(id).transform as RectTransform).sizeDelta.x) /
			2,
			(islandSelector.rectTransform.sizeDelta.y +
			 (getIslandWithid(id).transform as RectTransform).sizeDelta.y) /
			2 - 10);
		if (canSeeIslandInfo(id)) {
			for (int i =
				0;
			     i < profile.activeSession.currentMap.islands[id]
			                 .tiles.Count;
			     i++) {
				islandInfoDisplay.Add(
					BuildingProcessorFactory
						.GetTileProcessor(
							profile.activeSession.currentMap
							       .islands[id]
							       .tiles[i])
						.getDescriptor(), instant);
				IslandTileStruct t =
					profile.activeSession.currentMap
					       .islands[id].tiles[i];
				// Costs show only when the player owns the island, the setting is on, and the
				// building is known and below max level. The price is for the next level with the
				// upgrade efficiency skill applied.
				if (profile.activeSession.currentMap.islands[id]
				           .ownership ==
				    IslandMapStruct.Ownership.ByPlayer &&
				    profile.settings.showUpgradeCosts &&
				    BuildingRequirements.POSSIBLE_BUILDINGS
				                        .ContainsKey(
					                        t.buildingType)
				    && t.buildingLevel <
				    BuildingRequirements.POSSIBLE_BUILDINGS[
					    t.buildingType].maxLevel) {
					GameObject upgradeCostFields =
						ColdwildPoolManager.Create(islandInfoDisplay.resourceCostPrefab);
					upgradeCostFields.GetComponent<
						ResourceCostDisplays>().Init(
						TranslationHandler.Translate(
							"upgrade_cost"),
						BuildingRequirements
							.POSSIBLE_BUILDINGS[
								t.buildingType]
							.getUpgradeCost(
								t.buildingLevel +
								1,
								profile.activeSession
								       .captain.gameSkills
								       .availableSkills[
									       GameSkills
										       .UPGRADE_EFFICIENCY_SKILL_ID]
								       .getPercentageBasedOnLevelEffects()));
					islandInfoDisplay.Add(
						upgradeCostFields, instant);
				}
			}
		} else {
			GameObject notYetSeenWarning = 
				ColdwildPoolManager.Create(notVisitedYetPrefab);
			islandInfoDisplay.Add(notYetSeenWarning, instant);
		}

		foreach (QuestGenerator.Quest quest in profile.activeSession
		                                              .questList) {
			if (quest.IsQuestTarget(id)) {
				GameObject questDisplay =
					ColdwildPoolManager.Create(islandInfoDisplay.questDisplayPrefab);
				questDisplay.GetComponent<QuestDataDisplay>()
				            .Init(
					            quest.GetName(),
					            quest.GetMapHintDescription(),
					            quest.goldReward,
					            quest.ticketReward);
				islandInfoDisplay.Add(questDisplay, instant);
			}
		}
	}

	/// <summary>
	/// Shows the caravan menu with its close callback: in office mode closing hides the whole
	/// window, otherwise it returns to navigation.
	/// </summary>
	private void PopulateCaravanMenu(ShipData caravan, bool reset)
	{
		caravanMenu.gameObject.SetActive(true);
		if (caravanOfficeModeHideEnabled)
		{
			caravanMenu.Show(caravan, HideWithCaravanOverlayMode, this, reset);
		}
		else
		{
			caravanMenu.Show(caravan, ReturnToNavigationMode, this, reset);
		}
	}

	public void ReturnToNavigationMode() {
		SetCaravanData(null);
	}

	public void HideWithCaravanOverlayMode() {
		SetMapMode(MapMode.CaravanOverview);
		Hide();
	}

	/// <summary>
	/// Hides the visit button, info panel and selector with fades. It clears activeSelection and
	/// lastInfoDisplayed so the next DisplayIslandInfo redraws, and does nothing while the window
	/// is closing.
	/// </summary>
	public void DisableIslandInfo() {
		if (!closing) {
			visitButton.gameObject.SetActive(false);
			activeSelection = -1;
			islandInfoDisplay.HideAll(false);

			islandInfoDisplay.DOComplete();
			islandInfoDisplay.GetComponent<Image>().DOFade(0, 0.25f)
				.OnComplete(() => {
					            islandInfoDisplay.gameObject
					                             .SetActive(false);
				            });
			lastInfoDisplayed = -1;

			islandSelector.DOComplete();
			islandSelector.DOFade(0, 0.25f)
				.OnComplete(() => {
					            islandSelector.gameObject
					                          .SetActive(false);
				            });
		}
	}

	/// <summary>
	/// Sails into the offered island. It stops auto movement, sets loading, and fades to black with
	/// the music and ambient sound. After the fade it records the island in the session, marks it
	/// visited, completes FIND_GIANT_ISLAND for a Giants island, and loads MapScene.
	/// </summary>
	public void ConfirmVisit() {
		if (activeSelection != -1 && !loading) {
			// Copied so the fade callback uses the island chosen now, even if activeSelection
			// changes during the fade.
			int confirmedSelection = activeSelection;
			Debug.Log("Confirming visit to " + Profile.getInstance()
			                                          .activeSession
			                                          .currentMap
			                                          .islands[
				                                          confirmedSelection]
			                                          .name);
			isMovingTo = false;
			loading    = true;
			SingletonTemplate<Fader>.instance.SetColor(Color.black);

			UnityEvent finishedFadeEvent = new UnityEvent();
			finishedFadeEvent.AddListener(() => {
				                              GameSession gameSession =
					                              Profile.getInstance().activeSession;
				                              gameSession.islandId
					                              = confirmedSelection;
				                              gameSession.currentMap
				                                         .islands[
					                                         confirmedSelection]
					                                         .visited
					                                         =
					                                         true;
				                              if (Profile.getInstance()
				                                         .activeSession
				                                         .currentMap
				                                         .islands[
					                                         confirmedSelection]
					                                         .islandType ==
				                                  IslandMapStruct
					                                  .IslandType
					                                  .Giants) {
					                              AchievementWrapper.Complete(
						                              AchievementWrapper
							                              .AType
							                              .FIND_GIANT_ISLAND);
				                              }

				                              SceneManager
					                              .LoadScene(
						                              "MapScene");
			                              }
                                          );
            MusicHandler.currentHandler.FadeOutMusic(0.5f);
            AmbientPlayer.instance.FadeOutSounds(false);
			SingletonTemplate<Fader>.instance.Fade(
				mainCanvas.transform as RectTransform, 0, 1, 1, true,
				finishedFadeEvent);
		}
	}


	/// <summary>
	/// Only a visited island, or any island with the spyglass, becomes the hover candidate, and a
	/// new candidate restarts the hover delay.
	/// </summary>
	public void OnMapPointSelected(int id) {
		if (id !=
		    currentAnticipatedIslandSelectionWithMouse) {
			if (Profile.getInstance().activeSession.currentMap
			           .islands[id].visited ||
			    Profile.getInstance().activeSession.getPlayerShip()
			           .hasAddon(ShipData.SHIP_ADDON.SPYGLASS)) {
				lastSelectionTime  = Time.realtimeSinceStartup;
				currentAnticipatedIslandSelectionWithMouse = id;
			}
		}
	}

	public void OnMapPointDeselected(int id) {
		currentAnticipatedIslandSelectionWithMouse = -1;
	}

	/// <summary>
	/// When the last reported point is left, the island info and the visit offer are hidden.
	/// </summary>
	public void OnMapPointLeave(int id) {
		if (!towing) {
			activeMapPoints.Remove(id);
			if (activeMapPoints.Count == 0) {
				DisableIslandInfo();
			}
		}
	}

	public void SetInteractable(bool _isInteractable) {
		isInteractable = _isInteractable;
	}

	/// <summary>
	/// Resource, money and island messages carry the island id in data[2] and show flying text
	/// above its point, stacked higher for each recent message. A reposition message tweens the
	/// point to the island's new position. A new day redraws the offered island's info.
	/// </summary>
	public void Receive(ObserverEngine.ObserverMessage message) {
		GameMap gameMap = Profile.getInstance().activeSession.currentMap;
		if (message.key == "RESOURCE_PRODUCED")
		{
			// Only this message re-arms the stack timer.
			floatMsgTimer = 0.1f;
			int islandId = (int) message.data[2];
			// Subtracting (0, −48·scale·n) raises the text by 48 scaled units per earlier text, so
			// the third recent text sits 96 units up at scale 1.
			EffectDirector.activeDirector.CreateFlyingText(
				"+" + ((int) message.data[1]).ToString(),
				ResourceLoader.activeLoader.GetResource(
					(string) message.data[0]).icon,
				islands[islandId].transform.position -
				new Vector3(
					0, -48 * mainCanvas.transform.localScale.y *
					messageYIndex[
						islandId]), true, 2.0f, null, fogOverlayContainer);
			messageYIndex[islandId]++;
		} else if (message.key == "MONEY_MADE") {
			// Negative amounts already carry their minus sign; positive ones get a plus.
			int islandId = (int) message.data[2];
			int amount   = (int) message.data[1];
			EffectDirector.activeDirector.CreateFlyingText(
				amount >= 0 ? "+" + amount.ToString() : amount.ToString(),
				EffectDirector.activeDirector.coinResourceIcon,
				islands[islandId].transform.position -
				new Vector3(
					0, -48 * mainCanvas.transform.localScale.y *
					messageYIndex[
						islandId]), true, 2.0f, null, fogOverlayContainer);
			messageYIndex[islandId]++;
		} else if (message.key == "MAP_ISLAND_MESSAGE") {
			// Text for unvisited islands goes to the effect holder instead of the fog overlay.
			int     islandId = (int) message.data[2];
			bool    visited  = gameMap.islands[islandId].visited;
			EffectDirector.activeDirector.CreateFlyingText(
				(string) message.data[5], null,
				islands[islandId].transform.position -
				new Vector3(
					0, -48 * mainCanvas.transform.localScale.y *
					messageYIndex[
						islandId]), true, 2.0f, null,
				visited ? fogOverlayContainer : uiEffectHolder);
			messageYIndex[islandId]++;
		} else if (message.key == "MAP_REPOSITION_MESSAGE") //reposition islands on screen to reflect new location
		{
			int islandId = (int) message.data[2];
			(islands[islandId].transform as RectTransform).DOAnchorPos(
				Profile.getInstance()
				       .activeSession.currentMap.islands[islandId]
				       .mapPos, 0.5f);
		} else if (message.key == "IN_GAME_TIMER_NEW_DAY") {
			//day ticks over on map - refresh ship icons pricing
			if (activeSelection != -1) {
				DisplayIslandInfo(
					activeSelection, true, instant: true);
			}
		}
	}

	/// <summary>
	/// Runs all caravans and the game clock for t seconds. Each caravan with a route sails toward
	/// the island of its current point; within 2 units it acts on the point and advances once the
	/// action completes. A finished non-repeating route triggers a status message. The ship markers
	/// are then repositioned and the timer advances by t.
	/// </summary>
	public void AdvanceMoveTime(float t) {
		GameSession gameSession           = Profile.getInstance().activeSession;
		bool        returnpointReached    = false;
		for (int i = 0; i < caravanOffices.Count; i++) {
			int k = 0;
			foreach (ShipData caravan in caravanOffices[i]
				.availableShipList) {
				//for each caravan in office
				if (caravan.HasRoute()) {
					// Island of the current route point; currentPointTarget must index into
					// routePoints here.
					Vector2 mapPoint =
						gameSession.currentMap.islands[
							caravan.activeCaravanRoute
							       .routePoints[
								       caravan.activeCaravanRoute
								              .currentPointTarget]
							       .targetIslandId].mapPos;
					//is current point target really island?
					if (Vector2.Distance(
						    caravan.mapPosition, mapPoint) < 2f) {
						//yes: stop here, do stuff and then advance to next point
						if (caravan.activeCaravanRoute
						           .routePoints[
							           caravan.activeCaravanRoute
							                  .currentPointTarget]
						           .pointType ==
						    ShipRoute.PointType.WAIT) {
							// A wait point holds the caravan until the game day equals waitDay,
							// then pings the point and moves on, wrapping to 0 on a repeating
							// route.
							ShipRoute.WaitPoint point =
								caravan.activeCaravanRoute
								       .routePoints[
									       caravan
										       .activeCaravanRoute
										       .currentPointTarget] as
									ShipRoute.WaitPoint;
							//have we waited?
							if (point.waitDay ==
							    gameSession.timer.day) {
								//yes: go to next point in route
								lineRenderers[
										caravanLookupId(i, k)]
									.pointObjectList[
										caravan.activeCaravanRoute
										       .currentPointTarget]
									.GetComponent
									<ScalePing>()
									.Ping(
										0.5f, 1.5f);
								caravan.activeCaravanRoute
								       .currentPointTarget
									++;
								if (caravan.activeCaravanRoute
								           .repeating &&
								    caravan.activeCaravanRoute
								           .currentPointTarget >=
								    caravan.activeCaravanRoute
								           .routePoints
								           .Count) {
									//go start if end of route reached
									caravan.activeCaravanRoute
										.currentPointTarget = 0;
								}
							}
						} else {
							// Types whose action result is not assigned complete in one call.
							// Load, sell, buy and bazaar actions may return false, which keeps the
							// caravan at the point to retry on the next call.
							bool performedAction = true;
							switch (caravan.activeCaravanRoute
							               .routePoints[
								               caravan.activeCaravanRoute
								                      .currentPointTarget]
							               .pointType)
							{
								case ShipRoute.PointType.LOAD:
							case ShipRoute.PointType.LOAD_WAIT_FOR_X:
								//action: load, repeat till full
								performedAction =
									CaravanActions.CaravanTake(caravan, caravan.activeCaravanRoute.routePoints[caravan.activeCaravanRoute.currentPointTarget] as ShipRoute.TradeRoutePoint);
								break;
							case ShipRoute.PointType.UNLOAD:
								//action: unload (trunk first)
								CaravanActions.CaravanStore(caravan, caravan.activeCaravanRoute.routePoints[caravan.activeCaravanRoute.currentPointTarget]);
								break;
							case ShipRoute.PointType.SELL:
							case ShipRoute.PointType.SELL_DONT_WAIT:
								//action: sell everything we have of type to merchant, repeat till empty
								performedAction = CaravanActions.CaravanSell(
									Profile.getInstance().activeSession.timer.day, caravan, caravan.activeCaravanRoute.routePoints[caravan.activeCaravanRoute.currentPointTarget] as ShipRoute.TradeRoutePoint,
									caravan.activeCaravanRoute.routePoints[caravan.activeCaravanRoute.currentPointTarget].pointType);
								break;
							case ShipRoute.PointType.BUY:
								//action: buy everything that is available, repeat till full
							case ShipRoute.PointType.BUY_UP_TO:
								//action: as much as possible, till given amount
								performedAction = CaravanActions.CaravanBuy(caravan, caravan.activeCaravanRoute.routePoints[caravan.activeCaravanRoute.currentPointTarget] as ShipRoute.TradeRoutePoint, caravan.activeCaravanRoute.routePoints[caravan.activeCaravanRoute.currentPointTarget].pointType );
								break;
							case ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE:
								//action: unload, filter for articles - remove &sell all none related articles. dont use any trunk space.
								CaravanActions.CaravanSupplyInn(caravan, caravan.activeCaravanRoute.routePoints[caravan.activeCaravanRoute.currentPointTarget]);
								break;
							case ShipRoute.PointType.BAZAAR_SELL:
								//action: list all articles at 30% cost
								performedAction = CaravanActions.CaravanBazaarSell(Profile.getInstance().activeSession.timer.day, caravan, caravan.activeCaravanRoute.routePoints[caravan.activeCaravanRoute.currentPointTarget]);
								break;
							case ShipRoute.PointType.UNLOAD_WHEAT:
								//action: unload, filter for articles - removes & sells all non related articles. dont use any trunk space.
								CaravanActions.CaravanSupplyChicken(caravan, caravan.activeCaravanRoute.routePoints[caravan.activeCaravanRoute.currentPointTarget]);
								break;
							case ShipRoute.PointType.TAKE_WATER:
								//action: take all water,
								CaravanActions.CaravanTakeWater(caravan, caravan.activeCaravanRoute.routePoints[caravan.activeCaravanRoute.currentPointTarget]);
								break;
							case ShipRoute.PointType.DELIVER_WATER:
								//action: deliver all water
								CaravanActions.CaravanDeliverWater(caravan, caravan.activeCaravanRoute.routePoints[caravan.activeCaravanRoute.currentPointTarget]);
								break;

							case ShipRoute.PointType.UNLOAD_SPECIFIC:
								CaravanActions.CaravanStoreSpecific(caravan, caravan.activeCaravanRoute.routePoints[caravan.activeCaravanRoute.currentPointTarget] as ShipRoute.TradeRoutePoint);
								break;
							}
							// The ping needs the line under the same key, so the lines must have
							// been built for this office order.
							if (performedAction) {
                                lineRenderers[caravanLookupId(i, k)].pointObjectList[caravan.activeCaravanRoute.currentPointTarget].GetComponent<ScalePing>().Ping(0.5f, 1.5f);
                                caravan.activeCaravanRoute.currentPointTarget++;
                                
                                // Past the last point, a repeating route restarts at 0; otherwise
                                // returnpointReached is set.
                                if ( caravan.activeCaravanRoute.currentPointTarget >= caravan.activeCaravanRoute.routePoints.Count ) {
									if (caravan.activeCaravanRoute
									           .repeating) {
										caravan.activeCaravanRoute
											.currentPointTarget = 0;
									} else {
										returnpointReached = true;
									}
								}

							}
						}
					} else {
						// Caravans sail at their own ship speed without the player's modifiers,
						// and their fuel use is added to the session's caravan fuel total.
						caravan.mapPosition = Vector2.MoveTowards(
							caravan.mapPosition, mapPoint,
							caravan.shipSpeed * t);
						gameSession.caravanFuelConsumed +=
							caravan.getFuelConsumptionPerSecond(
								Profile.getInstance()) *
							t;
					}
				}
				k++;
			}
		}
		
		// Not a rebuild, so only the ship markers move.
		UpdateCaravanInfo(false);

		if (returnpointReached) {
			SendCaravanStatusMessage();
		}
		Profile.getInstance().activeSession.timer.Advance(t);
	}

	/// <summary>
	/// Sends the number of caravans without a route on the caravan_info channel.
	/// </summary>
	private void SendCaravanStatusMessage() {
		ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage("caravan_amount");
		message.data[0] = CountUnusedCaravans();
		SingletonTemplate<ObserverEngine>.instance.SendGameMessage(
			"caravan_info", message);
	}

	/// <summary>
	/// Shows the target cross at the point's position, moved right by half its width and down by
	/// half its height.
	/// </summary>
	public void MarkIsland(int proposedIndex) {
		targetCross.gameObject.SetActive(true);
		RectTransform rt =
			(islands[proposedIndex].transform as RectTransform);
		targetCross.transform.position =
			(islands[proposedIndex].transform.position);

		(targetCross.transform as RectTransform).anchoredPosition +=
			new Vector2(rt.sizeDelta.x / 2, -rt.sizeDelta.y / 2);
	}

	/// <summary>
	/// Opens quick navigation centered on the selected caravan, or on the ship when none is
	/// selected.
	/// </summary>
	public void ShowQuickNavMenu() {
		quickNavButton.SetActive(false);
		mapNavMenu.Show(this, quickNavButton, selectedCaravan != null ? selectedCaravan.mapPosition : shipImage.rectTransform.anchoredPosition);
	}

	public RectTransform mapDisplay;
	private CanvasScaler uiScaler;
	/// <summary>
	/// Camera clamp bounds set by FillTiles; FocusMap keeps the map offset between them.
	/// </summary>
	private float leftBorder;
	private float rightBorder;
	private float topBorder;
	private float bottomBorder;

	private Vector2 targetCameraFocus;
	private const float FOCUS_TIME = 1;

	/// <summary>
	/// Sets the camera target. With centerOnPoint, a map point becomes the offset that puts it at
	/// the window center, times scale: point (1000, 600) in a 1920 by 1080 window gives (−40, −60).
	/// The result is clamped, then applied at once when instant; otherwise HandleCameraControls
	/// eases toward it.
	/// </summary>
	public void FocusMap(
		Vector2 point, bool centerOnPoint, bool instant = false, float focusTime = 0.0f, float scale = 1.0f) {
		Vector2 targetPos = point;

		if (centerOnPoint) {
			targetPos = new Vector2(
				(-point.x + (this.transform as RectTransform)
				            .rect.width / 2) * scale,
				(-point.y + (this.transform as RectTransform)
				            .rect.height / 2) * scale);
		}

		if (targetPos.x > leftBorder) {
			targetPos = new Vector2(leftBorder, targetPos.y);
		}

		if (targetPos.y > bottomBorder) {
			targetPos = new Vector2(targetPos.x, bottomBorder);
		}

		if (targetPos.y < topBorder) {
			targetPos = new Vector2(targetPos.x, topBorder);
		}

		// The right clamp runs last, so when the map is narrower than the view the right bound
		// wins over the left.
		if (targetPos.x < rightBorder) {
			targetPos = new Vector2(rightBorder, targetPos.y);
		}

		targetCameraFocus = targetPos;
		if (instant) {
			mapDisplay.anchoredPosition = targetPos;
		}
	}

	/// <summary>
	/// Counts ships without a route across all offices; returns 0 when the offices are not loaded.
	/// </summary>
	public int CountUnusedCaravans() {
		int amount = 0;
		if (caravanOffices != null) {
			for (int i = 0; i < caravanOffices.Count; i++) {
				foreach (ShipData ship in caravanOffices[i]
					.availableShipList) {
					if (!ship.HasRoute()) {
						amount++;
					}
				}
			}
		}
		return amount;
	}

	/// <summary>
	/// Closes a bottom menu that is on top, picks the first caravan without a route in office
	/// order, centers on its office island, and opens it in caravan overview.
	/// </summary>
	public void StartUnusedCaravan() {
		if(MenuManager.currentManager.getCurrentMenu().GetId() == "BottomMenu") {
			MenuManager.AttemptClose(MenuManager.currentManager.getCurrentMenu());
		}

		bool foundOne = false;
		ShipData caravan = null;
		GameObject islandObject = null;
		int idx          = 0;
		if (caravanOffices != null) {
			for (int i = 0; i < caravanOffices.Count && !foundOne; i++) {
				idx = 0;
				foreach (ShipData ship in caravanOffices[i]
					.availableShipList) {
					if (!ship.HasRoute()) {
						islandObject = getIslandWithid(caravanOffices[i].islandId);
						caravan      = ship;
						foundOne     = true;
						break;
					}
					idx++;
				}
			}
		}
		
		if (foundOne) {
			FocusMap(
				(islandObject.transform as RectTransform)
				.anchoredPosition, true, false);
			
			// idx is the ship's position in its office list and becomes the target cross color
			// index.
			SetCaravanData(caravan, idx);
		}
	}
}
