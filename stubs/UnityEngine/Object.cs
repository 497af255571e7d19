// Stand-in for the Unity engine: UnityEngine.Object with Unity's null semantics, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Unity's null rules hold, so a destroyed object equals null and tests false; Instantiate
	/// copies a GameObject's hierarchy and points fields at the copies.
	/// </summary>
	public class Object
	{
		private static int nextInstanceId = 1;

		private int instanceId = nextInstanceId++;

		internal bool destroyed;

		private string objectName;

		public virtual string name
		{
			get { return objectName ?? GetType().Name; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		internal static bool IsAlive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aliveA = IsAlive(a), aliveB = IsAlive(b);
			if (!aliveA || !aliveB) return aliveA == aliveB;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : (other == null && !IsAlive(this));
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return name;
		}

		/// <summary>Gives a shallow copy made by Instantiate its own identity, alive.</summary>
		internal void RenewIdentity()
		{
			instanceId = nextInstanceId++;
			destroyed = false;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Clone(original, null, null, parent);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			// worldPositionStays is ignored: the copy keeps its local position under parent, as
			// Unity does only for false.
			return (T)Clone(original, null, null, parent);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, position, rotation, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Clone(original, position, rotation, parent);
		}

		private static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceObject == null)
			{
				// Shallow: the copy shares reference fields, such as a Material's float table, and
				// keeps the name without (Clone), where Unity's copy is independent and renamed.
				Object copy = (Object)original.MemberwiseClone();
				copy.RenewIdentity();
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = sourceObject.CloneHierarchy(map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Value is Component component) RemapFields(component, map);
			}
			clone.name = sourceObject.name + "(Clone)";
			clone.transform.SetParent(parent, false);
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			clone.WakeHierarchy();
			return original is GameObject ? clone : map[original];
		}

		private static void RemapFields(Component component, Dictionary<Object, Object> map)
		{
			for (Type type = component.GetType(); type != null && type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					field.SetValue(component, Copy(field.GetValue(component), map, 0));
				}
			}
		}

		/// <summary>
		/// A field's value in the copy, as the engine copies it: references into the copied hierarchy point at the copy's own
		/// objects, events keep their inspector listeners (pointed likewise), each copy gets its own lists, dictionaries and
		/// arrays, and its own [Serializable] entries of the engine's or of a component's own nested types.
		/// </summary>
		private static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : value;
			if (value is Events.UnityEventBase unityEvent) return unityEvent.CopyPersistent(target => target is Object t && map.TryGetValue(t, out Object m) ? m : target);
			if (value == null || depth > 8) return value;
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Copy(copy.GetValue(i), map, depth + 1), i);
				return copy;
			}
			Type type = value.GetType();
			if (value is IList list && type.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) copy.Add(Copy(item, map, depth + 1));
				return copy;
			}
			if (value is IDictionary dictionary && type.IsGenericType)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry entry in dictionary) copy[entry.Key] = Copy(entry.Value, map, depth + 1);
				return copy;
			}
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && (type.Assembly == typeof(Object).Assembly || type.DeclaringType != null && typeof(Component).IsAssignableFrom(type.DeclaringType)))
			{
				object copy = MemberwiseCloneOf(value);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) field.SetValue(copy, Copy(field.GetValue(copy), map, depth + 1));
				return copy;
			}
			return value;
		}

		private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static object MemberwiseCloneOf(object value) => memberwiseClone.Invoke(value, null);

		public static void Destroy(Object obj)
		{
			Engine.QueueDestroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Engine.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root of a child too, where Unity acts only on root objects.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (T found in FindObjectsOfType<T>()) return found;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> result = new List<T>();
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (go is T self) result.Add(self);
				foreach (Component c in go.components)
				{
					if (c is T t) result.Add(t);
				}
			}
			return result.ToArray();
		}
	}
}
