/*
 * Keeps an eye-shaped object turned toward the mouse point 3 units in front of the camera. PopUp
 * drops it to y = -4 near the camera, and it then rises back to its starting height. Success
 * messages switch its texture to angry for negative values and to happy otherwise.
 */
using UnityEngine;

public class EyeBot : MonoBehaviour {
	
	public Texture2D happyTexture;
	public Texture2D angryTexture;
	
	private float originalY;
	private Renderer meshRenderer;
	
	void Start () {
		originalY = transform.localPosition.y;
		meshRenderer = GetComponentInChildren<Renderer>();
		PopUp();
	}
	
	void OnDestroy() {
		CancelInvoke();
	}
	
	void Update () {
		
		Vector3 mousePos = Input.mousePosition;
		mousePos.z = 3f;
		Vector3 mousePosWorld = Camera.main.ScreenToWorldPoint(mousePos);
		
		transform.LookAt(mousePosWorld);
		
		if (transform.localPosition.y < originalY) {
			Vector3 pos = transform.localPosition;
			// Each frame it rises by 5 percent of the remaining gap, clamped to 0.01 to 0.1 and
			// scaled by timeScale, so it stops while the game is paused.
			pos.y += Mathf.Clamp((originalY - transform.localPosition.y) * 0.05f, 0.01f, 0.1f) * Time.timeScale;
			transform.localPosition = pos;
		} else if (!meshRenderer.isVisible && !IsInvoking()) {
			Invoke("PopUp", Random.Range(0.5f, 2f));
		}
	}
	
	private void PopUp() {
		if (!meshRenderer.isVisible) {
			transform.localPosition = new Vector3(Camera.main.transform.localPosition.x + Random.Range(-1f, 1f), -4.0f, transform.localPosition.z);
		}
	}
	
	private void SuccessHandler(float successPercent) {
		if (successPercent < 0f) {
			meshRenderer.sharedMaterial.mainTexture = angryTexture;
		} else {
			meshRenderer.sharedMaterial.mainTexture = happyTexture;
		}
	}
}
