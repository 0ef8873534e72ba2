/*
 * Lets the player grab enemy turris robots on a boss level and toss them, using the mouse-or-touch
 * drag flow but moving the hit object itself. Each finger id maps to at most one Selection. The
 * stored grab offset keeps the object from jumping to the finger, and release hands the last
 * per-event motion to LaunchHandler. Start hides one product robot's renderers, and
 * LevelCompletedHandler shows them again.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossLevelToss : MonoBehaviour
{
	private Renderer[] productRenderers;
	public float turrisBreakdownMultiplier = 1.0f; // chance mod. 1 == normal break chance, 0 == no break chance.
	
	private static float sTurrisBreakdownMultiplier = 0; // damage done to enemy_turris robots on boss level
	public static float TurrisBreakdownMultiplier{ get{ return sTurrisBreakdownMultiplier; } }
	
	private Dictionary<int, Selection> selected = new Dictionary<int, Selection>();
	
	void Start()
	{
		GameObject[] productRobots = GameObject.FindGameObjectsWithTag("ProductRobot");
		foreach (GameObject obj in productRobots)
		{
			// Only the first tagged robot whose first child renderer is enabled is hidden, and its
			// renderers are kept for LevelCompletedHandler.
			if (obj.GetComponentInChildren<Renderer>().enabled)
			{
				productRenderers = obj.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in productRenderers)
				{
					renderer.enabled = false; // so that shield isn't visible prematurely
				}
				break;
			}
		}
	}
	
	void Awake()
	{
		// The static value is read through the property, and the last instance to wake decides it.
		sTurrisBreakdownMultiplier = turrisBreakdownMultiplier;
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
				// The break matters because removing an entry inside foreach would fail on the
				// next step. EnableInput goes out whenever the dictionary is empty, whether or not
				// anything matched.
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
	
	void Update()
	{
		HandleInput();
	}
	
	private void HandleInput()
	{
 		// Mouse input counts as finger 0, and touch phases other than began, moved, ended or
 		// canceled are ignored.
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
				EnemyTurrisToss clickedObj = go.GetComponent<EnemyTurrisToss>();
				if (clickedObj != null)
				{
					// select the enemy turris
					Vector3 offset;
					{
						Plane plane = new Plane(Vector3.forward, -go.transform.position.z);
						float distance = 0.0f;
						plane.Raycast(ray, out distance);
						// The offset is the object's position minus the point under the finger on
						// the object's z plane. For example, grabbing 0.3 right of center gives an
						// x offset of −0.3, so DragItem keeps the object 0.3 left of the finger.
						offset = go.transform.position - ray.GetPoint(distance);
					}

					selected[fingerId] = new Selection
					{
						Item = go, 
						FingerPosition = position, 
						Offset = offset, 
						ItemPosition = go.transform.position, 
						Velocity = Vector2.zero
					};

					SendMessage("DisableInput");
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
			
			Plane plane = new Plane(Vector3.forward, -item.transform.position.z);
			float distance = 0.0f;
			if (plane.Raycast(ray, out distance))
			{
				Vector3 newPosition = ray.GetPoint(distance);
				newPosition += selected[fingerId].Offset;
				item.transform.position = newPosition;
				selection.FingerPosition = position; // update with latest known position
				// Velocity is the change since the previous drag event, with the offset already
				// applied, measured per event rather than per second.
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
			// Physics is enabled and gravity turned on before LaunchHandler is sent.
			selection.Item.rigidbody.isKinematic = false;
			selection.Item.rigidbody.useGravity = true;
			selection.Item.SendMessage("LaunchHandler", new Vector2(selection.Velocity.x, selection.Velocity.y));
			
			selected.Remove(fingerId);
			if (selected.Count == 0)
			{
				SendMessage("EnableInput");
			}
		}
	}
	
	void LevelCompletedHandler()
	{
		// Renderers are restored only while this component is enabled and Start found a robot to
		// hide.
		if(enabled && productRenderers != null && productRenderers.Length > 0)
		{
			foreach (Renderer renderer in productRenderers)
			{
				renderer.enabled = true;
			}
		}
	}
	
	class Selection
	{
		public GameObject Item { get; set; }
		public Vector2 FingerPosition { get; set; }
		public Vector3 Offset { get; set; }
		public Vector3 ItemPosition { get; set; }
		public Vector2 Velocity { get; set; }
	}
}
