// Stand-in for the game engine's base object: identity, "destroyed == null", instantiating
// hierarchies (field-by-field copy, references re-pointed), destruction, scene searches, and the
// serializer's rule that serialized fields never stay null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return id; }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// ---- destruction ----
		public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		/// <summary>
		/// Does nothing here, unlike Unity, which keeps the object alive across scene loads;
		/// EngineHost.Reset destroys it with everything else.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		// ---- searches (active scene objects only; the array is created as the asked type) ----
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.inScene || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}

		// ---- instantiating ----
		public static Object Instantiate(Object original) { return Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, t => { t.position = position; t.rotation = rotation; });
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		static Object Clone(Object original, Action<Transform> place)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Only a GameObject or a Component can be cloned here; any other Object throws, unlike
			// Unity, which can also instantiate assets such as ScriptableObjects.
			if (src == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneStructure(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
					ApplySerializerDefaults(pair.Value);
				}
			if (place != null) place(copy.transform);
			Engine.RefreshTree(copy);
			return (Object)map[original];
		}

		static GameObject CloneStructure(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.active = src.active;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.SetParentRaw(parent);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children)
				CloneStructure(child.gameObject, go.transform, map);
			return go;
		}

		static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (; t != null && Array.IndexOf(engineBases, t) < 0 && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			if (from is Behaviour) ((Behaviour)to).enabledFlag = ((Behaviour)from).enabledFlag;
			// Copies every instance field declared below the engine base classes, private and
			// [NonSerialized] ones included, unlike Unity, whose Instantiate copies only
			// serialized fields. Here delegate fields are the only ones left as the new instance's
			// constructor set them.
			foreach (FieldInfo f in Fields(from.GetType()))
				if (!typeof(Delegate).IsAssignableFrom(f.FieldType))
					f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		// Objects of the cloned hierarchy are re-pointed, arrays/lists and serializable classes copied.
		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Object) return v;
			Type t = v.GetType();
			if (v is Array)
			{
				Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = n;
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)v, n = (IList)Activator.CreateInstance(t);
				map[v] = n;
				foreach (object e in l) n.Add(CopyValue(e, map));
				return n;
			}
			if (IsPlainSerializable(t))
			{
				object n = Activator.CreateInstance(t);
				map[v] = n;
				CopyFields(v, n, map);
				return n;
			}
			return v;
		}

		// A [Serializable] class of the scripts (not an engine object, not a framework collection).
		static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
		}

		// The serializer never leaves a serialized array, List, string or [Serializable] class null.
		internal static void ApplySerializerDefaults(object target, int depth = 0)
		{
			// Nesting stops after eight levels here (depths 0 to 7), earlier than Unity's
			// serializer, whose depth limit is ten.
			if (depth > 7) return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
				Type t = f.FieldType;
				object v = f.GetValue(target);
				if (v != null) { if (IsPlainSerializable(v.GetType())) ApplySerializerDefaults(v, depth + 1); continue; }
				if (t == typeof(string)) v = "";
				else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
				else if (IsPlainSerializable(t))
				{
					v = Activator.CreateInstance(t);
					ApplySerializerDefaults(v, depth + 1);
				}
				else continue;
				f.SetValue(target, v);
			}
		}
	}
}
