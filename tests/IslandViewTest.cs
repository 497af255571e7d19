using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static IslandMapStruct;
using static ShipData;

/// <summary>The island view (MapScene) as the engine would load it, art blank; prefabs wait under an inactive holder. Fails on exceptions the engine logs.</summary>
public abstract class IslandViewTest : GameTest, IDisposable
{
	private readonly TextWriter console = Console.Out;
	private readonly StringWriter log = new StringWriter();
	private static GameObject prefabs;
	protected LocalMapScene scene;

	protected IslandViewTest() => Console.SetOut(log);

	void IDisposable.Dispose()
	{
		Console.SetOut(console);
		Dispose();
		foreach (Transform kept in UnityEngine.Object.FindObjectsOfType<Transform>()) if (kept.parent == null) UnityEngine.Object.DestroyImmediate(kept.gameObject);
	}

	protected void Play(int frames = 60)
	{
		Frames(frames);
		string text = log.ToString();
		int at = text.IndexOf("Error: System.");
		Assert.True(at < 0, at < 0 ? "" : text.Substring(at, Math.Min(800, text.Length - at)));
	}

	protected static ShipData Ship => Session.getPlayerShip();
	protected static IslandMapStruct Island => Session.currentMap.islands[Session.islandId];
	protected static int Gold => Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
	protected static string T(string key) => TranslationHandler.Translate(key);
	protected static string Toast => ToastPanel.activeToastPanel.messageText.text;
	protected static int Cargo(string key) => Ship.mainShipContainer.CountAmount(key);
	protected static void Load(string key, int amount) => Ship.mainShipContainer.Add(key, amount, ResourceLoader.GetMaxStackSize(key));

	protected static T Build<T>(IslandMapStruct island, string key, bool staffed = true) where T : IslandTileStruct
	{
		IslandTileStruct tile = BuildingProcessorFactory.CreateTileStruct(key, 0, island.islandId);
		tile.peopleAssigned = staffed ? tile.peopleToOperate : 0;
		island.AddTile(tile);
		return (T)tile;
	}

	// the day tick of a session's timer reaches the map as MapWindow.Show(..., connectToResourceProduction: true) joins them
	protected static void NewDays(int days)
	{
		if (!SingletonTemplate<ObserverEngine>.instance.listeners.TryGetValue("IN_GAME_DAY_TIMER", out var joined) || !joined.Contains(Session.currentMap))
			Session.currentMap.ConnectToTimeEvents();
		for (int day = 0; day < days; day++) Session.timer.AdvanceByDay();
	}

	// session 0 past the tutorial, its ship at the first island of the type
	protected static IslandMapStruct Dock(IslandType type, bool owned = true)
	{
		Profile.getInstance().SetSession(0);
		Session.SetStep(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY, false);
		Profile.getInstance().islandPurchaseTipShown = true;
		IslandMapStruct island = Session.currentMap.islands.First(i => i.islandType == type);
		if (owned) island.ownership = Ownership.ByPlayer;
		Session.islandId = island.islandId;
		Ship.mapPosition = island.mapPos;
		return island;
	}

	protected static void Campaign()
	{
		UnityEngine.Random.InitState(3);
		Profile.getInstance().PrepareNewSession(0, true, new GameSession.SessionSettings(SHIP_TYPE.STARTER, 150, true));
		Session.AssignMap(MapGenerator.Generate(10, 10, new GameMap.MapSettings { wincondition = new MultipleConditions(4) }));
	}

	protected LocalMapScene OpenIsland(Action<Transform> furnish = null)
	{
		Engine.BeginScene("MapScene");
		(prefabs = new GameObject("Prefabs")).SetActive(false);
		Make<ResourceLoader>("ResourceLoader").defaultResources = GameTest.ResourceDefinitions();
		Make<Camera>("Main Camera").tag = "MainCamera";
		Make<MusicHandler>("MusicHandler").musicSource = Make<AudioSource>("Source");
		Make<MusicHolder>("MusicHolder");
		Make<MenuManager>("MenuManager");
		Make<UILookup>("UILookup").glowPrefab = Prefab<SpriteRenderer>("Glow").gameObject;
		Make<ToastPanel>("Toast");
		Make<AmbientPlayer>("Ambient").gameObject.AddComponent<DictionaryHolder>().AMBIENT_LOOPS = new DictionaryHolder.LoopType[0];
		EffectDirector effects = Make<EffectDirector>("Effects");
		effects.errorHintPrefab = Hint<BasicHint>();
		effects.resourceCostHintPrefab = Hint<ResourceCostHint>();
		Prefab<FlyUpText>("", effects.flyingTextPrefab);
		Prefab<FeedingApple>("", effects.waterPrefab);
		effects.uiBurstParticlePrefab = effects.uiSmallBurstParticlePrefab = effects.uiBurstParticlePrefabNoGlow = Prefab<BurstParticle>("Particle").gameObject;
		scene = Make<LocalMapScene>("LocalMapScene");
		Transform canvas = Make<Canvas>("Canvas").transform;
		Make<ModalMenu>("Modal", canvas);

		BuildingInteractionMenu menu = Make<BuildingInteractionMenu>("BuildingInteractionMenu", canvas);
		menu.gameObject.AddComponent<Image>();
		menu.menuContainer = (menu.menu = Menu("Options", menu.transform)).transform;
		BuildingOptionUI option = Prefab<BuildingOptionUI>("Option");
		option.possibleIcons = new BuildingOptionUI.IconRecord[0];
		menu.optionPrefab = Add<Button>(option.gameObject).gameObject;
		menu.blankTextPrefab = Prefab<TextMeshProUGUI>("Blank").gameObject;
		menu.producedGoods = Make<ProductionBuildingDisplay>("Goods", Make<Image>("GoodsPanel", menu.transform).transform);
		Make<TextMeshProUGUI>("Amount", Prefab<InfoDayDisplay>("", menu.producedGoods.resourceDescPrefab).transform);
		menu.characterPortrait = Make<CharacterPortrait>("Portrait", menu.transform);
		menu.fillingText = Make<GraduallyFillingText>("Text", menu.transform);
		menu.leftBorder.gameObject.AddComponent<RawImage>();
		menu.rightBorder.gameObject.AddComponent<RawImage>();

		ResourceGatheringSceneControls controls = scene.sceneControls = Make<ResourceGatheringSceneControls>("SceneControls", canvas);
		controls.bottomActionMenu = Make<BottomActionMenu>("BottomActionMenu", controls.transform);
		controls.bottomActionMenu.bottomMenu = Menu("Bottom", controls.bottomActionMenu.transform);
		controls.selectedBuildingDisplay = Make<CurrentBuildingInfoDisplay>("BuildingInfo", controls.transform);
		BuildTileMenu build = controls.buildTileMenu = Make<BuildTileMenu>("BuildTileMenu", controls.transform);
		build.gameObject.AddComponent<Image>();
		build.buildingMenu = Menu("Buildings", build.transform);
		build.possibleBuildingButtonImages = new BuildTileMenu.BuildingSpriteStruct[0];
		BuildTileButton button = Prefab<BuildTileButton>("BuildButton");
		button.gameObject.AddComponent<Button>().image = button.buttonImage;
		build.buildingButtonPrefab = Add<MultirowMenuButton>(button.gameObject).gameObject;
		build.gameObject.SetActive(false);

		IslandRenderer islands = scene.islandRenderer = Make<IslandRenderer>("IslandRenderer");
		(islands.waypointConnector = Make<MultipathConnector>("Paths")).connectedPaths = new List<WaypointPathHolder>();
		islands.islandList = new List<GameObject>();
		Bridge bridge = Prefab<Bridge>("Bridge");
		(bridge.sr = bridge.gameObject.AddComponent<SpriteRenderer>()).sprite = new Sprite();
		bridge.buildAnimation = Add<BasicAnimation>(bridge.gameObject);
		islands.bridgeVariations = new[] { bridge.gameObject };
		islands.possibleIslandSprites = typeof(IslandTileStruct).GetFields().Where(f => f.IsLiteral && f.Name.EndsWith("IFICATOR") || f.Name.EndsWith("IFIER"))
			.Select(f => (string)f.GetValue(null)).Concat(new[] { "coldwild_sandpit", "coldwild_hub_statue" }).Distinct()
			.Select(key => new IslandRenderer.IslandDisplay { buildingType = key, buildingDisplay = new[] { Building(key) } }).ToArray();
		scene.crewRenderer = Make<CrewRenderer>("CrewRenderer");
		scene.crewRenderer.humanPrefab = Walker<Human>();
		scene.crewRenderer.customerPrefabs = new[] { Walker<Human>() };
		scene.crewRenderer.captainPrefab = Walker<CaptainFigure>();
		Add<Hat>(Make<SpriteRenderer>("Hat", scene.crewRenderer.captainPrefab.transform).gameObject);
		Docking ship = Prefab<Docking>("Ship");
		ship.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite();
		ship.gameObject.AddComponent<DockedShip>().exitPath = Path(ship.gameObject);
		scene.possibleDockingShips = new[] { new LocalMapScene.DockingShipSelector { dockingShipPrefab = ship.gameObject, dockingShipType = Ship.shipType } };
		scene.backgrounds = scene.cloudLayers = new ParallaxBackground[0];
		furnish?.Invoke(canvas);
		Engine.EndScene();
		Play(1);
		return scene;
	}

	// the player taps a building's interaction icon, then picks an option of its menu by caption
	protected void Tap(IslandTileStruct tile)
	{
		scene.islandRenderer.islandList[tile.tileId].GetComponentInChildren<BuildingInteractionIcon>().OnMouseDown();
		Play(30);
	}

	protected static BuildingOptionUI Option(string caption) => BuildingInteractionMenu.activeMenu.menu.rows.SelectMany(r => r.buttons).Select(b => b.GetComponent<BuildingOptionUI>()).FirstOrDefault(o => o != null && o.caption.text == caption);

	protected void Choose(string caption)
	{
		BuildingOptionUI option = Option(caption);
		Assert.True(option != null, "no option " + caption);
		option.OnClick();
		Play(30);
	}

	// a building: sprite, a walking path whose end is where the crew gathers, interaction icon
	private static GameObject Building(string key)
	{
		SpriteRenderer building = Prefab<SpriteRenderer>(key);
		ResourceGatheringPoint gathering = building.gameObject.AddComponent<ResourceGatheringPoint>();
		gathering.chopWaypoint = Path(building.gameObject).paths[0].pathWaypoints.Last();
		gathering.gatheringSounds = new AudioClip[0];
		gathering.resourcePrefab = Prefab<SpriteRenderer>("Crate").gameObject;
		BuildingInteractionIcon icon = Make<SpriteRenderer>("Icon", building.transform).gameObject.AddComponent<BuildingInteractionIcon>();
		if (key == "coldwild_shipwreck")
		{
			ShipwreckChicken chicken = Add<ShipwreckChicken>(building.gameObject);
			chicken.targetIcon = icon;
			ChickenCharacter chick = Prefab<ChickenCharacter>("Chick");
			chick.canWalk = false;
			chicken.chickenPrefabVariants = new[] { chick.gameObject, chick.gameObject };
		}
		return building.gameObject;
	}

	private static WaypointPathHolder Path(GameObject owner)
	{
		WaypointPath path = owner.AddComponent<WaypointPath>();
		path.pathWaypoints = new List<Waypoint> { Make<Waypoint>("Wp0", owner.transform), Make<Waypoint>("Wp1", owner.transform) };
		WaypointPathHolder holder = owner.AddComponent<WaypointPathHolder>();
		holder.paths = new List<WaypointPath> { path };
		return holder;
	}

	private static GameObject Walker<T>() where T : Component
	{
		GameObject walker = Prefab<SpriteRenderer>(typeof(T).Name).gameObject;
		walker.AddComponent<WaypointFollower>();
		if (typeof(T) != typeof(Human)) walker.AddComponent<T>();
		walker.AddComponent<Human>();
		Add<BasicAnimation>(walker).returnOnFinish = false;
		return walker;
	}

	private static GameObject Hint<T>() where T : BasicHint
	{
		T hint = Prefab<T>("Hint");
		Make<RectTransform>("Frame", hint.transform);
		return hint.gameObject;
	}

	protected static GamepadMultiRowMenu Menu(string name, Transform parent)
	{
		GamepadMultiRowMenu menu = Make<GamepadMultiRowMenu>(name, parent);
		menu.rows = new GamepadMultiRowMenu.ButtonRow[0];
		menu.selectionIndicator = Make<Selector>("Indicator", menu.transform).transform as RectTransform;
		return menu;
	}

	protected static T Prefab<T>(string name, GameObject existing = null) where T : Component
	{
		GameObject go = existing ?? new GameObject(name);
		go.transform.SetParent(prefabs.transform, false);
		return go.GetComponent<T>() ?? Add<T>(go);
	}

	protected static T Make<T>(string name, Transform parent = null) where T : Component => (T)MakeOf(typeof(T), name, parent);

	protected static T Add<T>(GameObject go) where T : Component => (T)Fill(go.AddComponent<T>());

	// fills unset inspector fields of engine types with blank art, children and empty prefabs
	private static Component Fill(Component component)
	{
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			Type type = field.FieldType;
			if (field.GetValue(component) is object set && !(set is UnityEngine.Object o && !o)) continue;
			if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Material)) field.SetValue(component, Activator.CreateInstance(type));
			else if (type == typeof(Sprite[])) field.SetValue(component, new[] { new Sprite() });
			else if (type == typeof(AudioClip[])) field.SetValue(component, new[] { new AudioClip() });
			else if (type == typeof(GameObject)) field.SetValue(component, Prefab<Transform>(field.Name).gameObject);
			else if (typeof(Component).IsAssignableFrom(type) && (type.Namespace ?? "").StartsWith("UnityEngine") || type == typeof(TextMeshProUGUI))
				field.SetValue(component, MakeOf(type, field.Name, component.transform));
		}
		return component;
	}

	protected static Component MakeOf(Type type, string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		if (typeof(Selectable).IsAssignableFrom(type)) go.AddComponent<Image>();
		return go.GetComponent(type) ?? Fill(go.AddComponent(type));
	}
}
