// Stand-in for DOTween (DG.Tweening): a tween reaches its end value on the next frame, then runs its callbacks; a Sequence runs its parts in order.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		Unset,
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		OutBack,
		InBack
	}

	public enum LoopType
	{
		Restart,
		Yoyo,
		Incremental
	}

	public enum UpdateType
	{
		Normal,
		Late,
		Fixed,
		Manual
	}

	public class Tween
	{
		internal object target;

		internal object id;

		internal TweenCallback onComplete;

		internal bool finished;

		internal Sequence owner;

		public bool IsActive() => !finished;

		public bool IsPlaying() => !finished;

		/// <summary>Sets the end value and runs the callbacks.</summary>
		internal virtual void Finish()
		{
			if (finished) return;
			finished = true;
			DOTween.active.Remove(this);
			onComplete?.Invoke();
		}

		public void Complete(bool withCallbacks = false)
		{
			Finish();
		}

		public void Kill(bool complete = false)
		{
			if (complete) Finish();
			finished = true;
			DOTween.active.Remove(this);
		}

		/// <summary>
		/// Play and Pause do nothing in this stub, unlike DOTween, where they resume and pause the
		/// tween.
		/// </summary>
		public void Play() { }

		public void Pause() { }
	}

	public class Tweener : Tween
	{
		internal Action applyEnd;

		internal override void Finish()
		{
			if (finished) return;
			applyEnd?.Invoke();
			base.Finish();
		}
	}

	public sealed class Sequence : Tween
	{
		private readonly List<object> parts = new List<object>();

		private Sequence Add(object part)
		{
			if (part is Tween t)
			{
				DOTween.active.Remove(t);
				t.owner = this;
			}
			parts.Add(part);
			return this;
		}

		public Sequence Append(Tween t) => Add(t);

		public Sequence Join(Tween t) => Add(t);

		public Sequence Insert(float atPosition, Tween t) => Add(t);

		public Sequence Prepend(Tween t)
		{
			Add(t);
			parts.Remove(t);
			parts.Insert(0, t);
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback) => Add(callback);

		public Sequence InsertCallback(float atPosition, TweenCallback callback) => Add(callback);

		/// <summary>
		/// Adds no gap, unlike DOTween, where an interval delays later parts; Insert here also
		/// ignores its position.
		/// </summary>
		public Sequence AppendInterval(float interval) => this;

		public Sequence PrependInterval(float interval) => this;

		internal override void Finish()
		{
			if (finished) return;
			foreach (object part in parts.ToArray())
			{
				if (finished) return;
				if (part is Tween t) t.Finish();
				else ((TweenCallback)part)();
			}
			base.Finish();
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> active = new List<Tween>();

		static DOTween()
		{
			UnityEngine.Engine.frameCallbacks.Add(Update);
		}

		internal static T Start<T>(T tween, object target) where T : Tween
		{
			tween.target = target;
			active.Add(tween);
			return tween;
		}

		/// <summary>Makes a tween that sets its end value when it completes.</summary>
		public static Tweener To(object target, Action applyEnd)
		{
			return Start(new Tweener { applyEnd = applyEnd }, target);
		}

		public static Sequence Sequence()
		{
			return Start(new Sequence(), null);
		}

		/// <summary>One frame: every tween made before it completes.</summary>
		private static void Update()
		{
			// Every tween finishes on the next frame, unlike DOTween, which interpolates over the
			// tween's duration.
			foreach (Tween t in active.ToArray())
			{
				try
				{
					t.Finish();
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogError(e);
				}
			}
		}

		private static bool Matches(Tween t, object targetOrId)
		{
			return Equals(t.target, targetOrId) || Equals(t.id, targetOrId);
		}

		public static int Complete(object targetOrId, bool withCallbacks = false)
		{
			int n = 0;
			foreach (Tween t in active.ToArray())
			{
				if (Matches(t, targetOrId)) { t.Finish(); n++; }
			}
			return n;
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in active.ToArray())
			{
				if (Matches(t, targetOrId)) { t.Kill(complete); n++; }
			}
			return n;
		}

		public static void Clear(bool destroy = false)
		{
			active.Clear();
		}

		public static void CompleteAll()
		{
			foreach (Tween t in active.ToArray()) t.Finish();
		}

		public static void KillAll()
		{
			// Only empties the list, so the killed tweens still report IsActive, unlike in
			// DOTween.
			active.Clear();
		}
	}

	public static class TweenSettingsExtensions
	{
		public static Sequence AppendInterval(this Sequence s, float interval) => s.AppendInterval(interval);

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		/// <summary>
		/// The ease, delay, loops, update and relative settings are ignored here; DOTween applies
		/// them.
		/// </summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

		public static T SetDelay<T>(this T t, float delay) where T : Tween => t;

		public static T SetLoops<T>(this T t, int loops) where T : Tween => t;

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween => t;

		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t;

		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween => t;

		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween => t;

		public static T SetId<T>(this T t, object id) where T : Tween
		{
			t.id = id;
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			t.target = target;
			return t;
		}
	}
}
