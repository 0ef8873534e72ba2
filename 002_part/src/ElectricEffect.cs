/*
 * Pulses the colour of the first renderer found on this object or its children between
 * sourceColour and targetColour along a sine wave.
 */
using UnityEngine;

public class ElectricEffect : MonoBehaviour
{
	private const float speed = 4.0f;
	public Color targetColour;
	public Color sourceColour;
	
	private Material material = null;
	private float currentAngle = 0.0f;

	void Start()
	{
		material = GetComponentInChildren<Renderer>().material;
	}
	
	void Update()
	{
		currentAngle += Time.deltaTime * speed;
		if (currentAngle > Mathf.PI * 2.0f)
		{
			currentAngle -= Mathf.PI * 2.0f;
		}
		
		// The sine is mapped from -1..1 to 0..1; at 4 radians per second, one full cycle takes
		// about 1.57 s.
		float interpolation = (Mathf.Sin(currentAngle) + 1.0f) * 0.5f;
		material.color = Color.Lerp(sourceColour, targetColour, interpolation);
	}
}
