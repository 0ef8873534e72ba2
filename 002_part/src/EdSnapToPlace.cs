/*
 * Every frame, including in edit mode, snaps x to the nearest multiple of
 * Item.distanceBetweenItems and forces z, and optionally y, to the defaults. The position is
 * written back only when it changed.
 */
using UnityEngine;

/// <summary>
/// Small helper class for editor script snapping with y3d
/// </summary>
[ExecuteInEditMode]
public class EdSnapToPlace : MonoBehaviour
{
	public bool constrictY = false;
	public Vector3 defaultPosition = new Vector3(0.0f,-0.2f,0.5f);

	void Update()
	{
		Vector3 newPos = transform.position;
		// The int cast truncates toward zero, so half a step is added in x's sign direction to
		// round to the nearest step. With a step of 1, 2.6 becomes 3 and -2.6 becomes -3.
		newPos.x = (int)((newPos.x + Item.distanceBetweenItems/2 * Mathf.Sign(newPos.x))/Item.distanceBetweenItems)*Item.distanceBetweenItems;
		if (constrictY)
		{
			newPos.y = defaultPosition.y;
		}
		newPos.z = defaultPosition.z;
		
		if (!Mathf.Approximately(newPos.x, transform.position.x) ||
			!Mathf.Approximately(newPos.y, transform.position.y) ||
			!Mathf.Approximately(newPos.z, transform.position.z) )
			transform.position = newPos;
	}
}
