/*
 * Works as a loading scene. Awake loads the scene index held in the static nextScreen, which other
 * code sets before opening this scene, and OnGUI draws a background, a loading graphic and a
 * random tip with an outline. For scene indices of 21 and above, other than the last one, the
 * object survives the load so its tip stays on screen; otherwise the tip is hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingScreen : MonoBehaviour
{
	public Texture2D background;
	public Texture2D loadingTextTex;
	public Font loadingTextFont;
	
	public List<string> loadingTexts;

	private bool showText = true;
	
	private GUISkin skin;
	
	private string currentText;
	
	private Texture2D black;
	
	public static int nextScreen = 0;
	
	private void Awake()
	{
		if(nextScreen >= 21 && nextScreen != (Application.levelCount - 1))
		{
			DontDestroyOnLoad(this);	
		}
		else
		{
			showText = false;
		}
		useGUILayout = false;
		
		skin = Resources.Load("DefaultSkin") as GUISkin;
		TitleScreen.AdjustFontSize(skin);
		
		black = Resources.Load("Textures/black") as Texture2D;

		// loadingTexts needs at least one entry, since an empty list makes this index throw; a '#'
		// in an entry becomes a line break.
		currentText = loadingTexts[Random.Range(0, loadingTexts.Count)];
		currentText = currentText.Replace('#', '\n');

		Application.LoadLevel(nextScreen);
	}
	
	private void Update()
	{
		TitleScreen.SetOrientation();
		
		Robofonics.CheckExit();
	}

	
	private void OnGUI()
	{
		GUI.skin = skin;
		
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), black);

		Robofonics.drawBGImage(background);
		
		// The size is measured with the skin's own font, before loadingTextFont is swapped in
		// below.
		Vector2 loadingTextMaxSize = CalculateLabelSize(currentText);

		float loadingTextW = TitleScreen.UseBigFont() ? 512.0f : 256.0f;
		float loadingTextH = TitleScreen.UseBigFont() ? 128.0f : 64.0f;
		GUI.DrawTexture(new Rect(Screen.width-loadingTextW / 2.0f, Screen.height-loadingTextH / 2.0f, loadingTextW / 2.0f, loadingTextH / 2.0f), loadingTextTex);
		
		Font defaultFont = GUI.skin.font;
		if(loadingTextFont != null)
		{
			GUI.skin.font = loadingTextFont;
			TitleScreen.AdjustFontSize(GUI.skin);
		}
		
		if(showText)
		{
			GUI.skin.GetStyle("label").wordWrap = false;
			
			Rect rect = new Rect(0, Screen.height / 2 - loadingTextMaxSize.y*1.8f, Screen.width, Screen.height);
			
			Robofonics.drawBlackTextOutLinesForLabel(currentText, rect, GUI.skin.GetStyle("label"));
			GUI.Label(rect, currentText);
		}

		// Restoring the font leaves the skin as it was for the next OnGUI call.
		GUI.skin.font = defaultFont;
	}
	
	private Vector2 CalculateLabelSize(string text)
	{
		GUIStyle labelStyle = GUI.skin.GetStyle("label");
		return labelStyle.CalcSize(new GUIContent(text));
	}
}
