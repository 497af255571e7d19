// Stand-in for the Unity engine: art assets (Sprite, Texture2D, Material) as blank placeholders that hold their values.
namespace UnityEngine
{
	/// <summary>
	/// Assets only hold values: Apply does nothing, and the format and mipChain arguments are
	/// ignored.
	/// </summary>
	public class Texture : Object
	{
		public int width = 1;

		public int height = 1;
	}

	public class Texture2D : Texture
	{
		private Color32[] pixels;

		public FilterMode filterMode = FilterMode.Bilinear;

		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;

		public int anisoLevel = 1;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

		public Color32[] GetPixels32()
		{
			return (Color32[])pixels.Clone();
		}

		public void SetPixels32(Color32[] colors)
		{
			pixels = (Color32[])colors.Clone();
		}

		public void Apply() { }

		public void ClearRequestedMipmapLevel() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture = new Texture2D(1, 1);

		/// <summary>
		/// Always the whole texture; a Unity sprite may cover only part.
		/// </summary>
		public Rect rect => new Rect(0f, 0f, texture.width, texture.height);
	}

	public class Material : Object
	{
		private readonly System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();

		public Material() { }

		public Material(Material source)
		{
			floats = new System.Collections.Generic.Dictionary<string, float>(source.floats);
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		public float GetFloat(string name)
		{
			return floats.TryGetValue(name, out float value) ? value : 0f;
		}
	}
}
