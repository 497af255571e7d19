// Stand-in for the Unity engine: Transform and RectTransform, a real parent/child hierarchy with positions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Parent/child hierarchy whose world position and scale come from walking up the chain of
	/// parents.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();

		private Transform parentTransform;

		public Vector3 localPosition;

		public Vector3 localScale = Vector3.one;

		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		public Transform root => parentTransform == null ? this : parentTransform.root;

		public int childCount => children.Count;

		public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

		public Vector3 position
		{
			// World position here uses only the parent's position and scale, not its rotation,
			// unlike Unity, which also turns the local offset by the parent's rotation.
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set { localPosition = parentTransform == null ? value : Vector3.Divide(value - parentTransform.position, parentTransform.lossyScale); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 right => rotation * Vector3.right;

		public Vector3 up => rotation * Vector3.up;

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentTransform) return;
			Vector3 world = position;
			Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			// Only position and scale are kept here; world rotation is not preserved, unlike
			// Unity.
			if (worldPositionStays)
			{
				position = world;
				localScale = newParent == null ? scale : Vector3.Divide(scale, newParent.lossyScale);
			}
			if (!wasActive && gameObject.activeInHierarchy) gameObject.WakeHierarchy();
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// Only direct children are matched by name, unlike Unity, which also follows "a/b" paths.
		/// </summary>
		public Transform Find(string n)
		{
			foreach (Transform child in children)
			{
				if (child.name == n) return child;
			}
			return null;
		}

		public void SetSiblingIndex(int index)
		{
			if (parentTransform == null) return;
			parentTransform.children.Remove(this);
			parentTransform.children.Insert(Mathf.Clamp(index, 0, parentTransform.children.Count), this);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public void Translate(Vector3 translation)
		{
			// This adds straight to the local position, unlike Unity, which moves along the
			// object's own rotated axes.
			localPosition += translation;
		}

		public void Rotate(Vector3 euler)
		{
			localRotation = localRotation * Quaternion.Euler(euler);
		}

		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

		public void DetachChildren()
		{
			foreach (Transform child in children.ToArray()) child.SetParent(null);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		internal virtual void CopyFrom(Transform other)
		{
			localPosition = other.localPosition;
			localScale = other.localScale;
			localRotation = other.localRotation;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta = new Vector2(100f, 100f);

		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 max = offsetMax;
				sizeDelta = max - value;
				anchoredPosition = value + Vector2.Scale(sizeDelta, pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 min = offsetMin;
				sizeDelta = value - min;
				anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
			}
		}

		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

		internal override void CopyFrom(Transform other)
		{
			base.CopyFrom(other);
			if (other is RectTransform r)
			{
				anchorMin = r.anchorMin;
				anchorMax = r.anchorMax;
				pivot = r.pivot;
				sizeDelta = r.sizeDelta;
			}
		}
	}
}
