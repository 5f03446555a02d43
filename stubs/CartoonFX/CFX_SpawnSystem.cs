// Stand-in for Cartoon FX's CFX_SpawnSystem (particle pooling), which is absent: it hands out pooled
// instances of a prefab, made on the first request and reused in turn.
using System.Collections.Generic;
using UnityEngine;

public class CFX_SpawnSystem : MonoBehaviour
{
	public static int poolSize = 8;
	static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();
	static readonly Dictionary<GameObject, int> next = new Dictionary<GameObject, int>();

	public static GameObject GetNextObject(GameObject sourceObj)
	{
		List<GameObject> pool;
		if (!pools.TryGetValue(sourceObj, out pool) || pool.Exists(o => o == null)) {
			pool = new List<GameObject>();
			for (int i = 0; i < poolSize; i++) {
				var go = (GameObject)Instantiate(sourceObj);
				go.SetActive(false);
				pool.Add(go);
			}
			pools[sourceObj] = pool;
			next[sourceObj] = 0;
		}
		GameObject obj = pool[next[sourceObj]];
		next[sourceObj] = (next[sourceObj] + 1) % pool.Count;
		obj.SetActive(false);
		obj.SetActive(true);
		return obj;
	}
}
