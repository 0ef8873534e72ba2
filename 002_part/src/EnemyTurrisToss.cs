/*
 * Drives a walking enemy that picks a robot, walks up beside it, takes over its drum part and
 * fires pooled energy balls at it. This lasts until the robot leaves its slot, breaks, goes crazy
 * or is feared, or the enemy dies. MoveToPosition picks a target on a timer, and Update walks
 * toward it. Once in range, Update saves the robot's percussion, pattern and beat, swaps in the
 * test ones and starts FireWeaponsHandler. ResetTargetRobot and Destroy put the saved settings
 * back. A static set of targeted robots is shared by all instances so they avoid picking a robot
 * already taken, and events report shooting state and damage.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyTurrisToss : MonoBehaviour {
	public delegate void ShootingStatusChangedDelegate(EnemyTurrisToss turris, bool isShooting);
	public delegate void TakeDamageDelegate(EnemyTurrisToss turris, float health, float maxHealth);
	public event ShootingStatusChangedDelegate ShootingStatusChanged;
	public event TakeDamageDelegate TakeDamage;
	
	/// <summary>
	/// Used both as the blend time of the walk animation and as the cap on launch strength in
	/// LaunchHandler.
	/// </summary>
	private const float maxTossSpeed = 0.3f;
	private const float forceMultiplier = 1700.0f;
	private const float speed = 3.2f;
	/// <summary>
	/// After this many shots in one solo, the damage per shot reaches maxWeaponDamage.
	/// </summary>
	private const int hitsNeededForMaxDamage = 8;

	public AudioClip testPercussion;
	public Transform energyBallPrefab;
	public string testDrummingPattern = "oo";
	public float health = 600.0f;
	public float minWeaponDamage = 0.02f;
	public float maxWeaponDamage = 0.028f;
	public float crazyThreshold = 0.18f;
	
	/// <summary>
	/// Shared by all instances; EnemyTurris.AllDead reads this list to decide whether every enemy
	/// is dead.
	/// </summary>
	public static List<EnemyTurrisToss> turris = new List<EnemyTurrisToss>();
	/// <summary>
	/// Robots currently chosen by some instance; each Awake empties it.
	/// </summary>
	private static HashSet<Transform> targetRobots = new HashSet<Transform>();
	
	/// <summary>
	/// One pool of ten energy balls is created by the first instance to wake and is shared by all
	/// later ones.
	/// </summary>
	private static GameObjectPool pool = null;
	
	private float maxHealth;
	private Transform targetRobot;
	private Robot soloRobot;
	private Vector3 direction = Vector3.zero;
	/// <summary>
	/// The sign picks the side: Start negates it for enemies left of x = 0, so they stand on the
	/// opposite side of their target.
	/// </summary>
	private float distanceFromTarget = 0.7f;
	private Transform turrisLHand, turrisRHand, currentHand;
	private AudioClip soloRobotPercussion;
	private string soloRobotDrummingPattern;
	private bool soloRobotNoTap;
	private int soloRobotRefBeat;
	private GameObject defaultTarget;
	private int weaponHits;
	
	public float MaxHealth {
		get {
			return maxHealth;
		}
	}
	
	public Robot SoloTargetRobot {
		get {
			return soloRobot;
		}
	}
	
	void Start() {
		if (transform.position.x < 0f) {
			distanceFromTarget = -distanceFromTarget;
		}
		
		maxHealth = health;
		
		// The default target is placed so that the enemy's current spot is already in range of it;
		// choosing it makes Update clear the target and stop walking.
		defaultTarget = new GameObject();
		Vector3 p = transform.position;
		p.x -= distanceFromTarget;
		defaultTarget.transform.position = p;
		
		turrisLHand = FindBone("hand_l_nub");
		turrisRHand = FindBone("hand_r_nub");
		
		if (animation != null) {
			animation["walk"].layer = 1;
			animation["turn"].layer = 15;
			animation["turnl"].layer = 15;
			Transform spine = this.FindBone("spine_1");
			animation["turn"].AddMixingTransform(spine, false);
			animation["turnl"].AddMixingTransform(spine, false);
			animation["fear"].layer = 4;
			animation["fire"].layer = 12;
			animation["broken"].layer = 9;
			animation["broken"].wrapMode = WrapMode.ClampForever;
			animation["broken"].speed = 0f;
			animation["broken"].weight = 0f;
			animation["broken"].normalizedTime = 1f;
			animation["broken"].enabled = true;
		}

		// Target selection starts after one second and repeats every second until a solo begins
		// and cancels it.
		InvokeRepeating("MoveToPosition", 1f, 1f);
	}
	
	void Awake() {
		if (pool == null) {
			pool = new GameObjectPool(10, energyBallPrefab);
			Robofonics.PoolManager.AddPool(pool);
		}

		turris.Add(this);
		targetRobots.Clear();
	}
	
	void OnDestroy() {
		turris.Remove(this);
	}
	
	public static bool IsTarget(Transform robot) {
		return targetRobots.Contains(robot);
	}
	
	public static bool ShouldPlaySoloDrum(Transform robot) {
		if (targetRobots.Count == 0) {
			return true;
		}
		
		bool plays = true;
		if (targetRobots.Contains(robot)) {
			foreach (Transform r in targetRobots) {
				if (r != robot && r.name.CompareTo(robot.name) < 0) {
					plays = false;
				}
			}
		}
		
		return plays;
	}

	void Update() {
		
		if (transform.position.y < -20f) {
			Destroy(this.gameObject);
		}
		
		if (targetRobot != null) {
			// Walks while the x gap is above distanceFromTarget, or below it by more than 0.1 plus
			// one frame's step; with 0.7, speed 3.2 and a 0.02 s frame, it stops once the gap is
			// between 0.536 and 0.7.
			if (transform.position.x - targetRobot.position.x > distanceFromTarget || transform.position.x - targetRobot.position.x < distanceFromTarget - 0.1f - speed * Time.deltaTime) {		
				if (!animation.IsPlaying("walk") || animation["walk"].weight == 0f) {
					animation.Blend("walk", 1f, maxTossSpeed);
				}
				
				Vector3 p = transform.position;
				float move = speed * Time.deltaTime;
				// Moves left when the target is left of where the enemy should stand, otherwise
				// right.
				if (targetRobot.position.x < p.x - distanceFromTarget) {
					move = -move;
				}
				p.x += move;
				transform.position = p;
			} else if (soloRobot == null && targetRobot != defaultTarget.transform) {
				
				weaponHits = 0;
				soloRobot = targetRobot.GetComponent<Robot>();
				if (soloRobot.IsInSlot) {
					// The robot's drum settings and current beat are saved so that
					// ResetTargetRobot or Destroy can restore them.
					soloRobotPercussion = soloRobot.percussion;
					soloRobotDrummingPattern = soloRobot.drummingPatterns[0];
					soloRobotNoTap = soloRobot.noTap;
					soloRobotRefBeat = soloRobot.CurrentBeatIndex;
					
					// Subscribing lets RobotNextBeat keep counting the saved beat along the
					// robot's own pattern while the test pattern plays.
					soloRobot.NextBeat += RobotNextBeat;
					soloRobot.noTap = false;
					soloRobot.msucMode = false;
					
					soloRobot.percussion = testPercussion;
					string s = testDrummingPattern;
					soloRobot.drummingPatterns[0] = s;
					soloRobot.ResetDrummingForSolo();
					
					soloRobot.GetComponent<RobotCrazy>().EaseUp(crazyThreshold);
					
					// Cancelling MoveToPosition keeps the target fixed for the whole solo.
					CancelInvoke();
					if (ShootingStatusChanged != null) {
						ShootingStatusChanged(this, true);
					}
					InvokeRepeating("FireWeaponsHandler", 0.2f, 1f);
					
					animation.Blend("walk", 0f, maxTossSpeed);
					if (distanceFromTarget > 0f) {
						animation.Blend("turn", 1f, 0.1f);
					} else {
						animation.Blend("turnl", 1f, 0.1f);
					}
				} else {
					// A robot that is not in its slot is released, and target selection restarts.
					ResetEnemy();
				}
			} else if (targetRobot == defaultTarget.transform) {
				targetRobot = null;
				animation.Stop("walk");
			}
		}
		
		// Checked every frame; TargetLostHandler checks the robot's state again after 0.2 s before
		// it resets anything.
		if (soloRobot != null && (!soloRobot.IsInSlot || soloRobot.IsBroken || soloRobot.IsCrazy() || soloRobot.IsFeared())) {
			Invoke("TargetLostHandler", 0.2f);
		}
	}
	
	private void TargetLostHandler() {
		if ((soloRobot != null && !soloRobot.IsInSlot) || (soloRobot.IsBroken || soloRobot.IsCrazy() || soloRobot.IsFeared())) {
			ResetTargetRobot();
			ResetEnemy();
		}
	}
	
	private void ResetTargetRobot() {
		soloRobot.NextBeat -= RobotNextBeat;
		// msucMode is restored from GameplayTests.msucTap, not from a saved value.
		soloRobot.msucMode = GameplayTests.msucTap;
		soloRobot.noTap = soloRobotNoTap;
		soloRobot.percussion = soloRobotPercussion;
		soloRobot.drummingPatterns[0] = soloRobotDrummingPattern;
		
		soloRobot.SendMessage("StopAudioHandler");
		soloRobot.ResetDrumming();
		// The saved index has kept advancing in RobotNextBeat, so the robot rejoins its pattern in
		// time.
		soloRobot.CurrentBeatIndex = soloRobotRefBeat;
	}
	
	private void ResetEnemy() {
		// Releases the shared target, reports that shooting stopped, unwinds the turn and walk
		// blends, and restarts target selection every two seconds after 0.4 s.
		targetRobots.Remove(targetRobot);
		soloRobot = null;
		targetRobot = null;
		CancelInvoke();
		if (ShootingStatusChanged != null) {
			ShootingStatusChanged(this, false);
		}
		animation.Blend("turn", 0f);
		animation.Blend("turnl", 0f);
		animation.Blend("walk", 0f, 0.2f);
		InvokeRepeating("MoveToPosition", 0.4f, 2f);
	}
	
	private void RobotNextBeat(int beatIdx) {
		if (soloRobot == null) {
			Debug.Log("EnemyTurrisToss: RobotNextBeat event called when soloRobot == null.");
		}
		
		soloRobotRefBeat++;
		// Wraps at the length of the robot's saved pattern, so a four-step pattern counts 0, 1, 2,
		// 3, 0.
		if (soloRobotRefBeat == soloRobotDrummingPattern.Length) {
			soloRobotRefBeat = 0;
		}
	}
	
	private void MoveToPosition() {
		if (soloRobot == null) {
			targetRobots.Remove(targetRobot);
			// Picks a robot only while Robot.NumProperRobots is at least half the slot count,
			// using integer division; with 5 slots, 2 suffice.
			if (Robot.NumProperRobots >= Mathf.Floor(Robofonics.slotList.Count / 2)) {
				targetRobot = FindRobotClosestToCamera();
			}
			if (targetRobot == null) {
				// With no robot found, the enemy heads for its default target, which is never
				// added to the shared set.
				targetRobot = defaultTarget.transform;
			} else {
				targetRobots.Add(targetRobot);
			}
		}
	}
	
	private void FireWeaponsHandler() {
		if (soloRobot.IsInSlot) {
			
			// Hands alternate on each shot.
			if (currentHand == turrisLHand) {
				currentHand = turrisRHand;
			} else {
				currentHand = turrisLHand;
			}
			
			Transform shot = pool.GetNextFree();
			shot.position = currentHand.position;
			shot.rotation = energyBallPrefab.rotation;
			shot.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			weaponHits++;
			
			shot.SendMessage("SetTargetHandler", soloRobot.transform);
			// Damage rises linearly with the shots of this solo: with the defaults, shot 1 deals
			// 0.021, shot 4 deals 0.024, and shot 8 onward deals 0.028, because Lerp clamps its
			// fraction at 1.
			shot.SendMessage("SetDamageHandler", Mathf.Lerp(minWeaponDamage, maxWeaponDamage, weaponHits / (float)hitsNeededForMaxDamage));
			
			animation.Blend("fire", 1f, 0.1f);
		}
	}

	public Transform FindBone(string name) {
		// Returns the first child transform with that exact name in GetComponentsInChildren order,
		// or null if there is none.
		foreach (Transform t in GetComponentsInChildren<Transform>()) {
			if (t.name == name) {
				return t;
			}
		}
		return null;
	}
	
	public static Transform FindRobotClosestToCamera() {
		Transform consideredRobot = null;
		// Prefers Robot.lastTouched when it is visible, in a slot, not broken, feared or crazy,
		// and not already targeted. Otherwise it picks the eligible robot whose x is nearest the
		// camera's, skipping robots in the RoboMenu. Returns null if none qualifies.
		if (Robot.lastTouched == null || !Robot.lastTouched.GetComponentInChildren<Renderer>().isVisible
			|| !Robot.lastTouched.IsInSlot || Robot.lastTouched.IsBroken || Robot.lastTouched.IsFeared()
			|| Robot.lastTouched.IsCrazy() || targetRobots.Contains(Robot.lastTouched.transform)) {

			RoboMenu menu = Camera.main.GetComponent<RoboMenu>();
			float minDist = float.MaxValue;
			
			foreach (Transform r in Robofonics.robotList) {
				float dist = Mathf.Abs(r.position.x - Camera.main.transform.position.x);
				Robot robot = r.GetComponent<Robot>();
				if (!menu.IsInMenu(r) && dist < minDist && !robot.IsBroken && !robot.IsFeared() && robot.IsInSlot && !robot.IsCrazy() && !targetRobots.Contains(r)) {
					minDist = dist;
					consideredRobot = r;
				}
			}
		} else {
			consideredRobot = Robot.lastTouched.transform;
		}
			
		return consideredRobot;
	}
	
	public bool IsDead() {
		return health < 0f;
	}
	
	private void TakeDamageHandler(float damage) {
		// Damage counts only while a solo is running, but the fear animation and broken blend
		// update on every call.
		if (!IsDead() && soloRobot != null) {
			health -= damage;
			
			if (TakeDamage != null) {
				TakeDamage(this, health, maxHealth);
			}
			
			if (IsDead()) {
				Destroy();
			}
		}
		if (animation != null) {
			animation.Play("fear");
			animation["broken"].weight = 1f - Mathf.Clamp(health, 0f, maxHealth) / maxHealth;
		}
	}
	
	public void Destroy() {
		// Forcing health below zero makes IsDead true even when Destroy is called directly rather
		// than from TakeDamageHandler.
		health = -1f;
		if (ShootingStatusChanged != null) {
			ShootingStatusChanged(this, false);
		}
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		
		if (soloRobot != null) {
			soloRobot.percussion = soloRobotPercussion;
			soloRobot.drummingPatterns[0] = soloRobotDrummingPattern;
			soloRobot.SendMessage("StopAudioHandler");
			soloRobot.CurrentBeatIndex = soloRobotRefBeat;
			// The robot's saved drum settings and beat are put back, and it is sent
			// ForceSuccessHandler before the beat handler is removed.
			soloRobot.SendMessage("ForceSuccessHandler");
			
			soloRobot.NextBeat -= RobotNextBeat;
		}
		
		// When the last enemy dies, NewRobot on the main camera is enabled again and the help is
		// hidden.
		if (EnemyTurris.AllDead()) {
			Camera.main.GetComponent<NewRobot>().enabled = true;
			Camera.main.SendMessage("HideHelpHandler");
		}
		
		CancelInvoke();
		targetRobots.Remove(targetRobot);
		soloRobot = null;
		targetRobot = null;
	}
	
	private void LaunchHandler(Vector2 dirV) {
		// The input's length is capped at 0.3 and multiplied by 1700, so any long swipe gives a
		// force of 510 along the direction, whose x part is first scaled by 0.8.
		float f = Mathf.Clamp(dirV.magnitude, -maxTossSpeed, maxTossSpeed);
		Vector3 v = new Vector3(dirV.x * 0.8f, dirV.y * 1.0f, 0f);
		direction = v.normalized * f * forceMultiplier;
		rigidbody.AddForce(direction);
		// Clearing the target and cancelling invokes stops walking and target selection while the
		// body flies.
		targetRobot = null;
		CancelInvoke();
	}
}
