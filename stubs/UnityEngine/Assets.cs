// Stand-in for the Unity engine: Resources (text assets read from the Resources folder next to the program; no art or prefabs ship), TextAsset, AudioClip and texture settings.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly string[] textExtensions = { ".xml", ".json", ".txt" };

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		/// <summary>A TextAsset when AppContext.BaseDirectory/Resources/path.(xml|json|txt) exists; null otherwise.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string extension in textExtensions)
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
				if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; }
	}

	public class AudioClip : Object
	{
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public enum TextureFormat
	{
		RGBA32 = 4
	}
}

namespace UnityEngine
{
	/// <summary>Stand-in for the engine's audio player: no sound device, it only keeps what it would play.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		public float volume = 1f;

		public bool loop;

		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = clip != null;

		public void Stop() => isPlaying = false;
	}
}
