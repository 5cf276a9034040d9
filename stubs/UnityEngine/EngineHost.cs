// Stand-in for the game engine's player loop, plus the host-side entry (EngineHost) that runs frame
// steps, presses keys, registers Resources assets and resets the scene; and Resources itself.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// What a host (example, tests) uses to drive the stand-in.
	public static class EngineHost
	{
		// Destroys the whole scene and every asset and clears the stand-in's static state.
		public static void Reset() { Engine.Reset(); }
		// One frame step of deltaTime seconds (scaled by Time.timeScale).
		public static void Step(float deltaTime) { Engine.Step(deltaTime); }
		// GetKeyDown is true during the next step only, GetKey while held, GetKeyUp on the step after release.
		public static void KeyDown(KeyCode key) { Input.held.Add(key); Input.nextDown.Add(key); }
		public static void KeyUp(KeyCode key) { Input.held.Remove(key); Input.nextUp.Add(key); }
		// Registers a Resources asset under a path like "Cars/Car"; a GameObject leaves the scene with its
		// hierarchy (not found, updated or awoken) until instantiated.
		public static void AddAsset(string path, Object asset)
		{
			Resources.assets.Add(new KeyValuePair<string, Object>(path, asset));
			GameObject go = asset as GameObject;
			if (go == null) return;
			go.transform.root.gameObject.assetRoot = true;
			Engine.RefreshTree(go.transform.root.gameObject);
		}
	}

	public static class Resources
	{
		internal static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

		public static Object Load(string path)
		{
			foreach (KeyValuePair<string, Object> a in assets) if (a.Key == path) return a.Value;
			return null;
		}
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> found = new List<Object>();
			foreach (KeyValuePair<string, Object> a in assets)
				if ((path == "" || a.Key.StartsWith(path.TrimEnd('/') + "/")) && systemTypeInstance.IsInstanceOfType(a.Value)) found.Add(a.Value);
			return found.ToArray();
		}
		/// <summary>
		/// Returns nothing and frees nothing in this stub, unlike Unity, where the call returns an
		/// AsyncOperation and unloads assets that nothing references any more.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	internal static class Engine
	{
		internal sealed class PendingInvoke
		{
			public MonoBehaviour owner;
			public string method;
			public float due, repeat;
			public bool cancelled;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
		static float fixedAccumulator;

		// ---- messages by name ----
		// The method of that name, private or inherited; with a value, one taking it is preferred.
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			var key = (type, name, value == null ? null : value.GetType());
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			MethodInfo none = null, one = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && none == null) none = m;
					else if (ps.Length == 1 && one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
				}
			found = value != null ? one ?? none : none ?? one;
			methods[key] = found;
			return found;
		}

		internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { m.Invoke(mb, args ?? (m.GetParameters().Length == 1 ? new object[1] : null)); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}

		internal static void Message(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, null);
			if (m != null && m.GetParameters().Length == 0) Call(mb, m, null);
		}

		static void Tree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform c in go.transform.children) Tree(c.gameObject, into);
		}

		internal static void RefreshTree(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			Tree(root, tree);
			foreach (GameObject go in tree)
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && !c.destroyed) ((MonoBehaviour)c).Refresh();
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)mb) co.done = true;
		}

		// ---- destruction ----
		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			List<Component> comps = new List<Component>();
			List<GameObject> tree = new List<GameObject>();
			if (obj is GameObject)
			{
				Tree((GameObject)obj, tree);
				foreach (GameObject go in tree) comps.AddRange(go.components);
			}
			else if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
			else if (obj is Component) comps.Add((Component)obj);
			foreach (Component c in comps)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.live) { mb.live = false; Message(mb, "OnDisable"); }
			}
			foreach (Component c in comps)
				if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Message((MonoBehaviour)c, "OnDestroy");
			foreach (Component c in comps)
			{
				c.destroyed = true;
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
				if (!(obj is GameObject)) c.gameObject.components.Remove(c);
			}
			if (obj is GameObject) ((GameObject)obj).transform.SetParentRaw(null);
			foreach (GameObject go in tree) { go.destroyed = true; objects.Remove(go); }
			obj.destroyed = true;
		}

		// ---- the frame step ----
		static void RunAll(string message)
		{
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.live && mb.started && !mb.destroyed) Message(mb, message);
				}
		}

		static void ResumeCoroutines(bool fixedStep)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.owner.destroyed) { co.done = true; continue; }
				if (fixedStep ? co.waitFixed : co.Ready) co.Advance();
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void Step(float deltaTime)
		{
			Time.frameCount++;
			float dt = deltaTime * Time.timeScale;
			Time.deltaTime = dt;
			Time.time += dt;
			Input.BeginStep();

			MonoBehaviour[] starts = pendingStarts.ToArray();
			pendingStarts.Clear();
			foreach (MonoBehaviour mb in starts)
			{
				mb.startQueued = false;
				if (!mb.destroyed && mb.live && !mb.started) { mb.started = true; Message(mb, "Start"); }
			}

			fixedAccumulator += dt;
			// Unity caps a frame's delta at Time.maximumDeltaTime, which limits how many fixed
			// steps one frame can run. This loop has no such cap, so one long step runs as many
			// FixedUpdate and physics passes as the accumulated time holds, allowing a 1e-5 second
			// slack.
			while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				RunAll("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				ResumeCoroutines(true);
			}
			Time.deltaTime = dt;

			RunAll("Update");

			foreach (PendingInvoke inv in invokes.ToArray())
			{
				if (inv.cancelled || inv.due > Time.time) continue;
				if (inv.owner.destroyed) { inv.cancelled = true; continue; }
				if (inv.repeat > 0) inv.due += inv.repeat; else inv.cancelled = true;
				MethodInfo m = FindMethod(inv.owner.GetType(), inv.method, null);
				if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
				else Call(inv.owner, m, null);
			}
			invokes.RemoveAll(i => i.cancelled);
			foreach (KeyValuePair<float, Action> t in timers.ToArray())
				if (t.Key <= Time.time) { timers.Remove(t); t.Value(); }

			ResumeCoroutines(false);
			RunAll("LateUpdate");

			Object[] dying = destroyQueue.ToArray();
			destroyQueue.Clear();
			foreach (Object o in dying) DestroyNow(o);
			Input.EndStep();
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			pendingStarts.Clear();
			coroutines.Clear();
			invokes.Clear();
			timers.Clear();
			destroyQueue.Clear();
			Resources.assets.Clear();
			fixedAccumulator = 0;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.prefs.Clear();
			Application.Reset();
			AudioListener.volume = 1;
			PoolManager.Pools.Clear();
			Physics.ResetState();
		}
	}
}
