// The start: does the engine's part for the game's scripts. It builds each scene the game asks for (the objects the
// scene would hold, art as blank placeholders), plays frames, and reads key presses from standard input.
using System;
using System.Reflection;
using System.Text.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Program
{
	private const float FRAME = 1f / 60f;

	private const int FRAMES_PER_PRESS = 45;

	public static int Main()
	{
		Console.WriteLine("Keys, one a line: confirm, cancel, up, down, left, right, wait. End of input quits.");
		BuildScene("LoadingScene");
		Play(120);
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			Press(line.Trim().ToLowerInvariant());
			Play(FRAMES_PER_PRESS);
		}
		if (!Engine.quitRequested) Quit();
		return 0;
	}

	/// <summary>The game's own quit path: the main menu's exit, else the profile's quit (both save); the loading scene has nothing to save.</summary>
	private static void Quit()
	{
		Console.WriteLine("Quitting");
		if (MainMenuScene.instance != null) MainMenuScene.instance.ExitGame();
		else if (ResourceLoader.activeLoader != null) Profile.Quit();
		else Application.Quit();
		Play(2);
	}

	private static void Press(string key)
	{
		Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
		switch (key)
		{
			case "confirm": player.Press(PlayerInputAxes.GetConfirmButtonName(0)); break;
			case "cancel": player.Press(PlayerInputAxes.GetCancelButtonName()); break;
			case "up": player.SetAxis(PlayerInputAxes.GetVMovementAxis(), 1f); break;
			case "down": player.SetAxis(PlayerInputAxes.GetVMovementAxis(), -1f); break;
			case "left": player.SetAxis(PlayerInputAxes.GetHMovementAxis(), -1f); break;
			case "right": player.SetAxis(PlayerInputAxes.GetHMovementAxis(), 1f); break;
			case "wait": case "": break;
			default: Console.WriteLine("Unknown key: " + key); break;
		}
	}

	/// <summary>Plays frames; builds the scene the game asks for once it may be activated.</summary>
	private static void Play(int frames)
	{
		for (int i = 0; i < frames && !Engine.quitRequested; i++)
		{
			Engine.Step(FRAME);
			if (Engine.requestedScene != null && Engine.requestedSceneOperation.allowSceneActivation)
			{
				BuildScene(Engine.requestedScene);
			}
		}
	}

	private static void BuildScene(string scene)
	{
		Console.WriteLine("Loading scene " + scene);
		switch (scene)
		{
			case "LoadingScene":
				Engine.BeginScene(scene);
				BuildLoadingScene();
				Engine.EndScene();
				break;
			case "MainMenuScene":
				Engine.BeginScene(scene);
				BuildMainMenuScene();
				Engine.EndScene();
				break;
			default:
				Engine.requestedScene = null;
				Console.WriteLine("The game asked for " + scene + ", which this start program does not build; ending here.");
				Quit();
				break;
		}
	}

	#region Scenes
	private static void BuildLoadingScene()
	{
		Camera();
		Component<ControllerEngine>("ControllerEngine");
		Component<Fader>("Fader");
		Component<MenuManager>("MenuManager").destroyDuplicates = true;
		Canvas canvas = Component<Canvas>("Canvas");
		LoadingIndicator indicator = Component<LoadingIndicator>("LoadingIndicator", canvas.transform);
		indicator.parentCanvas = canvas;
		indicator.loadingIcon = Object("Icon", indicator.transform);
		indicator.loadingText = Component<TextMeshProUGUI>("Text", indicator.transform);

		LoadingScene loading = Component<LoadingScene>("LoadingScene", canvas.transform);
		loading.mainCanvas = canvas;
		loading.gameCursor = new Texture2D(1, 1);
		loading.referencePixel = Object("ReferencePixel", canvas.transform).transform as RectTransform;
		loading.progressBarFront = Component<Image>("ProgressBarFront", Object("ProgressBar", canvas.transform).transform);
		loading.anyButtonPanel = Object("AnyButtonPanel", canvas.transform, false);
		loading.backgrounds = new ParallaxBackground[0];
		loading.cloudLayers = new ParallaxBackground[0];

		loading.languageChoiceMenu = LanguageMenu(canvas.transform);
	}

	private static void BuildMainMenuScene()
	{
		Camera();
		ResourceLoader loader = Component<ResourceLoader>("ResourceLoader");
		loader.defaultResources = JsonSerializer.Deserialize<ResourceLoader.Resource[]>(Resources.Load<TextAsset>("resources").text, new JsonSerializerOptions { IncludeFields = true });
		MusicHandler music = Component<MusicHandler>("MusicHandler");
		music.musicSource = music.gameObject.AddComponent<AudioSource>();
		Component<MusicHolder>("MusicHolder");
		Canvas canvas = Component<Canvas>("Canvas");

		ModalMenu modal = Component<ModalMenu>("ModalMenu", canvas.transform);
		modal.dialogMenu = Object("Dialog", modal.transform).transform as RectTransform;
		modal.desc = Component<TextMeshProUGUI>("Text", modal.dialogMenu);
		modal.yesButton = Component<UnityEngine.UI.Button>("Yes", modal.dialogMenu);
		modal.yesButton.onClick.AddListener(modal.Confirm);
		modal.yesText = Component<TextMeshProUGUI>("Text", modal.yesButton.transform);
		modal.noButton = Component<UnityEngine.UI.Button>("No", modal.dialogMenu);
		modal.noButton.onClick.AddListener(modal.Cancel);
		modal.noText = Component<TextMeshProUGUI>("Text", modal.noButton.transform);

		MainMenuScene main = Component<MainMenuScene>("MainMenuScene", canvas.transform);
		main.mainCanvas = canvas;
		main.languageText = Component<TextMeshProUGUI>("LanguageText", canvas.transform);
		main.verticalAdjustableElements = new[]
		{
			Component<SamePositionRandomFloat>("Ship", canvas.transform),
			Component<SamePositionRandomFloat>("Cloud", canvas.transform),
			Component<SamePositionRandomFloat>("Island", canvas.transform)
		};
		main.mainMenu = Menu("MainMenu", canvas.transform, Button("Play", main.SelectSession), Button("Settings", main.OpenSettings), Button("Exit", main.ExitGame));
		main.mainMenu.gameObject.SetActive(false);
		GameObject sessions = Object("SessionSelection", canvas.transform, false);
		sessions.AddComponent<Image>();
		SessionChoiceMenu choice = null;
		main.sessionSelectionMenu = Menu("Slots", sessions.transform, Button("Slot 1", () => choice.SelectSession(0)), Button("Slot 2", () => choice.SelectSession(1)),
			Button("Slot 3", () => choice.SelectSession(2)), Button("Back", () => choice.Back()));
		choice = main.sessionSelectionMenu.gameObject.AddComponent<SessionChoiceMenu>();
		choice.profileSelectionMenu = main.sessionSelectionMenu;
		choice.sessionInfos = new ProfileInfoDisplay[0];
		ModeSetupMenu mode = Overlay<ModeSetupMenu>("ModeSetupMenu", canvas.transform);
		mode.mainCanvas = canvas;
		mode.sessionChoiceMenu = choice;
		mode.menu = Menu("Modes", mode.transform, Button("Mode", mode.SwapMode), Button("Length", mode.SwapLength), Button("Tutorial", mode.SwapTutorial),
			Button("Start", mode.StartGame), Button("Back", mode.Back));
		mode.modeDescription = Component<TextMeshProUGUI>("Description", mode.menu.transform);
		mode.modeTypeText = Component<TextMeshProUGUI>("Type", mode.menu.transform);
		mode.modeLengthText = Component<TextMeshProUGUI>("Length", mode.menu.transform);
		mode.tutorialText = Component<TextMeshProUGUI>("Tutorial", mode.menu.transform);
		choice.modeSetupMenu = mode;
		SandboxSetupMenu sandbox = Overlay<SandboxSetupMenu>("SandboxSetupMenu", canvas.transform);
		sandbox.modeSetupMenu = mode;
		sandbox.menu = Menu("Sandbox", sandbox.transform, Button("Ship", sandbox.SwapShip), Button("Gold", sandbox.SwapGold), Button("Stable prices", sandbox.SwapStablePrices),
			Button("Maintenance", sandbox.SwapMaintenance), Button("Free fast-forward", sandbox.SwapFreeFF), Button("Start", sandbox.StartGame), Button("Back", sandbox.Back));
		sandbox.shipText = Component<TextMeshProUGUI>("Ship", sandbox.menu.transform);
		sandbox.goldText = Component<TextMeshProUGUI>("Gold", sandbox.menu.transform);
		sandbox.stablePricesText = Component<TextMeshProUGUI>("StablePrices", sandbox.menu.transform);
		sandbox.maintenanceText = Component<TextMeshProUGUI>("Maintenance", sandbox.menu.transform);
		sandbox.freeFFText = Component<TextMeshProUGUI>("FreeFF", sandbox.menu.transform);
		mode.sandboxMenu = sandbox;
		SettingsMenu settings = Overlay<SettingsMenu>("SettingsMenu", canvas.transform);
		settings.menu = Menu("Settings", settings.transform, Button("Back", settings.Close));
		main.settingsMenu = settings;
		main.languageMenu = LanguageMenu(canvas.transform);
	}
	#endregion

	#region Building blocks
	/// <summary>A menu overlay, hidden until opened: its Image is the background the menus fade.</summary>
	private static T Overlay<T>(string name, Transform parent) where T : Component
	{
		T overlay = Component<T>(name, parent, false);
		overlay.gameObject.AddComponent<Image>();
		return overlay;
	}

	private static LanguageChoiceMenu LanguageMenu(Transform parent)
	{
		LanguageChoiceMenu languages = Overlay<LanguageChoiceMenu>("LanguageChoiceMenu", parent);
		languages.menu = Menu("Languages", languages.transform, Button("English", () => languages.SelectLanguage("en")));
		languages.container = languages.menu.gameObject;
		return languages;
	}

	private static (string, UnityAction) Button(string label, UnityAction onClick) => (label, onClick);

	private static void Camera()
	{
		UnityEngine.Camera camera = Component<UnityEngine.Camera>("Main Camera");
		camera.tag = "MainCamera";
	}

	/// <summary>A gamepad menu: the object holds the menu, child 0 is its container, one button a row, a selection indicator.</summary>
	private static GamepadMultiRowMenu Menu(string name, Transform parent, params (string, UnityAction)[] buttons)
	{
		GamepadMultiRowMenu menu = Component<GamepadMultiRowMenu>(name, parent);
		menu.gameObject.AddComponent<Image>();
		Transform container = Object("Container", menu.transform).transform;
		menu.rows = new GamepadMultiRowMenu.ButtonRow[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			UnityEngine.UI.Button button = Component<UnityEngine.UI.Button>(buttons[i].Item1, container);
			button.gameObject.AddComponent<Image>();
			string label = buttons[i].Item1;
			button.onClick.AddListener(() => Console.WriteLine("Pressed " + label));
			button.onClick.AddListener(buttons[i].Item2);
			Component<TextMeshProUGUI>("Text", button.transform).text = buttons[i].Item1;
			button.gameObject.AddComponent<MultirowMenuButton>().button = button;
			menu.rows[i] = new GamepadMultiRowMenu.ButtonRow { buttons = new Selectable[] { button } };
		}
		menu.selectionIndicator = Component<Selector>("SelectionIndicator", container).transform as RectTransform;
		return menu;
	}

	private static GameObject Object(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>A new object holding a component, its inspector art filled with blank placeholders.</summary>
	private static T Component<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		T component = Object(name, parent, active).AddComponent<T>();
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (field.GetValue(component) != null) continue;
			if (field.FieldType == typeof(AudioClip)) field.SetValue(component, new AudioClip());
			else if (field.FieldType == typeof(AudioClip[])) field.SetValue(component, new[] { new AudioClip() });
			else if (field.FieldType == typeof(Sprite)) field.SetValue(component, new Sprite());
			else if (field.FieldType == typeof(Sprite[])) field.SetValue(component, new[] { new Sprite() });
		}
		return component;
	}
	#endregion
}
