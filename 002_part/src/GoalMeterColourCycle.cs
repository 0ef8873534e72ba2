/*
 * Eases a material's colour toward a target blended from its original colour and a success colour,
 * driven by success fraction reports, and restores the original colour when destroyed.
 */
using UnityEngine;

public class GoalMeterColourCycle : MonoBehaviour {
	
	public Material material;
	
	private Color originalColour;
	private Color targetColour;
	
	public Color successColor;
	
	private const float speed = 2f;
	private float time;
	
	private float previousSuccessPercent;
	
	void Start ()
	{
		originalColour = material.color;
		targetColour = originalColour;
	}
	
	void OnDestroy ()
	{
		material.color = originalColour;
	}
	
	void SuccessHandler (float successPercent)
	{
		if (!Mathf.Approximately(successPercent, previousSuccessPercent))
		{
			float lerp = successPercent;
			// Rising values blend at least 10 percent toward the success colour.
			if (lerp < 0.1f)
			{
				lerp = 0.1f;
			}
			// Each change restarts the fade from the original colour, not from the current one.
			time = 0f;
			
			if (successPercent > previousSuccessPercent)
			{
				targetColour = new Color (
					Mathf.Lerp(originalColour.r, successColor.r, lerp),
					Mathf.Lerp(originalColour.g, successColor.g, lerp),
					Mathf.Lerp(originalColour.b, successColor.b, lerp),
					targetColour.a);
			}
			else{
				// Falling case: at 0.25 the blend starts from a quarter of the success colour and
				// moves 75 percent back toward the original.
				lerp = 1f - successPercent;
				
				targetColour = new Color (
					Mathf.Lerp((successColor.r * successPercent), originalColour.r, lerp),
					Mathf.Lerp((successColor.g * successPercent), originalColour.g, lerp),
					Mathf.Lerp((successColor.b * successPercent), originalColour.b, lerp),
					targetColour.a);
			}
			
			previousSuccessPercent = successPercent;
		}
	}
	
	void Update ()
	{
		// At speed 2 the fade completes in half a second.
		time += Time.deltaTime * speed;
		if (time > 1f)
		{
			time = 1f;
		}
		
		material.color = new Color (
			Mathf.Lerp(originalColour.r, targetColour.r, time),
			Mathf.Lerp(originalColour.g, targetColour.g, time),
			Mathf.Lerp(originalColour.b, targetColour.b, time),
			Mathf.Lerp(originalColour.a, targetColour.a, time));
		
		//ensure all panels are updated
		MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
		// Reassigns the material to every child mesh each frame.
		foreach (MeshRenderer renderer in renderers) {
			renderer.material = material;
		}
	}
}
