/*
 * Each time it is enabled, plays POPUP_APPEAR and then switches to POPUP_LOOP one second later.
 */
using UnityEngine;
using System.Collections;

public class PopupMessage : MonoBehaviour 
{
	private float animationDuration = 1f;
	
	private void OnEnable()
	{
		StartCoroutine(PlayMesAnimation());
	}
	
	private IEnumerator PlayMesAnimation()
	{
		animation.Play("POPUP_APPEAR");
		yield return new WaitForSeconds(animationDuration);
		animation.Play("POPUP_LOOP");
	}

}
