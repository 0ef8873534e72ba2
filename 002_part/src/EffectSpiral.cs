using UnityEngine;
using static Robofonics;

public class EffectSpiral : MonoBehaviour
{
	private const float visibleDuration = 0.3f;

	void Start()
	{
		animation[animation.clip.name].normalizedTime = 0.99f;
		animation[animation.clip.name].speed = 0.0f;
		
		animation.Play();
		HideHandler();
	}
	
	void OnDestroy()
	{
		CancelInvoke();
	}
	
	void PlayEffectHandler()
	{
		animation[animation.clip.name].normalizedTime = 0.0f;
		animation[animation.clip.name].speed = 1.0f;
		
		animation.Play();
		renderer.enabled = true;
		// The spiral is visible for 0.3 s per play; a second play restarts the hide.
		CancelInvoke("HideHandler");
		Invoke("HideHandler", visibleDuration);
	}
	
	void HideHandler()
	{
		renderer.enabled = false;
	}
}
