/*
 * Moves a note that is deactivated instead of destroyed, and ReinitializeHandler resets it for
 * reuse. Without a target, the note rises and is removed once it is off screen. On a boss level,
 * SetParentRobotHandler can find the turret whose solo target is that robot. The note then flies
 * to that turret, deals damage once, pulses and is removed. ReinitializeHandler clears the target,
 * so it must run before the parent is set again.
 */
using UnityEngine;

public class MusicalNote : MonoBehaviour
{
	public const float normalSpeed = 1.4f;
	public const float weaponSpeed = 6.0f;
	
	private Transform parentRobot;
	private Transform targetTurris;
	
	private Vector3 target = Vector3.zero;
	private Vector3 directionVector = Vector3.zero;
	
	private bool dishDamage = false;
	private float scaleAngle = Mathf.PI / 6.0f;
	
	private void Start()
	{
	}
	
	private void ReinitializeHandler()
	{
		CancelInvoke("RemoveHandler");
		// Any note still active 5 seconds after reinitialising is removed anyway.
		Invoke("RemoveHandler", 5f);
		dishDamage = false;
		scaleAngle = Mathf.PI / 6.0f;
		transform.localScale = Vector3.one;
		
		parentRobot = null;
		targetTurris = null;
	}
	
	private void AcquireTargetHandler()
	{
		if(Robofonics.IsBossLevel && parentRobot != null && tag != "MissedNote")
		{
			foreach(EnemyTurrisToss t in EnemyTurrisToss.turris)
			{
				if(t.SoloTargetRobot != null && t.SoloTargetRobot.transform == parentRobot)
				{
					targetTurris = t.transform;
					break;
				}
			}
		}
		
		if(targetTurris != null)
		{
			// The aim point is 0.8 of the turret collider's height above the turret; the direction
			// is fixed here and is not updated during the flight.
			target = targetTurris.position + Vector3.up * targetTurris.collider.bounds.size.y * 0.8f;
			directionVector = target - transform.position;
			directionVector.Normalize();
		}
	}
	
	private void OnDestroy()
	{
		CancelInvoke();
	}
	
	private void Update()
	{
		if(targetTurris != null)
		{
			// 0.4 is a squared distance, so the hit happens within about 0.63 units.
			if((transform.position - target).sqrMagnitude > 0.4f)
			{
				Vector3 pos = transform.position;
				pos += directionVector * Time.deltaTime * weaponSpeed;
				transform.localPosition = pos;
			}
			else
			{
				if(!dishDamage)
				{
					dishDamage = true;
					// Notes tagged BadNote deal 3 damage, and all others deal 5.
					float damage = tag == "BadNote" ? 3 : 5;
					targetTurris.SendMessage("TakeDamageHandler", damage);
					
					animation.Stop();
					
					Quaternion quaternion = transform.localRotation;
					quaternion *= Quaternion.AngleAxis(Random.Range(0, 360), Vector3.forward);
					transform.localRotation = quaternion;
				}
				else
				{
					if(scaleAngle < Mathf.PI)
					{
						// The angle runs from π/6 to π at 14 per second, so the scale goes from
						// 2.5 up to 5 and back toward 0 in about 0.19 s.
						scaleAngle += Time.deltaTime * 14f;
						float scale = Mathf.Sin(scaleAngle) * 5.0f;
						transform.localScale = Vector3.one * scale;
					}
					else
					{
						RemoveHandler();
					}
				}
			}
		}
		else
		{
			Vector3 pos = transform.localPosition;
	        pos.y += normalSpeed * Time.deltaTime;
	        transform.localPosition = pos;
			transform.localScale = Vector3.one;
			
			if(!renderer.isVisible)
			{
				RemoveHandler();
			}
		}
	}
	
	private void SetParentRobotHandler(Transform parent)
	{
		parentRobot = parent;
		AcquireTargetHandler();
	}
	
	private void RemoveHandler()
	{
		gameObject.SetActiveRecursively(false);
	}
}
