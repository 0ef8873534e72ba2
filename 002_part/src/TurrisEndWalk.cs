/*
 * Crossfades into the walk clip and moves the object forward at a pace tied to the clip's blend
 * weight.
 */
using UnityEngine;

public class TurrisEndWalk : MonoBehaviour {	
	private float speed;
	
	void Start () {
		animation["walk"].speed = 0.4f;
		animation.CrossFade("walk");
	}
	
	void Update () {
		// At full weight this is 1 × 2.6 × 0.4 = 1.04 units per second, so movement eases in as
		// the crossfade raises the weight.
		speed = animation["walk"].weight * 2.6f * animation["walk"].speed;
		Vector3 vector = transform.localPosition;
		vector+= transform.forward*speed*Time.deltaTime;
		transform.localPosition = vector;
	}
}
