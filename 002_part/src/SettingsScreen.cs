/*
 * Draws a settings screen with two states: a menu with a play button and a clear-data button, and
 * a yes/no confirmation dialog. OnGUI draws the current state each frame and handles its taps.
 * Update sets orientation and checks for exit, and when the TitleScreen device flag is set it adds
 * key and joystick navigation for the same actions. Confirming deletes all PlayerPrefs and, on
 * Android, calls TitleScreen.ConfirmEula.
 */
using UnityEngine;

public class SettingsScreen : MonoBehaviour {

	public Texture2D background;
	private GUISkin skin;

	private Color drawColor=Color.white;
	
	float playButtonSize;
	Texture2D playTexture;

	Texture2D clearDataTexture;

	/// <summary>
	/// Factor by which the key-selected button grows about its centre.
	/// </summary>
	private float selectionScale = 1.1f;
	private float buttonScale = 1;

	Texture2D dialogTexture;
	Rect dialogRect;

	private enum State{Menu, ConfirmClearData};
	private State state=State.Menu;

	bool yesButtonSelected = false;
	string confirmMessage = "Do you really want to\n clear all data?";

	/// <summary>
	/// 0 is the play button and 1 is the clear-data button.
	/// </summary>
	int selectedMenuItem=0;


	void Awake() {
		
		playButtonSize=TitleScreen.CalculatePlayButtonSize();
		useGUILayout=false;
		skin=Resources.Load("DefaultSkin") as GUISkin;
		TitleScreen.AdjustFontSize(skin);
		playTexture=Resources.Load("Textures/buttons/play") as Texture2D;
		
		clearDataTexture = Resources.Load("Textures/clear_saved_data") as Texture2D;

		dialogTexture = skin.GetStyle("ConfirmBackground").normal.background;

		DontDestroyOnLoad(background);
	}
	
	void OnGUI () {
		
		GUI.skin=skin;
		
		Color oldColor = GUI.color;
		GUI.color = drawColor;

		Robofonics.drawBGImage(background);

		if(state==State.Menu) {


		// play button


			if(selectedMenuItem==0 && TitleScreen.isSlideOpen()) {
				buttonScale=selectionScale;
			}
			else {
				buttonScale=1;
			}

			// The (1-buttonScale)*0.5 offset keeps an enlarged button centred: with size 100 and
			// scale 1.1, x moves from 7 to 2 and the rect is 110 wide.
			Rect playRect = new Rect(playButtonSize*0.07f+playButtonSize*(1-buttonScale)*0.5f, Screen.height-playButtonSize*1.07f+playButtonSize*(1-buttonScale)*0.5f, playButtonSize*buttonScale, playButtonSize*buttonScale);
			GUI.DrawTexture(playRect, playTexture);
			
			// An invisible button over the drawn texture supplies the click area.
			if( GUI.Button(playRect, "", skin.GetStyle("InvisibleButton") ) ){	
				LoadTitleScreen();
			}

		// clear save button

			float clearSaveButtonWidth = 0.3f*Screen.width;
			// On an 800-pixel-wide screen the button is 240 by 60, centred on the screen.
			float clearSaveButtonHeight = 0.25f*clearSaveButtonWidth;

			if(selectedMenuItem==1 && TitleScreen.isSlideOpen()) {
				buttonScale=selectionScale;
			}
			else {
				buttonScale=1;
			}
			
			Rect clearDataRect = new Rect(Screen.width*0.5f-clearSaveButtonWidth*0.5f+clearSaveButtonWidth*(1-buttonScale)*0.5f, Screen.height*0.5f-clearSaveButtonHeight*0.5f+clearSaveButtonHeight*(1-buttonScale)*0.5f, clearSaveButtonWidth*buttonScale, clearSaveButtonHeight*buttonScale);
			GUI.DrawTexture(clearDataRect, clearDataTexture);

			if( GUI.Button(clearDataRect, "", skin.GetStyle("InvisibleButton") ) ){	
				state=State.ConfirmClearData;
			}
		}
		else if(state==State.ConfirmClearData) {

		// confirm window

			Color oldContentColor=GUI.contentColor;
			GUI.contentColor=Color.black;


			float dialogHeight = Screen.height*0.4f;
			float dialogWidth = Screen.width*0.6f;
			dialogRect = new Rect(Screen.width*0.5f-dialogWidth/2, Screen.height*0.5f-dialogHeight/2, dialogWidth, dialogHeight);

			GUI.DrawTexture(dialogRect, dialogTexture);
			
			float buttonMargin = Screen.height*0.025f;
			float confirmButtonHeight = Screen.height*0.2f;
			
			// Three margins and two buttons fill the dialog width: each button is half the width
			// minus 1.5 margins, leaving one margin at each side and one between.
			float confirmButtonWidth = dialogRect.width/2-buttonMargin*1.5f;
			
			// The unselected button shrinks to 0.9; with the slide closed, both are drawn at 0.9.
			if(!yesButtonSelected && TitleScreen.isSlideOpen()) {
				buttonScale=1;
			}
			else {
				buttonScale=0.9f;
			}
			Rect noRect = new Rect(dialogRect.x+buttonMargin+confirmButtonWidth*(1-buttonScale)*0.5f, dialogRect.yMax-buttonMargin*0.5f-confirmButtonHeight+confirmButtonHeight*(1-buttonScale)*0.5f, confirmButtonWidth*buttonScale, confirmButtonHeight*buttonScale);
			
			if(yesButtonSelected && TitleScreen.isSlideOpen()) {
				buttonScale=1;
			}
			else {
				buttonScale=0.9f;
			}
			Rect yesRect = new Rect(dialogRect.x+buttonMargin*2+confirmButtonWidth+confirmButtonWidth*(1-buttonScale)*0.5f, dialogRect.yMax-buttonMargin*0.5f-confirmButtonHeight+confirmButtonHeight*(1-buttonScale)*0.5f, confirmButtonWidth*buttonScale, confirmButtonHeight*buttonScale);

			

			
			if(GUI.Button( noRect, "No", skin.GetStyle("ConfirmButton") )) {
				state = State.Menu;
			}
			if(GUI.Button( yesRect, "Yes", skin.GetStyle("ConfirmButton") )) {
				ClearDataConfirmed();

				state = State.Menu;
			}



			Vector2 size = CalculateLabelSize(confirmMessage);
			float selectedButtonY = yesButtonSelected? yesRect.yMin : noRect.yMin;

			// Centres the message horizontally, and vertically between the dialog top and the top
			// of the selected button.
			GUI.Label(new Rect(dialogRect.x+dialogRect.width/2-size.x/2, dialogRect.y+(selectedButtonY-dialogRect.yMin)/2-size.y/2, size.x, size.y), confirmMessage);

		

			GUI.contentColor=oldContentColor;
		}

		GUI.color = oldColor;
	}

	void Update()
	{

		TitleScreen.SetOrientation();
		Robofonics.CheckExit();
		
		// Key handling runs only when the device flag is set; arrows and joystick also need the
		// slide open and no exit dialog, but Escape does not.
		if(TitleScreen.isSonyXperia) {

			if(state==State.Menu) {
				if(Input.GetKeyUp(KeyCode.Escape)) {
					LoadTitleScreen();
				}
				if(TitleScreen.isSlideOpen() && !ExitConfirmDialog.visible) {

					if(Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.DownArrow)) {
						// With two items, both directions wrap, so either one toggles the
						// selection.
						selectedMenuItem--;
						if(selectedMenuItem<0) {
							selectedMenuItem = 1;
						}
					}
					if(Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.UpArrow)) {
						selectedMenuItem++;
						if(selectedMenuItem>1) {
							selectedMenuItem = 0;
						}
					}

					// Joystick button 0 activates the selected item; button 3 returns to the title
					// screen.
					if(Input.GetKeyUp("joystick button 0")) {
						switch(selectedMenuItem) {
						case 0: LoadTitleScreen(); break;
						case 1: state = State.ConfirmClearData; break;
						}
					}
					if(Input.GetKeyUp("joystick button 3")) {

						LoadTitleScreen();
					}
					
				}

			}
			else if(state==State.ConfirmClearData) {
				if(Input.GetKeyUp(KeyCode.Escape)) {
					state = State.Menu;
				}
				if(TitleScreen.isSlideOpen() && !ExitConfirmDialog.visible) {

					if(Input.GetKeyUp(KeyCode.LeftArrow)) {
						yesButtonSelected=!yesButtonSelected;
					}
					if(Input.GetKeyUp(KeyCode.RightArrow)) {
						yesButtonSelected=!yesButtonSelected;
					}
					// Both choices return to the menu; only Yes clears the data first.
					if(Input.GetKeyUp("joystick button 0")) {
						if(yesButtonSelected) {
							ClearDataConfirmed();
							state=State.Menu;
						}
						else {
							state=State.Menu;
						}
					}
					if(Input.GetKeyUp("joystick button 3")) {
						state = State.Menu;
					}

					
				}

			}

		}
	}
	
	void ClearDataConfirmed() {
		PlayerPrefs.DeleteAll();
		if(Application.platform==RuntimePlatform.Android) {
			TitleScreen.ConfirmEula();
		}
	}
	
	void LoadTitleScreen() {
		Application.LoadLevel("TitleScreen");
		
	}

	private Vector2 CalculateLabelSize(string text) {
		// Measures with the current skin's label style, which OnGUI set before GUI.Label draws.
		return GUI.skin.GetStyle("label").CalcSize(new GUIContent(text));
	}
}
