// Stand-in for Unity's UI module: Canvas (namespace UnityEngine), CanvasScaler and ScrollRect, holding their values; nothing draws.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
	}
}

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800f, 600f);
	}

	public class ScrollRect : UIBehaviour
	{
		public Vector2 normalizedPosition;
	}
}
