/*
 * Emits pooled Z objects above a robot while it sleeps in a slot and is not feared, crazy or
 * broken. Update starts a repeating emit when that state begins and cancels it when the state
 * ends.
 */
using UnityEngine;

public class RobotSleeping : MonoBehaviour {
	public Transform prefab;
	private const float emitDelay = 1.5f;
	private bool pushZ=false;
	private Robot robot;
	/// <summary>
	/// One pool of 28 is shared by every instance; the first Awake creates it and registers it with
	/// the pool manager.
	/// </summary>
	static GameObjectPool pool=null;
	float lastEmitTime = 0;

	// Use this for initialization
	void Start () {
		robot=GetComponent<Robot>();
	}
	
	void Awake() {
		if(pool==null) {
			pool=new GameObjectPool(28, prefab);
			Robofonics.PoolManager.AddPool(pool);
		}
	}

	private void OnDestroy() {
		CancelInvoke();
	}

	// Update is called once per frame
	void Update () {
		if(!pushZ && robot.IsInSlot && robot.IsSleeping && !robot.IsFeared() && !robot.IsCrazy() && !robot.IsBroken) {
			pushZ=true;
			// Skips the immediate emit if one happened within 0.75 s, so re-entering sleep does
			// not stack Zs.
			if((Time.time - lastEmitTime) > 0.75f) {
				EmitZs();
			}
			InvokeRepeating("EmitZs", emitDelay, emitDelay);
		}
		else if(pushZ) {
			if(!robot.IsInSlot || !robot.IsSleeping || robot.IsFeared() || robot.IsCrazy() || robot.IsBroken) {
				pushZ=false;
				CancelInvoke("EmitZs");
			}
		}
	}
	
	void EmitZs() {
		Vector3 center = collider.bounds.center+Vector3.left*0.2f+Vector3.up*0.1f;
		
		Transform t = pool.GetNextFree();
		t.position = center;
		t.rotation= prefab.rotation;
		lastEmitTime= Time.time;
	}
}
