/*
 * After animationTime seconds, cross-fades over 0.4 s to the clip named by animationName; a time
 * of zero or less never plays it.
 */
using UnityEngine;

public class CutSceneTimedAnimation : MonoBehaviour
{
	public float animationTime;
	public AnimationClip animationName;

	void Start()
	{
		if (animationTime > 0)
		{
			Invoke ("PlayAnimation", animationTime); 
		}
	}
	
	void PlayAnimation()
	{
		animation.CrossFade(animationName.name,0.4f);
	}
	
	void OnDestroy()
	{
		CancelInvoke();
	}

}
