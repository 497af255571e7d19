using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Builds the loading and main-menu scenes' objects as host/Program.cs does; inspector UI parts and art are plain objects.</summary>
internal static class MenuScenes
{
	public static GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>A new object holding T (a script's object also has an Image, as menu overlays do); its empty inspector fields for texts, images, controls, objects and art are filled.</summary>
	public static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		T c = Obj(name, parent, active).AddComponent<T>();
		if (c is MonoBehaviour && !(c is Graphic)) c.gameObject.AddComponent<Image>();
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			Type t = f.FieldType;
			if (f.GetValue(c) != null || f.IsDefined(typeof(HideInInspector))) continue;
			if (t == typeof(GameObject)) f.SetValue(c, Obj(f.Name, c.transform));
			else if (t == typeof(RectTransform)) f.SetValue(c, Obj(f.Name, c.transform).transform);
			else if (t == typeof(TextMeshProUGUI) || t == typeof(Image) || t == typeof(RawImage) || t == typeof(Button) || t == typeof(Toggle)) f.SetValue(c, Obj(f.Name, c.transform).AddComponent(t));
			else if (t == typeof(Slider)) { Slider s = Obj(f.Name, c.transform).AddComponent<Slider>(); s.maxValue = 20; f.SetValue(c, s); }
			else if (t == typeof(Sprite)) f.SetValue(c, new Sprite());
			else if (t == typeof(AudioClip)) f.SetValue(c, new AudioClip());
			else if (t == typeof(AudioClip[])) f.SetValue(c, new[] { new AudioClip() });
			else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
		}
		return c;
	}

	/// <summary>A gamepad menu: child 0 is its container, one button with a MultirowMenuButton a row, a selection indicator.</summary>
	public static GamepadMultiRowMenu Menu(string name, Transform parent, int buttons, bool active = true)
	{
		GamepadMultiRowMenu menu = Make<GamepadMultiRowMenu>(name, parent, active);
		Transform container = Obj("Container", menu.transform).transform;
		menu.rows = new GamepadMultiRowMenu.ButtonRow[buttons];
		for (int i = 0; i < buttons; i++)
		{
			Button button = Obj("Button" + i, container).AddComponent<Button>();
			button.gameObject.AddComponent<MultirowMenuButton>().button = button;
			menu.rows[i] = new GamepadMultiRowMenu.ButtonRow { buttons = new Selectable[] { button } };
		}
		menu.selectionIndicator = Make<Selector>("SelectionIndicator", container).transform as RectTransform;
		return menu;
	}

	public static void Common()
	{
		Make<Camera>("Main Camera").tag = "MainCamera";
		if (MenuManager.currentManager != null) UnityEngine.Object.DestroyImmediate(MenuManager.currentManager.gameObject);
		MenuManager.currentManager = null;
		Make<MenuManager>("MenuManager");
		MusicHandler music = Make<MusicHandler>("MusicHandler");
		music.musicSource = music.gameObject.AddComponent<AudioSource>();
		Make<MusicHolder>("MusicHolder");
	}

	public static LoadingScene Loading()
	{
		Engine.BeginScene("LoadingScene");
		Common();
		Canvas canvas = Make<Canvas>("Canvas");
		LoadingScene loading = Make<LoadingScene>("LoadingScene", canvas.transform);
		loading.mainCanvas = canvas;
		loading.progressBarFront = Make<Image>("Front", Obj("ProgressBar", canvas.transform).transform);
		loading.anyButtonPanel.SetActive(false);
		loading.languageChoiceMenu = Languages(canvas);
		Engine.EndScene();
		return loading;
	}

	public static MainMenuScene MainMenu()
	{
		Engine.BeginScene("MainMenuScene");
		Common();
		Make<ResourceLoader>("ResourceLoader").defaultResources = GameTest.ResourceDefinitions();
		Canvas canvas = Make<Canvas>("Canvas");
		ModalMenu modal = Make<ModalMenu>("ModalMenu", canvas.transform);
		modal.yesButton.onClick.AddListener(modal.Confirm);
		modal.noButton.onClick.AddListener(modal.Cancel);

		MainMenuScene main = Make<MainMenuScene>("MainMenuScene", canvas.transform);
		main.mainCanvas = canvas;
		main.verticalAdjustableElements = new[] { Make<SamePositionRandomFloat>("Ship", canvas.transform), Make<SamePositionRandomFloat>("Cloud", canvas.transform), Make<SamePositionRandomFloat>("Island", canvas.transform) };
		main.mainMenu = Menu("MainMenu", canvas.transform, 3, false);
		main.sessionSelectionMenu = Menu("Slots", Make<Image>("SessionSelection", canvas.transform, false).transform, 4);
		SessionChoiceMenu choice = main.sessionSelectionMenu.gameObject.AddComponent<SessionChoiceMenu>();
		choice.profileSelectionMenu = main.sessionSelectionMenu;
		choice.sessionInfos = new[] { Make<ProfileInfoDisplay>("Slot1", choice.transform), Make<ProfileInfoDisplay>("Slot2", choice.transform), Make<ProfileInfoDisplay>("Slot3", choice.transform) };
		ModeSetupMenu mode = choice.modeSetupMenu = Make<ModeSetupMenu>("ModeSetupMenu", canvas.transform, false);
		mode.mainCanvas = canvas;
		mode.sessionChoiceMenu = choice;
		mode.menu = Menu("Modes", mode.transform, 5);
		mode.sandboxMenu = Make<SandboxSetupMenu>("SandboxSetupMenu", canvas.transform, false);
		mode.sandboxMenu.menu = Menu("Sandbox", mode.sandboxMenu.transform, 6);
		mode.sandboxMenu.modeSetupMenu = mode;

		SettingsMenu settings = main.settingsMenu = Make<SettingsMenu>("SettingsMenu", canvas.transform, false);
		settings.menu = Menu("Settings", settings.transform, 3);
		settings.gameSettingsMenu = Make<GameSettingsMenu>("GameSettingsMenu", canvas.transform, false);
		settings.gameSettingsMenu.menu = Menu("Game", settings.gameSettingsMenu.transform, 6);
		settings.graphicSettingsMenu = Make<GraphicSettingsMenu>("GraphicSettingsMenu", canvas.transform, false);
		settings.graphicSettingsMenu.menu = Menu("Graphics", settings.graphicSettingsMenu.transform, 5);
		main.languageMenu = Languages(canvas);
		Engine.EndScene();
		return main;
	}

	private static LanguageChoiceMenu Languages(Canvas canvas)
	{
		LanguageChoiceMenu languages = Make<LanguageChoiceMenu>("LanguageChoiceMenu", canvas.transform, false);
		languages.menu = Menu("Languages", languages.transform, 1);
		languages.container = languages.menu.gameObject;
		return languages;
	}

	/// <summary>Plays frames until the engine is asked for a scene (or the frames run out); the scene's name.</summary>
	public static string RequestedScene(int maxFrames = 200)
	{
		for (int i = 0; i < maxFrames && !(Engine.requestedScene != null && Engine.requestedSceneOperation.allowSceneActivation); i++) Engine.Step(1f / 60f);
		return Engine.requestedScene;
	}
}
