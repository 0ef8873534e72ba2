/*
 * Runs a boss level's belt and lets the player pull finished items off its end and fling them.
 * Start disables items past the last slot and caches every item. Each frame, Update reads mouse or
 * touch input and halts the belt when an item reaches the end while enemies remain. Grabbing such
 * an item disables the original and drags a physics-enabled clone, keyed by finger id in selected,
 * until release launches it with its last per-event motion.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossLevel : MonoBehaviour
{
	public float turrisBreakdownMultiplier = 0.5f; // chance mod. 1 == normal break chance, 0 == no break chance.
	
	/// <summary>
	/// Awake copies the inspector value here so other code can read it through the static property.
	/// Because the field is static, the last instance to wake sets it.
	/// </summary>
	private static float sTurrisBreakdownMultiplier = 0; // damage done to enemy_turris robots on boss level
	public static float TurrisBreakdownMultiplier{ get{ return sTurrisBreakdownMultiplier; } }
	
	private float maxSlotX;
	private Dictionary<int, Selection> selected = new Dictionary<int, Selection>();
	private List<ItemMod> items = new List<ItemMod>();

	void Start()
	{
		float maxX = float.MinValue;
		foreach (Transform slot in Robofonics.slotList)
		{
			maxX = Mathf.Max(maxX, slot.position.x);
		}
		// Items more than one spacing right of the rightmost slot are disabled, but every item,
		// disabled or not, is still added to items.
		maxX += Item.distanceBetweenItems;

		foreach (Transform transform in Robofonics.itemList)
		{
			if (transform.position.x > maxX)
			{
				transform.SendMessage("DisableItemHandler");
			}
			items.Add(transform.GetComponent<ItemMod>());
		}
	}
	
	void Awake()
	{
		sTurrisBreakdownMultiplier = turrisBreakdownMultiplier;
	}

	class Selection
	{
		public GameObject Item { get; set; }
		public Vector2 FingerPosition { get; set; }
		public Vector3 ItemPosition { get; set; }
		public Vector2 Velocity { get; set; }
	}

	void Update()
	{
		HandleInput();

		if (Robofonics.Speed > 0.0f)
		{
			foreach (ItemMod itemMod in items)
			{
				// While enemies remain, an enabled, unflattened last-stage item at the belt's end
				// stops the belt and locks speed changes until an item is picked up. The item is
				// also moved to the Default layer.
				if (itemMod.EndOfBelt() && itemMod.IsLastStage() && itemMod.IsEnabled() && !itemMod.Flattened && !EnemyTurris.AllDead())
				{
					Robot.allowChangeSpeed = false;
					Robofonics.Speed = 0.0f;
					itemMod.gameObject.layer = 0;
				}
			}
		}
	}

	public bool IsSelected(GameObject obj)
	{
		foreach (Selection selection in selected.Values)
		{
			if (selection.Item == obj)
			{
				return true;
			}
		}
		return false;
	}

	void FreeSelectionHandler(GameObject obj)
	{
		foreach(KeyValuePair<int, Selection> kv in selected)
		{
			if (kv.Value.Item == obj)
			{				
				// The break is required because removing an entry invalidates the foreach
				// enumerator, so only the first match is removed. EnableInput is sent whenever no
				// selections remain, even if nothing matched.
				selected.Remove(kv.Key);
				break;
			}
		}
		
		if (selected.Count == 0)
		{
			SendMessage("EnableInput");
		}
	}

	private static bool IsItemShootable(ItemBase itemBase)
	{
		ItemMod itemMod = (ItemMod)itemBase;
		return itemMod != null && !itemMod.Flattened && itemMod.IsLastStage() && itemMod.IsEnabled() && itemMod.EndOfBelt();
	}

	private void HandleInput()
	{
 		// On desktop, the left mouse button acts as finger 0, and only one of press, release or
 		// hold is handled per frame. On phones, each touch is handled by its own fingerId, and
 		// stationary touches are skipped.
 		if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
		{
			if (Input.GetMouseButtonDown(0))
			{
				CheckStartItemDrag(new Vector2(Input.mousePosition.x, Input.mousePosition.y), 0);
			}
			else if (Input.GetMouseButtonUp(0))
			{
				EndDrag(new Vector2(Input.mousePosition.x, Input.mousePosition.y), 0);
			}
			else if (Input.GetMouseButton(0))
			{
				DragItem(new Vector2(Input.mousePosition.x, Input.mousePosition.y), 0);
			}
		}
		else
		{
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Began)
				{
					CheckStartItemDrag(touch.position, touch.fingerId);
				}
				else if (touch.phase == TouchPhase.Moved)
				{
					DragItem(touch.position, touch.fingerId);
				}
				else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					EndDrag(touch.position, touch.fingerId);
				}
			}
		}
	}

	private void CheckStartItemDrag(Vector2 position, int fingerId)
	{
		if (!selected.ContainsKey(fingerId))
		{
			Ray ray = camera.ScreenPointToRay(position);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 1000.0f))
			{
				GameObject go = hit.collider.gameObject;
				ItemBase itemBase = go.GetComponent<ItemBase>();
				if (itemBase != null && Robofonics.itemList.Contains(itemBase.transform) && IsItemShootable(itemBase))
				{
					if (itemBase.transform.position.x > maxSlotX && !EnemyTurris.AllDead())
					{
						// The clone sits 1 unit toward −z from the original and shrinks by 0.1 on
						// each axis, so a unit-scale item becomes 0.9.
						GameObject clone = Instantiate(go, itemBase.transform.position + Vector3.back * 1.0f, itemBase.transform.rotation) as GameObject;			
						clone.transform.localScale -= new Vector3(0.1f, 0.1f, 0.1f);
						
						go.SendMessage("DisableItemHandler");

						clone.SendMessage("MoveToLastStageHandler");
						clone.AddComponent<LaunchableItem>();
						clone.AddComponent<Rigidbody>();
						clone.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
						clone.collider.isTrigger = false;

						selected[fingerId] = new Selection { Item = clone, FingerPosition = position, ItemPosition = go.transform.position, Velocity = Vector2.zero };
						// Picking the item up sets the belt that Update halted going again at its
						// starting speed and unlocks speed changes.
						Robot.allowChangeSpeed = true;
						Robofonics.Speed = Robofonics.MinimumSpeed;

						if(Robofonics.robotList.Count > 0)
							Robofonics.robotList[0].SendMessage("CheckVictoryHandler");

						SendMessage("DisableInput");
					}
				}
			}
		}
	}

	private void DragItem(Vector2 position, int fingerId)
	{
		if (selected.ContainsKey(fingerId))
		{
			Selection selection = selected[fingerId];
			Ray ray = camera.ScreenPointToRay(position);
			GameObject item = selection.Item;
			
			// The plane contains every point at the item's current z, so the item follows the
			// finger without changing depth.
			Plane plane = new Plane(Vector3.forward, -item.transform.position.z);
			float distance = 0.0f;
			if (plane.Raycast(ray, out distance))
			{
				Vector3 newPosition = ray.GetPoint(distance);
				item.transform.position = newPosition;
				selection.FingerPosition = position; // update with latest known position
				// Velocity is the displacement since the previous drag event, in world units per
				// event rather than per second.
				selection.Velocity = newPosition - selection.ItemPosition;
				selection.ItemPosition = newPosition;
			}
		}
	}

	private void EndDrag(Vector2 position, int fingerId)
	{
		if (selected.ContainsKey(fingerId))
		{
			Selection selection = selected[fingerId];
			selection.Item.rigidbody.isKinematic = false;
			selection.Item.rigidbody.useGravity = true;
			// Physics is switched on before the launch message, and only the x and y of the last
			// displacement are passed.
			selection.Item.SendMessage("LaunchHandler", new Vector2(selection.Velocity.x, selection.Velocity.y));
			
			selected.Remove(fingerId);
			if (selected.Count == 0)
			{
				SendMessage("EnableInput");
			}
		}
	}
}
