using UnityEngine;
using System;
using static Robofonics;

public class ElectricPower : MonoBehaviour
{
	public int everyNthHit = 15;
		
	public Transform electric;
	
	public Transform effectPrefab;

	private Transform effect = null;
	
	private int nextItemIn = 0;
	private int numHits = 0;
	
	private Transform lastSpawnedPowerItem = null;
	
	// --- Pools ---
	static GameObjectPool pool = null;

	void Start()
	{
		nextItemIn = everyNthHit;
		effect = Instantiate (effectPrefab) as Transform;
	}
	
	void Awake()
	{
		if (pool == null)
		{
			// The static pool holds one electric item and is shared by every instance; only the
			// first Awake creates it.
			pool = new GameObjectPool(1, electric);
			Robofonics.PoolManager.AddPool(pool);
		}
		
		// Check gameplay tests for difficulty reduction
		if (GameplayTests.tapModeListen && !GameplayTests.msucTap)
		{
			// Difficulty reduction in that test mode halves how often items spawn.
			everyNthHit = everyNthHit*2;	
		}
	}
	
	void ItemHitHandler(ItemHitData hit)
	{
		// Only count valid hits
		if (hit.ProperHit)
			numHits++;

		// A spawn is only considered once the proper-hit count has passed the threshold; after
		// that a bad hit always qualifies, a good one with 7% chance.
		if (numHits > nextItemIn)
		{
			if (!hit.ProperHit || (UnityEngine.Random.value < 0.07f))
		    {
				if (everyNthHit>0 && (Robot.lastTouched == hit.SourceRobot) && 
			    	!Robot.IsInProperPlace(hit.SourceRobot.transform))
				{
					numHits = 0;
					// The next threshold grows with the number of robots in place, for example 15
					// times 3 gives 45 hits.
					nextItemIn = everyNthHit * Robot.NumProperRobots;
		    		Slot sourceSlot = hit.SourceRobot.LastSlot.gameObject.GetComponent<Slot>() as Slot;
		    		SpawnSpecialItem(sourceSlot.particlePlaceholder);
				}
			}
		}
	}

	void ContinuousTouchHandler(Transform transform)
	{
		if (transform.tag == "Electric")
		{
			// Deactivating the touched item gives it back to the pool.
			transform.gameObject.SetActiveRecursively(false);
			Camera.main.SendMessage("LightningHandler");
			Slot matchingSlot = SpecialItemHandler.FindMatchingSlot(transform) as Slot;
			if (matchingSlot && (matchingSlot.GetBot() != null))
			{
				// Play lightning effect and short it out
				matchingSlot.GetBot().SendMessage("ElectricHandler");
				effect.position = matchingSlot.particlePlaceholder.position;
				effect.BroadcastMessage("StartEmit",ParticleEffectType.ItemBroken);
			}
		}
	}
	
	void TouchWithXperiaHandler()
	{
		// Hit electric by touch if only last spawned item is still active
		if (lastSpawnedPowerItem != null)
		{
			// Acts only while the last spawned item is still active.
			if (lastSpawnedPowerItem.gameObject.active)
			{
				// Kill it: deactivating gives it back to the pool
				lastSpawnedPowerItem.gameObject.SetActiveRecursively(false);
				Camera.main.SendMessage("LightningHandler");
				Slot matchingSlot = SpecialItemHandler.FindMatchingSlot(lastSpawnedPowerItem) as Slot;
				if (matchingSlot && (matchingSlot.GetBot() != null))
				{
					// Play lightning effect and short it out
					matchingSlot.GetBot().SendMessage("ElectricHandler");
					effect.position = matchingSlot.particlePlaceholder.position;
					effect.BroadcastMessage("StartEmit", ParticleEffectType.ItemBroken);
				}
				lastSpawnedPowerItem = null;
			}
		}
	}
	
	void SpawnSpecialItem(Transform pos)
	{
		// With the single-item pool, no new item spawns while one is still active.
		if (pool.HasFree())
		{
   			Transform trans = pool.GetNextFree();
			// Offset slightly up and toward the camera from the slot's particle point.
			trans.position = pos.position + Vector3.up*0.04f + Vector3.back*0.3f;
			lastSpawnedPowerItem = trans;
		}
	}
}
