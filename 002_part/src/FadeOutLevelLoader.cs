/*
 * Fades the screen to black once FadeOutAndLoad or LoadLevelNoLoader sets a level, then loads that
 * level either through the LoadingScreen scene or directly.
 */
using UnityEngine;

public class FadeOutLevelLoader : MonoBehaviour {
	private const float SCREEN_FADE_SPEED = 0.1f;	

	private int nextLevel = -1;
	private float alpha = 0f;
	private bool changeLevel = false;
	private Texture2D background;
	private bool useLoadingScreen = true;
	
	// Use this for initialization
	void Start () {
		background = Resources.Load("Textures/black") as Texture2D;
	}
	
	private void FadeOutAndLoad(int level) {
		nextLevel = level;
		changeLevel = true;
	}
	
	private void LoadLevelNoLoader(int level) {
		nextLevel = level;
		changeLevel = true;
		useLoadingScreen = false;
	}
	
	private void Update() {
		TitleScreen.SetOrientation();
	}
	
	void OnGUI () {
		if (!changeLevel) {
			return;
		}
		
		if (alpha < 1f) {
			// The step is per OnGUI call rather than per second, so the fade takes about ten GUI
			// events, and OnGUI can run several times per frame.
			alpha += SCREEN_FADE_SPEED;
		} else {
			LoadNextLevel();
		}
		
		GUI.color = new Color(0f, 0f, 0f, alpha);
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), background, ScaleMode.StretchToFill);
	}
	
	private void LoadNextLevel() {
		if (nextLevel > -1) {
			if (useLoadingScreen) {
				LoadingScreen.nextScreen = nextLevel;
				Application.LoadLevel("LoadingScreen");
			} else {
				Application.LoadLevel(nextLevel);
			}
		}
		else {
			Debug.LogWarning("Trying to load without level int");
		}
	}
}
