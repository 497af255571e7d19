using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>The island scene (MapScene) pieces that goals and puzzles (jobs 20–22) run through, built as the scene file holds them.</summary>
public abstract class IslandPuzzleTest : GameTest, ObserverEngine.ObserverListener
{
	protected LocalMapScene scene;
	protected readonly List<string> gameState = new List<string>();
	private bool listening;

	public void Receive(ObserverEngine.ObserverMessage message) => gameState.Add(message.key);

	/// <summary>A new game with the goal on a seeded 10×10 map, the tutorial done.</summary>
	protected GameSession StartGame(Wincondition goal, int seed = 3)
	{
		UnityEngine.Random.InitState(seed);
		Profile profile = Profile.getInstance();
		profile.PrepareNewSession(0, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true, 1, false));
		profile.activeSession.AssignMap(MapGenerator.Generate(10, 10, new GameMap.MapSettings { wincondition = goal }));
		profile.activeSession.SetStep(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY, false);
		profile.activeSession.gameStarted = true;
		if (!listening) SingletonTemplate<ObserverEngine>.instance.AddListener("GAME_STATE", this);
		listening = true;
		return profile.activeSession;
	}

	/// <summary>The ship docked at the island holding the building: the island scene with one object per tile; returns that tile.</summary>
	protected IslandTileStruct Dock(string building)
	{
		GameSession s = Session;
		IslandMapStruct island = s.currentMap.getIslandsWithBuilding(building)[0];
		s.islandId = island.islandId;
		s.getPlayerShip().docked = true;
		Add<Camera>("Main Camera").tag = "MainCamera";
		if (!MusicHandler.currentHandler) Add<MusicHandler>();
		if (!MusicHolder.instance) Add<MusicHolder>();
		Add<MenuManager>();
		Add<EffectDirector>();
		Add<ToastPanel>();
		Add<FactionPanel>();
		Add<UILookup>();
		Add<BuildingInteractionMenu>();
		Add<Image>("ResourceHolder");
		CarrotMinigameMenu carrotMenu = Add<CarrotMinigameMenu>();
		carrotMenu.buttons = new Button[4];
		carrotMenu.noteSprites = new Image[4];
		for (int i = 0; i < 4; i++)
		{
			carrotMenu.buttons[i] = Add<Button>();
			carrotMenu.noteSprites[i] = Add<Image>();
		}
		scene = Add<LocalMapScene>(active: false);
		LocalMapScene.instance = scene;
		scene.sceneControls = Add<ResourceGatheringSceneControls>(active: false);
		scene.sceneControls.bottomActionMenu = Add<BottomActionMenu>("BottomMenu");
		scene.sceneControls.tutorialIntroMenu = Add<IntroDialogMenu>(active: false);
		scene.sceneControls.shipInfoMenu = Add<ShipInfoMenu>(active: false);
		scene.itemMenu = Add<ItemGainedMenu>(active: false);
		scene.campaignVictoryMenu = Add<CampaignVictoryMenu>(active: false);
		scene.campaignVictoryMenu.endingTextQuotes = new[] { "ending_1" };
		scene.dockingShip = Add<Docking>(active: false);
		scene.sheet = Sheet();
		scene.spellPlayMenu = Add<SpellPlaying>(active: false);
		scene.spellPlayMenu.colorCodes = new[] { Color.red, Color.green, Color.blue, Color.yellow };
		scene.spellPlayMenu.noteClips = new[] { new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip() };
		scene.spellPlayMenu.sheet = Sheet();
		scene.islandRenderer = Add<IslandRenderer>(active: false);
		scene.islandRenderer.islandList = new List<GameObject>();
		foreach (IslandTileStruct tile in island.tiles)
		{
			GameObject tileObject = new GameObject(tile.buildingType);
			BuildingInteractionIcon icon = Add<BuildingInteractionIcon>();
			icon.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite();
			icon.transform.SetParent(tileObject.transform);
			icon.Init(tile);
			scene.islandRenderer.islandList.Add(tileObject);
		}
		return island.GetFirstTileWithType(building);
	}

	private static SoundSheet Sheet()
	{
		SoundSheet sheet = Add<SoundSheet>(active: false);
		sheet.notePrefab.AddComponent<Image>();
		return sheet;
	}

	/// <summary>Puts a component on the tile's object, its inspector fields filled.</summary>
	protected T OnTile<T>(IslandTileStruct tile) where T : Component
	{
		return (T)Fill(scene.islandRenderer.islandList[tile.tileId].AddComponent<T>());
	}

	/// <summary>An animation that plays once (4 frames) and then hides its object, the way the tile animations are set up.</summary>
	protected static BasicAnimation Anim(UnityAction onDone = null)
	{
		BasicAnimation anim = Add<BasicAnimation>(active: false);
		anim.gameObject.AddComponent<SpriteRenderer>();
		anim.animationParts = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		anim.animTime = 0.05f;
		anim.loop = anim.returnOnFinish = false;
		anim.disableGameObjectOnFinish = true;
		anim.enabled = false;
		if (onDone != null) anim.onAnimationDone.AddListener(onDone);
		anim.gameObject.SetActive(true);
		return anim;
	}

	/// <summary>The player picks the building's option that runs this method (or only looks for it); false when the building does not offer it.</summary>
	protected static bool Press(IslandTileStruct tile, string method, bool run = true)
	{
		foreach (BuildingProcessor.BuildingOption option in BuildingProcessorFactory.GetTileProcessor(tile).getBuildingOptions().options)
		{
			if (option.clickCallback?.Method.Name != method) continue;
			if (run) option.clickCallback();
			Frames(2);
			return true;
		}
		return false;
	}

	/// <summary>The player plays the notes on the minigame buttons, waiting between notes as long as the song holds.</summary>
	protected static void PlayNotes(IEnumerable<int> notes, int framesBetween = 1)
	{
		foreach (int note in notes)
		{
			CarrotMinigameMenu.carrotMenu.ButtonPress(note);
			Frames(framesBetween);
		}
	}

	/// <summary>A new object holding the component, its inspector fields (art, texts, images, buttons, menus) filled with blank stand-ins; Awake runs once filled.</summary>
	protected static T Add<T>(string name = null, bool active = true) where T : Component
	{
		GameObject go = new GameObject(name ?? typeof(T).Name);
		go.SetActive(false);
		T component = go.AddComponent<T>();
		if (!(component is Graphic) && !(component is Renderer)) go.AddComponent<Image>();
		Fill(component);
		go.SetActive(active);
		return component;
	}

	private static Component Fill(Component component)
	{
		if (component is GamepadMultiRowMenu menu) menu.rows = new GamepadMultiRowMenu.ButtonRow[0];
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			object value = field.GetValue(component);
			if (value != null && !(value is UnityEngine.Object o && !o)) continue;
			Type t = field.FieldType;
			if (t == component.GetType()) continue;
			if (t == typeof(GameObject)) value = new GameObject(field.Name);
			else if (t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(UnityEvent)) value = Activator.CreateInstance(t);
			else if (t == typeof(Sprite[])) value = new[] { new Sprite() };
			else if (t == typeof(AudioClip[])) value = new[] { new AudioClip() };
			else if (typeof(Transform).IsAssignableFrom(t)) value = new GameObject(field.Name).transform;
			else if (t == typeof(AudioSource)) value = component.gameObject.AddComponent<AudioSource>();
			else if (typeof(Graphic).IsAssignableFrom(t) || typeof(Selectable).IsAssignableFrom(t) || typeof(Renderer).IsAssignableFrom(t)
				|| t == typeof(GamepadMultiRowMenu) || t == typeof(CharacterPortrait) || t == typeof(GraduallyFillingText))
				value = typeof(IslandPuzzleTest).GetMethod(nameof(Add), BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(t).Invoke(null, new object[] { field.Name, true });
			else continue;
			field.SetValue(component, value);
		}
		return component;
	}
}
