// Stand-in for an outside object-pooling package: PoolManager.Pools["name"] gives a pool that
// spawns the prefab Resources holds under a name (reusing a despawned instance when there is one)
// and despawns by switching the object off, at once or after a delay, keeping it for reuse.
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
	public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}

public class SpawnPoolsDict : Dictionary<string, SpawnPool>
{
	public new SpawnPool this[string poolName]
	{
		get
		{
			SpawnPool pool;
			if (!TryGetValue(poolName, out pool)) Add(poolName, pool = new SpawnPool());
			return pool;
		}
	}
}

public class SpawnPool
{
	readonly Dictionary<GameObject, string> spawned = new Dictionary<GameObject, string>(System.Collections.Generic.ReferenceEqualityComparer.Instance);
	readonly List<KeyValuePair<string, GameObject>> idle = new List<KeyValuePair<string, GameObject>>();

	public GameObject Spawn(string prefabName, Vector3 pos, Quaternion rot)
	{
		GameObject obj = null;
		int i = idle.FindIndex(e => e.Key == prefabName && e.Value);
		if (i >= 0)
		{
			obj = idle[i].Value;
			idle.RemoveAt(i);
			obj.transform.position = pos;
			obj.transform.rotation = rot;
			obj.SetActive(true);
		}
		else
		{
			Object prefab = Resources.Load(prefabName);
			if (prefab == null) { Debug.LogError("PoolManager: no prefab named " + prefabName); return null; }
			obj = (GameObject)Object.Instantiate(prefab, pos, rot);
		}
		spawned[obj] = prefabName;
		return obj;
	}

	public void Despawn(GameObject obj)
	{
		string prefabName;
		if (obj == null || !spawned.TryGetValue(obj, out prefabName)) return;
		spawned.Remove(obj);
		obj.SetActive(false);
		idle.Add(new KeyValuePair<string, GameObject>(prefabName, obj));
	}

	public void Despawn(GameObject obj, float seconds)
	{
		Engine.timers.Add(new KeyValuePair<float, System.Action>(Time.time + seconds, () => Despawn(obj)));
	}
}
