using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Objects for the pause-menu and tutorial tests, until the start builds MapScene; inspector UI parts and art are plain objects.</summary>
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

	/// <summary>Plays frames until the engine is asked for a scene (or the frames run out); the scene's name.</summary>
	public static string RequestedScene(int maxFrames = 200)
	{
		for (int i = 0; i < maxFrames && !(Engine.requestedScene != null && Engine.requestedSceneOperation.allowSceneActivation); i++) Engine.Step(1f / 60f);
		return Engine.requestedScene;
	}
}
