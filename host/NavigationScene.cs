// NavigationScene, the world map: MapWindow and what it opens.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Blocks;

public static partial class Scenes
{
	/// <summary>
	/// Prices and Containers are built before WorldMap because the caravan route editor keeps the
	/// objects they return.
	/// </summary>
	private static void Navigation()
	{
		ResourceLoader loader = Common();
		Lookup();
		Component<AmbientPlayer>("AmbientPlayer");
		Component<EventSystem>("EventSystem");
		Canvas canvas = Component<Canvas>("Canvas");
		Component<ToastPanel>("ToastPanel", canvas.transform);
		Effects(canvas.transform);
		ModalMenu(canvas.transform);
		WorldMap(canvas, Prices(canvas.transform), Containers(canvas, loader));
	}

	/// <summary>The world map window with the objects and prefabs it uses, as NavigationScene holds it and MapScene holds a second one for caravan routes; its route editor opens the scene's price table and storage windows.</summary>
	internal static MapWindow WorldMap(Canvas canvas, PriceComparer prices, ContainerControls containers)
	{
		// The map window takes its size from the scaler's reference resolution, so it covers the
		// whole reference screen.
		CanvasScaler scaler = Add<CanvasScaler>(canvas.gameObject);
		GameObject window = Object("MapWindow", canvas.transform);
		window.AddComponent<Image>();
		(window.transform as RectTransform).sizeDelta = scaler.referenceResolution;
		MapWindow map = window.AddComponent<MapWindow>();
		map.mapWindow = window.transform as RectTransform;
		map.mainCanvas = canvas;
		map.mapDisplay = Object("MapDisplay", window.transform).transform as RectTransform;
		// Pointer down and up on the map display's background are routed to the map's own
		// handlers.
		EventTrigger background = map.mapDisplay.gameObject.AddComponent<EventTrigger>();
		Trigger(background, EventTriggerType.PointerDown, map.OnPointerDown);
		Trigger(background, EventTriggerType.PointerUp, map.OnPointerUp);
		map.tileContainer = Object("Tiles", map.mapDisplay).transform as RectTransform;
		// One Tile prefab fills all twelve slots of tilePrefabs, so every slot yields the same
		// tile object.
		map.tilePrefabs = Enumerable.Repeat(Prefab<UIMapTile>("Tile").gameObject, 12).ToArray();
		map.leftBorderPrefab = Prefab<Image>("LeftBorder").gameObject;
		map.bottomBorderPrefab = Prefab<Image>("BottomBorder").gameObject;
		map.cornerPrefab = Prefab<Image>("Corner").gameObject;

		map.fogOfWar = Component<FogOfWar>("FogOfWar", map.mapDisplay);
		map.fogOfWar.fogTileTexturePrefab = Prefab<RawImage>("FogTile").gameObject;
		// Fog draws from one opaque white 198 by 198 texture, given as a single row holding one
		// texture.
		Texture2D clouds = new Texture2D(198, 198);
		clouds.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), 198 * 198).ToArray());
		map.fogOfWar.originalTextures = new[] { new FogOfWar.TextureRow { textures = new[] { clouds } } };
		map.mapPointContainer = Object("MapPoints", map.mapDisplay);
		map.mapPointOverlayContainer = Object("MapPointOverlay", map.mapDisplay).transform as RectTransform;
		map.fogOverlayContainer = Object("FogOverlay", map.mapDisplay).transform as RectTransform;
		map.caravanOverlayContainer = Object("Caravans", map.mapDisplay).transform as RectTransform;
		map.playerPathRenderer = Component<AnimatedLineRenderer>("PlayerPath", map.mapDisplay);
		map.playerPathRenderer.pointPrefab = Prefab<Image>("PathPoint").gameObject;
		// Path points get a ScalePing. The caravan route prefab below reuses this same point
		// prefab, so both kinds of line draw identical points.
		map.playerPathRenderer.pointPrefab.AddComponent<ScalePing>();
		map.caravanLineRendererPrefab = Prefab<AnimatedLineRenderer>("CaravanRoute").gameObject;
		map.caravanLineRendererPrefab.GetComponent<AnimatedLineRenderer>().pointPrefab = map.playerPathRenderer.pointPrefab;
		map.caravanShipPrefab = Prefab<CaravanMapShip>("CaravanShip").gameObject;
		map.caravanShipPrefab.AddComponent<Image>();
		// The ship's click listener is the OnClick of the CaravanMapShip on the same prefab.
		map.caravanShipPrefab.AddComponent<Button>().onClick.AddListener(map.caravanShipPrefab.GetComponent<CaravanMapShip>().OnClick);
		map.shipImage = Component<Image>("Ship", map.mapDisplay);
		// The player's ship is tagged "ship", reveals fog within a sight of 60 and has a 16 by 16
		// collider.
		map.shipImage.gameObject.tag = "ship";
		map.shipImage.gameObject.AddComponent<Revealer>().sight = 60;
		map.shipImage.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(16, 16);
		// FogOfWar's private _revealers list is replaced with a list holding only the ship's
		// Revealer. If that field name were absent, GetField would return null and this line would
		// throw.
		typeof(FogOfWar).GetField("_revealers", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(map.fogOfWar, new List<Revealer> { map.shipImage.GetComponent<Revealer>() });
		map.eventInteractButton = Component<Button>("EventInteraction", map.mapDisplay, false);
		map.eventInteractButton.gameObject.AddComponent<Image>();
		map.eventInteractButton.gameObject.AddComponent<EventInteractionButton>().button = map.eventInteractButton;
		Add<EventInteractionButton>(map.eventInteractButton.gameObject);

		// Map points are 48 by 48. Their trigger box is shifted half a side right and down from
		// the pivot, so it covers the rect when the pivot sits at the top left.
		MapIcon point = Prefab<MapIcon>("MapPoint");
		(point.transform as RectTransform).sizeDelta = new Vector2(48, 48);
		BoxCollider2D area = point.gameObject.AddComponent<BoxCollider2D>();
		area.isTrigger = true;
		area.size = new Vector2(48, 48);
		area.offset = new Vector2(24, -24);
		point.gameObject.AddComponent<Button>().onClick.AddListener(point.OnClick);
		map.mapPoint = point.gameObject;
		// One icon entry is made for each IslandType enum value, each with its own new empty
		// Sprite.
		map.islandIcons = Enum.GetValues(typeof(IslandMapStruct.IslandType)).Cast<IslandMapStruct.IslandType>()
			.Select(t => new MapWindow.MapPointImage { islandType = t, uiIcon = new Sprite() }).ToArray();
		map.starMarkPrefab = Prefab<Image>("StarMark").gameObject;
		map.starMarkPrefabFollowing = Prefab<ObjectFollower>("StarMarkFollowing").gameObject;
		map.ownedIslandPrefab = Prefab<Image>("OwnedIsland").gameObject;
		map.mainObjectiveIslandPrefab = Prefab<Image>("MainObjective").gameObject;
		map.bankTargetPrefab = Prefab<Image>("BankTarget").gameObject;
		map.objectivePointerPrefab = Prefab<ObjectivePointer>("ObjectivePointer").gameObject;
		map.notVisitedYetPrefab = Prefab<Image>("NotVisitedYet").gameObject;

		map.eventFactory = Component<EventFactory>("EventFactory", window.transform);
		// Storms get an 80-wide trigger box. The three resource crates below get 40-wide boxes
		// through Crate.
		map.eventFactory.stormPrefab = MapEvent<StormEvent>("Storm", 80);
		map.eventFactory.resourceEventPrefabs = new[] { Crate("ScrapCrate", "res_scrap"), Crate("WoodCrate", "res_wood"), Crate("BatteryCrate", "res_battery") };

		map.islandInfoDisplay = Component<IslandDescriptor>("IslandInfo", window.transform, false);
		map.islandInfoDisplay.gameObject.AddComponent<Image>();
		// The descriptor content is moved under the scroll rect with its local layout kept, so it
		// scrolls.
		map.islandInfoDisplay.islandDescriptorTransform.SetParent(map.islandInfoDisplay.scrollableRect.transform, false);
		map.islandInfoDisplay.resourceCostPrefab = Prefab<ResourceCostDisplays>("UpgradeCost").gameObject;
		// Each upgrade cost display uses the shared resourceLine as its per-resource line.
		map.islandInfoDisplay.resourceCostPrefab.GetComponent<ResourceCostDisplays>().resourceDescPrefab = resourceLine;
		map.islandInfoDisplay.questDisplayPrefab = Prefab<QuestDataDisplay>("QuestInfo").gameObject;

		map.ffButton = Component<Image>("FastForward", window.transform).gameObject;
		EventTrigger ff = map.ffButton.AddComponent<EventTrigger>();
		// Fast-forward runs only while the pointer is held on the button: it turns on at pointer
		// down and off at pointer up.
		Trigger(ff, EventTriggerType.PointerDown, _ => map.FFEnable());
		Trigger(ff, EventTriggerType.PointerUp, _ => map.FFDisable());
		map.quickNavButton = MenuButton("Quick navigation", window.transform, map.ShowQuickNavMenu).gameObject;
		map.mapNavMenu = QuickNav(canvas.transform);
		// The route editor receives the same price table and storage windows that the caller
		// built.
		map.caravanMenu = Caravans(canvas, prices, containers);
		map.defeatMenu = Defeat(canvas);
		// The buttons and markers used from here on are read from map only after Fill has run on
		// it.
		Fill(map);
		map.visitButton.onClick.AddListener(map.ConfirmVisit);
		map.visitButton.gameObject.AddComponent<Image>();
		Component<TextMeshProUGUI>("Text", map.visitButton.transform).text = "Visit";
		map.towButton.onClick.AddListener(map.TowToPort);
		// The tow button starts hidden.
		map.towButton.gameObject.SetActive(false);
		map.towButton.gameObject.AddComponent<Image>();
		map.towButtonText.transform.SetParent(map.towButton.transform, false);
		// SetParent with false keeps each marker's local position, so the markers are placed
		// relative to the map display.
		foreach (Component marker in new Component[] { map.islandSelector, map.caravanSelector, map.targetCross }) marker.transform.SetParent(map.mapDisplay, false);
		map.indicator.transform.SetParent(map.mapDisplay, false);
		return map;
	}

	/// <summary>The quick navigation list of the map and its filter menu; Cancel closes each, Y (or its button) opens the filters.</summary>
	private static MapQuickNavMenu QuickNav(Transform canvas)
	{
		MapQuickNavMenu nav = Overlay<MapQuickNavMenu>("MapQuickNavMenu", canvas);
		nav.menu = Menu("QuickNav", nav.transform);
		// The list is expected at the menu's first child; GetChild throws if the menu has no
		// children.
		nav.listContainer = nav.menu.transform.GetChild(0) as RectTransform;
		// hideOnMinimize is false, so the menu is not hidden on minimize.
		nav.menu.hideOnMinimize = false;
		nav.menu.onCancelButton.AddListener(nav.Close);
		// The Y button and the Filter button below both call SelectFilter, so either one opens the
		// filter menu.
		nav.menu.onYButton.AddListener(nav.SelectFilter);
		// Moving up or down in the list calls AdjustElement.
		nav.menu.onUpButton.AddListener(nav.AdjustElement);
		nav.menu.onDownButton.AddListener(nav.AdjustElement);
		MenuButton("Filter", nav.transform, nav.SelectFilter);
		nav.islandLinePrefab = Prefab<Image>("IslandLine").gameObject;
		nav.cityIconPrefab = Prefab<Image>("CityIcon").gameObject;
		nav.cityNamePrefab = Prefab<Button>("CityName").gameObject;
		nav.cityNamePrefab.AddComponent<Image>();
		nav.cityNamePrefab.AddComponent<EventTrigger>();
		nav.cityNamePrefab.AddComponent<MultirowMenuButton>();
		Component<TextMeshProUGUI>("Text", nav.cityNamePrefab.transform);
		nav.cityDistancePrefab = Prefab<TextMeshProUGUI>("CityDistance").gameObject;
		// The filter menu is a second overlay on the canvas, linked to the quick navigation
		// through nav.mapFilter.
		MapFilterMenu filter = nav.mapFilter = Overlay<MapFilterMenu>("MapFilterMenu", canvas);
		// Six filters are offered. The last two filter by building key rather than by island kind.
		filter.menu = Menu("Filters", filter.transform, Button("Cities", filter.SelectFilterCities), Button("Your islands", filter.SelectFilterYours),
			Button("For sale", filter.SelectFilterPurchasable), Button("Specials", filter.SelectFilterSpecials),
			Button("Fuel depots", () => filter.SelectBuildingFilter("coldwild_fueldepot")), Button("Trade posts", () => filter.SelectBuildingFilter("coldwild_tradepost")));
		filter.menu.onCancelButton.AddListener(filter.Close);
		return nav;
	}

	/// <summary>The caravan route editor of the map, its gamepad menu on its own object; it opens the price table and storage windows given.</summary>
	private static CaravanMenu Caravans(Canvas canvas, PriceComparer prices, ContainerControls containers)
	{
		CaravanMenu caravans = Component<CaravanMenu>("CaravanMenu", canvas.transform, false);
		caravans.gameObject.AddComponent<Image>();
		// The route content sits under the scroll rect so that long routes scroll.
		caravans.contentTransform.SetParent(caravans.scrollableRect.transform, false);
		caravans.menu = Add<GamepadMultiRowMenu>(caravans.gameObject);
		caravans.menu.hideOnMinimize = false;
		// The menu's selection indicator is moved into the content and also serves as the editor's
		// selector.
		caravans.menu.selectionIndicator.SetParent(caravans.contentTransform, false);
		caravans.selector = caravans.menu.selectionIndicator.gameObject;
		caravans.selector.AddComponent<Selector>();
		// Moving up or down in the editor calls AdjustElement.
		caravans.menu.onUpButton.AddListener(caravans.AdjustElement);
		caravans.menu.onDownButton.AddListener(caravans.AdjustElement);
		// Each row kind the editor builds comes from its own row template.
		caravans.actionButtonTemplate = RowPrefab("ActionButton");
		caravans.actionButtonTemplate.AddComponent<CaravanHintButton>();
		caravans.newObjectiveButtonTemplate = RowPrefab("NewObjectiveButton");
		caravans.navMenuButtonTemplate = RowPrefab("QuickNavButton");
		caravans.dayButtonTemplate = RowPrefab("DayButton");
		Component<Image>("Day", caravans.dayButtonTemplate.transform);
		caravans.caravanNoteTemplate = RowPrefab("Note");
		Button existing = Prefab<Button>("ExistingAction");
		existing.gameObject.AddComponent<Image>();
		// The MultirowMenuButton points back at the same Button, so menu navigation can select it.
		existing.gameObject.AddComponent<MultirowMenuButton>().button = existing;
		CaravanActionButton action = Add<CaravanActionButton>(existing.gameObject);
		caravans.existingActionTemplate = existing.gameObject;
		// Each existing action row has add and remove buttons wired to the CaravanActionButton on
		// that row.
		action.addButton.onClick.AddListener(action.Add);
		action.removeButton.onClick.AddListener(action.Remove);
		caravans.priceComparer = prices;
		caravans.containerControls = containers;
		return caravans;
	}

	/// <summary>A map event prefab: an icon with a trigger box of the side given.</summary>
	private static T MapEvent<T>(string name, float side) where T : MapRandomEvent
	{
		GameObject prefab = Prefab<Image>(name).gameObject;
		T mapEvent = prefab.AddComponent<T>();
		// The event's icon is the Image that the prefab was made with.
		mapEvent.icon = prefab.GetComponent<Image>();
		mapEvent.collider = prefab.AddComponent<BoxCollider2D>();
		// The box is a trigger whose sides both equal side.
		mapEvent.collider.isTrigger = true;
		mapEvent.collider.size = new Vector2(side, side);
		return Add<T>(prefab);
	}

	private static ResourceGatherEvent Crate(string name, string resource)
	{
		// Crates use a 40-wide trigger box and name the resource key they give.
		ResourceGatherEvent crate = MapEvent<ResourceGatherEvent>(name, 40);
		crate.res_key = resource;
		// Crates get a charge range from 2 to 5.
		crate.minCharge = 2;
		crate.maxCharge = 5;
		return crate;
	}}
