/*
 * Enables the CutSceneElement on this object showTime seconds after Start and disables it at
 * hideTime; a time of zero or less skips that step.
 */
using UnityEngine;

public class CutSceneShowHide : MonoBehaviour
{
	public float showTime;
	public float hideTime;

	void Start()
	{
		if (showTime > 0)
		{
			GetComponent<CutSceneElement>().enabled = false;
			Invoke ("ShowHandler", showTime); 
		}
		if (hideTime > 0)
		{
			Invoke ("HideHandler", hideTime); 
		}
	}
	
	void ShowHandler()
	{
		GetComponent<CutSceneElement>().enabled = true;
	}
	
	void HideHandler()
	{
		GetComponent<CutSceneElement>().enabled = false;
	}
	
	void OnDestroy()
	{
		CancelInvoke();
	}

}
