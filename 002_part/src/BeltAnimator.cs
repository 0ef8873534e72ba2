using UnityEngine;

public class BeltAnimator : MonoBehaviour
{
	// Used to handle animation of the belt and the forwards-backwards motion
	// of the items on the belt.

	private float trackingPosition;
	private Robofonics robofonics;

	public BeltAnimator()
	{
	}

	void Start()
	{
		robofonics = FindObjectOfType(typeof(Robofonics)) as Robofonics;
		renderer.material.mainTextureOffset = new Vector2(0.0f, 0.0f);
		trackingPosition = -1.1f;
	}

	void UpdateHandler(double dt)
	{
		// Advances two item spacings per beltDefaultSpeed seconds at Speed 1; wrapped at 5000 to
		// keep float precision.
		trackingPosition += (float)(dt * (Item.distanceBetweenItems / Item.beltDefaultSpeed) * 2 * Robofonics.Speed);
		if (trackingPosition > 5000)
		{
			trackingPosition -= 5000;
		}

		// Find the item that's the current closest to trackingPosition.
		float itemPosition = ((int)((trackingPosition - robofonics.itemLimits.x) / Item.distanceBetweenItems)) * Item.distanceBetweenItems + robofonics.itemLimits.x;;
		// Offset into the current item slot, from 0 up to one spacing.
		float mod = trackingPosition - itemPosition;
		float angle = mod * (Mathf.PI / Item.distanceBetweenItems) - Mathf.PI / 2;
		// Doubling squeezes the sine ramp into the first half of each slot, so the belt moves then
		// rests.
		angle *= 2;

		// Clamp angle if it is outside of the arc.
		if (angle < -Mathf.PI / 2)
		{
			angle = -Mathf.PI / 2;
		}
		if (angle > Mathf.PI / 2)
		{
			angle = Mathf.PI / 2;
		}

		// Tripling before the clamp sharpens the ramp further; the result spans -PI/2..PI/2 so the
		// sine lies in -1..1.
		angle = Mathf.Clamp(angle * 3, -Mathf.PI / 2, Mathf.PI / 2);
		// Adds 0 to one full spacing, e.g. angle 0 gives half a spacing.
		itemPosition += (Mathf.Sin(angle) + 1) / 2 * Item.distanceBetweenItems;

		Vector2 offsetVector = renderer.material.mainTextureOffset;
		// The belt texture only scrolls while moveBelt is set, but trackingPosition keeps
		// advancing either way.
		offsetVector.x = -itemPosition * 0.84f;
		if (robofonics.moveBelt)
		{
			renderer.material.mainTextureOffset = offsetVector;
		}
	}
}
