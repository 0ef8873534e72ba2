using UnityEngine;

public class TitleScreen : MonoBehaviour
{
	public Texture2D background;
	public Texture2D settingsIcon;
	public Texture2D creditsIcon;

	private GUISkin skin;
	private float playButtonSize;
	private Texture2D playTexture;
	private Texture2D dialogTexture;

	private float selectionScale = 1.1f;
	/// <summary>
	/// Keypad highlight, left to right: 0 settings, 1 play, 2 credits.
	/// </summary>
	private int selectedMenuItem = 1;
	private bool acceptButtonSelected = false;
	private string eulaMessage = "Do you accept the\n end user licence agreement?";

	/// <summary>
	/// The Xperia Play models: R800i, R800a, R800at, R800x, and SO-01D in Japan.
	/// </summary>
	public static bool isSonyXperia
	{
		get
		{
			return Application.platform == RuntimePlatform.Android
				&& (SystemInfo.deviceModel.Contains("R800") || SystemInfo.deviceModel.Contains("SO-01D"));
		}
	}

	/// <summary>
	/// The slide carries the keypad. Android reports it out as navigationHidden ==
	/// NAVIGATIONHIDDEN_NO (1) in the activity's configuration.
	/// </summary>
	public static bool isSlideOpen()
	{
		if (!isSonyXperia)
		{
			return false;
		}
		AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		return activity.Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getConfiguration").Get<int>("navigationHidden") == 1;
	}

	/// <summary>
	/// The big fonts are made for the 640-pixel-high reference layout; smaller screens get the small ones.
	/// </summary>
	public static bool UseBigFont()
	{
		return Screen.height >= CutScene.referenceResolution.y;
	}

	/// <summary>
	/// Swaps the skin's font for its big or small cut in Resources/Fonts, named with or without the
	/// "Big" suffix. A font with no such sibling is kept.
	/// </summary>
	public static void AdjustFontSize(GUISkin skin)
	{
		if (skin.font == null)
		{
			return;
		}
		string fontName = skin.font.name;
		if (fontName.EndsWith("Big"))
		{
			fontName = fontName.Substring(0, fontName.Length - 3);
		}
		Font sized = Resources.Load("Fonts/" + fontName + (UseBigFont() ? "Big" : string.Empty)) as Font;
		if (sized != null)
		{
			skin.font = sized;
		}
	}

	/// <summary>
	/// The square play button is a fifth of the screen height, 128 pixels at 640.
	/// </summary>
	public static float CalculatePlayButtonSize()
	{
		return Screen.height * 0.2f;
	}

	/// <summary>
	/// The game is landscape only. The screen follows the device between its two landscape sides;
	/// with the Xperia slide out the keypad fixes the side.
	/// </summary>
	public static void SetOrientation()
	{
		if (isSlideOpen() || Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
		{
			Screen.orientation = ScreenOrientation.LandscapeRight;
		}
	}

	/// <summary>
	/// Stores again the licence acceptance the player already gave, after the saved data is erased.
	/// </summary>
	public static void ConfirmEula()
	{
		AcceptEula();
	}

	private static void AcceptEula()
	{
		DataStorage.AddInt("eulaAccepted", 1);
	}

	public static void BuyFullVersion()
	{
		Application.OpenURL(Robofonics.buyURL);
	}

	public static bool EulaPending()
	{
		return Application.platform == RuntimePlatform.Android && DataStorage.GetInt("eulaAccepted") == 0;
	}

	void Awake()
	{
		AudioListener.volume = 1.0f;

		playButtonSize = CalculatePlayButtonSize();
		useGUILayout = false;
		skin = Resources.Load("DefaultSkin") as GUISkin;
		AdjustFontSize(skin);
		playTexture = Resources.Load("Textures/buttons/play") as Texture2D;
		dialogTexture = skin.GetStyle("ConfirmBackground").normal.background;

		DontDestroyOnLoad(background);
	}

	void OnGUI()
	{
		GUI.skin = skin;
		Robofonics.drawBGImage(background);

		if (EulaPending())
		{
			DrawEula();
			return;
		}

		float margin = playButtonSize * 0.07f;
		float bottom = Screen.height - playButtonSize - margin;
		if (MenuButton(0, new Rect(margin, bottom, playButtonSize, playButtonSize), settingsIcon))
		{
			LoadSettings();
		}
		if (MenuButton(1, new Rect(Screen.width * 0.5f - playButtonSize * 0.75f, Screen.height * 0.55f - playButtonSize * 0.75f, playButtonSize * 1.5f, playButtonSize * 1.5f), playTexture))
		{
			LoadLevelSelection();
		}
		if (MenuButton(2, new Rect(Screen.width - playButtonSize - margin, bottom, playButtonSize, playButtonSize), creditsIcon))
		{
			LoadCredits();
		}
	}

	/// <summary>
	/// The keypad-selected button grows by selectionScale about its centre.
	/// </summary>
	private bool MenuButton(int item, Rect rect, Texture2D texture)
	{
		float scale = (selectedMenuItem == item && isSlideOpen()) ? selectionScale : 1.0f;
		rect = new Rect(rect.x + rect.width * (1 - scale) * 0.5f, rect.y + rect.height * (1 - scale) * 0.5f, rect.width * scale, rect.height * scale);
		GUI.DrawTexture(rect, texture);
		return GUI.Button(rect, string.Empty, skin.GetStyle("InvisibleButton"));
	}

	/// <summary>
	/// Laid out as the settings screen's confirmation; with the slide out the selected button is
	/// full size and the other 90%.
	/// </summary>
	private void DrawEula()
	{
		Color oldContentColor = GUI.contentColor;
		GUI.contentColor = Color.black;

		Rect dialogRect = new Rect(Screen.width * 0.2f, Screen.height * 0.3f, Screen.width * 0.6f, Screen.height * 0.4f);
		GUI.DrawTexture(dialogRect, dialogTexture);

		float buttonMargin = Screen.height * 0.025f;
		float buttonHeight = Screen.height * 0.2f;
		float buttonWidth = dialogRect.width / 2 - buttonMargin * 1.5f;
		float buttonY = dialogRect.yMax - buttonMargin * 0.5f - buttonHeight;

		float scale = (!acceptButtonSelected && isSlideOpen()) ? 1.0f : 0.9f;
		Rect declineRect = new Rect(dialogRect.x + buttonMargin + buttonWidth * (1 - scale) * 0.5f, buttonY + buttonHeight * (1 - scale) * 0.5f, buttonWidth * scale, buttonHeight * scale);
		scale = (acceptButtonSelected && isSlideOpen()) ? 1.0f : 0.9f;
		Rect acceptRect = new Rect(dialogRect.x + buttonMargin * 2 + buttonWidth + buttonWidth * (1 - scale) * 0.5f, buttonY + buttonHeight * (1 - scale) * 0.5f, buttonWidth * scale, buttonHeight * scale);

		if (GUI.Button(declineRect, "Decline", skin.GetStyle("ConfirmButton")))
		{
			Application.Quit();
		}
		if (GUI.Button(acceptRect, "Accept", skin.GetStyle("ConfirmButton")))
		{
			AcceptEula();
		}

		Vector2 size = skin.GetStyle("label").CalcSize(new GUIContent(eulaMessage));
		GUI.Label(new Rect(dialogRect.x + dialogRect.width / 2 - size.x / 2, dialogRect.y + (buttonY - dialogRect.y) / 2 - size.y / 2, size.x, size.y), eulaMessage);

		GUI.contentColor = oldContentColor;
	}

	void Update()
	{
		SetOrientation();
		Robofonics.CheckExit();

		if (!isSonyXperia || ExitConfirmDialog.visible)
		{
			return;
		}
		// Robofonics.CheckExit leaves the Xperia out, so its back key asks to quit here.
		if (Input.GetKeyUp(KeyCode.Escape) || (isSlideOpen() && Input.GetKeyUp("joystick button 3")))
		{
			Robofonics.ExitWithConfirm();
			return;
		}
		if (!isSlideOpen())
		{
			return;
		}

		bool select = Input.GetKeyUp("joystick button 0") || Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.Return);
		if (EulaPending())
		{
			if (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.RightArrow))
			{
				acceptButtonSelected = !acceptButtonSelected;
			}
			if (select && acceptButtonSelected)
			{
				AcceptEula();
			}
			else if (select)
			{
				Application.Quit();
			}
			return;
		}

		// Three items, so the highlight wraps between 0 and 2 in both directions.
		if (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.DownArrow))
		{
			selectedMenuItem = (selectedMenuItem + 2) % 3;
		}
		if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.UpArrow))
		{
			selectedMenuItem = (selectedMenuItem + 1) % 3;
		}
		if (select)
		{
			switch (selectedMenuItem)
			{
			case 0: LoadSettings(); break;
			case 1: LoadLevelSelection(); break;
			case 2: LoadCredits(); break;
			}
		}
	}

	/// <summary>
	/// Scene 1 is loaded through the loading screen, as the in-level main menu does.
	/// </summary>
	void LoadLevelSelection()
	{
		LoadingScreen.nextScreen = 1;
		Application.LoadLevel("LoadingScreen");
	}

	void LoadSettings()
	{
		Application.LoadLevel("SettingsScreen");
	}

	void LoadCredits()
	{
		Application.LoadLevel("CreditsScreen");
	}
}
