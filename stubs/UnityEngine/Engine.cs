// Stand-in for the Unity engine's player loop: the start program (host/) and tests drive frames and scenes through it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		private static readonly List<GameObject> objects = new List<GameObject>();

		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();

		internal static bool loadingScene;

		/// <summary>True once Application.Quit was called: the start program ends its frame loop.</summary>
		public static bool quitRequested;

		/// <summary>The scene the game asked SceneManager for and the start program has not built yet.</summary>
		public static string requestedScene;

		public static AsyncOperation requestedSceneOperation;

		public static string activeScene = "";

		/// <summary>Work of other stand-ins (tweens) that runs once a frame, after the behaviours.</summary>
		internal static readonly List<System.Action> frameCallbacks = new List<System.Action>();

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static void Track(MonoBehaviour b)
		{
			behaviours.Add(b);
		}

		internal static IEnumerable<GameObject> AllObjects()
		{
			return objects.ToArray();
		}

		/// <summary>Starts building a scene: Awake waits until EndScene, as when the engine deserializes a scene.</summary>
		public static void BeginScene(string sceneName)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.transform.root.gameObject.keepOnLoad) DestroyNow(go);
			}
			activeScene = sceneName;
			requestedScene = null;
			requestedSceneOperation = null;
			loadingScene = true;
		}

		/// <summary>Ends building a scene: Awake and OnEnable for every active object, in creation order.</summary>
		public static void EndScene()
		{
			loadingScene = false;
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null) go.WakeHierarchy();
			}
		}

		/// <summary>Plays one frame: Time advances, then Start/Update, due invokes and coroutines, then the due destroys.</summary>
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.destroyed) b.Frame();
			}
			foreach (System.Action callback in frameCallbacks.ToArray()) callback();
			foreach (KeyValuePair<Object, float> due in pendingDestroy.ToArray())
			{
				if (due.Value <= Time.time)
				{
					pendingDestroy.Remove(due);
					DestroyNow(due.Key);
				}
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (Object.IsAlive(obj)) pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj)) return;
			if (obj is GameObject go)
			{
				// As the engine does: the whole hierarchy is disabled before any of it is destroyed.
				if (go.activeInHierarchy) go.SleepHierarchy();
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				go.destroyed = true;
				go.transform.SetParent(null, false);
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) DestroyNow(c.gameObject);
				else
				{
					DestroyComponent(c);
					c.gameObject.RemoveComponent(c);
				}
			}
			else
			{
				obj.destroyed = true;
			}
		}

		private static void DestroyComponent(Component c)
		{
			if (c is Behaviour b)
			{
				b.Sleep();
				if (b is MonoBehaviour m && m.awoken)
				{
					m.Message("OnDestroy");
					behaviours.Remove(m);
				}
			}
			c.destroyed = true;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }

		public static float unscaledTime { get; private set; }

		public static float deltaTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float realtimeSinceStartup => unscaledTime;

		public static float timeScale = 1f;

		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			unscaledTime += dt;
			time += deltaTime;
			frameCount++;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			System.Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			System.Console.WriteLine("Error: " + message);
		}
	}

	public static class Application
	{
		public static int targetFrameRate = -1;

		public static bool isFocused = true;

		public static string persistentDataPath
		{
			get
			{
				string path = System.Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "save");
				System.IO.Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void Quit()
		{
			Engine.quitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

		public static void LoadScene(string sceneName)
		{
			Engine.requestedScene = sceneName;
			Engine.requestedSceneOperation = new AsyncOperation();
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			LoadScene(sceneName);
			return Engine.requestedSceneOperation;
		}
	}
}
