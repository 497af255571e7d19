// Stand-in for the Unity engine: Resources (text assets read from the Resources folder next to the program; prefabs the start program puts in; no art ships), TextAsset, AudioClip and texture settings.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>The prefabs of the game's Resources folder by path, as a build ships them; the start program (host/) puts them here.</summary>
		public static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

		private static readonly string[] textExtensions = { ".xml", ".json", ".txt" };

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		/// <summary>The prefab put in for the path; else a TextAsset when AppContext.BaseDirectory/Resources/path.(xml|json|txt) exists; null otherwise.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (prefabs.TryGetValue(path, out Object prefab) && systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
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
