/*
 * Draws a texture scaled from reference coordinates to the screen, optionally flipped. It can be
 * anchored to the top or bottom edge and can grow from its centre, left or right. A CutSceneText
 * can hand it a rect through CalcChildRectRelative; from then on the image draws around that rect
 * instead of its own, and images marked drawAsChildOnly draw nothing until that happens. The
 * editor draw uses the unscaled position plus an offset.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class CutSceneImage : CutSceneElement
{
	public Texture2D image;
	public Vector2 dimensions = new Vector2(960.0f,640.0f);
	
	public enum ScreenAnchorSide
	{
		None,
		Top,
		Bottom
	};
	
	public enum ScaleDirectionType
	{
		Center,
		Left,
		Right
	};
	
	public bool flipHorizontal = false;
	public bool flipVertical = false;
	
	public ScaleDirectionType scalingDir = ScaleDirectionType.Center;
	public ScreenAnchorSide anchorScreenEdge = ScreenAnchorSide.None;
	
	[NonSerialized]
	private Rect parentRect = new Rect();
	public bool drawAsChildOnly = false;

	private Rect CalculateRectRelative()
	{
		if (parentRect.width != 0)
		{
			return parentRect;
		}
		
		float scaleX = Screen.width / CutScene.referenceResolution.x;
		float scaleY = Screen.height / CutScene.referenceResolution.y;
		
		// Both axes scale by the height ratio to keep the aspect. If the 960 reference width
		// scaled that way falls short of the screen width, the width ratio is used for both axes
		// instead.
		float width = dimensions.x * scaleY;
		float height = dimensions.y * scaleY;
		
		//Aspect ratio is scaling on Y axis
		if ((960.0f * scaleY) < Screen.width)
		{
			//Aspect ratio is scaling on x axis
			width = dimensions.x * scaleX;
			height = dimensions.y * scaleX;
		}
		
		float yRet;
		switch (anchorScreenEdge)
		{
		    case ScreenAnchorSide.Bottom:
				{
					// The bottom edge y+dimensions.y is mapped as a screen fraction, and the
					// centre sits half the scaled height above it, so the rect's bottom lands
					// exactly there.
					float yRel = (transform.position.y+dimensions.y);
					yRel = yRel/CutScene.referenceResolution.y;
					yRet = Screen.height*yRel - height*0.5f;
				}
		        break;
		    case ScreenAnchorSide.Top:
				{
					// The top edge y is mapped as a screen fraction, and the centre sits half the
					// scaled height below it.
					float yRel = (transform.position.y);
					yRel = yRel/CutScene.referenceResolution.y;
					yRet = Screen.height*yRel + height*0.5f;
				}
		        break;
		    default:
				yRet = (transform.position.y + dimensions.y*0.5f) * scaleY;
		        break;
		}
		
		switch (scalingDir)
		{
		    case ScaleDirectionType.Right:
		        return new Rect(transform.position.x*(scaleX), 
								yRet - height*0.5f, 
								width, 
								height);
		    case ScaleDirectionType.Left:	
				// This pins the right edge to the scaled reference right edge. Example: x 100,
				// dimensions.x 200, scaleX 1, width 260: right is 300 and left is 360, so the rect
				// starts at 100-60 = 40 and ends at 300.
				var right = (transform.position.x + dimensions.x) * scaleX;
				var left = transform.position.x*scaleX + width;
				return new Rect((transform.position.x*scaleX)-(left-right), 
								yRet - height*0.5f, 
								width, 
								height);
		    default:
				float xRet = (transform.position.x + dimensions.x*0.5f) * scaleX;
				
		        return new Rect(xRet - width * 0.5f,
								yRet - height*0.5f, 
								width, 
								height);
		}
	}
	
	public void CalcChildRectRelative(Rect rect)
	{
		//Making the child 'stick' outside the image when zoomed
		float newSize = rect.width*1.4f;
		// Example: text rect (100,50,200,30) gives size 280, x = 100+100-140 = 60 and y =
		// 50+15-151.2 = -86.2. The factor 0.54 instead of 0.5 places the square slightly above
		// centre.
		parentRect = new Rect(rect.x + rect.width*0.5f - newSize*0.5f, 
								rect.y + rect.height*0.5f - newSize*0.54f, 
								newSize, newSize);
	}
	
	public override Rect CalculateRectAbsolute ()
	{
		// Unscaled reference units, used only for editor drawing.
		return new Rect(transform.position.x, transform.position.y, dimensions.x, dimensions.y);
	}
	
	public override void DrawGUI()
	{
		if (parentRect.width != 0)
		{
			DrawGUI(parentRect);
		}
		else
		{
			DrawGUI(CalculateRectRelative());
		}
	}
	
	private void DrawGUI(Rect rect)
	{
		// This check also applies in the editor, so child-only images stay hidden until a text has
		// supplied a rect.
		if (drawAsChildOnly && (parentRect.width == 0))
			return;
			
		if (enabled)
		{
			var impSavedGUIMatrix = GUI.matrix;
			
			Vector2 scalePivot = Vector2.one;
			if (flipHorizontal)
			{
				scalePivot.x = -1.0f;
			}
			if (flipVertical)
			{
				scalePivot.y = -1.0f;
			}
			
			var impPivot = new Vector2((rect.xMax + rect.xMin) / 2.0f, (rect.yMax + rect.yMin) / 2.0f);
			// A scale of -1 on an axis mirrors the drawing about the rect centre; the saved matrix
			// is restored afterwards so later GUI calls are not flipped.
			GUIUtility.ScaleAroundPivot(scalePivot, impPivot);
			GUI.DrawTexture(rect, image, ScaleMode.ScaleAndCrop);
			
			// Revert to previous matrix
			GUI.matrix = impSavedGUIMatrix;
		}
	}

	public override void DrawEditorGUI(Vector2 offset)
	{
		Rect rect = CalculateRectAbsolute();
		rect.x += offset.x;
		rect.y += offset.y;
		DrawGUI(rect);
	}
}
