// Stand-in for the Unity engine: art assets (Sprite, Texture2D, Material) as blank placeholders that hold their values.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 1;

		public int height = 1;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture = new Texture2D(1, 1);

		public Rect rect => new Rect(0f, 0f, texture.width, texture.height);
	}

	public class Material : Object
	{
	}
}
