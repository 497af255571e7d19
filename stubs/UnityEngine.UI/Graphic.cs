// Stand-in for Unity's UI module: the drawable UI components (Graphic, Image, RawImage, Text), holding their values; nothing draws.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;

		public virtual Material material { get; set; }

		public bool raycastTarget = true;

		public RectTransform rectTransform => (RectTransform)transform;
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;

		public float fillAmount = 1f;

		public bool preserveAspect;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;

		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}
}
