using UnityEngine;

/// <summary>
/// A last-stage item clone grabbed at the belt end on a throwing boss level. It is held out of
/// physics until BossLevel releases it, is thrown by LaunchHandler and breaks on the turris.
/// </summary>
public class LaunchableItem : MonoBehaviour
{
	private const float maxTossSpeed = 0.3f;
	private const float forceMultiplier = 1700.0f;

	void Start()
	{
		// BossLevel adds the Rigidbody after this component, so it is reached here, not in Awake.
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
	}

	void Update()
	{
		// A thrown item that missed is removed once it has fallen below this height.
		if (transform.position.y < -20f)
		{
			Destroy(gameObject);
		}
	}

	void LaunchHandler(Vector2 dirV)
	{
		// The last drag step is the throw: its length, up to 0.3, sets the force, and the
		// horizontal part is damped to 80% before normalizing, as for the tossed turris.
		float f = Mathf.Min(dirV.magnitude, maxTossSpeed);
		Vector3 v = new Vector3(dirV.x * 0.8f, dirV.y, 0f);
		rigidbody.AddForce(v.normalized * f * forceMultiplier);
	}

	void TurrisCollisionHandler()
	{
		// The item breaks on the turris, which plays the splash where it hit.
		Destroy(gameObject);
	}
}
