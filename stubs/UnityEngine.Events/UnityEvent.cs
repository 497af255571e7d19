// Stand-in for the Unity engine: UnityEngine.Events, events whose Invoke calls their listeners (not those of destroyed objects). Listeners added while a scene is built are the inspector's (persistent): Instantiate copies them, pointed at the copy's own components, and RemoveAllListeners keeps them, as in the engine.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		/// <summary>A new event of the same type holding the persistent listeners, each pointed at remap(its target).</summary>
		internal abstract UnityEventBase CopyPersistent(Func<object, object> remap);

		internal static List<T> Remapped<T>(List<T> calls, Func<object, object> remap) where T : Delegate
		{
			List<T> copy = new List<T>();
			foreach (T call in calls)
			{
				object target = call.Target == null ? null : call.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false) ? Captures(call.Target, remap) : remap(call.Target);
				copy.Add(ReferenceEquals(target, call.Target) ? call : (T)Delegate.CreateDelegate(typeof(T), target, call.Method));
			}
			return copy;
		}

		/// <summary>A lambda's captured objects, pointed likewise (the inspector binds a method of the copy's own component).</summary>
		private static object Captures(object closure, Func<object, object> remap)
		{
			object copy = Object.MemberwiseCloneOf(closure);
			foreach (FieldInfo field in closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) field.SetValue(copy, remap(field.GetValue(closure)));
			return copy;
		}

		/// <summary>As the engine's calls: a listener whose target is a destroyed object is not called.</summary>
		internal static bool Allowed(Delegate call) => !(call.Target is Object target) || Object.IsAlive(target);
	}

	public class UnityEvent : UnityEventBase
	{
		private List<UnityAction> persistent = new List<UnityAction>();

		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => (Engine.loadingScene ? persistent : listeners).Add(call);

		public void RemoveListener(UnityAction call) => listeners.Remove(call);

		public void RemoveAllListeners() => listeners.Clear();

		public void Invoke()
		{
			foreach (UnityAction call in persistent.ToArray()) if (Allowed(call)) call();
			foreach (UnityAction call in listeners.ToArray()) if (Allowed(call)) call();
		}

		internal override UnityEventBase CopyPersistent(Func<object, object> remap)
		{
			UnityEvent copy = (UnityEvent)Activator.CreateInstance(GetType());
			copy.persistent = Remapped(persistent, remap);
			return copy;
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		private List<UnityAction<T0>> persistent = new List<UnityAction<T0>>();

		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => (Engine.loadingScene ? persistent : listeners).Add(call);

		public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);

		public void RemoveAllListeners() => listeners.Clear();

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in persistent.ToArray()) if (Allowed(call)) call(arg0);
			foreach (UnityAction<T0> call in listeners.ToArray()) if (Allowed(call)) call(arg0);
		}

		internal override UnityEventBase CopyPersistent(Func<object, object> remap)
		{
			UnityEvent<T0> copy = (UnityEvent<T0>)Activator.CreateInstance(GetType());
			copy.persistent = Remapped(persistent, remap);
			return copy;
		}
	}
}
