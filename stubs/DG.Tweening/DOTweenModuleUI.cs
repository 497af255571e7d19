// Stand-in for DOTween's UI module: tweens of UI values; each reaches its end value on the next frame.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class DOTweenModuleUI
	{
		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return DOTween.To(target, () => { Color c = target.color; c.a = endValue; target.color = c; });
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return DOTween.To(target, () => target.color = endValue);
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return DOTween.To(target, () => target.fillAmount = Mathf.Clamp01(endValue));
		}

		/// <summary>
		/// snapping is ignored in this stub, here and in DOAnchorPosX/Y; in DOTween, true rounds
		/// the tweened values to whole numbers.
		/// </summary>
		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, () => target.anchoredPosition = endValue);
		}

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, () => target.anchoredPosition = new Vector2(endValue, target.anchoredPosition.y));
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, () => target.anchoredPosition = new Vector2(target.anchoredPosition.x, endValue));
		}
	}
}
