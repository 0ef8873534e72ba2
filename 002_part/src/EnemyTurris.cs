/*
 * Runs a destructible enemy that takes damage from anything that hits it, scaled by impact speed.
 * Each hit also shows a particle splash and a stronger "broken" animation blend. Every instance
 * adds itself to a static list on Awake, so AllDead can check these enemies together with the
 * EnemyTurrisToss list. When health drops below zero, the rigidbody is handed to physics and
 * gravity so the body falls.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyTurris : MonoBehaviour {
	public Transform splashPrefab;
	private int currentEmitter;
	private float health = 130.0f;
	private float maxHealth;
	/// <summary>
	/// Two emitters take turns on each hit, so a new splash can start while the previous one is
	/// still playing.
	/// </summary>
	private ParticleEmitter[] splashes = new ParticleEmitter[2];
	private BossLevel bossLevel;
	
	private static List<EnemyTurris> turris = new List<EnemyTurris>();
	
	void Start() {
		maxHealth = health;
		
		for (int i = 0; i < splashes.Length; i++) {
			splashes[i] = (Instantiate(splashPrefab) as Transform).particleEmitter;
		}
		
		if (animation != null) {
			// The broken clip is parked on its last frame at zero speed, so its weight alone sets
			// how damaged the enemy looks.
			animation["fear"].layer = 2;
			animation["broken"].layer = 9;
			animation["broken"].wrapMode = WrapMode.ClampForever;
			animation["broken"].speed = 0f;
			animation["broken"].weight = 0f;
			animation["broken"].normalizedTime = 1f;
			animation["broken"].enabled = true;
		}
		
		bossLevel = Camera.main.GetComponent<BossLevel>();
	}
	
	void Awake() {
		turris.Add(this);
	}
	
	void OnDestroy() {
		turris.Clear();
	}
	
	public static bool AllDead() {
		foreach (EnemyTurris enemy in EnemyTurris.turris) {
			if (!enemy.IsDead()) {
				return false;
			}
		}
		
		foreach (EnemyTurrisToss enemy in EnemyTurrisToss.turris) {
			if (!enemy.IsDead()) {
				return false;
			}
		}
		
		return true;
	}
	
	public bool IsDead() {
		return health < 0f;
	}
	
	private void OnCollisionEnter(Collision collision) {
		
		collision.gameObject.SendMessage("TurrisCollisionHandler");
		
		float damage = collision.relativeVelocity.magnitude;
		
		// An object that BossLevel reports as selected deals no damage and is passed back to
		// BossLevel to be released.
		if (bossLevel.IsSelected(collision.gameObject)) {
			bossLevel.SendMessage("FreeSelectionHandler", collision.gameObject);
			damage = 0f;
		}
		
		if (!IsDead()) {
			health -= damage;
			if (IsDead()) {
				rigidbody.isKinematic = false;
				rigidbody.useGravity = true;
			}
		}

		currentEmitter = (currentEmitter + 1) % splashes.Length;
		splashes[currentEmitter].transform.position = collision.transform.position;
		splashes[currentEmitter].SendMessage("StartEmit", ParticleEffectType.ItemBroken);
		
		if (animation != null) {
			animation.Play("fear");
			// Broken weight grows as health falls: at 65 of 130 health the weight is 0.5, and at
			// or below 0 it is 1.
			animation["broken"].weight = 1f - Mathf.Clamp(health, 0f, maxHealth) / maxHealth;
		}
	}
}
