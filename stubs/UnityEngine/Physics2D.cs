// Stand-in for the Unity engine: 2D colliders; once a frame, boxes that start or stop overlapping get OnTriggerEnter2D/Exit2D (OnCollisionEnter2D/Exit2D when neither is a trigger).
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, which steps physics at a fixed rate: boxes ignore rotation, no Rigidbody2D is
	/// needed for messages, bodies never push apart, and no Stay messages are sent.
	/// </summary>
	public class Collider2D : Behaviour
	{
		public bool isTrigger;

		public Vector2 offset;

		private static List<KeyValuePair<Collider2D, Collider2D>> touching = new List<KeyValuePair<Collider2D, Collider2D>>();

		static Collider2D()
		{
			Engine.frameCallbacks.Add(Step);
		}

		internal virtual Vector2 Size => Vector2.zero;

		/// <summary>The box in world space: centre and size.</summary>
		private Rect Bounds()
		{
			Vector3 centre = transform.position + Vector3.Scale(offset, transform.lossyScale);
			Vector2 size = Vector2.Scale(Size, transform.lossyScale);
			return new Rect(centre.x, centre.y, Mathf.Abs(size.x), Mathf.Abs(size.y));
		}

		private static bool Overlaps(Rect a, Rect b)
		{
			return Mathf.Abs(a.x - b.x) * 2f <= a.width + b.width && Mathf.Abs(a.y - b.y) * 2f <= a.height + b.height;
		}

		private static void Step()
		{
			List<Collider2D> all = new List<Collider2D>();
			foreach (GameObject go in Engine.AllObjects())
			{
				if (go.activeInHierarchy) all.AddRange(go.GetComponents<Collider2D>());
			}
			all.RemoveAll(c => !c.enabled);
			Rect[] bounds = all.ConvertAll(c => c.Bounds()).ToArray();
			List<KeyValuePair<Collider2D, Collider2D>> now = new List<KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					if (Overlaps(bounds[i], bounds[j]) && all[i].gameObject != all[j].gameObject) now.Add(new KeyValuePair<Collider2D, Collider2D>(all[i], all[j]));
				}
			}
			List<KeyValuePair<Collider2D, Collider2D>> before = touching;
			touching = now;
			foreach (KeyValuePair<Collider2D, Collider2D> pair in now)
			{
				if (!Has(before, pair)) Contact(pair.Key, pair.Value, "Enter2D");
			}
			foreach (KeyValuePair<Collider2D, Collider2D> pair in before)
			{
				if (!Has(now, pair)) Contact(pair.Key, pair.Value, "Exit2D");
			}
		}

		private static bool Has(List<KeyValuePair<Collider2D, Collider2D>> pairs, KeyValuePair<Collider2D, Collider2D> pair)
		{
			return pairs.Exists(p => ReferenceEquals(p.Key, pair.Key) && ReferenceEquals(p.Value, pair.Value));
		}

		private static void Contact(Collider2D a, Collider2D b, string phase)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			Send(a, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? (object)b : new Collision2D { collider = b, otherCollider = a });
			Send(b, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? (object)a : new Collision2D { collider = a, otherCollider = b });
		}

		private static void Send(Collider2D target, string method, object argument)
		{
			if (!IsAlive(target) || !target.gameObject.activeInHierarchy) return;
			foreach (MonoBehaviour behaviour in target.gameObject.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = null;
				for (System.Type t = behaviour.GetType(); t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { argument.GetType() }, null);
				}
				try
				{
					if (m != null && !behaviour.destroyed) m.Invoke(behaviour, new[] { argument });
				}
				catch (TargetInvocationException e)
				{
					Debug.LogError(e.InnerException);
				}
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Vector2 Size => size;
	}

	public class Collision2D
	{
		/// <summary>The other object's collider.</summary>
		public Collider2D collider;

		/// <summary>This object's collider.</summary>
		public Collider2D otherCollider;

		public GameObject gameObject => collider.gameObject;
	}
}
