/*
 * Sets GameplayTests.tapMode only while this component exists.
 */
using UnityEngine;

public class GamePlayTap : MonoBehaviour {
	
	private void Awake() {
		GameplayTests.tapMode = true;
	}
	
	private void OnDestroy() {
		GameplayTests.tapMode = false;
	}
}
