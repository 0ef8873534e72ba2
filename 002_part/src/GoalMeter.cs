/*
 * Paints a leading share of child objects with the success material and the rest with the fail
 * material, and sets all to fail when destroyed.
 */
using UnityEngine;

public class GoalMeter : MonoBehaviour {
	
	public Material failMaterial;
	public Material successMaterial;
	
	void OnDestroy ()
	{
		SuccessHandler(0f);
	}
	
	void SuccessHandler (float successPercent)
	{
		// Truncates, so 10 children at 0.35 gives 3.
		int number = (int)(transform.childCount * successPercent);
		
		for (int i = 0; i < transform.childCount; i++)
		{
			if (i < number)
			{
				transform.GetChild(i).renderer.material = successMaterial;
			}
			else
			{
				transform.GetChild(i).renderer.material = failMaterial;
			}
		}
	}
}
