// MapScene, the island view: LocalMapScene, its controls and the menus its buildings open.
using System;
using System.Collections.Generic;
using System.Linq;
using CommandTerminal;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Blocks;
using Cost = ResourceCostHint.ResourceCostRecord;

public static partial class Scenes
{
	/// <summary>The colours of the four notes the carrot, the scrolls and the note sheets use.</summary>
	private static readonly Color[] NOTE_COLORS = { Color.red, Color.green, Color.blue, Color.yellow };

	/// <summary>
	/// The island view. Singletons wake in the order made: UILookup before the island is drawn, LocalMapScene before
	/// ResourceGatheringSceneControls. Menus that wait for a Show are inactive overlays; their gamepad menus are named
	/// after what they show (Options, Dialog, BottomMenu, Journal, Prices, Buildings, Skills, Ships, Modules, Fleet, ...).
	/// </summary>
	private static void Island()
	{
		ResourceLoader loader = Common();
		Lookup();
		Add<DictionaryHolder>(Component<AmbientPlayer>("AmbientPlayer").gameObject);
		if (UnityEngine.Object.FindObjectOfType<MansionTileLoader>() == null) MansionTiles();
		LocalMapScene scene = Component<LocalMapScene>("LocalMapScene");
		Canvas canvas = Component<Canvas>("Canvas");
		Transform ui = canvas.transform;
		Component<EventSystem>("EventSystem");
		Component<ToastPanel>("ToastPanel", ui);
		ModalMenu(ui);
		Component<FactionPanel>("FactionPanel", ui);
		Effects(ui);
		BuildingMenu(ui);
		Carrot(ui);

		scene.islandName = Component<TextMeshProUGUI>("IslandName", ui);
		scene.overlayStorm.SetActive(false);
		scene.giantCloudLayers.SetActive(false);
		scene.tradePostInfoDisplay = TradePostInfo(ui);
		scene.islandRenderer = Renderer(canvas);
		scene.crewRenderer = Crew();
		scene.possibleDockingShips = DockingShips();
		scene.flyingRewardPrefab = Add<SpriteRenderer>(Prefab<FeedingApple>("FlyingReward").gameObject).gameObject;
		scene.questWindow = QuestOffer(ui);
		scene.itemMenu = Overlay<ItemGainedMenu>("ItemGainedMenu", ui);
		scene.itemMenu.choiceMenu = Menu("ItemGained", scene.itemMenu.transform, Button("OK", scene.itemMenu.Hide));
		scene.letterDisplay = Overlay<LetterDisplay>("LetterDisplay", ui);
		scene.letterDisplay.choiceMenu = Menu("Letter", scene.letterDisplay.transform, Button("Close", scene.letterDisplay.Hide));
		scene.gameTip = Overlay<GameTip>("GameTip", ui);
		scene.gameTip.hintMenu = Menu("Tip", scene.gameTip.transform, Button("OK", scene.gameTip.Hide));
		Translated(Component<TextMeshProUGUI>("Text", scene.gameTip.hintMenu.transform), "purchase_island_desc");
		scene.uiNavHelper = Component<UINavHelper>("UINavHelper", ui, false);
		scene.sheet = Sheet("Sheet", ui);
		scene.spellPlayMenu = Component<SpellPlaying>("SpellPlaying", ui, false);
		scene.spellPlayMenu.colorCodes = NOTE_COLORS;
		scene.spellPlayMenu.noteClips = Clips(4);
		scene.spellPlayMenu.sheet = Sheet("SpellSheet", scene.spellPlayMenu.transform);
		scene.campaignVictoryMenu = Overlay<CampaignVictoryMenu>("CampaignVictoryMenu", ui);
		scene.campaignVictoryMenu.menu = Menu("Ending", scene.campaignVictoryMenu.transform);

		ResourceGatheringSceneControls controls = scene.sceneControls = Component<ResourceGatheringSceneControls>("SceneControls", ui);
		controls.mainCanvas = canvas;
		Component<ObjectiveInfoDisplay>("ObjectiveInfo", ui);
		controls.selectedBuildingDisplay = Component<CurrentBuildingInfoDisplay>("BuildingInfo", ui);
		EventTrigger fastForward = controls.ffButton.gameObject.AddComponent<EventTrigger>();
		Trigger(fastForward, EventTriggerType.PointerDown, _ => controls.OnFFDown());
		Trigger(fastForward, EventTriggerType.PointerUp, _ => controls.ONFFUp());
		controls.quickNavButton = MenuButton("QuickNav", ui, controls.ShowQuickNavMenu).gameObject;
		controls.navMenu = IslandNav(ui);
		controls.pauseMenu = Pause(canvas);
		controls.tutorialIntroMenu = IntroDialog(ui);
		controls.shipInfoMenu = ShipInfo(ui);
		controls.questList = Journal(ui);
		controls.priceComparer = Prices(ui);
		controls.containerControls = Containers(canvas, loader);
		controls.buildTileMenu = BuildMenu(ui);
		controls.characterPerkWindow = SkillWindow(ui);
		controls.shipPurchaseMenu = ShipShop(canvas);
		controls.shipUpgradeMenu = ShipWorkshop(ui);
		controls.mansionTileSelector = MansionSelector(ui, scene);
		controls.shipFleetMenu = Fleet(canvas, controls.mapWindow = WorldMap(canvas, controls.priceComparer, controls.containerControls));
		controls.defeatMenu = Defeat(canvas);
		controls.bottomActionMenu = BottomActions(ui, controls);
	}

	/// <summary>Blank art of a size: the island is laid out by the width of its sprites.</summary>
	private static Sprite Art(int width = 32, int height = 32) => new Sprite { texture = new Texture2D(width, height) };

	/// <summary>Blank art, one for each index the code looks up (days, price levels, caravans, ...).</summary>
	private static Sprite[] Arts(int count) => Enumerable.Range(0, count).Select(i => Art()).ToArray();

	/// <summary>Blank sound clips, one a note.</summary>
	private static AudioClip[] Clips(int count) => Enumerable.Range(0, count).Select(i => new AudioClip()).ToArray();

	/// <summary>Images, each with a text child (an amount or a label), under the parent.</summary>
	private static Image[] Images(string name, Transform parent, int count) => Enumerable.Range(0, count).Select(i =>
	{
		Image image = Component<Image>(name + i, parent);
		Component<TextMeshProUGUI>("Text", image.transform);
		return image;
	}).ToArray();

	/// <summary>A button with its image added to a gamepad menu's row: a labelled button on the menu's container.</summary>
	private static UnityEngine.UI.Button Row(GamepadMultiRowMenu menu, int row, string label, UnityAction onClick)
	{
		UnityEngine.UI.Button button = MenuButton(label, menu.transform.GetChild(0), onClick);
		button.gameObject.AddComponent<Image>();
		menu.Add(button, row);
		return button;
	}

	/// <summary>A scene text holding a translation key, translated when it starts.</summary>
	private static TextMeshProUGUI Translated(TextMeshProUGUI text, string key)
	{
		text.text = key;
		text.gameObject.AddComponent<TextTranslation>();
		return text;
	}

	/// <summary>The label of the button of a menu's row made by Menu.</summary>
	private static TextMeshProUGUI Label(GamepadMultiRowMenu menu, int row) => menu.rows[row].buttons[0].transform.Find("Text").GetComponent<TextMeshProUGUI>();

	/// <summary>A prefab button with an image, a label and more images, pressed through its MultirowMenuButton (each copy calls its own).</summary>
	private static GameObject RowPrefab(string name, int images = 1)
	{
		UnityEngine.UI.Button button = Add<UnityEngine.UI.Button>(Prefab<Image>(name).gameObject);
		button.onClick.AddListener(Add<MultirowMenuButton>(button.gameObject).OnClick);
		for (int i = 1; i < images; i++) Component<Image>("Image", button.transform);
		Component<TextMeshProUGUI>("Text", button.transform);
		return button.gameObject;
	}

	/// <summary>The art lookups: glow, caravan colours, day sprites, scroll sheets, special items.</summary>
	private static void Lookup()
	{
		UILookup lookup = Component<UILookup>("UILookup");
		lookup.glowPrefab = Prefab<SpriteRenderer>("Glow").gameObject;
		lookup.caravanSprites = Arts(6);
		lookup.caravanColors = new[] { Color.red, Color.green, Color.blue, Color.yellow, new Color(0f, 1f, 1f), new Color(1f, 0f, 1f) };
		lookup.daySprites = Arts(7);
		lookup.specialItemSprites = new[] { "SA", "SB", "SC", "S1", "S2", "S3", "S4", "S5", "S6", "SD", "SE" }.Select(flag => new UILookup.SpecialItemSprite { flag = flag, sprite = Art() }).ToArray();
	}

	/// <summary>The mansion's tile catalogue, kept across scenes: a 2×2 tile a layer, a wall for 100 gold and 2 bricks first.</summary>
	private static void MansionTiles()
	{
		MansionTileLoader tiles = Component<MansionTileLoader>("MansionTileLoader");
		tiles.gameObject.AddComponent<Terminal>();
		tiles.preloadtiles = new[] { "m_wall", "m_window", "m_facade", "m_column", "m_bush" }.Select((name, layer) => new MansionTileLoader.PredefinedTile
		{
			name = name, icon = Art(4, 4), tileStage = (MansionTileStruct.MansionLayer)layer, groupIdx = "coldwild_" + ((MansionTileStruct.MansionLayer)layer).ToString().ToLower(),
			costs = new[] { new Cost(100, Cost.resType.resource, "gold"), new Cost(2, Cost.resType.item, "res_brick") }
		}).ToArray();
	}

	/// <summary>Effects: the UI layer effects fly in, the gold, fuel and ticket panels they fly to (under "ResourceHolder"), hints and particles.</summary>
	private static void Effects(Transform ui)
	{
		EffectDirector effects = Component<EffectDirector>("EffectDirector", ui);
		Transform resources = Object("ResourceHolder", ui).transform;
		effects.uiGoldPanel = Amount("Gold", resources, ResourceHolder.RESOURCE_TYPE.GOLD);
		effects.uiFuelPanel = Object("Fuel", resources);
		Component<TextMeshProUGUI>("Label", effects.uiFuelPanel.transform).text = "Fuel";
		Add<FuelInfoDisplay>(effects.uiFuelPanel);
		effects.uiTicketPanel = Amount("Tickets", resources, ResourceHolder.RESOURCE_TYPE.GUILD_TICKET);
		effects.flyingCoinPrefab = Prefab<Image>("FlyingCoin").gameObject;
		effects.flyingFuelPrefab = Prefab<Image>("FlyingFuel").gameObject;
		effects.flyingTicketPrefab = Prefab<Image>("FlyingTicket").gameObject;
		effects.flyingExpPrefab = Prefab<Image>("FlyingExp").gameObject;
		effects.gainedResourcePrefab = Prefab<Image>("GainedResource").gameObject;
		effects.gainedItemFlyingPrefab = Prefab<Image>("GainedItem").gameObject;
		effects.takenQuestFlyingPrefab = Prefab<Image>("TakenQuest").gameObject;
		effects.flyingTextPrefab = Prefab<FlyUpText>("FlyingText").gameObject;
		effects.uiBurstParticlePrefab = effects.uiSmallBurstParticlePrefab = effects.uiBurstParticlePrefabNoGlow = Prefab<BurstParticle>("Particle").gameObject;
		effects.burstPrefab = Prefab<ParticleSystem>("Burst").gameObject;
		effects.waterPrefab = Add<SpriteRenderer>(Prefab<FeedingApple>("Water").gameObject).gameObject;
		effects.thinkingPrefab = Prefab<SpriteRenderer>("Thinking").gameObject;
		effects.yesEffectPrefab = Prefab<SpriteRenderer>("Yes").gameObject;
		effects.noEffectPrefab = Prefab<SpriteRenderer>("No").gameObject;
		effects.heartEffect = Prefab<SpriteRenderer>("Heart").gameObject;
		effects.fireworkPrefabs = new[] { Prefab<SpriteRenderer>("Firework").gameObject };
		effects.errorHintPrefab = Prefab<BasicHint>("Hint").gameObject;
		effects.priceHintPrefab = Prefab<BasicHint>("PriceHint").gameObject;
		effects.priceHintPrefabWithAverageCosts = Add<PriceHintAvgCosts>(Prefab<BasicHint>("PriceHintAverage").gameObject).gameObject;
		effects.priceHintPrefabWithDemand = Add<PriceHintDemand>(Prefab<BasicHint>("PriceHintDemand").gameObject).gameObject;
		ResourceCostHint costs = Prefab<ResourceCostHint>("CostHint");
		costs.resourceImage = Images("Cost", costs.transform, 3);
		effects.resourceCostHintPrefab = costs.gameObject;
	}

	/// <summary>A panel showing how much of the resource the player has, under its label.</summary>
	private static GameObject Amount(string label, Transform parent, ResourceHolder.RESOURCE_TYPE type)
	{
		ResourceInfoDisplay panel = Component<ResourceInfoDisplay>(label, parent);
		Component<TextMeshProUGUI>("Label", panel.transform).text = label;
		panel.rType = type;
		panel.displayText = Component<AnimatedTextIncrease>("Amount", panel.transform);
		return panel.gameObject;
	}

	/// <summary>The menu a building opens: one option a row (the prefab's button and its selection call its own BuildingOptionUI), goods panel, portrait.</summary>
	private static void BuildingMenu(Transform ui)
	{
		BuildingInteractionMenu menu = Component<BuildingInteractionMenu>("BuildingInteractionMenu", ui);
		menu.gameObject.AddComponent<Image>();
		menu.menuContainer = (menu.menu = Menu("Options", menu.transform)).transform;
		BuildingOptionUI option = Prefab<BuildingOptionUI>("Option");
		Add<UnityEngine.UI.Button>(option.gameObject).onClick.AddListener(option.OnClick);
		EventTrigger selection = Add<EventTrigger>(option.gameObject);
		Trigger(selection, EventTriggerType.Select, _ => option.OnSelect());
		Trigger(selection, EventTriggerType.Deselect, _ => option.OnDeselect());
		menu.optionPrefab = option.gameObject;
		menu.blankTextPrefab = Prefab<TextMeshProUGUI>("Blank").gameObject;
		menu.leftBorder.gameObject.AddComponent<RawImage>();
		menu.rightBorder.gameObject.AddComponent<RawImage>();
		menu.producedGoods = Component<ProductionBuildingDisplay>("Goods", Object("GoodsPanel", menu.transform).transform);
		menu.producedGoods.resourceDescPrefab = InfoDay();
		menu.characterPortrait = Component<CharacterPortrait>("Portrait", menu.transform);
		menu.fillingText = Component<GraduallyFillingText>("Speech", menu.transform);
	}

	/// <summary>A resource line of the goods and cost panels: icon and amount.</summary>
	private static GameObject InfoDay()
	{
		InfoDayDisplay line = Prefab<InfoDayDisplay>("ResourceLine");
		Component<TextMeshProUGUI>("Amount", line.transform);
		return line.gameObject;
	}

	/// <summary>The carrot's four note buttons, played by the carrot song and the scroll spells; Escape cancels.</summary>
	private static void Carrot(Transform ui)
	{
		CarrotMinigameMenu carrot = Component<CarrotMinigameMenu>("CarrotMinigameMenu", ui);
		carrot.gameObject.AddComponent<Image>();
		carrot.choiceMenu = Menu("Notes", carrot.transform, Enumerable.Range(0, 4).Select(i => Button("Note " + (i + 1), () => carrot.ButtonPress(i))).ToArray());
		carrot.buttons = carrot.choiceMenu.rows.Select(r => (UnityEngine.UI.Button)r.buttons[0]).ToArray();
		foreach (UnityEngine.UI.Button button in carrot.buttons) button.gameObject.AddComponent<Image>();
		carrot.noteSprites = Enumerable.Range(0, 4).Select(i => Component<Image>("Note" + i, carrot.transform)).ToArray();
	}

	/// <summary>A note sheet: its notes are copies of the note prefab; the close button closes it.</summary>
	private static SoundSheet Sheet(string name, Transform parent)
	{
		SoundSheet sheet = Component<SoundSheet>(name, parent, false);
		sheet.gameObject.AddComponent<Image>();
		sheet.notePrefab = Prefab<Image>("Note").gameObject;
		sheet.fakeMenu = Menu(name, sheet.transform, Button("Close", sheet.Close));
		sheet.closeButton = sheet.fakeMenu.rows[0].buttons[0].gameObject;
		return sheet;
	}

	/// <summary>The trade post's refresh day and price levels shown beside its exchange.</summary>
	private static GameObject TradePostInfo(Transform ui)
	{
		TradePostMapSceneInfoDisplay info = Component<TradePostMapSceneInfoDisplay>("TradePostInfo", ui, false);
		info.daySprites = Arts(7);
		info.priceSprites = Arts(TradePostTileStruct.POSSIBLE_PRICE_RATIOS.Length);
		info.itemIcons = Images("Item", info.transform, 8);
		info.priceIcons = Images("Price", info.transform, 8);
		return info.gameObject;
	}

	/// <summary>The island drawer: a building prefab for every building key, bridges, the walking paths.</summary>
	private static IslandRenderer Renderer(Canvas canvas)
	{
		IslandRenderer islands = Component<IslandRenderer>("IslandRenderer");
		islands.mainCanvas = canvas;
		(islands.waypointConnector = Component<MultipathConnector>("Paths")).connectedPaths = new List<WaypointPathHolder>();
		Bridge bridge = Prefab<Bridge>("Bridge");
		(bridge.sr = Add<SpriteRenderer>(bridge.gameObject)).sprite = Art(32, 16);
		bridge.buildAnimation = Anim(bridge.gameObject, false);
		islands.bridgeVariations = Enumerable.Repeat(bridge.gameObject, 8).ToArray();
		GameObject crate = Prefab<SpriteRenderer>("Crate").gameObject;
		islands.possibleIslandSprites = typeof(IslandTileStruct).GetFields().Where(f => f.IsLiteral && f.FieldType == typeof(string) && (f.Name.EndsWith("IFICATOR") || f.Name.EndsWith("IFIER")))
			.Select(f => (string)f.GetValue(null)).Select(key => new IslandRenderer.IslandDisplay { buildingType = key, buildingDisplay = new[] { Building(key, crate) } }).ToArray();
		return islands;
	}

	/// <summary>Walking paths on an object, each of two waypoints: where the walk starts and where the crew stops.</summary>
	private static WaypointPathHolder Paths(GameObject owner, params string[] names)
	{
		WaypointPathHolder holder = Add<WaypointPathHolder>(owner);
		holder.paths = names.Select(name =>
		{
			WaypointPath path = Component<WaypointPath>("Path " + name, owner.transform);
			path.pathName = name;
			path.pathWaypoints = new List<Waypoint> { Component<Waypoint>("Wp0", path.transform), Component<Waypoint>("Wp1", path.transform) };
			return path;
		}).ToList();
		return holder;
	}

	/// <summary>An animation of a building, off until its script turns it on; a single run ends by calling the handler, as its animation-end event.</summary>
	private static BasicAnimation Anim(GameObject building, bool loop, UnityAction onDone = null)
	{
		BasicAnimation anim = Add<BasicAnimation>(Component<SpriteRenderer>("Animation", building.transform).gameObject);
		anim.animationParts = Arts(4);
		anim.animTime = 0.1f;
		anim.loop = loop;
		anim.returnOnFinish = false;
		anim.disableComponentOnFinish = !loop;
		anim.enabled = false;
		if (onDone != null) anim.onAnimationDone.AddListener(onDone);
		return anim;
	}

	/// <summary>A building: sprite, paths (the market's customers walk "npc1" and "npc2"), a gathering point, the interaction icon, its own behaviour.</summary>
	private static GameObject Building(string key, GameObject crate)
	{
		SpriteRenderer building = Prefab<SpriteRenderer>(key);
		GameObject go = building.gameObject;
		building.sprite = Art(128, 96);
		Add<BuildingCoordinateAdjuster>(go);
		WaypointPathHolder paths = Paths(go, key == IslandTileStruct.MARKET_IDENTIFICATOR ? new[] { "", "npc1", "npc2" } : new[] { "" });
		ResourceGatheringPoint gathering = Add<ResourceGatheringPoint>(go);
		gathering.chopWaypoint = paths.paths[0].pathWaypoints[1];
		gathering.resourcePrefab = crate;
		BuildingInteractionIcon icon = Add<BuildingInteractionIcon>(Component<SpriteRenderer>("Icon", building.transform).gameObject);
		switch (key)
		{
			case IslandTileStruct.MARKET_IDENTIFICATOR:
				CrateStorage crates = Add<CrateStorage>(go);
				crates.activeWaypoint = paths.paths[0].pathWaypoints[0];
				crates.cratesPerRow = 4;
				Add<Market>(go).tradeWaypoint = paths.paths[2].pathWaypoints[1] = paths.paths[1].pathWaypoints[1];
				break;
			case IslandTileStruct.TRADEPOST_IDENTIFICATOR:
				Add<TradePost>(go);
				break;
			case IslandTileStruct.CARROT_IDENTIFICATOR:
				SingingCarrot carrot = Add<SingingCarrot>(go);
				carrot.noteColors = NOTE_COLORS;
				carrot.noteClips = Clips(4);
				break;
			case IslandTileStruct.HUGE_FISH_IDENTIFICATOR:
				Add<FishGod>(go).waterDropPrefab = Prefab<SpriteRenderer>("WaterDrop").gameObject;
				break;
			case IslandTileStruct.BOTANICAL_GARDEN_IDENTIFICATOR:
				BotanicalDisplay garden = Add<BotanicalDisplay>(go);
				garden.targetIcon = icon;
				garden.levelAnimations = Enumerable.Range(0, 4).Select(i => Anim(go, true)).ToArray();
				garden.highlighterAnimations = Enumerable.Range(0, 4).Select(i => Anim(go, false)).ToArray();
				garden.trees = Enumerable.Range(0, 4).Select(i => Component<BotanicalTree>("Tree", building.transform)).ToArray();
				foreach (BotanicalTree tree in garden.trees) (tree.revealAnimation = Anim(tree.gameObject, false)).disableGameObjectOnFinish = true;
				garden.grietteSprite.gameObject.SetActive(false);
				garden.finalText = Component<GraduallyFillingText>("FinalText", building.transform);
				garden.finalText.message = null;
				garden.finalText.messageOnSprite = Add<TextMeshPro>(garden.finalText.gameObject);
				break;
			case IslandTileStruct.SHIPWRECK_IDENTIFICATOR:
				ShipwreckChicken wreck = Add<ShipwreckChicken>(go);
				wreck.targetIcon = icon;
				wreck.sr = building;
				wreck.wreckedisle = Anim(go, true);
				wreck.debris.SetActive(false);
				ChickenCharacter chick = Prefab<ChickenCharacter>("Chicken");
				chick.leftWalk = Anim(chick.gameObject, false, chick.doneLeftAnim);
				chick.rightWalk = Anim(chick.gameObject, false, chick.doneRightAnim);
				chick.turnLeft = Anim(chick.gameObject, false, chick.doneTurnAnim);
				chick.turnRight = Anim(chick.gameObject, false, chick.doneTurnAnim);
				chick.idle = Anim(chick.gameObject, false, chick.idleDone);
				chick.guzka = Anim(chick.gameObject, false, chick.idleDone);
				wreck.chickenPrefabVariants = new[] { chick.gameObject, chick.gameObject };
				break;
			case IslandTileStruct.GIANT_HAND_IDENTIFICATOR:
				GiantArms arms = Add<GiantArms>(go);
				arms.idleAnimation = Anim(go, true);
				arms.buildingAnimation = Anim(go, false, arms.OnBuildingAnimationDone);
				break;
			case IslandTileStruct.GRIETTE_STATUE_EXPLORER_IDENTIFICATOR:
			case IslandTileStruct.GRIETTE_STATUE_MERCHANT_IDENTIFICATOR:
			case IslandTileStruct.GRIETTE_STATUE_BUILDER_IDENTIFICATOR:
			case IslandTileStruct.GRIETTE_STATUE_MUSICIAN_IDENTIFICATOR:
				GrietteStatue statue = Add<GrietteStatue>(go);
				statue.RESTORATION_FLAG_CHECK = key.EndsWith("explorer") ? "G1" : key.EndsWith("merchant") ? "G2" : key.EndsWith("builder") ? "G3" : "G4";
				statue.restoredAnimation = Anim(go, true);
				statue.restorationAnimation = Anim(go, false, statue.OnBuildingAnimationDone);
				break;
			case IslandTileStruct.ORA_WORKSHOP_IDENTIFICATOR:
				OraWorkshop workshop = Add<OraWorkshop>(go);
				workshop.sr = building;
				workshop.icon = icon;
				break;
			case IslandTileStruct.MANSION_IDENTIFICATOR:
				MansionDisplay mansion = Add<MansionDisplay>(go);
				foreach (GameObject part in new[] { mansion.leftPart, mansion.rightPart }) part.AddComponent<SpriteRenderer>().sprite = Art();
				mansion.pixelPrefab = Prefab<SpriteRenderer>("Pixel").gameObject;
				mansion.drawnSpritePrefab = Prefab<SpriteRenderer>("MansionTile").gameObject;
				mansion.mansionPartPrefabs = new[] { Prefab<SpriteRenderer>("MansionPart").gameObject };
				break;
		}
		return go;
	}

	/// <summary>The crew, captain (with a hat), customers and pack animals: walkers along the waypoints.</summary>
	private static CrewRenderer Crew()
	{
		CrewRenderer crew = Component<CrewRenderer>("CrewRenderer");
		crew.humanPrefab = Walker("Human");
		crew.captainPrefab = Walker("Captain");
		Add<CaptainFigure>(crew.captainPrefab);
		Add<Hat>(Component<SpriteRenderer>("Hat", crew.captainPrefab.transform).gameObject);
		crew.customerPrefabs = new[] { Walker("Customer") };
		Add<Customer>(crew.customerPrefabs[0]);
		crew.packAnimalPrefabs = new[] { Walker("PackAnimal") };
		crew.cratePrefab = Prefab<SpriteRenderer>("Crate").gameObject;
		return crew;
	}

	/// <summary>A walker: sprite, waypoint follower, Human, a looping walk animation.</summary>
	private static GameObject Walker(string name)
	{
		GameObject walker = Prefab<SpriteRenderer>(name).gameObject;
		Add<WaypointFollower>(walker);
		Add<Human>(walker);
		Add<BasicAnimation>(walker).returnOnFinish = false;
		return walker;
	}

	/// <summary>The docking ship, one for every ship type: it flies in and its exit path leads the captain onto the island.</summary>
	private static LocalMapScene.DockingShipSelector[] DockingShips()
	{
		Docking ship = Prefab<Docking>("Ship");
		Add<SpriteRenderer>(ship.gameObject).sprite = Art(96, 64);
		ship.flightTime = 3f;
		ship.trap.SetActive(false);
		Add<DockedShip>(ship.gameObject).exitPath = Paths(ship.gameObject, "");
		return Enum.GetValues<ShipData.SHIP_TYPE>().Select(type => new LocalMapScene.DockingShipSelector { dockingShipPrefab = ship.gameObject, dockingShipType = type }).ToArray();
	}

	/// <summary>A quest offered by a building: Accept or Decline.</summary>
	private static QuestOfferWindow QuestOffer(Transform ui)
	{
		QuestOfferWindow offer = Overlay<QuestOfferWindow>("QuestOfferWindow", ui);
		offer.choiceMenu = Menu("QuestOffer", offer.transform, Button("Accept", offer.Accept), Button("Decline", offer.Decline));
		offer.questInfo = Component<QuestDataDisplay>("Quest", offer.transform);
		offer.charPortrait = Component<CharacterPortrait>("Portrait", offer.transform);
		return offer;
	}

	/// <summary>The tutorial and story dialog: its one button closes it once the text is out (Y closes it too).</summary>
	private static IntroDialogMenu IntroDialog(Transform ui)
	{
		IntroDialogMenu intro = Overlay<IntroDialogMenu>("IntroDialogMenu", ui);
		intro.choiceMenu = Menu("Dialog", intro.transform, Button("", intro.Close));
		intro.closeButton = intro.choiceMenu.rows[0].buttons[0].gameObject;
		intro.buttonMessage = Label(intro.choiceMenu, 0);
		intro.charPortrait = Component<CharacterPortrait>("Portrait", intro.transform);
		return intro;
	}

	/// <summary>The pause menu (Pause key, bottom bar): Continue, the settings, back to the main menu.</summary>
	private static PauseMenu Pause(Canvas canvas)
	{
		PauseMenu pause = Overlay<PauseMenu>("PauseMenu", canvas.transform);
		pause.canvas = canvas;
		pause.menu = Menu("Pause", pause.transform, Button("Continue", pause.Continue), Button("Settings", pause.OpenSettings), Button("Main menu", pause.Quit));
		pause.settingsMenu = Settings(canvas.transform);
		return pause;
	}

	/// <summary>The ship at a glance (R1 opens and closes it), a line for each of up to five modules.</summary>
	private static ShipInfoMenu ShipInfo(Transform ui)
	{
		ShipInfoMenu info = Overlay<ShipInfoMenu>("ShipInfoMenu", ui);
		info.menu = Menu("ShipInfo", info.transform);
		info.moduleTexts = Enumerable.Range(0, 5).Select(i => Component<TextMeshProUGUI>("Module" + i, info.menu.transform)).ToArray();
		info.moduleDurability = Enumerable.Range(0, 5).Select(i => Component<Image>("Durability" + i, info.menu.transform)).ToArray();
		return info;
	}

	/// <summary>The journal: quests, goals, letters, special items and notes as rows of prefab buttons; L1/L2 change the page, Cancel closes.</summary>
	private static QuestList Journal(Transform ui)
	{
		QuestList journal = Overlay<QuestList>("QuestList", ui);
		journal.menu = Menu("Journal", journal.transform);
		journal.menu.onCancelButton.AddListener(journal.Close);
		journal.menu.onL1Button.AddListener(journal.MoveGameModeUp);
		journal.menu.onL2Button.AddListener(journal.MoveGameModeDown);
		journal.questButtonPrefab = RowPrefab("QuestButton");
		journal.letterButtonPrefab = RowPrefab("LetterButton");
		journal.specialItemButtonPrefab = RowPrefab("ItemButton", 2);
		journal.noteButtonPrefab = RowPrefab("NoteButton", 2);
		journal.closeItemButtonPrefab = RowPrefab("CloseButton");
		journal.closeNotesButtonPrefab = RowPrefab("CloseNotesButton");
		journal.soundSheet = Sheet("JournalSheet", journal.transform);
		journal.colorCodes = NOTE_COLORS;
		journal.questInfo = Component<QuestDataDisplay>("Quest", journal.transform);
		foreach ((UnityEngine.UI.Button tab, UnityAction open) in new[] { (journal.questListButton, (UnityAction)journal.SwitchToQuests), (journal.winconditionButton, journal.SwitchToGoals),
			(journal.noteButton, journal.SwitchToNotes), (journal.letterButton, journal.SwitchToLetters), (journal.itemButton, journal.SwitchToItems) }) tab.onClick.AddListener(open);
		return journal;
	}

	/// <summary>The known prices of the trade posts: sort buttons, one row a town; Cancel closes, moving scrolls the rows.</summary>
	private static PriceComparer Prices(Transform ui)
	{
		PriceComparer prices = Overlay<PriceComparer>("PriceComparer", ui);
		prices.menu = Menu("Prices", prices.transform);
		prices.menu.onCancelButton.AddListener(prices.CloseNoCb);
		prices.menu.onUpButton.AddListener(prices.AdjustElement);
		prices.menu.onDownButton.AddListener(prices.AdjustElement);
		prices.sortByDistanceButton.onClick.AddListener(prices.sortByDistance);
		prices.cityNamePrefab = Add<EventTrigger>(RowPrefab("CityName")).gameObject;
		prices.cityDistancePrefab = Prefab<TextMeshProUGUI>("Distance").gameObject;
		prices.resourceIconPrefab = RowPrefab("ResourceIcon", 2);
		prices.priceInfoPrefab = Prefab<Image>("Price").gameObject;
		prices.dayInfoPrefab = Prefab<Image>("Day").gameObject;
		prices.missingResourceIconPrefab = Prefab<Image>("MissingResource").gameObject;
		prices.activeCityMarkerPrefab = Prefab<Image>("ActiveCity").gameObject;
		prices.darkBackgroundPrefab = Prefab<Image>("DarkLine").gameObject;
		prices.lineBackgroundPrefab = Prefab<Image>("Line").gameObject;
		prices.overlayRowPrefab = Prefab<Image>("OverlayRow").gameObject;
		prices.daySprites = Arts(7);
		prices.priceSprites = Arts(TradePostTileStruct.POSSIBLE_PRICE_RATIOS.Length);
		return prices;
	}

	/// <summary>The storage and trade windows (container prefabs whose slots and buttons call their own copy), the price setter, the tooltip.</summary>
	private static ContainerControls Containers(Canvas canvas, ResourceLoader loader)
	{
		ContainerControls containers = Component<ContainerControls>("ContainerControls", canvas.transform);
		containers.mainCanvas = canvas.gameObject;
		containers.resourceAssets = loader;
		containers.exchangeInfo = Component<StorageTooltip>("StorageTooltip", canvas.transform, false);
		ResourceSlotUI slot = Prefab<ResourceSlotUI>("Slot");
		slot.gameObject.AddComponent<Image>();
		Add<UnityEngine.UI.Button>(slot.gameObject).onClick.AddListener(slot.OnPress);
		containers.normalContainerPrefab = Container("Container", slot.gameObject);
		containers.exchangeContainerPrefab = Container("ExchangeContainer", slot.gameObject);
		GamepadMultiRowMenu price = Menu("PriceSetter", canvas.transform);
		PriceSetter setter = Add<PriceSetter>(price.gameObject);
		setter.menu = price;
		price.Add(setter.priceSlider, 0);
		Row(price, 1, "Confirm", setter.ValueConfirmed);
		price.onCancelButton.AddListener(setter.ValueCancelled);
		setter.priceSlider.onValueChanged.AddListener(setter.ChangedValue);
		price.gameObject.SetActive(false);
		containers.priceSetter = price;
		return containers;
	}

	/// <summary>A container window: slots on its gamepad menu; Cancel closes, Y confirms, X moves all, L1 marks.</summary>
	private static GameObject Container(string name, GameObject slot)
	{
		ResourceContainerUI container = Prefab<ResourceContainerUI>(name);
		container.gameObject.AddComponent<Image>();
		container.resourceSlotPrefab = slot;
		container.containerMenu = Menu(name, container.transform);
		container.containerMenu.circular = false;
		container.containerMenu.onCancelButton.AddListener(container.CloseAction);
		container.containerMenu.onYButton.AddListener(container.ConfirmAction);
		container.containerMenu.onTravelButton.AddListener(container.MoveAction);
		container.containerMenu.onL1Button.AddListener(container.MarkAction);
		container.ConfirmButton.onClick.AddListener(container.ConfirmAction);
		container.CloseButton.onClick.AddListener(container.CloseAction);
		container.MoveButton.onClick.AddListener(container.MoveAction);
		Add<TradePendingContainer>(container.gameObject);
		return container.gameObject;
	}

	/// <summary>The build menu of an owned island: a prefab button a building (each copy builds and, selected, shows its hint through its own BuildTileButton), Close; Y closes.</summary>
	private static BuildTileMenu BuildMenu(Transform ui)
	{
		BuildTileMenu build = Overlay<BuildTileMenu>("BuildTileMenu", ui);
		build.buildingMenu = Menu("Buildings", build.transform);
		build.exitButton = MenuButton("Close", build.buildingMenu.transform.GetChild(0), build.Close);
		BuildTileButton button = Prefab<BuildTileButton>("BuildButton");
		button.gameObject.AddComponent<Image>();
		Add<UnityEngine.UI.Button>(button.gameObject).onClick.AddListener(button.OnPress);
		Trigger(Add<EventTrigger>(button.gameObject), EventTriggerType.Select, _ => button.OnSelect());
		Add<MultirowMenuButton>(button.gameObject);
		build.buildingButtonPrefab = button.gameObject;
		return build;
	}

	/// <summary>The captain's skills: a button a skill (key, required skill and a mark a level from GameSkills) that learns it; Y closes.</summary>
	private static CharacterSkillWindow SkillWindow(Transform ui)
	{
		CharacterSkillWindow window = Overlay<CharacterSkillWindow>("CharacterSkillWindow", ui);
		window.characterMenu = Menu("Skills", window.transform);
		Dictionary<int, UnlockableSkill> skills = new GameSkills().availableSkills;
		foreach (UnlockableSkill skill in skills.Values)
		{
			UnityEngine.UI.Button button = Row(window.characterMenu, window.characterMenu.rows.Length, skill.nameKey, null);
			button.transform.Find("Text").gameObject.AddComponent<TextTranslation>();
			SkillUpgradeButton upgrade = Add<SkillUpgradeButton>(button.gameObject);
			upgrade.skillKey = skill.skillKey;
			upgrade.requiredSkillKey = skills.TryGetValue(skill.requiredSkillId, out UnlockableSkill required) ? required.skillKey : string.Empty;
			upgrade.levelMarks = Enumerable.Range(0, skill.maxLevel).Select(i => Component<Image>("Level" + i, button.transform)).ToArray();
			upgrade.button = button;
			button.onClick.AddListener(upgrade.Upgrade);
		}
		return window;
	}

	/// <summary>The ship shop (Y closes) and the menu after a purchase where the old ship can join a caravan office.</summary>
	private static ShipPurchaseMenu ShipShop(Canvas canvas)
	{
		ShipPurchaseMenu shop = Overlay<ShipPurchaseMenu>("ShipPurchaseMenu", canvas.transform);
		shop.canvas = canvas;
		shop.shipMenu = Menu("Ships", shop.transform, Button("Previous", shop.GoLeft), Button("Buy", shop.ConfirmPurchase), Button("Next", shop.GoRight));
		shop.shipStatsDisplay = Component<ShipStatsDisplay>("Stats", shop.transform);
		shop.shipSprites = Enum.GetValues<ShipData.SHIP_TYPE>().Select(type => new ShipPurchaseMenu.ShipSpriteData { shipType = type, sprite = Art(96, 64) }).ToArray();
		ShipPurchasedMenu bought = shop.purchasedShipMenu = Overlay<ShipPurchasedMenu>("ShipPurchasedMenu", canvas.transform);
		bought.menu = Menu("ShipPurchased", bought.transform, Button("Sell old ship", bought.SellOldShip), Button("Keep the old ship", bought.CaravanNewShip), Button("Keep the new ship", bought.CaravanOldShip));
		bought.menuContainer = bought.menu.transform;
		(bought.sellOldShipLabel, bought.sendOffNewLabel, bought.sendOffOldLabel) = (Label(bought.menu, 0), Label(bought.menu, 1), Label(bought.menu, 2));
		return shop;
	}

	/// <summary>The module workshop: a row of the ship's five slots, a row of offered modules, Repair; Y closes.</summary>
	private static ShipModuleUpgradeMenu ShipWorkshop(Transform ui)
	{
		ShipModuleUpgradeMenu workshop = Overlay<ShipModuleUpgradeMenu>("ShipModuleUpgradeMenu", ui);
		workshop.menu = Menu("Modules", workshop.transform);
		workshop.slotButtons = Enumerable.Range(0, 5).Select(i => Row(workshop.menu, 0, "Slot " + (i + 1), null)).ToArray();
		workshop.addonButtons = Enumerable.Range(0, 10).Select(i => Row(workshop.menu, 1, "Module " + (i + 1), null)).ToArray();
		workshop.repairButton = Row(workshop.menu, 2, "Repair", workshop.Repair);
		return workshop;
	}

	/// <summary>The island's building list: choosing a line moves the camera there; Cancel closes.</summary>
	private static NavigationMenu IslandNav(Transform ui)
	{
		NavigationMenu nav = Overlay<NavigationMenu>("NavigationMenu", ui);
		nav.menu = Menu("QuickNav", nav.transform);
		nav.menu.onCancelButton.AddListener(nav.Close);
		nav.buildingLinePrefab = RowPrefab("BuildingLine");
		return nav;
	}

	/// <summary>The mansion designer: tiles of the chosen layer (mode buttons, L1/L2), eraser (Y), Close (Cancel) which ends the planning.</summary>
	private static MansionTileSelector MansionSelector(Transform ui, LocalMapScene scene)
	{
		MansionTileSelector selector = Overlay<MansionTileSelector>("MansionTileSelector", ui);
		GamepadMultiRowMenu menu = selector.menu = Menu("MansionTiles", selector.transform);
		selector.modeButtons = new (string, UnityAction)[] { ("Structure", selector.SwitchToStructureSelection), ("Columns", selector.SwitchToStairColumnSelection),
			("Facade", selector.SwitchToFacadeSelection), ("Decorations", selector.SwitchToStructureDecorSelection), ("Ground", selector.SwitchToGroundDecorSelection) }
			.Select(mode => MenuButton(mode.Item1, selector.transform, mode.Item2)).ToArray();
		selector.eraserButton.onClick.AddListener(selector.EnableDeleteMode);
		UnityEngine.UI.Button close = MenuButton("Close", selector.transform, selector.Close);
		close.onClick.AddListener(scene.StopMansionPlanning);
		menu.onCancelButton.AddListener(selector.Close);
		menu.onCancelButton.AddListener(scene.StopMansionPlanning);
		menu.onYButton.AddListener(selector.EnableDeleteMode);
		menu.onL1Button.AddListener(selector.SwapModeUp);
		menu.onL2Button.AddListener(selector.SwapModeDown);
		menu.onUpButton.AddListener(selector.AdjustElement);
		menu.onDownButton.AddListener(selector.AdjustElement);
		selector.sampleImages = Arts(5);
		(selector.blockPriceHint = Component<ResourceCostDisplays>("BlockPrice", selector.transform)).resourceDescPrefab = InfoDay();
		selector.mansionCostWindow = Component<MansionCostsWindow>("Costs", selector.transform);
		selector.mansionCostWindow.costImages = Images("Cost", selector.mansionCostWindow.transform, 4);
		selector.tileButtonPrefab = Add<EventTrigger>(RowPrefab("TileButton")).gameObject;
		Component<TextMeshProUGUI>("Text", selector.sectionPrefab.transform);
		return selector;
	}

	/// <summary>The caravans of a caravan office: a prefab line a ship (routes on the world map, sell, storage), Close.</summary>
	private static ShipFleetMenu Fleet(Canvas canvas, MapWindow map)
	{
		ShipFleetMenu fleet = Overlay<ShipFleetMenu>("ShipFleetMenu", canvas.transform);
		fleet.menu = Menu("Fleet", fleet.transform);
		fleet.menuContainer = fleet.menu.transform;
		fleet.closeButton = MenuButton("Close", fleet.menu.transform, fleet.Close).gameObject;
		ShipFleetMenuButton caravan = Prefab<ShipFleetMenuButton>("Caravan");
		foreach ((UnityEngine.UI.Button button, string label, UnityAction press) in new[] { (caravan.plotRouteButton, "Routes", (UnityAction)caravan.OnClickSetRoutes),
			(caravan.sellButton, "Sell", caravan.OnClickSell), (caravan.seeStorageButton, "Storage", caravan.OnClickStorage) })
		{
			Component<TextMeshProUGUI>("Text", button.transform).text = label;
			button.onClick.AddListener(press);
		}
		fleet.shiphandlingButtonPrefab = caravan.gameObject;
		fleet.map = map;
		return fleet;
	}

	/// <summary>The bottom bar ("BottomMenu", Y opens it, Cancel hides it): pause, skills, prices, journal, island management, travel.</summary>
	private static BottomActionMenu BottomActions(Transform ui, ResourceGatheringSceneControls controls)
	{
		BottomActionMenu actions = Component<BottomActionMenu>("BottomActionMenu", ui);
		GamepadMultiRowMenu menu = actions.bottomMenu = Menu("BottomMenu", actions.transform);
		menu.hideOnMinimize = menu.hideOnTurnOff = false;
		menu.onCancelButton.AddListener(controls.HideNavigationMenu);
		actions.pauseButton = Hinted(Row(menu, 0, "Pause", controls.pauseMenu.Show), actions.ShowPauseButtonHint, actions);
		actions.addCaravanButton = Hinted(Row(menu, 0, "New caravan", null), actions.ShowCaravanButtonHint, actions);
		actions.characterPerkButton = Hinted(Row(menu, 0, "Skills", controls.ShowCharacterInfoMenu), actions.ShowPerkButtonHint, actions);
		actions.priceTableButton = Hinted(Row(menu, 0, "Prices", controls.OpenPriceComparer), actions.ShowPriceTableHint, actions);
		actions.questButton = Hinted(Row(menu, 0, "Journal", controls.OpenQuestList), actions.ShowQuestHint, actions);
		actions.manageIslandButton = Hinted(Row(menu, 0, "Island", controls.OpenIslandManagement), actions.ShowPurchaseManageHint, actions);
		actions.travelButton = Hinted(Row(menu, 0, "Travel", controls.BackToNavigation), actions.ShowTravelHint, actions);
		return actions;
	}

	/// <summary>A button of the bottom bar that shows its hint while selected.</summary>
	private static UnityEngine.UI.Button Hinted(UnityEngine.UI.Button button, UnityAction show, BottomActionMenu actions)
	{
		EventTrigger trigger = Add<EventTrigger>(button.gameObject);
		foreach ((EventTriggerType type, UnityAction action) in new[] { (EventTriggerType.Select, show), (EventTriggerType.Deselect, (UnityAction)actions.HideHint) })
		{
			EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
			entry.callback.AddListener(data => action());
			trigger.triggers.Add(entry);
		}
		return button;
	}
}
