using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A started campaign docked at an island: the island scene (MapScene) objects the jobs use, built as the engine would load them.
/// LocalMapScene's own Awake (docking, job 4) is not run: its object stays inactive, the instance is set and the island drawn by its IslandRenderer.</summary>
public abstract class TradeIslandTest : GameTest
{
	protected LocalMapScene scene;
	protected ResourceGatheringSceneControls controls;
	protected ContainerControls containers;
	protected IslandMapStruct island;
	private Transform prefabs;

	protected static void StartCampaign(int seed = 3)
	{
		UnityEngine.Random.InitState(seed);
		Profile profile = Profile.getInstance();
		GameMap.MapSettings settings = new GameMap.MapSettings();
		settings.wincondition = new MultipleConditions(4);
		profile.PrepareNewSession(0, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true, 1, false));
		profile.activeSession.AssignMap(MapGenerator.Generate(10, 10, settings));
		profile.activeSession.SetStep(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY, false);
		profile.activeSession.gameStarted = true;
	}

	/// <summary>Docks the player's ship at the first island with the building and builds the island scene.</summary>
	protected IslandTileStruct Dock(string building)
	{
		island = Session.currentMap.islands.First(i => i.HasTile(building));
		Session.islandId = island.islandId;
		Session.getPlayerShip().mapPosition = island.mapPos;
		island.visited = true;
		BuildScene();
		return island.GetFirstTileWithType(building);
	}

	private void BuildScene()
	{
		DG.Tweening.DOTween.Clear();
		Engine.BeginScene("MapScene");
		prefabs = Obj("Prefabs", null, false).transform;
		Make<Camera>("Main Camera").tag = "MainCamera";
		ResourceLoader loader = Make<ResourceLoader>("ResourceLoader");
		loader.defaultResources = GameTest.ResourceDefinitions();
		Make<MenuManager>("MenuManager");
		if (MusicHandler.currentHandler == null) Make<MusicHandler>("MusicHandler");
		if (MusicHolder.instance == null) Make<MusicHolder>("MusicHolder");
		Transform canvas = Make<Canvas>("Canvas").transform;
		EffectDirector effects = Make<EffectDirector>("EffectDirector", canvas);
		effects.flyingTextPrefab = Prefab<FlyUpText>("FlyingText").gameObject;
		effects.uiSmallBurstParticlePrefab = Prefab<BurstParticle>("Burst").gameObject;
		Make<ToastPanel>("Toast", canvas);
		Make<FactionPanel>("FactionPanel", canvas);
		Make<ModalMenu>("ModalMenu", canvas);
		BuildingInteractionMenu menu = Make<BuildingInteractionMenu>("BuildingInteractionMenu", canvas);
		menu.gameObject.AddComponent<Image>();
		menu.optionPrefab = Prefab<BuildingOptionUI>("Option").gameObject;
		menu.optionPrefab.AddComponent<Button>();
		menu.blankTextPrefab = Prefab<TextMeshProUGUI>("Blank").gameObject;
		menu.leftBorder = Make<RawImage>("Left", menu.transform).transform as RectTransform;
		menu.rightBorder = Make<RawImage>("Right", menu.transform).transform as RectTransform;
		menu.producedGoods = Make<ProductionBuildingDisplay>("Goods", Obj("GoodsPanel", menu.transform).transform);
		menu.characterPortrait = Make<CharacterPortrait>("Portrait", menu.transform);

		scene = Make<LocalMapScene>("LocalMapScene", null, false);
		LocalMapScene.instance = scene;
		scene.tradePostInfoDisplay = Make<TradePostMapSceneInfoDisplay>("TradePostInfo", scene.transform).gameObject;
		scene.crewRenderer = Make<CrewRenderer>("Crew");
		scene.crewRenderer.humanPrefab = Person<Human>("Human");
		scene.crewRenderer.cratePrefab = Prefab<SpriteRenderer>("Crate").gameObject;
		scene.crewRenderer.customerPrefabs = new[] { Person<Customer>("Customer") };
		Fill(scene.crewRenderer.customerPrefabs[0].AddComponent<BasicAnimation>()).returnOnFinish = false;
		scene.dockingShip = Make<Docking>("DockingShip");
		scene.islandRenderer = Make<IslandRenderer>("IslandRenderer");
		scene.islandRenderer.waypointConnector = Make<MultipathConnector>("Paths");
		scene.islandRenderer.bridgeVariations = Enumerable.Repeat(Prefab<SpriteRenderer>("Bridge").gameObject, 8).ToArray();
		scene.islandRenderer.possibleIslandSprites = island.tiles.Select(t => new IslandRenderer.IslandDisplay { buildingType = t.buildingType, buildingDisplay = new[] { Building(t.buildingType) } }).ToArray();
		scene.islandRenderer.Init(island);
		scene.islandRenderer.waypointConnector.connectedPaths.Insert(0, Paths(scene.dockingShip.gameObject, ""));

		controls = Make<ResourceGatheringSceneControls>("SceneControls", canvas);
		scene.sceneControls = controls;
		controls.mainCanvas = canvas.GetComponent<Canvas>();
		controls.shipInfoMenu = Make<ShipInfoMenu>("ShipInfo", canvas);
		controls.selectedBuildingDisplay = Make<CurrentBuildingInfoDisplay>("BuildingInfo", canvas);
		controls.bottomActionMenu = Make<BottomActionMenu>("BottomMenu", canvas);
		controls.bottomActionMenu.manageIslandButton.gameObject.AddComponent<Image>();
		controls.ffButton.gameObject.AddComponent<Image>();
		controls.priceComparer = Comparer(canvas);
		controls.mapWindow = Make<MapWindow>("MapWindow", canvas, false);
		containers = controls.containerControls = Make<ContainerControls>("ContainerControls", canvas);
		containers.resourceAssets = loader;
		containers.exchangeInfo = Make<StorageTooltip>("ExchangeInfo", canvas);
		containers.normalContainerPrefab = ContainerPrefab("Container");
		containers.exchangeContainerPrefab = ContainerPrefab("ExchangeContainer");
		PriceSetter setter = Make<PriceSetter>("PriceSetter", canvas);
		setter.menu = containers.priceSetter = Fill(setter.gameObject.AddComponent<GamepadMultiRowMenu>());
		Engine.EndScene();
		Frames(2);
	}

	/// <summary>An island tile as drawn: sprite, walking paths, interaction icon, and the behaviour its building carries.</summary>
	private GameObject Building(string type)
	{
		GameObject b = Prefab<SpriteRenderer>(type).gameObject;
		b.AddComponent<BuildingCoordinateAdjuster>();
		Make<BuildingInteractionIcon>("Icon", b.transform).gameObject.AddComponent<SpriteRenderer>();
		if (type == "coldwild_tradepost") Fill(b.AddComponent<TradePost>());
		if (type != "coldwild_market") Paths(b, "");
		else
		{
			WaypointPathHolder paths = Paths(b, "", "npc1", "npc2");
			CrateStorage crates = Fill(b.AddComponent<CrateStorage>());
			crates.cratesPerRow = 4;
			crates.activeWaypoint = paths.GetPath("").pathWaypoints[0];
			paths.GetPath("npc2").pathWaypoints[0] = Fill(b.AddComponent<Market>()).tradeWaypoint = paths.GetPath("npc1").pathWaypoints[0];
		}
		return b;
	}

	private WaypointPathHolder Paths(GameObject owner, params string[] names)
	{
		WaypointPathHolder holder = owner.AddComponent<WaypointPathHolder>();
		holder.paths = names.Select(n => Make<WaypointPath>(n, owner.transform)).ToList();
		foreach (WaypointPath p in holder.paths)
		{
			p.pathName = p.name;
			p.pathWaypoints = new System.Collections.Generic.List<Waypoint> { Make<Waypoint>("Waypoint", p.transform) };
		}
		return holder;
	}

	private GameObject Person<T>(string name) where T : Component
	{
		GameObject p = Prefab<SpriteRenderer>(name).gameObject;
		p.AddComponent<Human>();
		p.AddComponent<WaypointFollower>();
		if (typeof(T) != typeof(Human)) Fill(p.AddComponent<T>());
		return p;
	}

	private GameObject ContainerPrefab(string name)
	{
		GameObject c = Obj(name, prefabs);
		c.AddComponent<Image>();
		GamepadMultiRowMenu menu = Fill(c.AddComponent<GamepadMultiRowMenu>());
		menu.hideOnMinimize = false;
		ResourceContainerUI ui = c.AddComponent<ResourceContainerUI>();
		ui.containerMenu = menu;
		ui.resourceSlotPrefab = Prefab<ResourceSlotUI>("Slot").gameObject;
		ui.resourceSlotPrefab.AddComponent<Image>();
		ui.resourceSlotPrefab.AddComponent<Button>();
		Fill(ui);
		Fill(c.AddComponent<TradePendingContainer>());
		return c;
	}

	private PriceComparer Comparer(Transform canvas)
	{
		PriceComparer comparer = Make<PriceComparer>("PriceComparer", canvas, false);
		comparer.gameObject.AddComponent<Image>();
		Obj("Panel", comparer.menu.transform).transform.SetSiblingIndex(0);
		comparer.cityNamePrefab = Prefab<Button>("CityName").gameObject;
		comparer.cityNamePrefab.AddComponent<UnityEngine.EventSystems.EventTrigger>();
		Make<TextMeshProUGUI>("Text", comparer.cityNamePrefab.transform);
		comparer.cityDistancePrefab = Prefab<TextMeshProUGUI>("Distance").gameObject;
		comparer.priceInfoPrefab = Prefab<Image>("Price").gameObject;
		comparer.dayInfoPrefab = Prefab<Image>("Day").gameObject;
		comparer.resourceIconPrefab = Prefab<Image>("Icon").gameObject;
		comparer.resourceIconPrefab.AddComponent<Button>();
		Make<Image>("Image", comparer.resourceIconPrefab.transform);
		return comparer;
	}

	#region Building blocks
	protected static GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	private T Prefab<T>(string name) where T : Component => Make<T>(name, prefabs);

	/// <summary>A new object with the component, its empty inspector fields of engine types filled with placeholders.</summary>
	protected static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		return Fill(Obj(name, parent, active).AddComponent<T>());
	}

	protected static T Fill<T>(T component, int depth = 0) where T : Component
	{
		for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component) && type != null; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				Type ft = field.FieldType;
				if (field.GetValue(component) != null || depth > 2) continue;
				object value = null;
				if (ft == typeof(GameObject)) value = Obj(field.Name, component.transform);
				else if (ft == typeof(Sprite) || ft == typeof(AudioClip) || ft == typeof(Material)) value = Activator.CreateInstance(ft);
				else if (typeof(Transform).IsAssignableFrom(ft)) value = Obj(field.Name, component.transform).transform;
				else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && (ft.Assembly == typeof(GameObject).Assembly || ft == typeof(GamepadMultiRowMenu)))
					value = Fill(Obj(field.Name, component.transform).AddComponent(ft), depth + 1);
				else if (ft.IsArray)
				{
					Type e = ft.GetElementType();
					Array items = Array.CreateInstance(e, e == typeof(Sprite) || e == typeof(AudioClip) ? 8 : 0);
					for (int i = 0; i < items.Length; i++) items.SetValue(Activator.CreateInstance(e), i);
					value = items;
				}
				else if (typeof(IList).IsAssignableFrom(ft) && ft.IsGenericType) value = Activator.CreateInstance(ft);
				if (value != null) field.SetValue(component, value);
			}
		}
		if (component is GamepadMultiRowMenu menu) Fill(menu.selectionIndicator.gameObject.AddComponent<Selector>());
		return component;
	}

	/// <summary>The open container window that shows the container.</summary>
	protected static ResourceContainerUI Window(ResourceContainer container)
	{
		return UnityEngine.Object.FindObjectsOfType<ResourceContainerUI>().Last(u => u.currentContainer == container);
	}

	/// <summary>Opens the building's menu, as its icon does, and picks the option whose action has the name (lambdas: the method they sit in).</summary>
	protected static void Choose(IslandTileStruct tile, string action)
	{
		BuildingProcessor.BuildingOptionList options = BuildingProcessorFactory.GetTileProcessor(tile).getBuildingOptions();
		BuildingInteractionMenu.activeMenu.Init(options);
		Frames(30);
		options.options.First(o => o.clickCallback != null && o.clickCallback.Method.Name.Contains(action)).clickCallback();
		Frames(30);
	}

	protected static bool Offers(IslandTileStruct tile, string action)
	{
		return BuildingProcessorFactory.GetTileProcessor(tile).getBuildingOptions().options.Exists(o => o.clickCallback != null && o.clickCallback.Method.Name.Contains(action));
	}

	protected static int Gold => Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
	#endregion
}
