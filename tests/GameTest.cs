using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game as the start program joins it: a fresh scene with the resource definitions, an empty save folder and a new profile.</summary>
public abstract class GameTest : IDisposable
{
	/// <summary>One save folder for the run: the profile fixes its save path once.</summary>
	protected static readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saveFolder);
		if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
		Directory.CreateDirectory(saveFolder);
		foreach (MonoBehaviour kept in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) UnityEngine.Object.DestroyImmediate(kept.gameObject);
		Engine.BeginScene("Test");
		ResourceLoader loader = new GameObject("ResourceLoader").AddComponent<ResourceLoader>();
		loader.defaultResources = ResourceDefinitions();
		Engine.EndScene();
		NewProfile();
	}

	/// <summary>The resource definitions the scenes' ResourceLoader holds, read from src/Resources/resources.json as the host reads them.</summary>
	public static ResourceLoader.Resource[] ResourceDefinitions() => JsonSerializer.Deserialize<ResourceLoader.Resource[]>(Resources.Load<TextAsset>("resources").text, new JsonSerializerOptions { IncludeFields = true });

	/// <summary>Forgets the profile in memory, as a new start of the program does; the next getInstance loads the save.</summary>
	protected static Profile NewProfile()
	{
		typeof(Profile).GetField("profileInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		return Profile.getInstance();
	}

	protected static GameSession Session => Profile.getInstance().activeSession;

	/// <summary>Plays frames, so that tweens complete and behaviours update.</summary>
	protected static void Frames(int count = 1)
	{
		for (int i = 0; i < count; i++) Engine.Step(1f / 60f);
	}

	public void Dispose()
	{
		Engine.BeginScene("None");
	}
}
