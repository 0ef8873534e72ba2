/*
 * Base for cut-scene pieces, each giving its rect, a runtime draw and an editor draw with an
 * offset.
 */
using UnityEngine;

public abstract class CutSceneElement:MonoBehaviour
{
	public bool locked = false;

	public abstract Rect CalculateRectAbsolute();
	public abstract void DrawGUI();
	public abstract void DrawEditorGUI(Vector2 offset);
}
