/*
 * Flickers the light between a random bright level and 0.6 for flashDuration seconds after
 * StartFlashHandler, then restores the intensity read in Awake.
 */
using UnityEngine;

public class GlobalLight : MonoBehaviour {
	public float flashDuration = 0.7f;
	private float flashTimer;
	private float defaultIntensity, minIntensity = 2f, maxIntensity = 5f;
	
	void Awake () {
		defaultIntensity = light.intensity;
	}
	
	private void NextFlashRnd() {
	}
	
	void Update () {
		if (flashTimer > 0f) {
			flashTimer -= Time.deltaTime;
			if (Random.value < 0.5) {
				light.intensity = Random.Range(minIntensity, maxIntensity);
			} else {
				light.intensity = 0.6f;
			}
		} else if (!Mathf.Approximately(light.intensity, defaultIntensity)) {
			light.intensity = defaultIntensity;
		}
	}
	
	void StartFlashHandler() {
		flashTimer = flashDuration;
		// Each flash uses a range of 2 to 3, replacing the initial range of 2 to 5.
		minIntensity = 2f;
		maxIntensity = 3f;
	}
}
