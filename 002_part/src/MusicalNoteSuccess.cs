/*
 * Animates a note that plays a random clip, rises to just under the top of its parent's collider
 * while drifting left to x = 0, and swells and shrinks for 0.7 s before its animation resumes.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusicalNoteSuccess : MonoBehaviour
{
	private const float floatDuration = 0.35f;
	private const float embiggenDuration = 0.7f;
	
	public List<AudioClip> audioClips = new List<AudioClip>();
	
	private float targetY;
	private float targetX;
	private float horizSpeed;
	
	private float start;
	
	private bool embiggen = true;
	
	private void Start()
	{
		// audioClips needs at least one clip, otherwise this index throws.
		AudioClip c = audioClips[Random.Range(0, audioClips.Count)];
		audio.clip = c;
		audio.Play();
		
		targetY = transform.parent.collider.bounds.max.y - 0.1f;
		
		targetX = 0;
		// The collider top minus 0.1 world units is converted to the parent's local space, so it
		// can be compared with localPosition.y.
		targetY = transform.parent.transform.InverseTransformPoint(new Vector3(0f, targetY, 0f)).y;
		// Sideways speed is inversely proportional to the vertical distance left, so a note that
		// starts further below drifts more slowly.
		horizSpeed = 0.42000002f * (0.74f / (targetY - transform.localPosition.y));
		
		Invoke("StopEmbiggenHandler", embiggenDuration);
		animation.Stop();
		start = Time.time;
	}
	
	private void OnDestroy()
	{
		CancelInvoke();
	}
	
	private void Update()
	{
		//up
		if(transform.localPosition.y < targetY)
		{
			Vector3 pos = transform.localPosition;
	        pos.y += MusicalNote.normalSpeed * Time.deltaTime;
	        transform.localPosition = pos;
		}
		
		//sideways
		if(transform.localPosition.x > targetX)
		{
			Vector3 pos = transform.localPosition;
	        pos.x -= horizSpeed * Time.deltaTime;
	        transform.localPosition = pos;
		}
	}
	
	private void LateUpdate()
	{
		if(embiggen)
		{
			// Scale is 1 + 7·sin(π·t/0.7): 1 at the start, 8 at 0.35 s and 1 again at 0.7 s, when
			// StopEmbiggenHandler ends the swell.
			float angle = Mathf.PI * ( (Time.time - start) / embiggenDuration);
			float scale = 1f + Mathf.Sin(angle) * 7f;
		
			transform.localScale = Vector3.one * scale;
		}
	}
	
	private void StopEmbiggenHandler()
	{
		embiggen = false;
		animation.Play();
		transform.localScale = Vector3.one;
	}
}
