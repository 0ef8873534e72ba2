/*
 * Draws a button image centred horizontally with its top at 40% of screen height, and lays an
 * invisible button over the same rect that calls TitleScreen.BuyFullVersion when clicked. The skin
 * with the InvisibleButton style loads in Start, and again in editor drawing if it is not loaded
 * yet.
 */
using UnityEngine;

public class CutSceneButton : CutSceneElement
{
	public Texture2D buyNowIcon;
	private GUISkin skin = null;
	
	void Start()
	{
		skin = Resources.Load("DefaultSkin") as GUISkin;
	}
	
	public override Rect CalculateRectAbsolute()
	{
		// The size is 256x64 reference pixels scaled per axis and enlarged by 1.5. For example, at
		// twice the reference width the width is 256*2*1.5 = 768.
		float width = 256 * (Screen.width/CutScene.referenceResolution.x) * 1.5f;
		float height = 64 * (Screen.height/CutScene.referenceResolution.y) * 1.5f;
		
		Rect retRect = new Rect(Screen.width*0.5f - width*0.5f,
								Screen.height*0.4f,
								width, 
								height);

		return retRect;
	}

	public override void DrawGUI()
	{
		Rect rect = CalculateRectAbsolute();
		
		GUI.DrawTexture(rect, buyNowIcon);
		if (GUI.Button(rect,string.Empty, skin.GetStyle("InvisibleButton")))
		{
			TitleScreen.BuyFullVersion();
		}
	}
	
	public override void DrawEditorGUI(Vector2 offset)
	{
		if (!skin)
		{
			skin = Resources.Load("DefaultSkin") as GUISkin;
		}
		DrawGUI();
	}
}
