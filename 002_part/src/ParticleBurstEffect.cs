using UnityEngine;

/// <summary>
/// A particle emitter that bursts for a moment on StartEmit when the effect type sent is its own
/// (the turris splash, a slot's item effects, the electric effect).
/// </summary>
public class ParticleBurstEffect : MonoBehaviour
{
	public ParticleEffectType type = ParticleEffectType.ItemBroken;
	public float burstDuration = 0.2f;

	void Awake()
	{
		particleEmitter.emit = false;
	}

	void OnDestroy()
	{
		CancelInvoke();
	}

	void StartEmit(ParticleEffectType effectType)
	{
		if (effectType == type)
		{
			particleEmitter.emit = true;
			// A new burst restarts the timer rather than being cut short by the last one.
			CancelInvoke("StopEmit");
			Invoke("StopEmit", burstDuration);
		}
	}

	void StopEmit()
	{
		particleEmitter.emit = false;
	}
}
