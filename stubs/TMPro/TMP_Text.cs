// Stand-in for TextMesh Pro: TMP_Text and its UI and world-space components, holding their text; nothing draws.
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TextMeshPro : TMP_Text
	{
	}
}
