/*
 * Hides the renderer at start and shows or hides it when its play or stop handler runs.
 */
using UnityEngine;
using static Robofonics;

public class EffectLaser : MonoBehaviour
{
	void Start()
	{
		StopEffectHandler();	
	}
	
	void OnDestroy()
	{
		CancelInvoke();
	}
	
	void PlayEffectHandler()
	{
		renderer.enabled = true;
	}
	
	void StopEffectHandler()
	{
		renderer.enabled = false;
	}
}
