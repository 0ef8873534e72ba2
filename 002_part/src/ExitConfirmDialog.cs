/*
 * Draws a modal quit prompt with No and Yes buttons while the static visible flag is set. It also
 * handles Escape and, on the slide-keyboard device, arrow and joystick keys. No hides and disables
 * the component, and Yes quits the application. exitButtonSelected tracks which button has
 * keyboard focus; the focused button is drawn at full size and the other at 90 percent.
 */
using UnityEngine;

public class ExitConfirmDialog : MonoBehaviour {
	
	public static bool visible = false;
	
	private Rect dialogRect;
	private string message = "Do you really want to quit?";
	private float buttonScale = 1.0f;
	private Texture2D dialogTexture;
	private Font font;
	private GUISkin skin;
	private bool exitButtonSelected;
	
	void Start () {
		useGUILayout = false;
		skin = Resources.Load("DefaultSkin") as GUISkin;
		dialogTexture = skin.GetStyle("ConfirmBackground").normal.background;
	}
	
	void OnGUI () {
		if (!visible) {
			return;
		}
		
		GUI.skin = skin;
		Color color = GUI.color;
		Color conColor = GUI.contentColor;
		GUI.contentColor = Color.black;
		// The dialog is centred and takes 60 percent of the screen width and 40 percent of its
		// height.
		float height = Screen.height * 0.4f;
		float width = Screen.width * 0.6f;
		
		dialogRect = new Rect((float)Screen.width * 0.5f - width / 2f, (float)Screen.height * 0.5f - height / 2f, width, height);
		GUI.DrawTexture(dialogRect, dialogTexture);
		
		float distToSide = Screen.height * 0.025f;
		float buttonHeight = Screen.height * 0.2f;
		// The two buttons, with one gap at each side and one between them, fill the width: on a
		// 1000 by 800 screen the dialog is 600 wide, the gap is 20 and each button is 270.
		float buttonWidth = dialogRect.width / 2f - 3.0f / 2f * distToSide;
		// No is drawn at full size only when it has focus and the slide is open.
		if (!exitButtonSelected && TitleScreen.isSlideOpen()) {
			buttonScale = 1.0f;
		} else {
			buttonScale = 0.9f;
		}
		// Half of the width and height lost to scaling is added to x and y, so a 0.9 button
		// shrinks around its own centre.
		Rect rect1 = new Rect(dialogRect.x + distToSide + buttonWidth * (1f - buttonScale) * 0.5f, dialogRect.yMax - distToSide * 0.5f - buttonHeight + buttonHeight * (1f - buttonScale) * 0.5f, buttonWidth * buttonScale, buttonHeight * buttonScale);
		
		
		if (exitButtonSelected && TitleScreen.isSlideOpen()) {
			buttonScale = 1.0f;
		} else {
			buttonScale = 0.9f;
		}
		
		Rect rect2 = new Rect(dialogRect.x + distToSide * 2.0f + buttonWidth + buttonWidth * (1f - buttonScale) * 0.5f, dialogRect.yMax - distToSide * 0.5f - buttonHeight + buttonHeight * (1f - buttonScale) * 0.5f, buttonWidth * buttonScale, buttonHeight * buttonScale);
		
		if (GUI.Button(rect1, "No", skin.GetStyle("ConfirmButton"))) {
			NoButtonPressed();
		}		
		if (GUI.Button(rect2, "Yes", skin.GetStyle("ConfirmButton"))) {
			YesButtonPressed();
		}
		
		Rect restRect = new Rect(0, 0, (float)Screen.width, (float)Screen.height);
		// A full-screen invisible button catches clicks that miss both real buttons.
		GUI.Button(restRect, string.Empty, skin.GetStyle("invisibleButton"));
		
		Vector2 size = CalculateLabelSize(message);
		// get the height of the button that has focus: either yes button's or no button's y position
		float focusButtonY = exitButtonSelected ? rect2.yMin : rect1.yMin;  
		// The message is centred horizontally and placed midway between the dialog top and the top
		// of the focused button.
		GUI.Label(new Rect(dialogRect.x + dialogRect.width / 2f - size.x / 2f, dialogRect.y + (focusButtonY - dialogRect.yMin) / 2f - size.y / 2f, size.x, size.y), message);
		
		// GUI colours are restored so that later GUI drawing is unaffected.
		GUI.contentColor = conColor;
		GUI.color = color;

	}
	
	private void Update() {
		if (!visible) {
			return;
		}
		if (Input.GetKeyUp(KeyCode.Escape)) {
			NoButtonPressed();
		}
	
		if (TitleScreen.isSonyXperia && TitleScreen.isSlideOpen()) {
			// With only two buttons, every arrow key just toggles the focus.
			if (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.DownArrow)) {
				exitButtonSelected = !exitButtonSelected;
			}
			
			if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.UpArrow)) {
				exitButtonSelected = !exitButtonSelected;
			}
			
			// JoystickButton0 activates the focused button, while JoystickButton3 always acts as
			// No.
			if (Input.GetKeyUp(KeyCode.JoystickButton0)) {
				if (exitButtonSelected) {
					YesButtonPressed();
				} else {
					NoButtonPressed();
				}
			}
			
			if (Input.GetKeyUp(KeyCode.JoystickButton3)) {
				NoButtonPressed();
			}
		}
		
	}
	
	private void NoButtonPressed() {
		visible = false;
		enabled = false;
	}
	
	private void YesButtonPressed() {
		Application.Quit();
	}
	
	private Vector2 CalculateLabelSize(string text) {
		return GUI.skin.GetStyle("label").CalcSize(new GUIContent(text));
	}
}
