// Stand-in for the Unity engine: GameObject, Component and Behaviour with a real hierarchy and activation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		internal bool keepOnLoad;

		private bool active = true;

		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] componentTypes)
		{
			this.name = name;
			// Every object gets a RectTransform in this stub; Unity gives a plain Transform to
			// objects that are not UI.
			components.Add(new RectTransform { gameObject = this });
			Engine.Register(this);
			foreach (Type type in componentTypes) AddComponent(type);
		}

		public Transform transform => (Transform)components[0];

		public GameObject gameObject => this;

		public bool activeSelf => active;

		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool wasActive = activeInHierarchy;
			active = value;
			if (!wasActive && activeInHierarchy) WakeHierarchy();
			else if (wasActive && !activeInHierarchy) SleepHierarchy();
		}

		/// <summary>Awake/OnEnable for every behaviour below this object that is active in the hierarchy.</summary>
		internal void WakeHierarchy()
		{
			if (!activeInHierarchy || Engine.loadingScene) return;
			foreach (Component c in components.ToArray())
			{
				if (c is Behaviour b) b.Wake();
			}
			foreach (Transform child in transform.children.ToArray()) child.gameObject.WakeHierarchy();
		}

		internal void SleepHierarchy()
		{
			foreach (Component c in components.ToArray())
			{
				if (c is Behaviour b) b.Sleep();
			}
			foreach (Transform child in transform.children.ToArray())
			{
				if (child.gameObject.active) child.gameObject.SleepHierarchy();
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour b && activeInHierarchy && !Engine.loadingScene) b.Wake();
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			components.Remove(c);
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in components)
			{
				if (c is T t && !c.destroyed) result.Add(t);
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			Collect(result, includeInactive);
			return result.ToArray();
		}

		private void Collect<T>(List<T> result, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			result.AddRange(GetComponents<T>());
			foreach (Transform child in transform.children) child.gameObject.Collect(result, includeInactive);
		}

		/// <summary>
		/// Matches the whole name only in this stub; Unity's Find also takes a path such as
		/// Parent/Child.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.AllObjects())
			{
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}

		internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(name);
			copy.active = active;
			copy.tag = tag;
			map[this] = copy;
			Transform source = transform, target = copy.transform;
			target.CopyFrom(source);
			map[source] = target;
			for (int i = 1; i < components.Count; i++)
			{
				Component c = components[i].CloneFor(copy);
				copy.components.Add(c);
				map[components[i]] = c;
			}
			foreach (Transform child in source.children)
			{
				GameObject childCopy = child.gameObject.CloneHierarchy(map);
				childCopy.transform.SetParent(target, false);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public override string name
		{
			get { return gameObject != null ? gameObject.name : base.name; }
			set { if (gameObject != null) gameObject.name = value; }
		}

		public string tag
		{
			get { return gameObject.tag; }
			// Any string is kept in this stub; Unity throws when the tag is not defined in the
			// project's tag list.
			set { gameObject.tag = value; }
		}

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		public Component GetComponent(Type type) => gameObject.GetComponent(type);

		public T[] GetComponents<T>() => gameObject.GetComponents<T>();

		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

		public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);

		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);

		internal virtual Component CloneFor(GameObject owner)
		{
			Component copy = (Component)MemberwiseClone();
			copy.RenewIdentity();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		internal bool awoken;

		internal bool wasEnabled;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (value) Wake();
				else Sleep();
			}
		}

		public bool isActiveAndEnabled => isEnabled && !destroyed && gameObject.activeInHierarchy;

		internal override Component CloneFor(GameObject owner)
		{
			Behaviour copy = (Behaviour)base.CloneFor(owner);
			copy.awoken = false;
			copy.wasEnabled = false;
			return copy;
		}

		internal virtual void Wake()
		{
			if (destroyed || !gameObject.activeInHierarchy) return;
			if (!awoken)
			{
				awoken = true;
				OnAwake();
			}
			if (isEnabled && !wasEnabled && !destroyed)
			{
				wasEnabled = true;
				OnEnabled();
			}
		}

		internal void Sleep()
		{
			if (!wasEnabled) return;
			wasEnabled = false;
			OnDisabled();
		}

		internal virtual void OnAwake() { }

		internal virtual void OnEnabled() { }

		internal virtual void OnDisabled() { }
	}
}
