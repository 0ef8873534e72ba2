/*
 * Runs the end-song sequence. ShowHandler starts a fade to black that also lowers AudioListener
 * volume; after 5 s it re-enables the hierarchy and the cut-scene camera, and after 9 s it starts
 * fading back in. While alpha is negative, Update changes nothing and DrawGUI draws nothing.
 * DrawGUI shows the overlay only when it is called from a GUI pass.
 */
using UnityEngine;

public class CutSceneEndSong : MonoBehaviour
{
	public bool disabledAtStart = true;
	
	private const float fadeSpeed = 0.2f;
	private Texture2D black = null;
	/// <summary>
	/// -1 means no fade is running; Update and DrawGUI act only when alpha is 0 or more.
	/// </summary>
	private float alpha = -1.0f;
	private FadeStatus fadeStatus;
	private enum FadeStatus
	{
		None,
		In,
		Out
	}
	
	private Transform cutSceneCamera = null;
	
	void Awake()
	{
		cutSceneCamera = transform.FindChild("CutSceneCamera");
		if (disabledAtStart)
		{
			SetEnabled(transform, false);
		}
		// SetEnabled may have deactivated this object along with its children, so it is switched
		// back on here.
		gameObject.active = true;
		black = Resources.Load("Textures/black") as Texture2D;
	}
	
	void OnDestroy()
	{
		CancelInvoke();
	}

	void Update()
	{
		if (alpha >= 0.0f)
		{
			if (fadeStatus == FadeStatus.Out)
			{
				alpha += Time.deltaTime * fadeSpeed;
				if (alpha > 1.0f)
					alpha = 1.0f;
			}
			else if (fadeStatus == FadeStatus.In)
			{
				// Once alpha drops below 0, the next Update stops changing the volume and the
				// overlay is no longer drawn.
				alpha -= Time.deltaTime * fadeSpeed;
			}
			AudioListener.volume = 1.0f - alpha;
		}
	}
	
	public void DrawGUI()
	{
		if (alpha >= 0.0f)
		{
			GUI.color = new Color(GUI.color.r,
									GUI.color.g,
									GUI.color.b,
									alpha);
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),black);
		}
	}
	
	/// <summary>
	/// Applies the state down the whole hierarchy; an object named _RobotoSing that has an audio
	/// component stays active and only its audio is toggled.
	/// </summary>
	void SetEnabled(Transform parent, bool e)
	{
		// Workaround for Unity 3.5: toggle the audio component instead of deactivating the singing object
		if ((parent.gameObject.audio == null) || (parent.name != "_RobotoSing"))
		{
			parent.gameObject.active = e;
		}
		else
		{
			parent.gameObject.audio.enabled = e;
		}
		
		// Looping through childs without Transform[] childList for 3.4 compatibility
		for (int i=0;i<parent.childCount;i++)
		{
			SetEnabled(parent.GetChild(i),e);
		}
	}

	void ShowHandler()
	{
		fadeStatus = FadeStatus.Out;
		alpha = 0.0f;
		// At 0.2 per second the fade reaches full black after 5 s, when the camera switch happens;
		// the fade back starts at 9 s and reaches 0 about 5 s later.
		Invoke("MoveCameraHandler",5.0f);
		Invoke("EnableHandler",9.0f);
	}
	
	void MoveCameraHandler()
	{
		SetEnabled(transform,true);
		cutSceneCamera.camera.gameObject.active = true; 
	}
	
	void EnableHandler()
	{
		fadeStatus = FadeStatus.In;
	}
}
