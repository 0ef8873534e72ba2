/*
 * When FinishHandler runs and a finished material is set, every renderer on this object or its
 * children gets that material.
 */
using UnityEngine;
using static Robofonics;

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
		if (finishedMaterial != null) foreach (Renderer part in GetComponentsInChildren<Renderer>()) part.material = finishedMaterial;
	}
}
