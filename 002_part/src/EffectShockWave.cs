/*
 * At start, freezes the default clip near its end with speed 0; each PlayEffectHandler replays it
 * from the beginning at normal speed.
 */
using UnityEngine;
using static Robofonics;

public class EffectShockWave : MonoBehaviour
{
	public EffectShockWave()
	{
	}
	
	void Start()
	{
		animation[animation.clip.name].normalizedTime = 0.99f;
		animation[animation.clip.name].speed = 0.0f;
		
		animation.Play();
	}
	
	void PlayEffectHandler()
	{
		animation[animation.clip.name].normalizedTime = 0.00f;
		animation[animation.clip.name].speed = 1.0f;
		
		animation.Play();
	}
}
