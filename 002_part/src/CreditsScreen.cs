/*
 * Plays the credits. The background dims, the credits texture fades in and scrolls up, then the
 * background brightens again and the title screen loads. menuPhase drives the sequence: 0 is
 * dimming, 1 is scrolling, 2 is brightening and 3 is loading. Update advances the phases, while
 * OnGUI fades the text in during phase 1 and out afterwards.
 */
using UnityEngine;

public class CreditsScreen : MonoBehaviour
{
	public Texture2D background;

	private GUISkin skin;
	private Color drawColor = Color.white;
	private byte menuPhase = 0;
	private Texture2D creditsTexture;
	private float textPos;
	private float creditsAlpha;
	private float playButtonSize;
	private float bottomLimit;
	private Texture2D playTexture;
		
	void Awake()
	{
		AudioListener.volume = 1.0f;
		
		playButtonSize = TitleScreen.CalculatePlayButtonSize();
		creditsTexture = Resources.Load("Textures/text_credits") as Texture2D;	
		useGUILayout = false;
		skin = Resources.Load("DefaultSkin") as GUISkin;
		TitleScreen.AdjustFontSize(skin);
		// Art is laid out for 960×640 and scaled to the screen, and textPos is the texture's top
		// edge. bottomLimit is therefore where the whole scaled texture has left the top: a
		// 1280-high texture on a 640-high screen gives −1280.
		bottomLimit = -(creditsTexture.height / 640.0f) * Screen.height;
		textPos = Screen.height * 0.85f;
		playTexture = Resources.Load("Textures/buttons/play") as Texture2D;
		
		DontDestroyOnLoad(background);
	}
	
	void OnGUI()
	{
		GUI.skin = skin;
		Color temp = GUI.color;
		GUI.color = drawColor;
		Robofonics.drawBGImage(background);
		
		if (menuPhase > 0)
		{
			if (menuPhase == 1)
			{
				creditsAlpha += Time.deltaTime;
			}
			else
			{
				creditsAlpha -= Time.deltaTime * 3;
			}
			
			creditsAlpha = Mathf.Clamp(creditsAlpha, 0.0f, 1.0f);
			
			GUI.color = new Color(1.0f, 1.0f, 1.0f, creditsAlpha);
			
			GUI.DrawTexture(new Rect(0, textPos, creditsTexture.width / 960.0f * Screen.width, 
					creditsTexture.height / 640.0f * Screen.height), creditsTexture);
					
			Rect rect = new Rect(playButtonSize * 0.07f, Screen.height - playButtonSize * 1.07f, playButtonSize, playButtonSize);
			GUI.DrawTexture(rect, playTexture);
			if (GUI.Button(rect, string.Empty, skin.GetStyle("InvisibleButton")))
			{
				BackButtonPressed();
			}			
		}
		
		GUI.color = temp;
    }

    void Update()
	{
		TitleScreen.SetOrientation();
		Robofonics.CheckExit();
		
		if (menuPhase == 1)
		{
			if (Input.touchCount == 0)
			{
				// The text scrolls one reference pixel per frame, so its speed depends on frame
				// rate. A touch instead drags the text by its vertical delta within the limits.
				textPos = textPos - 1.0f / 640.0f * Screen.height;
				if (textPos <= bottomLimit)
				{
					menuPhase = 2;
				}
			}
			else
			{
				textPos -= Input.touches[0].deltaPosition.y;
				textPos = Mathf.Clamp(textPos, bottomLimit, Screen.height);
			}
		}
		
		switch (menuPhase)
		{
		case 0:
			drawColor.r -= 0.5f * Time.deltaTime;
			drawColor.g -= 0.5f * Time.deltaTime;
			drawColor.b -= 0.5f * Time.deltaTime;
			// At 0.5 per second, dimming from white reaches 0.5 in about one second.
			if (drawColor.r <= 0.5f)
			{
				menuPhase = 1;
			}
			break;
		case 2:
			drawColor.r += 0.85f * Time.deltaTime;
			drawColor.g += 0.85f * Time.deltaTime;
			drawColor.b += 0.85f * Time.deltaTime;
			if (drawColor.r >= 1.0f)
			{
				menuPhase = 3;
				LoadTitleScreen();
			}
			break;		
		}
		
        if (menuPhase == 0 || menuPhase == 2)
        {
			// The clamp catches any overshoot from the per-frame steps above.
			drawColor.r = Mathf.Clamp(drawColor.r, 0.5f, 1.0f);
			drawColor.g = Mathf.Clamp(drawColor.g, 0.5f, 1.0f);
			drawColor.b = Mathf.Clamp(drawColor.b, 0.5f, 1.0f);
        }
		
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			BackButtonPressed();
		}

		if(TitleScreen.isSonyXperia && TitleScreen.isSlideOpen() && !ExitConfirmDialog.visible)
		{
			if (Input.GetKeyUp("joystick button 3"))
			{
				BackButtonPressed();
			}
		
			if (Input.GetKeyUp("joystick button 0"))
			{
				BackButtonPressed();
			}
		}
	}
	
	void BackButtonPressed()
	{
		// Back works only once the credits are fully faded in, since the clamp makes creditsAlpha
		// exactly 1.0 only after the fade-in completes.
		if (creditsAlpha == 1.0f)
		{
			if (menuPhase == 0 || menuPhase == 1)
			{
				menuPhase = 2;
			}
		}
	}
	
	void LoadTitleScreen()
	{
		Application.LoadLevel("TitleScreen");
	}
}
