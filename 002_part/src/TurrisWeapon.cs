/*
 * Shows one random child as the projectile's look, flies to a target, deals damage once on
 * arrival, then pops and hides itself; ReinitializeHandler resets it for reuse.
 */
using UnityEngine;

public class TurrisWeapon : MonoBehaviour {
	private const float speed = 4.0f;
	private Transform targetRobot;
	private Vector3 targetPosition;
	private Vector3 directionVector;
	private bool dishDamage = false;
	private float damage = 0.0f;
	
	private float scaleAngle = Mathf.PI/6;
	
	void Start () {
		// Random.Range with ints excludes the upper bound, so any child index can be picked.
		Transform sample =  transform.GetChild(Random.Range(0, transform.childCount));
		for(int i= 0; i < transform.childCount; i++){
			if (sample != transform.GetChild(i)) transform.GetChild(i).gameObject.active = false;
		}
	}
	
	void ReinitializeHandler() {
		targetRobot = null;
		dishDamage = false;
		damage = 0.0f;
		// Starting at π/6 gives sin = 0.5, so the pop begins at scale 1.
		scaleAngle = Mathf.PI/6;
	}
	
	void Update () {
		// Arrival counts as within √0.3 ≈ 0.55 units of the aim point.
		if ((transform.position - targetPosition).sqrMagnitude > 0.3f) {
			Vector3 position = transform.position;
			position += directionVector*Time.deltaTime*speed;
			transform.localPosition = position;
		}
		else {
			if (!dishDamage) {		
				// Set before sending so damage is applied only once per flight.
				dishDamage = true;
				
				targetRobot.SendMessage("TakeDamageHandler", damage);
			} else {
				if (scaleAngle < Mathf.PI) {
					// At 14 radians per second the scale peaks at 2 near π/2 and shrinks toward 0
					// by π, about 0.19 seconds in all.
					scaleAngle += Time.deltaTime*14;			
					float scale = Mathf.Sin(scaleAngle)*2.0f;
					transform.localScale = Vector3.one*scale;
				} else {
					RemoveHandler();
				}
			}
		}
	}
	
	void RemoveHandler() {		
		gameObject.SetActiveRecursively(false);
	}
	
	void SetTargetHandler(Transform target) {
		targetRobot = target;
		// Aims at 70% of the target collider's height above its position rather than at its base.
		targetPosition = targetRobot.position + Vector3.up*(targetRobot.collider.bounds.size.y*0.7f);
		directionVector = targetPosition - transform.position;
		directionVector.Normalize();
	}
	
	void SetDamageHandler(float damage) {
		this.damage = damage;
	}
}
