// Stand-in for DOTween: shortcut tweens on engine objects; each reaches its end value on the next frame (see DOTween.To).
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, () => target.position = endValue);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, () => target.position = new Vector3(endValue, target.position.y, target.position.z));
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, () => target.position = new Vector3(target.position.x, endValue, target.position.z));
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, () => target.localPosition = new Vector3(endValue, target.localPosition.y, target.localPosition.z));
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(target, () => target.localScale = endValue);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOTween.To(target, () => target.localScale = new Vector3(endValue, endValue, endValue));
		}

		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
		{
			return DOTween.To(target, () => target.color = endValue);
		}

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return DOTween.To(target, () => target.color = new Color(target.color.r, target.color.g, target.color.b, endValue));
		}

		/// <summary>Completes the tweens that have this component as target.</summary>
		public static int DOComplete(this Component target, bool withCallbacks = false)
		{
			return DOTween.Complete(target);
		}

		/// <summary>Kills the tweens that have this component as target.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}
	}
}

// Named by a using line in src/; one type makes the namespace exist.
namespace DG.Tweening.Plugins.Options
{
	public struct VectorOptions
	{
	}
}
