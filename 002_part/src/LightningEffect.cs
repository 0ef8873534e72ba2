/*
 * Jitters a lightning sprite: every one to five frames it jumps to a random local position and
 * takes a random uniform scale.
 */
using UnityEngine;

public class LightningEffect : MonoBehaviour
{
	private int skipFrame = 0;
	
	private void Update()
	{
		skipFrame--;
		if(skipFrame <= 0)
		{
			skipFrame = Random.Range(0, 6);
			
			StrikeHandler();
		}
	}
	
	private void StrikeHandler()
	{
		transform.localPosition = new Vector3(Random.Range(-0.3f, 0.3f), Random.Range(0.1f, 1.3f), 0);
		
		float scale = Random.Range(0.01f, 0.017f);
		transform.localScale = new Vector3(scale, scale, scale);
	}
}
