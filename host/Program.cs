// The start: does the engine's part for the game's scripts. It builds each scene the game asks for (Scenes), plays
// frames, reads key presses from standard input (Keys) and prints what changed on screen after each. RANDOM_SEED, when
// set, seeds the engine's random numbers, so that a run can be repeated.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	private const float FRAME = 1f / 60f;

	private const int FRAMES_PER_PRESS = 45;

	/// <summary>The texts on screen at the last print, by the object that shows them.</summary>
	private static Dictionary<int, string> shown = new Dictionary<int, string>();

	private static string shownSelection;

	public static int Main()
	{
		Console.WriteLine(Keys.HELP);
		if (int.TryParse(Environment.GetEnvironmentVariable("RANDOM_SEED"), out int seed)) UnityEngine.Random.InitState(seed);
		Load("LoadingScene");
		Play(120);
		PrintScreen();
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null) Key(line);
		if (!Engine.quitRequested) Quit();
		return 0;
	}

	/// <summary>One line of input: presses its key, plays the frames it holds and a little more, prints what changed on screen.</summary>
	public static void Key(string line)
	{
		if (!Keys.Press(line)) Console.WriteLine("Unknown key: " + line.Trim());
		Play(Math.Max(FRAMES_PER_PRESS, Keys.Frames(line) + 15));
		PrintScreen();
	}

	/// <summary>The game's own quit path: the main menu's exit, else the profile's quit (both save); the loading scene has nothing to save.</summary>
	private static void Quit()
	{
		Console.WriteLine("Quitting");
		if (MainMenuScene.instance) MainMenuScene.instance.ExitGame();
		else if (ResourceLoader.activeLoader) Profile.Quit();
		else Application.Quit();
		Play(2);
	}

	/// <summary>Plays frames; loads the scene the game asks for once it may be activated.</summary>
	public static void Play(int frames)
	{
		for (int i = 0; i < frames && !Engine.quitRequested; i++)
		{
			Engine.Step(FRAME);
			if (Engine.requestedScene != null && Engine.requestedSceneOperation.allowSceneActivation) Load(Engine.requestedScene);
		}
	}

	private static void Load(string scene)
	{
		Console.WriteLine("Loading scene " + scene);
		if (Scenes.Build(scene)) return;
		Console.WriteLine("The game asked for " + scene + ", which this start program does not build; ending here.");
		Quit();
	}

	/// <summary>Prints the texts of active objects that are new or changed since the last print (a resource's icon as [its name]), and the row the open menu's selection is on.</summary>
	private static void PrintScreen()
	{
		Dictionary<int, string> now = new Dictionary<int, string>();
		foreach (Graphic graphic in UnityEngine.Object.FindObjectsOfType<Graphic>())
		{
			if (graphic is TMP_Text text) Show(now, text, text.text);
			else if (graphic is Text label) Show(now, label, label.text);
			else if (graphic is Image image && image.sprite != null && image.sprite.name != nameof(Sprite)) Show(now, image, "[" + TranslationHandler.Translate(image.sprite.name) + "]");
		}
		shown = now;
		string selection = Selection();
		if (selection != shownSelection && selection != null) Console.WriteLine("  > " + selection);
		shownSelection = selection;
	}

	private static void Show(Dictionary<int, string> now, Component source, string text)
	{
		text = Regex.Replace(text ?? "", "<[^>]*>", "").Replace('\n', ' ').Trim();
		if (text.Length == 0 || !((Behaviour)source).enabled) return;
		if (text.Length > 160) text = text.Substring(0, 157) + "...";
		now[source.GetInstanceID()] = text;
		if (!shown.TryGetValue(source.GetInstanceID(), out string before) || before != text) Console.WriteLine("  | " + text);
	}

	/// <summary>The open menu and the caption of the button its selection is on.</summary>
	private static string Selection()
	{
		if (!MenuManager.currentManager || !(MenuManager.currentManager.getCurrentMenu() is GamepadMultiRowMenu menu) || !menu) return null;
		if (menu.rows.Length <= menu.GetYIndex() || menu.rows[menu.GetYIndex()].buttons.Length <= menu.GetXIndex()) return menu.GetId();
		Selectable selected = menu.rows[menu.GetYIndex()].buttons[menu.GetXIndex()];
		if (!selected) return menu.GetId();
		TMP_Text caption = selected.GetComponentInChildren<TMP_Text>();
		return menu.GetId() + ": " + (caption != null && caption.text.Length > 0 ? Regex.Replace(caption.text, "<[^>]*>", "") : selected.name);
	}
}
