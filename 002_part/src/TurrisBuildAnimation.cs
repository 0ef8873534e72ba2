/*
 * Holds the build animation frozen until PlayAnimationHandler runs it from the start, then times a
 * particle burst and finally a walk-off through delayed Invoke calls.
 */
using UnityEngine;

public class TurrisBuildAnimation : IBuildAnimation {
	private ParticleEmitter emitter;
	
	void Start () {
		string clipName= animation.clip.name;
		// Speed 0 freezes the clip on its first frame while it still counts as playing.
		animation[clipName].speed = 0;
		animation.Play();
		emitter = GetComponentInChildren<ParticleEmitter>();
		if (emitter != null) emitter.emit = false;
	}
	
	void OnDestroy () {
		// Drops any pending timed calls so they don't run after destruction.
		CancelInvoke();
	}
	
	void PlayAnimationHandler() {
		animation[animation.clip.name].time = 0;
		animation[animation.clip.name].speed = 1;
		if (emitter != null) {
			// The burst lasts 1.4 seconds, from 6.8 to 8.2 seconds into playback.
			Invoke("StartParticlesHandler", 6.8f);
			Invoke("StopParticlesHandler", 8.2f);
		}
		Invoke("StartTurrisWalk", 21);
	}
	
	void StartParticlesHandler() {
		emitter.emit = true;
	}
	
	void StopParticlesHandler() {
		emitter.emit = false;
	}
	
	void StartTurrisWalk() {	
		if (animation.GetClip("walk") != null) {
			gameObject.AddComponent<TurrisEndWalk>();
		}
	}
}
