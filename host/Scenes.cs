// The start's scenes: each builds the objects, components, inspector references and button wiring that the scene file
// would hold, as the engine loads it; art is blank. The tests build their scenes through these too.
using System.Linq;
using System.Text.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Blocks;

public static partial class Scenes
{
	/// <summary>Loads the scene as the engine does: the previous scene's objects go (those kept with DontDestroyOnLoad stay), the new ones wake. False for a scene the start does not know.</summary>
	public static bool Build(string scene)
	{
		// The begin and end calls are paired on every path, including the unknown-scene branch,
		// which ends the scene before returning false.
		Engine.BeginScene(scene);
		// The shared Resources folder is made before any scene's objects, so each scene below can
		// find its icons and building descriptions.
		ResourcesFolder();
		switch (scene)
		{
			case "LoadingScene": Loading(); break;
			case "MainMenuScene": MainMenu(); break;
			case "MapScene": Island(); break;
			case "NavigationScene": Navigation(); break;
			default: Engine.EndScene(); return false;
		}
		Engine.EndScene();
		return true;
	}

	private static GameObject resourcesFolder;

	/// <summary>The line a building description shows a resource on (Resources folder).</summary>
	private static GameObject resourceLine;

	/// <summary>The game's Resources folder as a build ships it, made once and kept: blank resource icons named by their resource (icons/resources/), and the building descriptions the island info shows (buildinginfo/: a title text, or the display the building fills).</summary>
	private static void ResourcesFolder()
	{
		// Unity's bool conversion of the static field makes the folder once per run; a destroyed
		// folder would read as false and be made again.
		if (resourcesFolder) return;
		UnityEngine.Object.DontDestroyOnLoad(resourcesFolder = Object("Resources", null, false));
		// Each icon is stored under "icons/resources/" plus the definition's resourceIconPath and
		// is named by its resourceName, so a lookup by path yields a sprite that tells which
		// resource it is.
		foreach (ResourceLoader.Resource definition in ResourceDefinitions()) Resources.prefabs["icons/resources/" + definition.resourceIconPath] = new Sprite { name = definition.resourceName };
		foreach (string title in new[] { "appleGarden", "carrot", "forest", "gemMine", "giants", "hands", "house", "hubStatue", "hugeFish", "ironMine", "lake", "postOffice",
			"sandpit", "shipShop", "shipWorkshop", "shipwreck", "spiceField", "stoneMine", "teaField", "tradeguild", "tradepost", "wheatField", "wisemen" }) Info<TextMeshProUGUI>(title);
		// A single "ResourceInfo" line, with its "Amount" text, serves as the per-resource prefab
		// of the production, storage, mansion, lighthouse and botanical displays assigned below.
		GameObject resource = resourceLine = Component<InfoDayDisplay>("ResourceInfo", resourcesFolder.transform).gameObject;
		Component<TextMeshProUGUI>("Amount", resource.transform);
		Info<ProductionBuildingDisplay>("genericProductionBuildingDisplay").resourceDescPrefab = resource;
		// The chained assignment gives the storage and mansion displays the same description
		// prefab.
		Info<StorageInfoDisplay>("storage").descriptionPrefab = Info<StorageInfoDisplay>("mansion").descriptionPrefab = resource;
		// The lighthouse and botanical displays each get their own "Costs" child, and each cost
		// display uses the shared resource line.
		foreach (LighthouseInfoDisplay costs in new[] { Info<LighthouseInfoDisplay>("lighthouse"), Info<LighthouseInfoDisplay>("botanical") })
			(costs.rc = Component<ResourceCostDisplays>("Costs", costs.transform)).resourceDescPrefab = resource;
		MarketInfoDisplay market = Info<MarketInfoDisplay>("market");
		// The market gets five day objects, Day0 to Day4, in index order.
		market.days = Enumerable.Range(0, 5).Select(i => Component<TextMeshProUGUI>("Day" + i, market.transform).gameObject).ToArray();
		Info<BankInfoDisplay>("bank");
		Info<CompanyOfficeDisplay>("companyOffice");
		Info<RefuelStationInfoDisplay>("fuelDepot");
		Info<InnInfoDisplay>("inn");
		Info<ChickenInfoDisplay>("chicken");
	}

	/// <summary>
	/// Registers the component's object under "buildinginfo/" plus the name; this is the same key
	/// form the building processors load, such as "buildinginfo/genericProductionBuildingDisplay".
	/// </summary>
	private static T Info<T>(string name) where T : Component
	{
		T info = Component<T>(name, resourcesFolder.transform);
		Resources.prefabs["buildinginfo/" + name] = info.gameObject;
		return info;
	}

	/// <summary>The resource definitions the scenes' ResourceLoader holds in the inspector, read from src/Resources/resources.json.</summary>
	public static ResourceLoader.Resource[] ResourceDefinitions() => JsonSerializer.Deserialize<ResourceLoader.Resource[]>(Resources.Load<TextAsset>("resources").text, new JsonSerializerOptions { IncludeFields = true });

	/// <summary>What every scene of the game holds: camera, menu manager, resource definitions, music (kept once made).</summary>
	private static ResourceLoader Common()
	{
		// Loading builds its own reduced set instead of calling this method, so it has no
		// ResourceLoader and no music objects.
		Camera();
		Component<MenuManager>("MenuManager");
		ResourceLoader loader = Component<ResourceLoader>("ResourceLoader");
		loader.defaultResources = ResourceDefinitions();
		// The music objects are made only when none exists yet, so scene changes do not stack a
		// second handler or holder.
		if (!MusicHandler.currentHandler)
		{
			MusicHandler music = Component<MusicHandler>("MusicHandler");
			// The handler's musicSource gets an AudioSource on the handler's own object.
			music.musicSource = music.gameObject.AddComponent<AudioSource>();
		}
		if (!MusicHolder.instance) Component<MusicHolder>("MusicHolder");
		return loader;
	}

	/// <summary>
	/// Unlike the other scenes, it holds ControllerEngine and Fader and skips Common.
	/// </summary>
	private static void Loading()
	{
		Camera();
		Component<MenuManager>("MenuManager");
		Component<ControllerEngine>("ControllerEngine");
		Component<Fader>("Fader");
		Canvas canvas = Component<Canvas>("Canvas");
		LoadingIndicator indicator = Component<LoadingIndicator>("LoadingIndicator", canvas.transform);
		indicator.parentCanvas = canvas;
		indicator.loadingIcon = Object("Icon", indicator.transform);
		indicator.loadingText = Component<TextMeshProUGUI>("Text", indicator.transform);

		LoadingScene loading = Component<LoadingScene>("LoadingScene", canvas.transform);
		loading.mainCanvas = canvas;
		// A 1×1 blank texture fills the cursor reference, since art is blank.
		loading.gameCursor = new Texture2D(1, 1);
		loading.progressBarFront = Component<Image>("ProgressBarFront", Object("ProgressBar", canvas.transform).transform);
		// anyButtonPanel is not assigned here, so it must already exist on the LoadingScene
		// component when this line runs.
		loading.anyButtonPanel.SetActive(false);
		loading.languageChoiceMenu = LanguageMenu(canvas.transform);
	}

	private static void MainMenu()
	{
		Common();
		Canvas canvas = Component<Canvas>("Canvas");
		// The modal menu is made before the other menus on the canvas.
		ModalMenu(canvas.transform);

		MainMenuScene main = Component<MainMenuScene>("MainMenuScene", canvas.transform);
		main.mainCanvas = canvas;
		main.verticalAdjustableElements = new[]
		{
			Component<SamePositionRandomFloat>("Ship", canvas.transform),
			Component<SamePositionRandomFloat>("Cloud", canvas.transform),
			Component<SamePositionRandomFloat>("Island", canvas.transform)
		};
		CreditsMenu credits = Overlay<CreditsMenu>("Credits", canvas.transform);
		credits.creditMenu = Menu("CreditsMenu", credits.transform, Button("Back", credits.Close));
		credits.creditMenu.onCancelButton.AddListener(credits.Close);
		main.mainMenu = Menu("MainMenu", canvas.transform, Button("Play", main.SelectSession), Button("Settings", main.OpenSettings), Button("Exit", main.ExitGame),
			Button("Language", main.ChooseLanguage), Button("Credits", credits.Open));
		// The index 3 has to stay in step with the position of the Language button in the list
		// above.
		main.languageText = main.mainMenu.rows[3].buttons[0].GetComponentInChildren<TextMeshProUGUI>();
		main.mainMenu.gameObject.SetActive(false);
		GameObject sessions = Object("SessionSelection", canvas.transform, false);
		sessions.AddComponent<Image>();
		// The slot lambdas capture the variable, not its value, so they call the component
		// assigned two lines later; the component can only be added once Menu has made the object
		// it lives on.
		SessionChoiceMenu choice = null;
		main.sessionSelectionMenu = Menu("Slots", sessions.transform, Button("Slot 1", () => choice.SelectSession(0)), Button("Slot 2", () => choice.SelectSession(1)),
			Button("Slot 3", () => choice.SelectSession(2)), Button("Back", () => choice.Back()));
		choice = main.sessionSelectionMenu.gameObject.AddComponent<SessionChoiceMenu>();
		choice.profileSelectionMenu = main.sessionSelectionMenu;
		// An empty array leaves the session choice menu with no profile info displays.
		choice.sessionInfos = new ProfileInfoDisplay[0];
		main.sessionSelectionMenu.onCancelButton.AddListener(choice.Back);
		ModeSetupMenu mode = Overlay<ModeSetupMenu>("ModeSetupMenu", canvas.transform);
		mode.mainCanvas = canvas;
		mode.sessionChoiceMenu = choice;
		mode.menu = Menu("Modes", mode.transform, Button("Mode", mode.SwapMode), Button("Length", mode.SwapLength), Button("Tutorial", mode.SwapTutorial),
			Button("Start", mode.StartGame), Button("Back", mode.Back));
		// Left and right on the mode menu call OnLeft and OnRight, while cancel works like Back.
		mode.menu.onleftButton.AddListener(mode.OnLeft);
		mode.menu.onRightButton.AddListener(mode.OnRight);
		mode.menu.onCancelButton.AddListener(mode.Back);
		mode.modeDescription = Component<TextMeshProUGUI>("Description", mode.menu.transform);
		mode.modeTypeText = Component<TextMeshProUGUI>("Type", mode.menu.transform);
		mode.modeLengthText = Component<TextMeshProUGUI>("Length", mode.menu.transform);
		mode.tutorialText = Component<TextMeshProUGUI>("Tutorial", mode.menu.transform);
		// The mode menu and the session choice menu each hold a reference to the other.
		choice.modeSetupMenu = mode;
		SandboxSetupMenu sandbox = Overlay<SandboxSetupMenu>("SandboxSetupMenu", canvas.transform);
		sandbox.modeSetupMenu = mode;
		sandbox.menu = Menu("Sandbox", sandbox.transform, Button("Ship", sandbox.SwapShip), Button("Gold", sandbox.SwapGold), Button("Stable prices", sandbox.SwapStablePrices),
			Button("Maintenance", sandbox.SwapMaintenance), Button("Free fast-forward", sandbox.SwapFreeFF), Button("Start", sandbox.StartGame), Button("Back", sandbox.Back));
		sandbox.menu.onCancelButton.AddListener(sandbox.Back);
		sandbox.shipText = Component<TextMeshProUGUI>("Ship", sandbox.menu.transform);
		sandbox.goldText = Component<TextMeshProUGUI>("Gold", sandbox.menu.transform);
		sandbox.stablePricesText = Component<TextMeshProUGUI>("StablePrices", sandbox.menu.transform);
		sandbox.maintenanceText = Component<TextMeshProUGUI>("Maintenance", sandbox.menu.transform);
		sandbox.freeFFText = Component<TextMeshProUGUI>("FreeFF", sandbox.menu.transform);
		mode.sandboxMenu = sandbox;
		// The same builder serves the pause menu.
		main.settingsMenu = Settings(canvas.transform);
		Component<UILookup>("UILookup").customMouseCursor = new Texture2D(1, 1);
		main.languageMenu = LanguageMenu(canvas.transform);
	}

	/// <summary>The settings hub with its game and graphics pages, as the main menu and the pause menu hold it.</summary>
	internal static SettingsMenu Settings(Transform canvas)
	{
		SettingsMenu settings = Overlay<SettingsMenu>("SettingsMenu", canvas);
		settings.menu = Menu("Settings", settings.transform, Button("Game", settings.OpenGameSettings), Button("Graphics", settings.OpenGraphicSettings), Button("Back", settings.Close));
		settings.menu.onCancelButton.AddListener(settings.Close);

		GameSettingsMenu game = settings.gameSettingsMenu = Overlay<GameSettingsMenu>("GameSettingsMenu", canvas);
		game.menu = Menu("GameSettings", game.transform);
		// The game settings menu is made with no buttons, and Rows then puts in one control per
		// row, the Back button last.
		Rows(game.menu, Toggle(game.upgradeDisplayToggle, game.upgradeDisplayText, game.ChangeUpgradeInfoDisplay), Toggle(game.dockingAnimToggle, game.dockingText, game.ChangeDockingAnim),
			Toggle(game.showWeeklySummaryToggle, game.weeklySummaryText, game.ChangeWeeklyStatus), Toggle(game.fixedIslandScrollToggle, game.fixedIslandScrollText, game.ChangeFixedScrollToggle),
			Slider(game.mousewheelSensitivitySlider, game.mouseWheelText, 1, 20, game.ChangeMouseWheelSensitivity),
			Slider(game.islandViewSensitivitySlider, game.islandSensitivityText, 1, 20, game.ChangeIslandScrollSensitivity), MenuButton("Back", game.transform, game.Close));
		game.menu.onCancelButton.AddListener(game.Close);

		GraphicSettingsMenu graphics = settings.graphicSettingsMenu = Overlay<GraphicSettingsMenu>("GraphicSettingsMenu", canvas);
		graphics.menu = Menu("GraphicSettings", graphics.transform);
		// The resolution button the component already held is destroyed at once and replaced by a
		// menu button wired to ApplyResolution, so the field and the row point to the same object.
		UnityEngine.Object.DestroyImmediate(graphics.resolutionButton.gameObject);
		graphics.resolutionButton = MenuButton("Apply resolution", graphics.transform, graphics.ApplyResolution);
		// With min and max both 0, the resolution, display and framerate sliders can only take the
		// value 0 here; the cursor slider has the two steps 0 and 1.
		Rows(graphics.menu, Slider(graphics.resolutionSlider, graphics.selectedResolutionText, 0, 0, graphics.ChangeResolution), graphics.resolutionButton,
			Slider(graphics.displaySlider, graphics.selectedDisplayText, 0, 0, graphics.ChangeDisplay), MenuButton("Apply display", graphics.transform, graphics.ApplyMonitor),
			MenuButton("Fullscreen", graphics.transform, graphics.ToggleFullscreen), Slider(graphics.framerateCapSlider, graphics.selectedFramerateCapText, 0, 0, graphics.ChangeFramerateCap),
			Slider(graphics.disableCustomCursorSlider, graphics.customCursorText, 0, 1, graphics.ChangeCustomCursor), MenuButton("Back", graphics.transform, graphics.Close));
		graphics.menu.onCancelButton.AddListener(graphics.Close);
		return settings;
	}

	/// <summary>Sets the menu's rows: one control a row in the order given, each moved into the menu's container.</summary>
	private static void Rows(GamepadMultiRowMenu menu, params Selectable[] controls)
	{
		// Any earlier rows are replaced, and row i holds only controls[i].
		menu.rows = new GamepadMultiRowMenu.ButtonRow[controls.Length];
		for (int i = 0; i < controls.Length; i++)
		{
			// Each control goes under the menu's first child, so the menu must already have that
			// child; passing false keeps the control's local layout instead of its world position.
			controls[i].transform.SetParent(menu.transform.GetChild(0), false);
			menu.rows[i] = new GamepadMultiRowMenu.ButtonRow { buttons = new Selectable[] { controls[i] } };
		}
	}

	/// <summary>A settings row: the toggle with its label on it; switching it (confirm) calls the handler.</summary>
	private static Toggle Toggle(Toggle toggle, TMP_Text label, UnityAction changed)
	{
		label.transform.SetParent(toggle.transform, false);
		// The new toggle state is discarded and the handler is called with no argument.
		toggle.onValueChanged.AddListener(on => changed());
		return toggle;
	}

	/// <summary>A settings row: the slider (whole steps from min to max, left/right move it) with its label on it; a change calls the handler.</summary>
	private static Slider Slider(Slider slider, TMP_Text label, float min, float max, UnityAction changed)
	{
		label.transform.SetParent(slider.transform, false);
		slider.minValue = min;
		slider.maxValue = max;
		slider.wholeNumbers = true;
		// Every value change, including a set from code, calls the handler.
		slider.onValueChanged.AddListener(value => changed());
		return slider;
	}

	/// <summary>The defeat screen the island view and the world map hold: its one button goes back to the main menu.</summary>
	internal static DefeatMenu Defeat(Canvas canvas)
	{
		DefeatMenu defeat = Overlay<DefeatMenu>("DefeatMenu", canvas.transform);
		defeat.canvas = canvas;
		defeat.defeatMenu = Menu("Defeat", defeat.transform, Button("Back to menu", defeat.BackToMenu));
		defeat.defeatMenuContainer = defeat.defeatMenu.gameObject;
		// The existing defeat message is moved under the menu, so it shows and hides with it.
		defeat.defeatMessage.transform.SetParent(defeat.defeatMenu.transform, false);
		return defeat;
	}

	private static LanguageChoiceMenu LanguageMenu(Transform parent)
	{
		LanguageChoiceMenu languages = Overlay<LanguageChoiceMenu>("LanguageChoiceMenu", parent);
		// English, with the code "en", is the only language offered.
		languages.menu = Menu("Languages", languages.transform, Button("English", () => languages.SelectLanguage("en")));
		languages.container = languages.menu.gameObject;
		return languages;
	}

	/// <summary>The yes/no dialog every scene holds.</summary>
	private static ModalMenu ModalMenu(Transform canvas)
	{
		ModalMenu modal = Component<ModalMenu>("ModalMenu", canvas);
		// The yes and no buttons are wired to Confirm and Cancel here rather than in the
		// component.
		modal.yesButton.onClick.AddListener(modal.Confirm);
		modal.noButton.onClick.AddListener(modal.Cancel);
		return modal;
	}
}
