using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A started campaign with the ship docked at an island, and the island scene's objects as the engine would load them.</summary>
public abstract class DockedIslandTest : GameTest
{
	protected LocalMapScene scene;

	private class Listener : ObserverEngine.ObserverListener
	{
		public readonly List<string> keys = new List<string>();
		public void Receive(ObserverEngine.ObserverMessage message) => keys.Add(message.key);
	}

	protected static List<string> Listen(string channel)
	{
		Listener listener = new Listener();
		SingletonTemplate<ObserverEngine>.instance.AddListener(channel, listener);
		return listener.keys;
	}

	protected static GameSession StartCampaign(int seed = 1)
	{
		UnityEngine.Random.InitState(seed);
		Profile profile = Profile.getInstance();
		GameMap.MapSettings settings = new GameMap.MapSettings();
		settings.wincondition = new MultipleConditions(4);
		profile.PrepareNewSession(0, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true, 1, false));
		profile.activeSession.AssignMap(MapGenerator.Generate(10, 10, settings));
		profile.activeSession.gameStarted = true;
		profile.activeSession.SetStep(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY, false);
		return profile.activeSession;
	}

	protected static IslandMapStruct IslandWith(string buildingType, int biome = -1)
	{
		return Session.currentMap.getIslandsWithBuilding(buildingType, biome)[0];
	}

	/// <summary>Docks at the island and builds its scene: a tile object with a walking path for each building, the menus.</summary>
	protected IslandMapStruct Dock(IslandMapStruct island)
	{
		GameSession session = Session;
		session.islandId = island.islandId;
		island.visited = true;
		session.getPlayerShip().mapPosition = island.mapPos;
		session.getPlayerShip().docked = true;
		if (MusicHandler.currentHandler == null)
		{
			MusicHandler music = new GameObject("MusicHandler").AddComponent<MusicHandler>();
			music.musicSource = music.gameObject.AddComponent<AudioSource>();
		}
		if (MusicHolder.instance == null) Make<MusicHolder>();
		MenuManager.currentManager = Make<MenuManager>();
		Make<ToastPanel>();
		Make<FactionPanel>();
		Make<EffectDirector>().uiSmallBurstParticlePrefab = Make<BurstParticle>(false).gameObject;
		Make<ModalMenu>();
		BuildingInteractionMenu menu = Make<BuildingInteractionMenu>();
		menu.optionPrefab = Make<BuildingOptionUI>(false).gameObject;
		menu.optionPrefab.AddComponent<Button>();
		menu.leftBorder.gameObject.AddComponent<RawImage>();
		GameObject goodsPanel = new GameObject("GoodsPanel");
		goodsPanel.transform.SetParent(menu.transform, false);
		menu.producedGoods.transform.SetParent(goodsPanel.transform, false);
		menu.rightBorder.gameObject.AddComponent<RawImage>();
		Make<TextMeshProUGUI>().transform.SetParent(menu.blankTextPrefab.transform, false);
		Make<UILookup>().glowPrefab.AddComponent<SpriteRenderer>();

		scene = Sleeping<LocalMapScene>();
		LocalMapScene.instance = scene;
		scene.questWindow = Make<QuestOfferWindow>(false);
		scene.letterDisplay = Make<LetterDisplay>(false);
		scene.islandRenderer = Make<IslandRenderer>();
		scene.crewRenderer = Make<CrewRenderer>();
		GameObject human = new GameObject("Customer");
		human.SetActive(false);
		human.AddComponent<SpriteRenderer>();
		human.AddComponent<Human>();
		human.AddComponent<BasicAnimation>();
		human.AddComponent<WaypointFollower>();
		scene.crewRenderer.customerPrefabs = new[] { human };
		scene.dockingShip = Make<Docking>(false);
		scene.islandRenderer.waypointConnector.connectedPaths = new List<WaypointPathHolder> { Path(scene.dockingShip.gameObject) };
		scene.islandRenderer.islandList = new List<GameObject>();
		foreach (IslandTileStruct tile in island.tiles)
		{
			GameObject tileObject = new GameObject(tile.buildingType);
			scene.islandRenderer.waypointConnector.connectedPaths.Add(Path(tileObject));
			GameObject icon = new GameObject("Icon");
			icon.transform.SetParent(tileObject.transform, false);
			icon.AddComponent<SpriteRenderer>();
			icon.AddComponent<BuildingInteractionIcon>().Init(tile);
			scene.islandRenderer.islandList.Add(tileObject);
		}
		ResourceGatheringSceneControls controls = Sleeping<ResourceGatheringSceneControls>();
		ResourceGatheringSceneControls.instance = controls;
		scene.sceneControls = controls;
		controls.shipPurchaseMenu = Make<ShipPurchaseMenu>(false);
		controls.shipUpgradeMenu = Make<ShipModuleUpgradeMenu>(false);
		controls.characterPerkWindow = Make<CharacterSkillWindow>(false);
		controls.bottomActionMenu = Make<BottomActionMenu>(false);
		controls.tutorialIntroMenu = Make<IntroDialogMenu>(false);
		scene.itemMenu = Make<ItemGainedMenu>(false);
		return island;
	}

	private static WaypointPathHolder Path(GameObject owner)
	{
		WaypointPathHolder holder = owner.AddComponent<WaypointPathHolder>();
		WaypointPath path = owner.AddComponent<WaypointPath>();
		path.pathWaypoints = new List<Waypoint> { new GameObject("Waypoint").AddComponent<Waypoint>() };
		holder.paths = new List<WaypointPath> { path };
		return holder;
	}

	protected static T Processor<T>(string buildingType) where T : class
	{
		return BuildingProcessorFactory.GetTileProcessor(Session.currentMap.islands[Session.islandId].GetFirstTileWithType(buildingType)) as T;
	}

	/// <summary>Opens the building's menu and presses an option as the player would (quest completions come first), playing the tweens.</summary>
	protected static void Choose(BuildingProcessor.BuildingInteractor processor, string method)
	{
		Choose(processor, options => options.FindIndex(o => o.clickCallback != null && o.clickCallback.Method.Name == method));
	}

	protected static void Choose(BuildingProcessor.BuildingInteractor processor, int index)
	{
		Choose(processor, options => index);
	}

	protected static void Choose(BuildingProcessor.BuildingInteractor processor, Func<List<BuildingProcessor.BuildingOption>, int> which)
	{
		BuildingProcessor.BuildingOptionList options = processor.getBuildingOptions();
		BuildingInteractionMenu.activeMenu.Init(options);
		Frames(2);
		int index = which(options.options);
		Xunit.Assert.True(index >= 0 && options.options[index].clickCallback != null, "no such option");
		options.options[index].clickCallback();
		Frames(3);
	}

	// its Awake would build the whole island; the tests set its static instance instead
	private static T Sleeping<T>() where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	/// <summary>A behaviour with its inspector fields filled: texts, images, buttons, child menus, blank art.</summary>
	protected static T Make<T>(bool active = true) where T : Component => (T)Make(typeof(T), null, active, 2);

	private static Component Make(Type type, Transform parent, bool active, int depth)
	{
		GameObject go = new GameObject(type.Name);
		go.transform.SetParent(parent, false);
		go.SetActive(false);
		if (!typeof(Graphic).IsAssignableFrom(type)) go.AddComponent<Image>();
		Component component = go.GetComponent(type) ?? go.AddComponent(type);
		foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			Type ft = field.FieldType;
			if (field.GetValue(component) != null) continue;
			if (ft == typeof(string)) field.SetValue(component, string.Empty);
			else if (ft == typeof(Sprite) || ft == typeof(AudioClip)) field.SetValue(component, Activator.CreateInstance(ft));
			else if (ft == typeof(Sprite[]) || ft == typeof(AudioClip[]))
			{
				Array array = Array.CreateInstance(ft.GetElementType(), 1);
				array.SetValue(Activator.CreateInstance(ft.GetElementType()), 0);
				field.SetValue(component, array);
			}
			else if (ft == typeof(GameObject))
			{
				GameObject child = new GameObject(field.Name);
				child.transform.SetParent(go.transform, false);
				child.AddComponent<Image>();
				field.SetValue(component, child);
			}
			else if (ft.IsArray) field.SetValue(component, Array.CreateInstance(ft.GetElementType(), 0));
			else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(component, Activator.CreateInstance(ft));
			else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && (ft.Namespace != null || depth > 0))
				field.SetValue(component, Make(ft == typeof(Transform) ? typeof(RectTransform) : ft, go.transform, true, depth - 1));
		}
		if (component is GamepadMultiRowMenu menu) menu.selectionIndicator.gameObject.AddComponent<Selector>();
		go.SetActive(active);
		return component;
	}
}
