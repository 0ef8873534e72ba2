/*
 * Lowers a quote by 0.1 on the Right side or 0.2 on the Left side when its local y is at least
 * 1.5, then plays its animation if a curve is set.
 */
using UnityEngine;

public class Quote : MonoBehaviour
{
	public AnimationCurve curve;
	
	public LevelDoneMenu.MenuSide side;
	private void Awake()
	{
			Vector3 pos = transform.localPosition;
			
			bool allowChanges = pos.y >= 1.5f;
			
			if(side == LevelDoneMenu.MenuSide.Right && allowChanges)
			{
				transform.localPosition = new Vector3(pos.x, pos.y-0.1f, pos.z);
			}
			else if(side == LevelDoneMenu.MenuSide.Left && allowChanges)
			{
				transform.localPosition = new Vector3(pos.x, pos.y-0.2f, pos.z);
			}
	}
	
	private void Start()
	{
		if(curve != null)
		{
			// Loop wrap makes the curve repeat after its last key.
			curve.postWrapMode = WrapMode.Loop;
			animation.Play();
		}
	}
}
