using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the start program (host/) runs it: an empty save folder, the main menu scene, a new profile; scenes are built by the start's
/// own builders (Load), frames played and keys pressed as the start does (Play, Key). Fails on exceptions the engine logs.
/// </summary>
public abstract class GameTest : IDisposable
{
	/// <summary>One save folder for the run: the profile fixes its save path once.</summary>
	protected static readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	private readonly TextWriter console = Console.Out;

	/// <summary>What the game and the start printed during the test.</summary>
	protected readonly StringWriter log = new StringWriter();

	protected GameTest()
	{
		// The output is captured so NoException can scan it; Dispose restores the console.
		Console.SetOut(log);
		// Must be set before the first Profile.getInstance, which fixes the save path once.
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saveFolder);
		// The folder is shared by the whole run, so each test clears it to start without a save.
		if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
		Directory.CreateDirectory(saveFolder);
		DG.Tweening.DOTween.Clear();
		Time.timeScale = 1f;
		// Root objects left by the previous test are destroyed with their children before the main
		// menu is built.
		foreach (Transform kept in UnityEngine.Object.FindObjectsOfType<Transform>()) if (kept.parent == null) UnityEngine.Object.DestroyImmediate(kept.gameObject);
		Scenes.Build("MainMenuScene");
		NewProfile();
	}

	/// <summary>Forgets the profile in memory, as a new start of the program does; the next getInstance loads the save.</summary>
	protected static Profile NewProfile()
	{
		// Clears the private static field by its name; renaming it breaks every test.
		typeof(Profile).GetField("profileInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		return Profile.getInstance();
	}

	protected static GameSession Session => Profile.getInstance().activeSession;

	/// <summary>Plays frames as the start does, one at a time, until the condition holds (at most max).</summary>
	protected void PlayUntil(Func<bool> done, int max = 1200)
	{
		// Returns silently after max frames, so callers assert the outcome themselves.
		for (int i = 0; i < max && !done(); i++) Play(1);
	}

	/// <summary>Loads the scene as the start does, with its builder, and plays its first frame.</summary>
	protected void Load(string scene)
	{
		Assert.True(Scenes.Build(scene), "the start builds no " + scene);
		Play(1);
	}

	/// <summary>Plays frames as the start does: a scene the game asks for is loaded.</summary>
	protected void Play(int frames = 60)
	{
		Program.Play(frames);
		NoException();
	}

	/// <summary>Presses keys as the start reads them from standard input, one line each (`right 5` holds it five frames).</summary>
	protected void Key(params string[] lines)
	{
		foreach (string line in lines) Program.Key(line);
		NoException();
	}

	private int checkedLog;

	/// <summary>Fails on an exception the engine logged (it logs them and plays on) since the last check.</summary>
	protected void NoException()
	{
		System.Text.StringBuilder written = log.GetStringBuilder();
		// Only text since the last check is scanned, so each logged exception fails once, quoted
		// up to 800 characters.
		string text = written.ToString(checkedLog, written.Length - checkedLog);
		checkedLog = written.Length;
		int at = text.IndexOf("Error: System.");
		Assert.True(at < 0, at < 0 ? "" : text.Substring(at, Math.Min(800, text.Length - at)));
	}

	public virtual void Dispose()
	{
		Console.SetOut(console);
		Engine.BeginScene("None");
	}
}
