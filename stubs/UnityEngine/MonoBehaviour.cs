// Stand-in for the Unity engine: MonoBehaviour with its message calls, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Frame sends messages found by reflection, then resumes coroutines after Update and due
	/// invokes.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		internal readonly List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

		internal void Message(string method)
		{
			MethodInfo m = null;
			for (Type t = GetType(); t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			}
			if (m == null) return;
			try
			{
				object result = m.Invoke(this, null);
				if (result is IEnumerator routine) StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				// As the engine does: the exception is logged and the frame goes on.
				Debug.LogError(e.InnerException);
			}
		}

		internal bool HasMessage(string method)
		{
			return GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		internal override Component CloneFor(GameObject owner)
		{
			MonoBehaviour copy = (MonoBehaviour)base.CloneFor(owner);
			copy.started = false;
			typeof(MonoBehaviour).GetField(nameof(coroutines), BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, new List<Coroutine>());
			typeof(MonoBehaviour).GetField(nameof(invokes), BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, new List<KeyValuePair<string, float>>());
			return copy;
		}

		internal override void OnAwake()
		{
			Engine.Track(this);
			Message("Awake");
		}

		internal override void OnEnabled()
		{
			Message("OnEnable");
		}

		/// <summary>
		/// Unity stops coroutines when the GameObject is deactivated but not when only enabled is
		/// set false; here every OnDisabled call drops them.
		/// </summary>
		internal override void OnDisabled()
		{
			coroutines.Clear();
			Message("OnDisable");
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(routine);
			coroutines.Add(c);
			c.Step();
			if (c.done) coroutines.Remove(c);
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.done = true;
				coroutines.Remove(routine);
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			coroutines.RemoveAll(c => c.routine == routine);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines) c.done = true;
			coroutines.Clear();
		}

		public void Invoke(string methodName, float time)
		{
			invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time));
		}

		public void CancelInvoke()
		{
			invokes.Clear();
		}

		public void CancelInvoke(string methodName)
		{
			invokes.RemoveAll(i => i.Key == methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return invokes.Exists(i => i.Key == methodName);
		}

		/// <summary>One frame of this behaviour: Start once, then Update, due invokes and coroutines.</summary>
		internal void Frame()
		{
			if (!isActiveAndEnabled) return;
			if (!started)
			{
				started = true;
				Message("Start");
				if (!isActiveAndEnabled) return;
			}
			Message("Update");
			foreach (KeyValuePair<string, float> due in invokes.ToArray())
			{
				if (due.Value <= Time.time && invokes.Remove(due)) Message(due.Key);
			}
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!isActiveAndEnabled) break;
				try
				{
					c.Step();
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					c.done = true;
				}
				if (c.done) coroutines.Remove(c);
			}
		}
	}

	public class YieldInstruction
	{
		internal virtual bool keepWaiting => false;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly IEnumerator routine;

		internal bool done;

		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

		private object waitingOn;

		internal Coroutine(IEnumerator routine)
		{
			this.routine = routine;
			stack.Push(routine);
		}

		internal override bool keepWaiting => !done;

		internal void Step()
		{
			if (done) return;
			if (waitingOn is YieldInstruction y && y.keepWaiting) return;
			waitingOn = null;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				if (!top.MoveNext())
				{
					stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				waitingOn = current;
				return;
			}
			done = true;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		private readonly float until;

		public WaitForSeconds(float seconds)
		{
			// Timed from construction, so a reused instance stops waiting, while Unity times each
			// yield afresh.
			until = Time.time + seconds;
		}

		internal override bool keepWaiting => Time.time < until;
	}

	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		private readonly float until;

		public WaitForSecondsRealtime(float seconds)
		{
			until = Time.realtimeSinceStartup + seconds;
		}

		internal override bool keepWaiting => Time.realtimeSinceStartup < until;
	}

	/// <summary>
	/// Resumes at the next Frame, after Update, not at the end of the current frame as in Unity.
	/// </summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool allowSceneActivation = true;

		/// <summary>
		/// Finished at once, unlike Unity's loading over frames.
		/// </summary>
		public float progress => allowSceneActivation ? 1f : 0.9f;

		public bool isDone => allowSceneActivation;

		internal override bool keepWaiting => !isDone;
	}
}
