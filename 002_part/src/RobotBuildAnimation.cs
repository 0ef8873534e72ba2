/*
 * Holds the idle clip still at start; ten seconds after a play message, blends in a slowed dance
 * clip on layer 3, unless the object is destroyed first.
 */
using UnityEngine;

public class RobotBuildAnimation : IBuildAnimation {

	// Use this for initialization
	void Start () {
		if(animation.GetClip("idle") != null) {
			animation["idle"].speed=0;
			animation.Play("idle");
		}

	}

	private void PlayAnimationHandler() {
		Invoke("StartAnimation", 10);
	}
	
	private void OnDestroy() {
		CancelInvoke();
	}

	private void StartAnimation() {
		if(animation.GetClip("dance") != null) {
			animation["dance"].speed=0.6f;
			animation["dance"].layer=3;
			animation.Blend("dance", 1, 5);
		}
	}
}
