using UnityEngine;
using Robofonics;

/// <summary>
/// A (Fail-safe) Endproduct script
/// </summary>
public class EndProduct : MonoBehaviour
{
	public Material finishedMaterial = null;

	void Start()
	{
	}
	
	void FinishHandler()
	{
	}
}
