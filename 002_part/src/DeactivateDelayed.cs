using UnityEngine;

/// <summary>
/// Deactivate the game object after a number of seconds, restarting the delay if already running
/// </summary>
public class DeactivateDelayed : MonoBehaviour
{
	public float destroyAfterSeconds = 2.0f;

	void Start()
	{
	}
	
	void ReinitializeHandler()
	{
		// Cancelling first restarts the delay, so repeated calls keep pushing the deactivation
		// back.
		CancelInvoke("DestroyHandler");
		Invoke ("DestroyHandler", destroyAfterSeconds); 
	}
	
	void OnDestroy()
	{
		CancelInvoke();
	}
	
	void DestroyHandler()
	{
		gameObject.SetActiveRecursively(false);
	}
}
