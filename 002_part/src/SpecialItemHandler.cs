/*
 * Adds special electric items on top of ordinary spawned items and applies their effects. A robot
 * hit gives lightning or robo power, and a touch gives the effect named by the touched item.
 * Spawns arrive through ItemSpawnHandler, which counts ordinary items and places a hidden special
 * item on one of them every few spawns. UpdateHandler forwards updates to the special items and
 * shows each one once it is over a slot. Destroyed special items are gathered in destroyedItems
 * and dropped from specialItems at the start of the next UpdateHandler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpecialItemHandler : MonoBehaviour 
{
	public Transform electric;
	public Transform roboPower;
	
	public int everyNthItem = 5;
	
	private int numSpawned;
		
    private List<ItemBase> specialItems = new List<ItemBase>();
    private List<ItemBase> destroyedItems = new List<ItemBase>();

    public Transform roboPowerMeter;
    
	void Awake()
	{
		// Range(-3,3) on ints gives -3 to 2, so with everyNthItem at 5 the first special item
		// comes after 3 to 8 ordinary spawns.
		numSpawned = UnityEngine.Random.Range(-3,3);		
	}
	
	void Start () 
	{
	}
	
	void UpdateHandler(double dt) 
	{
		foreach (ItemBase item in destroyedItems)
		{
			specialItems.Remove(item);
		}
		
		foreach (ItemBase specialItem in specialItems)
		{
			specialItem.gameObject.SendMessage("UpdateHandler", dt);
			
			// If it's not showing and it's over a slot, show it again.
			if(!specialItem.renderer.enabled)
			{
				Slot slot = FindMatchingSlot(specialItem.transform);
				if(slot != null)
				{
					specialItem.renderer.enabled = true;	
				}
			}
		}
    }
    	
	void ItemHitHandler(ItemHitData hit)
	{
		ItemBase specialItem = FindMatchingSpecialItem(hit.TargetItem);
		
		// In tap listen mode the hit is ignored and the special item stays.
		if(specialItem != null && !GameplayTests.tapModeListen)
		{
			if(specialItem.name == roboPower.name)
			{
                if(roboPowerMeter != null)
                {
    			    roboPowerMeter.SendMessage("IncreasePower");
    		    }
    		}
    		else
    		{
				CastLightning(hit.SourceRobot);
			}
			
			RemoveItem(specialItem);
        }
    }

	static void CastLightning(Robot robot)
	{
		// Once the level is completed, hits no longer cause lightning or shocks.
		if(!Robofonics.LevelCompleted)
		{
		    Camera.main.SendMessage("LightningHandler");
			robot.SendMessage("ElectricHandler");
		}
    }

	void ContinuousTouchHandler(Transform transform)
	{
	    var item = transform.GetComponent<ItemBase>();
		if (item != null)
		{
			ItemBase specialItem = FindMatchingSpecialItem(item);
			if (specialItem != null)
			{
				RemoveItem(specialItem);
			}
			
			// The effect follows the touched item's own name, whether or not a special item
			// matched it.
			if(item.name == roboPower.name)
			{
                if(roboPowerMeter != null)
                {
    			    roboPowerMeter.SendMessage("IncreasePower");
    		    }
    		}
    		else if(item.name == electric.name)
    		{
    			Camera.main.SendMessage("LightningHandler");

				Slot slot = FindMatchingSlot(item.transform);	
				if(slot && slot.GetBot() != null)
				{			
    			    slot.GetBot().SendMessage("ElectricHandler");
    		    }
			}
		}
	}
	
	public static Slot FindMatchingSlot(Transform item)
	{	
		foreach (Transform slot in Robofonics.slotList)
		{
			// Returns the first slot within 0.4 of the item spacing in x. With a spacing of 1, an
			// item 0.35 away matches and one 0.45 away does not.
			if(Mathf.Abs(item.transform.position.x - slot.position.x) < Item.distanceBetweenItems * 0.4f)
			{
				return slot.GetComponent<Slot>();
			}
		}
		
		return null;
    }

	private ItemBase FindMatchingSpecialItem(ItemBase normalItem)
	{
	    ItemBase matchingItem = null;

        foreach (ItemBase specialItem in specialItems)
        {
            if (specialItem.ComparePosition(normalItem))
            {
                matchingItem = specialItem;
                break;
            }
        }
	   
	    return matchingItem;
    }
    
    private void RemoveItem(ItemBase specialItem)
    {
		if(specialItem != null)
	    {
		    Destroy(specialItem.gameObject);
		    // Removal from specialItems waits for the next UpdateHandler.
		    destroyedItems.Add(specialItem);
		}    		
    }

	void ItemSpawnHandler(ItemBase item)
	{
		if(!Robofonics.LevelCompletedCached)
		{
			if (item.name == roboPower.name && roboPowerMeter != null)
			{
				roboPowerMeter.SendMessage("ResetPower");
			}

			// An everyNthItem of 0 or less turns special items off.
			if(everyNthItem > 0)
			{
				if (specialItems.Contains(item))
				{
					Destroy(item.gameObject);

					// The iterator is invalidated if it is destroyed during the foreach, so let it know afterwards.
					destroyedItems.Add(item);
				}
				else
				{
					numSpawned++;
				
					// After each special spawn the counter restarts at -3 to 2, giving the same
					// gap of 3 to 8 spawns.
					if(numSpawned >= everyNthItem)
					{
						numSpawned = UnityEngine.Random.Range(-3,3);
						SpawnSpecialItem(item);
					}
				}
			}
		}
	}

	void SpawnSpecialItem(ItemBase item)
	{
		// Only the electric prefab is spawned here.
		Transform specialItem = electric;
		        
	    Transform temp = Instantiate(specialItem, item.transform.position, Quaternion.identity) as Transform;
	    temp.name = specialItem.name;
	    
	    var ti = temp.GetComponent<ItemBase>();
	    ti.SyncPosition(item);
	    specialItems.Add(ti);

	    temp.renderer.enabled = false;
    
	}
}
