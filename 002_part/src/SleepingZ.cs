using UnityEngine;

public class SleepingZ : MonoBehaviour {
	/// <summary>
	/// Zs rise 0.7 local units per second.
	/// </summary>
	public const float normalSpeed = 0.7f;

	void Start () {
	}
	
	private void ReinitializeHandler() {
		CancelInvoke("RemoveHandler");
		// Each reuse from the pool restarts the 2.5 second lifetime so a stale timer does not hide
		// a freshly emitted Z.
		Invoke("RemoveHandler", 2.5f);
	}

	private void OnDestroy() {
		CancelInvoke();
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 pos=transform.localPosition;
		pos.y+=normalSpeed*Time.deltaTime;
		transform.localPosition = pos;
		
	}
	
	private void LateUpdate() {
		// Holds the Z at 60% of its size every frame, so a pooled Z comes back at the same size.
		transform.localScale = Vector3.one*0.6f;
	}
	
	private void RemoveHandler() {
		// Deactivated rather than destroyed, so the pool can reuse it.
		gameObject.SetActiveRecursively(false);
	}
}
