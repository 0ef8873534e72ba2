/*
 * Moves a belt item along x in eased one-unit steps, and past the right limit wraps it back to the
 * start and respawns it. AwakeHandler must run first to set the tracking position and the
 * Robofonics reference; UpdateHandler then runs each tick. A robot hit either lights the item and
 * makes it jump or flattens it until respawn; blinks and touches light it, bounce it or play its
 * clip.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item : ItemBase
{
	
	/// <summary>
	/// Tracking begins 1.1 units left of the spawn x.
	/// </summary>
	public const float positionOffset = -1.1f;
	
	/// <summary>
	/// The original scale.
	/// </summary>
	private Vector3 originalScale;
	/// <summary>
	/// The original position.
	/// </summary>
	private Vector3 originalPos;
	
	/// <summary>
	/// The flattened flag.
	/// </summary>
	private bool flattened;

	/// <summary>
	/// The flat size.
	/// </summary>
	private Vector3 flatScale = new Vector3 (1.0f, 0.2f, 1.0f);

	private Robofonics robofonics;
	
	public List<AudioClip> audioBytes = new List<AudioClip>();
	
	public static readonly float distanceBetweenItems = 1;
	public static readonly float beltDefaultSpeed = 3.3f;
	
	private const float jumpForce = 0.2f;
	private float trackingPosition;
	private bool jumping;
	private float yVelocity;
	private float yPosBeforeJump;
	
	private Material material;
	private Color originalColour;
	private Color defaultColor;
	
	private float gravity = 0.098f;//Absolute value must be smaller than jumpForce value
	
	private readonly Color inactiveColor = new Color(0.1f, 0.1f, 0.1f);
	
	void Start ()
	{
		if (audioBytes.Count > 0 && audio != null)
		{
			audio.clip = audioBytes[0];
		}
		
		material = GetComponentInChildren<MeshRenderer>().material;
		// The lit emission colour is kept for proper hits; the item starts unlit.
		originalColour = material.GetColor("_Emission");
		
		defaultColor = inactiveColor;
	}
	void OnDestroy ()
	{
		CancelInvoke();
		ResetBlinkHandler();
	}
	
	void AwakeHandler ()
	{
		originalPos = transform.position;
		originalScale = transform.localScale;
		
		robofonics = Camera.main.GetComponent<Robofonics>();
		trackingPosition = transform.position.x + positionOffset;
	}
	
	void UpdateHandler (double dt)
	{
		// At Speed 1, tracking advances 2 / 3.3, about 0.61 units per time unit.
		trackingPosition += (float)(dt * (distanceBetweenItems / beltDefaultSpeed) * 2.0 * Robofonics.Speed);
		
		if (trackingPosition > robofonics.itemLimits.y)
		{
			// Wraps by the range width, keeping the overshoot.
			trackingPosition -= (robofonics.itemLimits.y - robofonics.itemLimits.x);
			RespawnHandler();
			robofonics.SendMessage("ItemSpawnHandler", this, SendMessageOptions.DontRequireReceiver);
		}
		
		float rounded = (int)((trackingPosition - robofonics.itemLimits.x) / distanceBetweenItems) * distanceBetweenItems + robofonics.itemLimits.x;
		float delta = trackingPosition - rounded;
		// Within a cell, a delta of 0.25 or less holds at the cell start, 0.5 gives half a unit,
		// and 0.75 or more reaches the next cell, once clamped below.
		float sinInput = delta * (Mathf.PI / distanceBetweenItems) - (Mathf.PI / 2.0f);
		sinInput *= 2.0f;
		
		//trying to minimize jumping prevention on game start
		if(sinInput < -Mathf.PI / 2.0f) {
			sinInput = -Mathf.PI / 2.0f;
		}
		if(sinInput > Mathf.PI / 2.0f) {
			sinInput = Mathf.PI / 2.0f;
		}
		
		rounded += (Mathf.Sin(sinInput) + 1.0f) / 2.0f * distanceBetweenItems;
		
		// Tracking advances even when the belt is stopped; only the visible position waits.
		if(robofonics.moveBelt) {
			transform.position = new Vector3(rounded, transform.position.y, transform.position.z);
		}
		
		if (jumping)
		{
			// Per update, not per second: velocities run 0.2, 0.102, 0.004, then negative, so the
			// item peaks near 0.306 and lands on the sixth update.
			Vector3 newPosition = transform.position + Vector3.up * yVelocity;
			if (newPosition.y <= yPosBeforeJump)
			{
				newPosition.y = yPosBeforeJump;
				jumping = false;
			}
			else
			{
				yVelocity -= gravity;
			}
			transform.position = newPosition;
		}
	}
	
	public override bool ComparePosition (ItemBase itemBase)
	{
		Item item = (Item)itemBase;
		
		return Mathf.Approximately(trackingPosition, item.trackingPosition);
	}
	
	public override void RobotHit(Robot robot, float properHit)
	{
		// A hit strength above 0.2 counts as proper.
		bool properHitBool = properHit > jumpForce;
		
		if (properHitBool)
		{
			robot.LastSlot.SendMessage("TriggerEffects", ParticleEffectType.ItemHitProper);
			Jump();
			material.SetColor("_Emission", originalColour);
			// The item stays lit until respawn, so blinks return to this colour.
			defaultColor = originalColour;
		}
		else if (!robot.IsBroken)
		{			
			// Only a weak hit from an unbroken robot flattens; either way the hit is reported
			// below.
			Flatten(robot.LastSlot);
		}
		
		Camera.main.SendMessage("ItemHitHandler", new ItemHitData
			{
				SourceRobot = robot,
				TargetItem = this,
				ProperHit = properHitBool
			},
			SendMessageOptions.DontRequireReceiver);
	}
	
	public void SingleTouchHandler ()
	{
		if (audio && audio.clip && !audio.isPlaying)
		{
			audio.Play();
		}
	}
	
	void BlinkHandler ()
	{
		material.SetColor("_Emission", new Color(0.4f, 1, 0.4f));
		// Cancels a pending reset so an earlier blink cannot cut this one short; the blink lasts
		// 0.2 seconds.
		CancelInvoke("ResetBlinkHandler");
		Invoke("ResetBlinkHandler", jumpForce);
		Jump();
	}
	
	void ResetBlinkHandler ()
	{
		material.SetColor("_Emission", defaultColor);
	}
	
	void Jump()
	{
		if (!jumping)
		{
			jumping = true;
			yVelocity = jumpForce;
			yPosBeforeJump = transform.position.y;
		}
	}

	/// <summary>
	/// This function flattens the item
	/// </summary>
	void Flatten (Transform inFrontOfSlot)
	{
		
		// Flattens once per pass; RespawnHandler clears the flag.
		if (flattened)
		{
			return;
		}
		
		// With no rotation, the item keeps x and z and its height drops to a fifth.
		Vector3 orientedScale = transform.rotation * flatScale;
		Vector3 scale = new Vector3(
			Mathf.Abs(originalScale.x * orientedScale.x),
			Mathf.Abs(originalScale.y * orientedScale.y),
			Mathf.Abs(originalScale.z * orientedScale.z)
		);
		
		
		transform.localScale = scale;
		
		transform.position += Vector3.up * (renderer.bounds.min.y - originalPos.y);
		flattened =true;
	}
	
	void DisableItemHandler ()
	{
		foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
		{
			meshRenderer.enabled = false;
		}
	}
	
	void EnableItemHandler ()
	{
		foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
		{
			meshRenderer.enabled = true;
		}
	}
	
	public bool IsEnabled ()
	{
		// True only if every child mesh is shown, and true when there are none.
		foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
		{
			if (!meshRenderer.enabled)
			{
				return false;
			}
		}
		return true;
	}
	
	public override void SyncPosition(ItemBase itemBase)
	{
		Item item = (Item)itemBase;
		
		// Copying the tracking state lets this item move in step with the given one, which
		// ComparePosition then reports as approximately equal.
		robofonics = item.robofonics;
		originalPos = item.originalPos;
		trackingPosition = item.trackingPosition;
	}
	
	void RespawnHandler ()
	{
		// Keeps x, which UpdateHandler sets, and restores height, scale, visibility and the unlit
		// colour.
		transform.position = new Vector3(transform.position.x, originalPos.y, originalPos.z);
		transform.localScale = originalScale;
		flattened = false;
		EnableItemHandler();
		material.SetColor("_Emission", inactiveColor);
		defaultColor = inactiveColor;
	}
}
