using UnityEngine;

/// <summary>
/// Beam lights up when an item passes under it and reverts to its own color flashDuration seconds later.
/// </summary>
public class Beam : MonoBehaviour
{

	private static Beam[] beams;
	public float flashDuration = 0.8f;
	public Color flashColor;

	private Material material;
	private Color originalColor;

	public Beam()
	{
	}

	// Use this for initialization
	void Start ()
	{
		material = GetComponentInChildren<Renderer>().material;
		originalColor = material.color;
	}

	void Awake()
	{
		beams = FindObjectsOfType(typeof(Beam)) as Beam[];
	}

	public static void Flash(Transform source)
	{
		foreach (Beam beam in beams)
		{
			// Only a beam within 40% of the item spacing in x counts, and at most one beam flashes
			// per call.
			if (Mathf.Abs(source.position.x - beam.transform.position.x) < Item.distanceBetweenItems * 0.4f)
			{
				beam.FlashHandler();
				break;
			}
		}
	}

	void OnDestroy()
	{
		CancelInvoke();
	}

	void FlashHandler()
	{
		material.color = flashColor;
		// Cancelling first restarts the timer, so repeated flashes extend the flash instead of
		// ending early.
		CancelInvoke("ResetFlashHandler");
		Invoke("ResetFlashHandler", flashDuration);
	}

	void ResetFlashHandler()
	{
		material.color = originalColor;
	}
}
