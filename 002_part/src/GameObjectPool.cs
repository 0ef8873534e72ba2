/*
 * Keeps a fixed ring of inactive prefab copies that survive scene loads. GetNextFree hands them
 * out in turn, activates them and sends ReinitializeHandler, and FreeAll deactivates every copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectPool {
	
	public GameObjectPool(int reserved, Transform prefab) {
		this.reserved = reserved;
		this.prefab = prefab;
		
		Recreate();
	}
	
	private readonly int reserved;
	private List<Transform> pool = new List<Transform>();
	private int nextFree;
	private Transform prefab;
	
	public Transform Prefab {
		get {
			return prefab;
		}
	}
	
	private void Clear() {
		foreach (Transform t in pool) {
			GameObject.Destroy(t.gameObject);
		}
		pool.Clear();
	}
	
	private void Recreate() {
		Clear();
		
		for (int i = 0; i < reserved; i++) {
			Transform t = (GameObject.Instantiate(prefab) as Transform);
			t.gameObject.SetActiveRecursively(false);
			GameObject.DontDestroyOnLoad(t.gameObject);
			pool.Add(t);
		}
	}
	
	public bool HasFree() {
		// Only the next slot in the ring is checked.
		return !pool[nextFree].gameObject.active;
	}
	
	public Transform GetNextFree() {
		Transform t = pool[nextFree];
		// Round robin: with ten items, the eleventh call returns the first item again, even if it
		// is still active.
		nextFree = (nextFree + 1) % pool.Count;
		if (t.gameObject.active) {
			Debug.Log("GameObjectPool: re-using gameobject that is already in use. Increase reserved pool size for: " + prefab.name);
		}
		t.gameObject.SetActiveRecursively(true);
		t.SendMessage("ReinitializeHandler");
		return t;
	}
	
	public void FreeAll() {
		foreach (Transform t in pool) {
			t.gameObject.SetActiveRecursively(false);
		}
	}
}
