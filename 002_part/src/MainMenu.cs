/*
 * Runs the in-level pause menu and help overlay, which are drawn through the public DrawGUI and
 * DrawHUD calls rather than OnGUI. Without the pause menu it shows small blinking help and pause
 * buttons. With the pause menu it shows a header made of a production image and digit images of
 * the level number, plus three large buttons. Actions go to other components on the same
 * GameObject through SendMessage. Pausing stores the real time so that ContinueGame can report the
 * paused span to LevelDoneMenu.
 */
using UnityEngine;
using System.Globalization;

public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Static so other components can read the pause state; Awake resets it because a static keeps
	/// its value across scene loads.
	/// </summary>
	public static bool menuVisible = false;

	private GUISkin skin;
	
	private bool visible = true;
	
	private bool helpVisible = false;
	
	private Blink blink = new Blink();

	private float menuButtonSize = 0;
	private Rect menuRect;

	private float fullScreenMenuLeft = 0;
	private float fullScreeMenuXGap = 0;
	private float smallMenuButtonWidth = 0;
	
	private Font font;
	
	private Texture2D blackTexture;
	
	private Texture2D productionTexture;
	private Texture2D hashDigitTexture;
	private Texture2D firstDigitTexture;
	private Texture2D secondDigitTexture;

	private float menuShownAt;
	

	private GameObject hudObject;
	private HUD hud;
	
	/// <summary>
	/// Keyboard and gamepad selection: 0 is Continue, 1 is Main menu, 2 is Restart or Next level.
	/// The selected button is drawn at selectionScale.
	/// </summary>
	private int selectedMenuItem = 0;
	private float selectionScale = 1.2f;
	private float buttonScale = 1.0f;

	
	private void Awake()
	{
		menuVisible = false;
		useGUILayout = false;
		
		skin = Resources.Load("DefaultSkin") as GUISkin;		
		TitleScreen.AdjustFontSize(skin);
		 
		// All sizes follow the screen width W: the big buttons are W/6 square, start at W/5 and
		// are spaced W/20 apart.
		smallMenuButtonWidth = Screen.width * 0.11f;
		
		menuButtonSize = Screen.width / 6f;
		fullScreenMenuLeft = Screen.width / 5f;
		fullScreeMenuXGap = Screen.width / 20f;
		
		font = Resources.Load("Fonts/CCWildWordsLowerRegularBig") as Font;
		blackTexture = Resources.Load("Textures/black") as Texture2D;
		
		productionTexture = Resources.Load("Textures/production_production") as Texture2D;
		
		hashDigitTexture = Resources.Load("Textures/digits/digit_hash") as Texture2D;
		
		// The scene index minus 20 gives the shown level number. Index 32 shows 12, which loads
		// digit_1 and digit_2; a one-digit number leaves secondDigitTexture null.
		int displayedLevelNumber = Application.loadedLevel - 21 + 1;
		string levelNumberText = displayedLevelNumber.ToString(CultureInfo.InvariantCulture);

		string firstDigit = null;
		string secondDigit = null;
		
		if(levelNumberText.Length > 0)
		{
			firstDigit = levelNumberText[0].ToString();
		}
		
		if(levelNumberText.Length > 1)
		{
			secondDigit = levelNumberText[1].ToString();
		}
		
		if(firstDigit != null)
		{
			firstDigitTexture = Resources.Load("Textures/digits/digit_" + firstDigit) as Texture2D;
		}
		
		if(secondDigit != null)
		{
			secondDigitTexture = Resources.Load("Textures/digits/digit_" + secondDigit) as Texture2D;
		}
		
		if(Robofonics.IsBossLevel)
		{
			hudObject = Resources.Load("Prefabs/BossHelpHUD") as GameObject;
		}
		else
		{
			hudObject = Resources.Load("Prefabs/BasicHelpHUD") as GameObject;
		}
		hudObject = Instantiate(hudObject) as GameObject;
		
		hud = hudObject.GetComponent<HUD>();
		
		// On level 12 the help overlay opens as soon as the level starts.
		if((Application.loadedLevel - 21 + 1) == 12)
		{
			helpVisible = true;
			hud.enabled = true;
		}
	}
	
	public void DrawHUD()
	{
		if(hud.enabled)
		{
			hud.DrawGUI();
		}
	}
	
	private void Update()
	{
		// Disable this MainMenu when loading somewhere
		if(!visible || Robofonics.isLoading)
		{
			return;
		}
		
		if(Input.GetKeyUp(KeyCode.Menu))
		{
			if(!menuVisible)
			{
				PauseButtonPressed();
			}
			else
			{
				ContinueGame();
			}
		}
		// On Xperia devices Return also toggles the pause. With the slide open and no exit dialog,
		// Pause toggles help, while the arrows, joystick buttons 0 and 3 and Escape drive the open
		// menu.
		if(TitleScreen.isSonyXperia)
		{
			if(Input.GetKeyUp(KeyCode.Return))
			{
				if(!menuVisible)
				{
					PauseButtonPressed();
				}
				else
				{
					ContinueGame();
				}
			}
			 
			if(TitleScreen.isSlideOpen() && !ExitConfirmDialog.visible)
			{
				if(Input.GetKeyUp(KeyCode.Pause))
				{
					HelpButtonPressed();
				}
				
				if(menuVisible)
				{
					// Buttons are laid out with index 2 leftmost. Left therefore raises the index
					// and wraps from 2 to 0, and Right lowers it and wraps from 0 to 2.
					if(Input.GetKeyUp(KeyCode.LeftArrow))
					{
						selectedMenuItem++;
						if(selectedMenuItem > 2)
						{
							selectedMenuItem = 0;	
						}
					}
					
					if(Input.GetKeyUp(KeyCode.RightArrow))
					{
						selectedMenuItem--;
						if(selectedMenuItem < 0)
						{
							selectedMenuItem = 2;	
						}
					}
					
					if(Input.GetKeyUp("joystick button 0"))
					{
						switch(selectedMenuItem)
						{
						case 0:
							ContinueGame();
							break;
						case 1:
							MainMenuButtonPressed();
							break;
						case 2:
							// This follows the same rule as the left button in DrawGUI: restart
							// while the level is unfinished, otherwise go to the next level unless
							// nextScreen is already the last scene index.
							if(!Robofonics.LevelCompleted)
							{
								RestartButtonPressed();
							}
							else if(LoadingScreen.nextScreen < Application.levelCount - 1)
							{
								NextLevelButtonPressed();
							}
							break;
						}
					}
					
					if(Input.GetKeyUp("joystick button 3"))
					{
						ContinueGame();
					}
					
					if(Input.GetKeyUp(KeyCode.Escape))
					{
						ContinueGame();
					}
				}
			}
		}
	}

	public void DrawGUI()
	{
		if(!visible)
		{
			return;
		}
		
		if(menuVisible)
		{
			Robofonics.drawMenuAlphaBG();
			
			float buffer = Screen.height / 10f;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, buffer), blackTexture, ScaleMode.StretchToFill);
			GUI.DrawTexture(new Rect(0, Screen.height - buffer, Screen.width, buffer), blackTexture, ScaleMode.StretchToFill);
			
			int button = 0;
			
			Font defaultFont = GUI.skin.font;
			if(font != null)
			{
				GUI.skin.font = font;
				TitleScreen.AdjustFontSize(GUI.skin);
			}
			
			
			float digitW = 0;
			
			if(secondDigitTexture != null)
			{
				// Widths are scaled from a 960-wide layout and heights from a 640-high one; the
				// digits' total width decides the header width used to centre it.
				digitW = hashDigitTexture.width / 960f * Screen.width + firstDigitTexture.width / 960f * Screen.width + secondDigitTexture.width / 960f * Screen.width;
			}
			else if(firstDigitTexture != null)
			{
				digitW = hashDigitTexture.width / 960f * Screen.width + firstDigitTexture.width / 960f * Screen.width;
			}
			
			float productionW = productionTexture.width / 960f * Screen.width + digitW + (10 / 960f * Screen.width);
			float productionX = Screen.width / 2f - productionW / 2f;
			
			// The digits start 0.4 of the screen width plus 72 reference pixels right of the
			// header's left edge.
			float digitX = productionX + (62 / 960f * Screen.width) + 0.4f * Screen.width + (10 / 960f * Screen.width);
			float digitY = Screen.height / 8f;

			GUI.DrawTexture(new Rect(digitX, digitY, hashDigitTexture.width / 960f * Screen.width, hashDigitTexture.height / 640f * Screen.height), hashDigitTexture);
			if(firstDigitTexture)
			{
				Rect rect = new Rect(digitX + hashDigitTexture.width / 960f * Screen.width, digitY, firstDigitTexture.width / 960f * Screen.width, firstDigitTexture.height / 640f * Screen.height);
				GUI.DrawTexture(rect, firstDigitTexture);
			}
			if(secondDigitTexture)
			{
				Rect rect = new Rect(digitX + hashDigitTexture.width / 960f * Screen.width + firstDigitTexture.width / 960f * Screen.width, digitY, secondDigitTexture.width / 960f * Screen.width, secondDigitTexture.height / 640f * Screen.height);
				GUI.DrawTexture(rect, secondDigitTexture);
			}
			
			
			GUI.DrawTexture(new Rect(Screen.width / 2 - productionW / 2f, -0.2421875f * Screen.height, productionTexture.width / 960f * Screen.width, productionTexture.height / 640f * Screen.height), productionTexture);

			
			
				
			// Multiplying by buttonScale and shifting by (1 - scale) times half the size grows the
			// button about its centre. At 1.2 the rect moves up and left by 0.1 of the size and
			// grows by 0.2.
			if(selectedMenuItem == 2 && TitleScreen.isSlideOpen())
			{
				buttonScale = selectionScale;	
			}
			else
			{
				buttonScale = 1.0f;	
			}
			// Once the level is completed this slot becomes Next level, and it stays empty on the
			// last scene index.
			if(!Robofonics.LevelCompleted)
			{
				if(GUI.Button(new Rect(fullScreenMenuLeft + ((1-buttonScale) * +(menuButtonSize*0.5f)), Screen.height/2f-menuButtonSize/2+((1-buttonScale) * +(menuButtonSize*0.5f)), menuButtonSize*buttonScale, menuButtonSize*buttonScale), string.Empty, skin.GetStyle("RestartButton")))
				{
					RestartButtonPressed(); 
				}
			}
			else
			{
				if(LoadingScreen.nextScreen < Application.levelCount - 1)
				{
					if(GUI.Button(new Rect(fullScreenMenuLeft + ((1-buttonScale) * +(menuButtonSize*0.5f)), Screen.height/2f-menuButtonSize/2+((1-buttonScale) * +(menuButtonSize*0.5f)), menuButtonSize*buttonScale, menuButtonSize*buttonScale), string.Empty, skin.GetStyle("NextLevelButton")))
					{
						NextLevelButtonPressed();
					}
				}
			}
			button++;
			
			if(selectedMenuItem == 1 && TitleScreen.isSlideOpen())
			{
				buttonScale = selectionScale;	
			}
			else
			{
				buttonScale = 1.0f;	
				
			}
	      	// With width W the three buttons start at 0.2W, about 0.417W and about 0.633W, and the
	      	// last ends at 0.8W, so the row is centred.
	      	if(GUI.Button(new Rect(fullScreenMenuLeft + (fullScreeMenuXGap + menuButtonSize) + ((1-buttonScale) * +(menuButtonSize*0.5f)), Screen.height/2f-menuButtonSize/2+((1-buttonScale) * +(menuButtonSize*0.5f)), menuButtonSize*buttonScale, menuButtonSize*buttonScale), string.Empty, skin.GetStyle("MainMenuButton")))
			{
				MainMenuButtonPressed();
	      	}
			button++;
			
			if(selectedMenuItem == 0 && TitleScreen.isSlideOpen())
			{
				buttonScale = selectionScale;	
			}
			else
			{
				buttonScale = 1.0f;	
				
			}
	      	if(GUI.Button(new Rect(fullScreenMenuLeft + ((fullScreeMenuXGap+menuButtonSize)*2) + ((1-buttonScale) * +(menuButtonSize*0.5f)), Screen.height/2f-menuButtonSize/2+((1-buttonScale) * +(menuButtonSize*0.5f)), menuButtonSize*buttonScale, menuButtonSize*buttonScale), string.Empty, skin.GetStyle("ContinueButton")))
			{
				ContinueGame();
	      	}
			
			
			GUI.skin.font = defaultFont;
		}
		else
		{
			float buffer = Screen.width*0.02f;
		
			Color color = GUI.color;
			// The blink colour, started by SuccessHandler, tints only the small help and pause
			// buttons.
			GUI.color = blink.GetColor();
			
			
			if((Application.loadedLevel - 21 + 1) != 1)
			{
				if(GUI.Button(new Rect(buffer, buffer, smallMenuButtonWidth, smallMenuButtonWidth), string.Empty, skin.GetStyle("HelpButton")))
				{
					HelpButtonPressed();
				}
			}
			if(GUI.Button(new Rect(Screen.width-smallMenuButtonWidth-buffer, buffer, smallMenuButtonWidth, smallMenuButtonWidth), string.Empty, skin.GetStyle("PauseButton")))
			{
				PauseButtonPressed();
			}

			GUI.color = color;
		}
	}
	
	private void HelpButtonPressed()
	{
		if(!helpVisible)
		{
			ShowHelpHandler();
		}
		else
		{
			HideHelpHandler();
		}
	}
	
	private void NextLevelButtonPressed()
	{
		// UnPause is sent before the menu flag clears, then the next level is loaded through
		// LevelSelectionMenu; nextScreen stays this level's until the loader moves on.
		SendMessage("UnPause");
		menuVisible = false;
		SendMessage("LoadingNewLevelHandler");
		
		LevelSelectionMenu.LoadLevel(this.gameObject, LoadingScreen.nextScreen + 1, true);
	}
	
	private void MainMenuButtonPressed()
	{
		SendMessage("UnPause");
		SendMessage("LoadingNewLevelHandler");
		
		// The LoadingScreen scene then loads index 1 from nextScreen; because 1 is below 21, no
		// tip is shown and that screen does not persist.
		LoadingScreen.nextScreen = 1;
		
		Application.LoadLevel("LoadingScreen");
	}

	private void RestartButtonPressed()
	{

		SendMessage("UnPause");
		SendMessage("LoadingNewLevelHandler");
		// The scene at nextScreen is reloaded directly, without going through the LoadingScreen
		// scene.
		Application.LoadLevel(LoadingScreen.nextScreen);
	}
	
	private void PauseButtonPressed()
	{
		SendMessage("Pause");
		SendMessage("MuteHandler");
		
		menuVisible = true;
		
		menuShownAt = Time.realtimeSinceStartup;		
	}
	
	private void ContinueGame()
	{
		SendMessage("UnPause");
		SendMessage("UnmuteHandler");
		menuVisible = false;
		
		// Only the span the menu was open is added, measured in real time so the time scale does
		// not affect it.
		GetComponent<LevelDoneMenu>().AddPausedTime(Time.realtimeSinceStartup - menuShownAt);		
	}
	
	/// <summary>
	/// Starts the blink of the small buttons once the level is completed, and only if it is not
	/// already blinking.
	/// </summary>
	private void SuccessHandler(float successPrecent)
	{
		if(Robofonics.LevelCompleted)
		{
			if(!blink.IsBlinking())
			{
				blink.StartBlink();
			}
		}
	}
	
	public bool IsHelpVisible
	{
		get
		{
			return helpVisible;	
		}
	}
	
	private void ShowHelpHandler()
	{
		if(!helpVisible)
		{
			helpVisible = true;
			hud.enabled = true;
		}
	}
	
	private void HideHelpHandler()
	{
		if(helpVisible)
		{
			helpVisible = false;
			// The HUD is closed before it is disabled, so DrawHUD stops drawing it.
			hud.CloseHUD();
			hud.enabled = false;
		}
	}
	
	private void HideMenusHandler()
	{
		HideMainMenuHandler();
	}
	
	private void HideMainMenuHandler()
	{
		// While visible is false, both Update and DrawGUI return early until ShowMainMenuHandler
		// runs.
		visible = false;
	}
	
	private void ShowMainMenuHandler()
	{
		visible = true;
	}
	
	private void OnApplicationPause(bool paused)
	{
		// If the app goes to the background during play, the menu opens so the game is paused when
		// it returns.
		if(paused && visible && !menuVisible)
		{
			PauseButtonPressed(); 
		}
	}
}
