/*
 * Loops the attached clip on a timer, skipping a short lead silence and restarting once per clip
 * length minus that silence.
 */
using UnityEngine;

public class GaplessLooping : MonoBehaviour {
	
	private float timeStarted;
	private float mp3Silence = 0.005f;
	
	void Start() {
		audio.time = mp3Silence;
		audio.Play(4410);
		timeStarted = Time.realtimeSinceStartup + 0.1f;
		
		InvokeRepeating("LoopAudioHandler", 0.1f + audio.clip.length - mp3Silence, audio.clip.length - mp3Silence);
	}
	
	void OnDestroy() {
		CancelInvoke();
	}
	
	void LoopAudioHandler() {
		// Moves playback back by the time elapsed since the last loop point, but never before the
		// silence offset.
		audio.time = audio.time - (Time.realtimeSinceStartup - timeStarted);
		if (audio.time < mp3Silence) {
			audio.time = mp3Silence;
		}
		if (!audio.isPlaying) {
			audio.Play();
		}
		timeStarted = Time.realtimeSinceStartup;
	}
}
