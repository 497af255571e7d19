using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Job04SailingTests : GameTest, ObserverEngine.ObserverListener
{
	string gameState;

	public void Receive(ObserverEngine.ObserverMessage message) => gameState = message.key;

	static GameObject prefabs;

	static T Make<T>(string name, Transform parent = null) where T : Component
	{
		T component = new GameObject(name).AddComponent<T>();
		component.transform.SetParent(parent);
		return component;
	}

	/// <summary>A prefab: an object kept out of play, as Unity keeps prefabs out of the scene.</summary>
	internal static GameObject Prefab(string name, params System.Type[] components)
	{
		GameObject prefab = new GameObject(name, components);
		prefab.transform.SetParent(prefabs.transform);
		return prefab;
	}

	/// <summary>The navigation scene: the map window with the objects it uses (inspector sets more), one map point per island as Show places them, opened and played one frame.</summary>
	internal static MapWindow NavigationScene(System.Action<MapWindow> inspector = null)
	{
		ResourceLoader.Resource[] resources = ResourceLoader.activeLoader.defaultResources;
		Engine.BeginScene("NavigationScene");
		Make<ResourceLoader>("ResourceLoader").defaultResources = resources;
		prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		if (MusicHandler.currentHandler == null) Make<MusicHandler>("Music").musicSource = Make<AudioSource>("Source");
		(MusicHolder.instance != null ? MusicHolder.instance : Make<MusicHolder>("MusicHolder")).mapEventStorm = new[] { new AudioClip() };
		Make<MenuManager>("MenuManager");
		Make<AmbientPlayer>("Ambient");
		Make<ToastPanel>("Toast").messageText = Make<TextMeshProUGUI>("Text");
		EffectDirector effects = Make<EffectDirector>("Effects");
		effects.uiEffectHolder = new GameObject("EffectHolder");
		effects.gainedResourcePrefab = Prefab("Gained", typeof(Image));
		effects.uiSmallBurstParticlePrefab = Prefab("Burst", typeof(Image), typeof(BurstParticle));
		UILookup lookup = Make<UILookup>("UILookup");
		lookup.caravanColors = new Color[] { Color.red, Color.green };
		lookup.caravanSprites = new Sprite[] { new Sprite(), new Sprite() };
		MapWindow window = Make<MapWindow>("MapWindow", new GameObject("Canvas", typeof(Canvas), typeof(CanvasScaler)).transform);
		window.mainCanvas = window.transform.parent.GetComponent<Canvas>();
		window.mapWindow = window.transform as RectTransform;
		window.mapDisplay = window.tileContainer = window.mapPointOverlayContainer = window.fogOverlayContainer = window.caravanOverlayContainer = Make<RectTransform>("Map", window.transform);
		window.tilePrefabs = Enumerable.Repeat(Prefab("Tile", typeof(UIMapTile)), 12).ToArray();
		window.leftBorderPrefab = window.bottomBorderPrefab = window.cornerPrefab = window.notVisitedYetPrefab = Prefab("Border");
		window.visitButton = Make<Button>("Visit");
		window.visitButton.image = window.visitButton.gameObject.AddComponent<Image>();
		window.towButton = Make<Button>("Tow");
		window.towButton.gameObject.SetActive(false);
		window.towButtonText = Make<TextMeshProUGUI>("TowText");
		window.ffButton = new GameObject("FF");
		window.islandInfoDisplay = new GameObject("Info", typeof(Image)).AddComponent<IslandDescriptor>();
		window.islandInfoDisplay.scrollableRect = Make<ScrollRect>("Scroll", window.islandInfoDisplay.transform);
		window.islandInfoDisplay.islandDescriptorTransform = window.islandInfoDisplay.scrollableRect.transform as RectTransform;
		window.islandInfoDisplay.buildingHeader = new GameObject("Header");
		window.islandInfoDisplay.islandName = Make<TextMeshProUGUI>("Name");
		window.islandSelector = Make<Image>("Selector");
		window.eventInteractButton = Make<Button>("Interact", window.mapDisplay);
		window.eventInteractButton.gameObject.SetActive(false);
		EventInteractionButton interact = window.eventInteractButton.gameObject.AddComponent<EventInteractionButton>();
		interact.progressFill = window.eventInteractButton.gameObject.AddComponent<Image>();
		interact.button = window.eventInteractButton;
		interact.actionText = Make<TextMeshProUGUI>("Action");
		window.shipImage = Make<Image>("Ship", window.mapDisplay);
		window.shipImage.gameObject.AddComponent<Revealer>();
		window.shipImage.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(20, 20);
		window.shipImage.gameObject.tag = "ship";
		window.playerPathRenderer = Make<AnimatedLineRenderer>("Path");
		window.playerPathRenderer.pointPrefab = Prefab("Point", typeof(Image), typeof(ScalePing));
		window.caravanLineRendererPrefab = Prefab("Route", typeof(AnimatedLineRenderer));
		window.caravanLineRendererPrefab.GetComponent<AnimatedLineRenderer>().pointPrefab = window.playerPathRenderer.pointPrefab;
		window.caravanShipPrefab = Prefab("Caravan", typeof(Image), typeof(CaravanMapShip));
		window.eventFactory = Make<EventFactory>("Events");
		window.eventFactory.maxActiveEvents = 0;
		inspector?.Invoke(window);
		Engine.EndScene();
		foreach (IslandMapStruct island in Session.currentMap.islands)
		{
			window.islands.Add(Make<RectTransform>(island.name, window.mapDisplay).gameObject);
			(window.islands.Last().transform as RectTransform).anchoredPosition = island.mapPos;
		}
		window.messageYIndex = new int[window.islands.Count];
		window.shipImage.rectTransform.anchoredPosition = Session.getPlayerShip().mapPosition;
		window.UpdateCaravanInfo(true);
		MenuManager.AttemptOpen(window, true);
		Frames(1);
		return window;
	}

	/// <summary>A new game on a 6x6 map rolled from the seed, as a fresh profile starts it.</summary>
	internal static void NewGame(int seed)
	{
		UnityEngine.Random.InitState(seed);
		Profile.getInstance().PrepareNewSession(0, false, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true, 1, false));
	}

	internal static void FramesUntil(System.Func<bool> done, int max = 2000)
	{
		for (int i = 0; i < max && !done(); i++) Frames(1);
	}

	[Fact]
	public void Fast_forward_and_sailing_burn_fuel_and_time_at_the_ship_speed_and_a_visit_docks_at_the_island()
	{
		NewGame(41);
		ShipData ship = Session.getPlayerShip();
		MapWindow window = NavigationScene();

		float fuel = ship.currentFuel, perSecond = ship.getFuelConsumptionPerSecond(Profile.getInstance());
		window.FFEnable();
		Frames(151);
		window.FFDisable();
		Assert.Equal(1, Session.timer.day);
		Assert.Equal(fuel - perSecond * 151 * 4 / 60f, ship.currentFuel, 2);

		IslandMapStruct target = Session.currentMap.islands.First(i => !i.visited && Vector2.Distance(i.mapPos, ship.mapPosition) > 300);
		window.OnIslandClick(target.islandId);
		Vector2 start = window.shipImage.rectTransform.anchoredPosition;
		fuel = ship.currentFuel;
		Frames(60);
		Assert.Equal(ship.shipSpeed, Vector2.Distance(start, window.shipImage.rectTransform.anchoredPosition), 0);
		Assert.Equal(fuel - perSecond, ship.currentFuel, 2);
		ship.InstallAddon(0, ShipData.SHIP_ADDON.SAILS);
		start = window.shipImage.rectTransform.anchoredPosition;
		Frames(60);
		Assert.Equal(ship.shipSpeed * 1.25f, Vector2.Distance(start, window.shipImage.rectTransform.anchoredPosition), 0);

		FramesUntil(() => !window.playerPathRenderer.gameObject.activeSelf);
		window.OnMapPointEntry(target.islandId);
		Frames(1);
		Assert.True(window.visitButton.gameObject.activeSelf);
		window.ConfirmVisit();
		Frames(2);
		Assert.Equal("MapScene", Engine.requestedScene);
		Assert.Equal(target.islandId, Session.islandId);
		Assert.True(target.visited);
	}

	[Fact]
	public void An_empty_tank_draws_batteries_then_a_tow_to_the_nearest_visited_depot_costs_ten_plus_a_tenth_of_the_gold_and_debt_loses()
	{
		NewGame(42);
		ShipData ship = Session.getPlayerShip();
		IslandMapStruct depot = Session.currentMap.islands.First(i => i.HasTile("coldwild_fueldepot") && i != Session.currentMap.capitalIsland);
		depot.visited = true;
		ship.mapPosition = depot.mapPos + new Vector2(30, 0);
		MapWindow window = NavigationScene();
		SingletonTemplate<ObserverEngine>.instance.AddListener("GAME_STATE", this);

		window.OnIslandClick(Session.currentMap.capitalIsland.islandId);
		ship.currentFuel = 0.001f;
		Frames(1);
		Assert.Equal(6, ship.mainShipContainer.CountAmount("res_battery"));
		Assert.Equal(4f, ship.currentFuel, 0);
		ship.mainShipContainer.RemoveItem("res_battery", 6);
		ship.currentFuel = 0.001f;
		Frames(1);
		Assert.False(ship.hasFuel());
		Assert.True(window.towButton.gameObject.activeSelf);

		Session.resources.ChangeMoneyBy(300 - Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		window.TowToPort();
		Assert.Equal(260, Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		FramesUntil(() => Engine.requestedScene != null);
		Assert.Equal("MapScene", Engine.requestedScene);
		Assert.Equal(depot.islandId, Session.islandId);
		Assert.Null(gameState);

		Session.resources.ChangeMoneyBy(5 - 260);
		window.TowToPort();
		Assert.Equal(-5, Session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		Assert.Equal("GAME_DEFEAT", gameState);
	}

	[Fact]
	public void The_fog_clears_within_sight_of_the_ship_a_spyglass_widens_it_and_the_save_keeps_what_was_seen()
	{
		NewGame(43);
		Session.getPlayerShip().InstallAddon(0, ShipData.SHIP_ADDON.SPYGLASS);
		FogOfWar fog = null;
		MapWindow window = NavigationScene(w =>
		{
			w.shipImage.GetComponent<Revealer>().sight = 60;
			fog = w.fogOfWar = new GameObject("Fog").AddComponent<FogOfWar>();
			fog.fogTileTexturePrefab = Prefab("FogTile", typeof(RawImage));
			fog.fogTileContainer = Make<RectTransform>("FogTiles");
			fog.originalTextures = new[] { new FogOfWar.TextureRow { textures = new[] { new Texture2D(198, 198) } } };
			typeof(FogOfWar).GetField("_revealers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(fog, new System.Collections.Generic.List<Revealer> { w.shipImage.GetComponent<Revealer>() });
		});
		window.shipImage.rectTransform.anchoredPosition = new Vector2(400, 500);
		fog.LoadRevealMap(ref Session.currentMap.revealMap);
		Frames(30);

		bool[][] seen = Session.currentMap.revealMap.revealedCoordinates;
		Assert.True(seen[400][500] && seen[400 + 80][500]);
		Assert.False(seen[400 + 100][500] || seen[900][900]);
		Assert.True(window.canSeeIslandInfo(Session.currentMap.islands.First(i => !i.visited).islandId));
		Profile.getInstance().Save(true);
		NewProfile().SetSession(0);
		Assert.True(Session.currentMap.revealMap.revealedCoordinates[480][500]);
		Assert.False(Session.currentMap.revealMap.revealedCoordinates[500][500]);
	}
}
