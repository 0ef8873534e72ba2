/*
 * Shows a cut scene made of CutSceneElement objects drawn in name order, then moves on through the
 * loading screen to the next level, the next cut scene or the title screen. alpha drives the exit:
 * −1 means waiting, setting it to 1 starts a fade to black and silence, and reaching 0 loads the
 * next scene. After duration seconds a play button appears. A click, an unmoved tap or a
 * slide-keyboard key also starts the fade. ExecuteInEditMode makes it run in the editor too.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class CutScene : MonoBehaviour
{
	public const int cutSceneOffset = 5;
	private const float SCREEN_FADE_SPEED = 7.0f;
	public enum SceneType { CutScene = 0, Level = 1, Title = 2 };
	public int nextLevelIndex;
	public SceneType nextSceneType = SceneType.Level;
	public float duration = 10.0f;
	public bool warmupShaders = true;	
		
	public static readonly Vector2 referenceResolution = new Vector2(960, 640);
	private GUISkin skin;
	private GUISkin defaultSkin;
	private CutSceneElement[] images;
	private bool touchMoved;
	private float startedTime;
	private float playButtonSize;
	private float alpha = -1.0f;
	private Texture2D black;
	private Texture2D playTexture;
	private float timeWhenVisible;
	
	public static int GetLevelCutScene(int levelIdx)
	{
		// Maps a level's build index to its cut scene's build index: levelIdx minus 21 selects a
		// cut scene number, then cutSceneOffset is added. For example, index 25 gives level 4, cut
		// scene 2 and result 7, while an unlisted level returns −1.
		int cutScene = -6;
		int levelNumber = levelIdx - 21;
		switch(levelNumber)
		{
			case 0:cutScene=0;break;
			case 4:cutScene=2;break;
			case 3:cutScene=3;break;
			case 6:cutScene=4;break;
			case 11:cutScene=5;break;
			case 12:cutScene=6;break;
			case 18:cutScene=7;break;
			case 19:cutScene=8;break;
			case 24:cutScene=9;break;
			case 25:cutScene=10;break;
			case 29:cutScene=11;break;
			case 30:cutScene=12;break;
			case 34:cutScene=13;break;
			case 35:cutScene=14;break;
		}
		return cutScene + cutSceneOffset;
	}

	void Start()
	{
		if(warmupShaders)
		{
			AudioListener.volume = 1.0f;
			Shader.WarmupAllShaders();
			Input.ResetInputAxes();
		}

		images = GetImages();
		startedTime = Time.time;
		black = Resources.Load("Textures/black") as Texture2D;	
		playTexture = Resources.Load("Textures/buttons/play") as Texture2D;
	}

	void Awake()
	{
		useGUILayout = false;
		skin = Resources.Load("CutSceneSkin") as GUISkin;
		TitleScreen.AdjustFontSize(skin);	
		
		defaultSkin = Resources.Load("DefaultSkin") as GUISkin;
		TitleScreen.AdjustFontSize(defaultSkin);
		
		playButtonSize = TitleScreen.CalculatePlayButtonSize();
		timeWhenVisible = Time.time;
	}

	public static CutSceneElement[] GetImages()
	{
		CutSceneElement[] images = FindObjectsOfType(typeof(CutSceneElement)) as CutSceneElement[];
		
		// sort by name with an ordinal comparison to get the order from the Unity editor
		Array.Sort(images, delegate(CutSceneElement r1, CutSceneElement r2) { return string.Compare(r1.name, r2.name, StringComparison.Ordinal); } );
		
		return images;
	}

	void OnGUI()
	{
		GUI.skin = skin;
		
		for (int i = 0; i < images.Length; i++)
		{
			images[i].DrawGUI();
		}
		
		if (Time.time - startedTime > duration)
		{
			Rect rect = new Rect(Screen.width - playButtonSize * 1.07f, Screen.height - playButtonSize * 1.07f, playButtonSize, playButtonSize);
			GUI.DrawTexture(rect, playTexture);
			
			if (GUI.Button(rect, string.Empty, defaultSkin.GetStyle("InvisibleButton")))
			{
				alpha = 1;
			}
		}
		
		// draw screen fade
		if (alpha >= 0.0f)
		{
			// GUI alpha is 1 − alpha, so as alpha drops the black overlay goes from clear to
			// opaque and the volume falls from 1 to 0.
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1.0f - alpha);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), black);
			AudioListener.volume = alpha;
		}
	}

	public void DrawEditorGUI(Vector2 offset)  // offset: screen-space offset. The editor can't scale the UI to screen size like the game can.
	{
		GUISkin tempSkin = GUI.skin;
		GUI.skin = skin;
		GUI.Box(new Rect(offset.x, offset.y, referenceResolution.x, referenceResolution.y), string.Empty);
		
		images = GetImages();
		for (int i = 0; i < images.Length; i++)
		{
			images[i].DrawEditorGUI(offset);
		}
		
		GUI.skin = tempSkin;
	}

	void Update()
	{
		TitleScreen.SetOrientation();
		Robofonics.CheckExit();
		
		if (alpha > 0.0f)
		{
			// At 7 per second, the fade from 1 takes about 0.14 s. Pinning alpha to 0 afterwards
			// keeps the screen black and makes the load happen once.
			alpha -= SCREEN_FADE_SPEED * Time.deltaTime;
			
			if (alpha <= 0.0f)
			{
				LoadNextLevel();
				alpha = 0;
			}
		}

 		if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
		{
			if (Input.GetMouseButtonUp(0) && alpha < 0.0f)
			{
				alpha = 1.0f;
			}
		}
		else 
		{
			// Touches are ignored for 0.4 s after Awake, and a tap counts only if the finger did
			// not move. touchMoved resets when that touch ends.
			if (alpha < 0.0f && (Time.time - timeWhenVisible) > 0.4f)
			{
				foreach (Touch touch in Input.touches)
				{
					if (touch.phase == TouchPhase.Moved)
						touchMoved = true;
					if (touch.phase == TouchPhase.Ended)
					{
						if (!touchMoved)
						{
							alpha = 1.0f;
							break;
						}
						touchMoved = false;
					}
				}
			}
		}

		if(TitleScreen.isSonyXperia && TitleScreen.isSlideOpen() && !ExitConfirmDialog.visible && alpha < 0.0f)
		{
		
			if (Input.GetKeyUp("joystick button 0"))
			{
				alpha = 1.0f;
			}
	
			if (Input.GetKeyUp("joystick button 3"))
			{
				alpha = 1.0f;
			}
		}
	}

	void LoadNextLevel()
	{
		if (nextSceneType == SceneType.Level)
		{
			// Reverses the offsets used by GetLevelCutScene: levels sit 21 after their number, and
			// cut scenes sit cutSceneOffset after theirs.
			LoadingScreen.nextScreen = nextLevelIndex + 21;
		}
		else if (nextSceneType == SceneType.CutScene)
		{
			LoadingScreen.nextScreen = nextLevelIndex + cutSceneOffset;
		}
		else
		{
			LoadingScreen.nextScreen = 0; // Title
		}
		
		Application.LoadLevel("LoadingScreen");
	}
}
