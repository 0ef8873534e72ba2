/*
 * Sets GameplayTests.tapModeListen only while this component exists.
 */
using UnityEngine;

public class GamePlayTapListen : MonoBehaviour {
	
	private void Awake() {
		GameplayTests.tapModeListen = true;
	}
	
	private void OnDestroy() {
		GameplayTests.tapModeListen = false;
	}
}
