/*
 * Adds close black linear fog and sets the finale camera animation speed, then sends LoadNextLevel
 * once that animation has run and its normalized time is back at 0 or less.
 */
using UnityEngine;

public class CutSceneFinaleText : MonoBehaviour
{
	public float animationSpeed = 0.75f;
	
	private bool animStarted = false;

	void Start()
	{
		// Start fog
		RenderSettings.fog = true;
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogStartDistance = 2.35f;
		RenderSettings.fogEndDistance = 2.75f;
		RenderSettings.fogColor = Color.black;
		
		// Modify animation speed
		animation["Cutscene_finale_camera"].speed = animationSpeed;
	}
	
	void Update()
	{
		// The check is armed only after 0.05, so the zero time before playback does not load the
		// next level.
		if (animStarted)
		{
			if (animation["Cutscene_finale_camera"].normalizedTime <= 0.0f)
			{
				SendMessage("LoadNextLevel");
			}
		}
		else if (animation["Cutscene_finale_camera"].normalizedTime >= 0.05f)
		{
			animStarted = true;
		}
	}
}
