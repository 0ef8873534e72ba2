/*
 * Destroys its game object destroyAfterSeconds after Start, cancelling the call if destroyed
 * sooner.
 */
using UnityEngine;

public class DestroyDelayed : MonoBehaviour
{
	public float destroyAfterSeconds = 2.0f;

	void Start()
	{
		Invoke ("DestroyHandler", destroyAfterSeconds); 
	}
	
	void OnDestroy()
	{
		CancelInvoke();
	}
	
	void DestroyHandler()
	{
		Destroy(gameObject);
	}

}
