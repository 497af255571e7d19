// The start's building blocks for scenes: objects, components with their inspector fields as a scene file holds them,
// prefabs kept out of play, gamepad menus. Art is blank.
using System;
using System.Collections;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Blocks
{
	/// <summary>The inactive holder of the scene's prefabs, as the engine keeps prefabs out of the scene.</summary>
	private static GameObject prefabs;

	public static GameObject Object(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>A new object holding a component, its inspector fields filled (see Fill).</summary>
	public static T Component<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		return Add<T>(Object(name, parent, active));
	}

	/// <summary>Adds the component to the object, its inspector fields filled (see Fill).</summary>
	public static T Add<T>(GameObject go) where T : Component
	{
		return (T)Fill(go.GetComponent<T>() ?? go.AddComponent<T>());
	}

	/// <summary>A prefab: an object under the scene's inactive prefab holder, holding the component with its fields filled.</summary>
	public static T Prefab<T>(string name) where T : Component
	{
		if (!prefabs) prefabs = Object("Prefabs", null, false);
		return Component<T>(name, prefabs.transform);
	}

	/// <summary>
	/// Fills the unset inspector fields as a scene file holds them: events, strings, arrays and lists empty (art arrays
	/// with one blank entry), blank art, and for each engine component or object a child of its own.
	/// Fields of the game's own types are the scene's references: the builders set them.
	/// </summary>
	public static Component Fill(Component component)
	{
		for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				Type t = field.FieldType;
				object value = field.GetValue(component);
				if (value != null && !(value is UnityEngine.Object o && !o) || field.IsDefined(typeof(HideInInspector)) || field.IsInitOnly) continue;
				if (typeof(UnityEventBase).IsAssignableFrom(t)) value = Activator.CreateInstance(t);
				else if (t == typeof(string)) value = "";
				else if (t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(Material)) value = Activator.CreateInstance(t);
				else if (t == typeof(Sprite[]) || t == typeof(AudioClip[])) { Array art = Array.CreateInstance(t.GetElementType(), 1); art.SetValue(Activator.CreateInstance(t.GetElementType()), 0); value = art; }
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType) value = Activator.CreateInstance(t);
				else if (t == typeof(GameObject)) value = Object(field.Name, component.transform);
				else if (t == typeof(Transform) || t == typeof(RectTransform)) value = Object(field.Name, component.transform).transform;
				else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.Namespace ?? "").StartsWith("UnityEngine") || t == typeof(TextMeshProUGUI))
				{
					GameObject child = Object(field.Name, component.transform);
					if (typeof(Selectable).IsAssignableFrom(t)) child.AddComponent<Image>();
					value = Fill(child.AddComponent(t));
				}
				else continue;
				field.SetValue(component, value);
			}
		}
		return component;
	}

	/// <summary>A menu overlay, hidden until opened: its Image is the background the menus fade.</summary>
	public static T Overlay<T>(string name, Transform parent) where T : Component
	{
		GameObject overlay = Object(name, parent, false);
		overlay.AddComponent<Image>();
		return Add<T>(overlay);
	}

	public static (string, UnityAction) Button(string label, UnityAction onClick) => (label, onClick);

	public static Camera Camera()
	{
		Camera camera = Component<Camera>("Main Camera");
		camera.tag = "MainCamera";
		return camera;
	}

	/// <summary>A gamepad menu: the object holds the menu, child 0 is its container, one labelled button a row, a selection indicator.</summary>
	public static GamepadMultiRowMenu Menu(string name, Transform parent, params (string, UnityAction)[] buttons)
	{
		GamepadMultiRowMenu menu = Component<GamepadMultiRowMenu>(name, parent);
		menu.gameObject.AddComponent<Image>();
		Transform container = Object("Container", menu.transform).transform;
		menu.rows = new GamepadMultiRowMenu.ButtonRow[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			UnityEngine.UI.Button button = MenuButton(buttons[i].Item1, container, buttons[i].Item2);
			menu.rows[i] = new GamepadMultiRowMenu.ButtonRow { buttons = new Selectable[] { button } };
		}
		menu.selectionIndicator = Component<Selector>("SelectionIndicator", container).transform as RectTransform;
		return menu;
	}

	/// <summary>A labelled button for a gamepad menu; pressing it prints its caption, then runs the handler.</summary>
	public static UnityEngine.UI.Button MenuButton(string label, Transform parent, UnityAction onClick)
	{
		UnityEngine.UI.Button button = Component<UnityEngine.UI.Button>(label, parent);
		TextMeshProUGUI caption = Component<TextMeshProUGUI>("Text", button.transform);
		caption.text = label;
		button.onClick.AddListener(() => Console.WriteLine("Pressed " + caption.text));
		if (onClick != null) button.onClick.AddListener(onClick);
		button.gameObject.AddComponent<MultirowMenuButton>().button = button;
		return button;
	}

	/// <summary>An entry of an EventTrigger: the pointer or selection event calls the handler.</summary>
	public static void Trigger(EventTrigger trigger, EventTriggerType type, UnityAction<BaseEventData> call)
	{
		EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
		entry.callback.AddListener(call);
		trigger.triggers.Add(entry);
	}
}
