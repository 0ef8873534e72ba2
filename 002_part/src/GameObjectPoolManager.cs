/*
 * Collects pools so that FreePoolObjects can deactivate every pooled object at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectPoolManager {
	private List<GameObjectPool> pools = new List<GameObjectPool>();
	
	public void AddPool(GameObjectPool pool) {
		pools.Add(pool);
	}
	
	public void FreePoolObjects() {
		foreach (GameObjectPool pool in pools) {
			pool.FreeAll();
		}
	}
}
