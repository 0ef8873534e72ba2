/*
 * Shows a full-screen new-robot announcement. Start hides the main menu and schedules the reveal
 * at 2 s and tap-to-close at 3.5 s. menuPhase then fades the overlay in, waits for a tap and fades
 * it out. On finishing it re-enables input, shows the main menu, reports the elapsed real time to
 * LevelDoneMenu and disables the component. Pause and UnPause hide and show the overlay, and since
 * Update returns early while it is hidden, fades halt during a pause.
 */
using UnityEngine;

public class NewRobot : MonoBehaviour
{
	public Texture2D textTexture;
	
	public Texture2D newRobot;
	public Texture2D newRobotFront;
	public Texture2D newRobotBack;
	public Texture2D blackTexture;

	public Texture2D dropShadow;
	
	private bool allowExit = false;
		
	private bool visible = false;
	private byte menuPhase = 0;	//0 = in, 1 = stable, 2 = out, 3 = done
	
	private GUISkin skin;
	
	private float menuShownAt;
	private Color drawColor = Color.white;

	private void Start()
	{
		Invoke("ShowHandler", 2);
		Invoke("EnableExitHandler", 3.5f);
		useGUILayout = false;
		
		skin = Resources.Load("DefaultSkin") as GUISkin;
		
		drawColor.a = 0;
		
		SendMessage("HideMainMenuHandler");
	}
	
	private void ShowHandler()
	{
		visible = true;
		SendMessage("DisableInput");
		
		menuShownAt = Time.realtimeSinceStartup;
	}
	
	private void EnableExitHandler()
	{
		allowExit = true;
	}
	
	private void Pause()
	{
		visible = false;
	}
	
	private void UnPause()
	{
		visible = true;
	}

	public void DrawGUI()
	{
		float buffer = Screen.height / 10f;
		
		if(visible)
		{
			Color color = GUI.color;
			GUI.color = drawColor;
			
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
			// Sizes are scaled from a 960 by 640 layout and drawn in drawColor, whose alpha
			// carries the fade.
			GUI.DrawTexture(new Rect(Screen.width / 2 - textTexture.width / 960f * Screen.width / 2, (-Screen.height/8), textTexture.width / 960f * Screen.width, textTexture.height / 640f * Screen.height), textTexture);
			
			if(newRobot != null && newRobotFront != null)
			{
				Rect robotRect = new Rect(Screen.width / 2 - newRobot.width / 960f * Screen.width / 2, Screen.height/(2.2f), newRobot.width / 960f * Screen.width, newRobot.height / 640f * Screen.height);
				// The shadow rect is copied before the robot rect is moved down by a fifth of its
				// height, so the shadow and back layer keep the unshifted origin.
				Rect robotDropShadowRect = new Rect(robotRect.x, robotRect.y, robotRect.width * (1024f/600), robotRect.height * (1024f/330));
				Rect robotFrontRect = new Rect(Screen.width / 2 - newRobotFront.width / 960f * Screen.width / 2, Screen.height/(1.52f), newRobotFront.width / 960f * Screen.width, newRobotFront.height / 640f * Screen.height);
				
				robotRect.y += robotRect.height * 0.2f;
				
				GUI.DrawTexture(robotDropShadowRect, dropShadow);
				GUI.DrawTexture(robotDropShadowRect, newRobotBack);
				GUI.DrawTexture(robotRect, newRobot);
				GUI.DrawTexture(robotFrontRect, newRobotFront);
			}; 
			
			GUI.color = color;
			
			
			// The whole screen is one invisible button, so a tap anywhere asks to close.
			if(GUI.Button(new Rect(0, 0, Screen.width, Screen.height), string.Empty, skin.GetStyle("InvisibleButton")))
			{
				HideButtonPressed();
			}
		}


		// The black bars are drawn even while the overlay is hidden.
		GUI.DrawTexture(new Rect(0, 0, Screen.width, buffer), blackTexture, ScaleMode.StretchToFill);
		GUI.DrawTexture(new Rect(0, Screen.height - buffer, Screen.width, buffer), blackTexture, ScaleMode.StretchToFill);
	}
	
	private void HideButtonPressed()
	{
		// Closing is accepted only in the stable phase and after the 3.5 s delay; earlier taps are
		// dropped.
		if(menuPhase == 1)
		{
			if(allowExit)
			{
				menuPhase = 2;
			}
		}
	}
	
	private void Update()
	{
		TitleScreen.SetOrientation();
		
		if(!visible)
		{
			return;
		}
		
		switch(menuPhase)
		{
		case 0:
			// At 1.5 alpha per second each fade takes about 0.67 s.
			drawColor.a += 1.5f * Time.deltaTime;
			
			if(drawColor.a > 1)
			{
				menuPhase = 1;
			}
			
			break;
		case 2:
			drawColor.a -= 1.5f * Time.deltaTime;
			
			if(drawColor.a <= 0)
			{
				GetComponent<Robofonics>().EnableInput();
				SendMessage("ShowMainMenuHandler");
				menuPhase = 3;
				
				GetComponent<LevelDoneMenu>().AddPausedTime(Time.realtimeSinceStartup - menuShownAt);
				
				enabled = false;
			}
			
			break;
		}
		
		if(menuPhase == 0 || menuPhase == 2)
		{
			// The step can overshoot, so clamping keeps alpha within 0..1.
			drawColor.a = Mathf.Clamp(drawColor.a, 0f, 1f);
		}
				
		if(TitleScreen.isSonyXperia && TitleScreen.isSlideOpen() && !ExitConfirmDialog.visible)
		{
			if(Input.GetKeyUp("joystick button 0") || Input.GetKeyUp(KeyCode.Return))
			{
				HideButtonPressed();
			}
		}
	}
}
