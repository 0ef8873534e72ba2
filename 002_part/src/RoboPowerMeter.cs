using UnityEngine;

/// <summary>
/// The robo power meter. Its child panels light up one per robo power item hit or touched, and
/// go dark again when the robo power item comes round again (sent by SpecialItemHandler).
/// </summary>
public class RoboPowerMeter : MonoBehaviour
{
	public Material emptyMaterial;
	public Material powerMaterial;

	private int power;

	void Start()
	{
		ShowPower();
	}

	void IncreasePower()
	{
		power = Mathf.Min(power + 1, transform.childCount);
		ShowPower();
	}

	void ResetPower()
	{
		power = 0;
		ShowPower();
	}

	void ShowPower()
	{
		// As the goal meter: the first power panels get the power material, the rest the empty one.
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).renderer.material = i < power ? powerMaterial : emptyMaterial;
		}
	}
}
