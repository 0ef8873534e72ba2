/*
 * Draws a label at reference coordinates scaled to the screen, sized by the label style's
 * measurement of the text, in white or a default colour. When a child image is linked, each draw
 * first hands it the text rect so the image can frame the text. The shared GUI.skin font and
 * GUI.color are swapped for the draw and restored after it.
 */
using UnityEngine;

public class CutSceneText : CutSceneElement
{
	[HideInInspector]
	public string text = string.Empty;
	public bool useWhiteText = false;
	public Font font;
	
	public CutSceneImage childElement;
	
	static private Color defaultColor = new Color(0.38f, 0.12f, 0.25f);
	
	private Vector2 cachedTextSize = Vector2.zero;
	
	void Start()
	{
		cachedTextSize = Vector2.zero;
	}

	private Rect CalculateRectRelative()
	{
		Vector2 size = CalculateTextSize();
		
		// Only the position is scaled; the size stays the measured pixel size for the current
		// font.
		Rect retRect = new Rect((transform.position.x)*(Screen.width/CutScene.referenceResolution.x), 
								(transform.position.y)*(Screen.height/CutScene.referenceResolution.y), 
								size.x, 
								size.y);
		
		return retRect;
	}

	public override Rect CalculateRectAbsolute()
	{
		Vector2 size = CalculateTextSize();
		
		return new Rect(transform.position.x, 
								transform.position.y, 
								size.x, 
								size.y);
	}

	private Vector2 CalculateTextSize()
	{
		// Save original font
		Font orgFont = GUI.skin.font;

		// Measuring uses the same font swap and TitleScreen.AdjustFontSize as drawing, so the rect
		// matches the rendered label; the skin's font is restored afterwards.
		if (font != null)
		{
			GUI.skin.font = font;
			TitleScreen.AdjustFontSize(GUI.skin);
		}
		
		cachedTextSize = GUI.skin.GetStyle("label").CalcSize(new GUIContent(text));

		// Revert back to original font
		GUI.skin.font = orgFont;
		
		return cachedTextSize;
	}

	public override void DrawGUI()
	{		
		Rect rect = CalculateRectRelative();
		if (childElement)
		{
			// This runs on every draw, so the framing image follows the text's current rect.
			childElement.CalcChildRectRelative(rect);
		}
		
		DrawGUI(rect);
	}
	
	private void DrawGUI(Rect rect)
	{
		if (enabled)
		{
			// Save original font
			Font orgFont = GUI.skin.font;
			
			if (font != null)
			{
				GUI.skin.font = font;
				TitleScreen.AdjustFontSize(GUI.skin);
			}
			
			Color orgColor = GUI.color;
			GUI.color = (useWhiteText) ? Color.white : defaultColor;
			GUI.Label(rect,text);
			GUI.color = orgColor;
			
			// Revert back to original font
			GUI.skin.font = orgFont;
		}
	}

	public override void DrawEditorGUI(Vector2 offset)
	{
		Font orgFont = GUI.skin.font;
		
		if (font != null)
		{
			GUI.skin.font = font;
		}
		
		// reset cached
		cachedTextSize = Vector2.zero;
		
		Rect rect = CalculateRectAbsolute();
		// Editor rects are in unscaled reference units, shifted by the editor offset.
		rect.x += offset.x;
		rect.y += offset.y;
		

		if (childElement)
		{
			childElement.CalcChildRectRelative(rect);
		}
		
		// Restored before DrawGUI, which does its own font swap.
		GUI.skin.font = orgFont;
	
		DrawGUI(rect);
	}
}
