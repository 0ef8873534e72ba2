/*
 * Moves a smoke emitter from fromPos toward toPos, covering a deltaTime fraction of the remaining
 * distance each frame. It stops emitting once it is within 0.05 units of toPos.
 */
using UnityEngine;

public class ParticleSmokeEffect : MonoBehaviour
{
	public Vector3 fromPos;
	public Vector3 toPos;
	public float angle;

	private void Start()
	{
		transform.localPosition = fromPos;
		transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		transform.localEulerAngles = new Vector3(0, 0, 180 - angle);
	}
	
	private void Update()
	{
		transform.localPosition = Vector3.Lerp(transform.localPosition, toPos, Time.deltaTime);
		
		particleEmitter.emit = Vector3.Distance(toPos, transform.localPosition) > 0.05f;
	}
}
