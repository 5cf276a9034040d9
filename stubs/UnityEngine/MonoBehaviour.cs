// Stand-in for the game engine's script base class: life-cycle state, coroutines, Invoke and
// InvokeRepeating (methods found by name, private ones included).
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, live, startQueued;

		// Brings the life cycle in line with "active in the scene" and "enabled".
		internal void Refresh()
		{
			bool inScene = !destroyed && gameObject.activeInHierarchy;
			if (inScene && !awoken)
			{
				awoken = true;
				Engine.Message(this, "Awake");
				inScene = !destroyed && gameObject.activeInHierarchy;
			}
			bool on = inScene && enabled;
			if (on && !live)
			{
				live = true;
				Engine.Message(this, "OnEnable");
				if (!started && !startQueued) { startQueued = true; Engine.pendingStarts.Add(this); }
			}
			else if (!on && live)
			{
				live = false;
				Engine.Message(this, "OnDisable");
			}
			if (!inScene) Engine.StopCoroutines(this);
		}

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			Engine.coroutines.Add(co);
			co.Advance();
			return co;
		}
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, null);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }

		// ---- invokes ----
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { CancelInvoke(null); }
		public void CancelInvoke(string methodName)
		{
			foreach (Engine.PendingInvoke inv in Engine.invokes)
				if (inv.owner == (object)this && (methodName == null || inv.method == methodName)) inv.cancelled = true;
			Engine.invokes.RemoveAll(i => i.cancelled);
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// A running coroutine: a stack of iterators (nested IEnumerators) and what the top one waits on.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, waitFixed;
		internal int waitFrame;
		internal float waitUntil;
		Coroutine waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

		internal bool Ready { get { return !done && !waitFixed && Time.frameCount >= waitFrame && Time.time >= waitUntil && (waitFor == null || waitFor.done); } }

		internal void Advance()
		{
			waitFixed = false; waitFor = null; waitUntil = 0; waitFrame = 0;
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (System.Exception e) { Debug.LogException(e); done = true; return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				waitFrame = Time.frameCount + 1;
				if (y is WaitForSeconds) waitUntil = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is WaitForFixedUpdate) waitFixed = true;
				else if (y is Coroutine) waitFor = (Coroutine)y;
				return;
			}
		}
	}
}
