using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The build's scene list and the scenes that are not levels, built in code as Unity would load them
/// from the scene files: each object with the components and inspector values the scripts look up.
/// Art, fonts, sounds and skins are blank placeholders named after what they stand for.
/// </summary>
public static class MenuScenes
{
	public const int cutSceneCount = 15;
	public const int levelCount = 40;
	/// <summary>Scene index of the finale, the last scene.</summary>
	public const int finaleIndex = 61;

	/// <summary>
	/// Per cut scene, the level number it leads to (the inverse of CutScene.GetLevelCutScene); -1 goes on
	/// to the next cut scene (cut scene 0 opens the story before cut scene 1 and the first level).
	/// </summary>
	private static readonly int[] cutSceneLevels = { -1, 0, 4, 3, 6, 11, 12, 18, 19, 24, 25, 29, 30, 34, 35 };

	private static readonly string[] hints =
	{
		"Drag a robot from the menu#into a slot",
		"Tap a robot to change its mood",
		"Every robot has a slot#where it plays best",
		"Fill the goal meters#to finish the product",
		"Drop a robot on another#to swap them"
	};

	private static readonly string[] skinStyles =
	{
		"InvisibleButton", "ConfirmBackground", "ConfirmButton", "ContinueButton", "FreestyleButton", "HelpButton",
		"MainMenuButton", "NextLevelButton", "PauseButton", "RestartButton", "SkipButton"
	};

	public static void RegisterScenes()
	{
		Engine.AddScene("TitleScreen", Title);
		Engine.AddScene("LevelSelectionMenu", LevelSelection);
		Engine.AddScene("LoadingScreen", Loading);
		Engine.AddScene("SettingsScreen", Settings);
		Engine.AddScene("CreditsScreen", Credits);
		for (int k = 0; k < cutSceneCount; k++)
		{
			int cutScene = k;
			Engine.AddScene("CutScene" + (k + 1), () => CutSceneScene(cutScene));
		}
		Engine.AddScene("Empty", () => MainCamera());
		for (int i = 0; i < levelCount; i++)
		{
			int level = i;
			Engine.AddScene(LevelScenes.SceneName(i), () => Level(level));
		}
		Engine.AddScene("CutSceneFinale", Finale);
	}

	/// <summary>The assets these screens load from Resources.</summary>
	public static void RegisterResources()
	{
		Resources.Register("DefaultSkin", Skin("DefaultSkin"));
		Resources.Register("CutSceneSkin", Skin("CutSceneSkin"));
		Resources.Register("Fonts/CCWildWordsLowerRegularBig", Font("CCWildWordsLowerRegularBig"));
		foreach (string path in new string[] { "Textures/black", "Textures/buttons/play", "Textures/clear_saved_data", "Textures/star_full", "Textures/star_empty" })
		{
			Resources.Register(path, Prefabs.Texture(path.Substring(path.LastIndexOf('/') + 1)));
		}
		Texture2D credits = new Texture2D(960, 640);
		credits.name = "text_credits";
		Resources.Register("Textures/text_credits", credits);
	}

	private static void Title()
	{
		TitleScreen title = MainCamera().AddComponent<TitleScreen>();
		title.background = Prefabs.Texture("titleBackground");
		title.settingsIcon = Prefabs.Texture("settingsIcon");
		title.creditsIcon = Prefabs.Texture("creditsIcon");
	}

	private static void LevelSelection()
	{
		LevelSelectionMenu menu = MainCamera().AddComponent<LevelSelectionMenu>();
		menu.background = Prefabs.Texture("levelSelectionBackground");
		menu.padlockTexture = Prefabs.Texture("padlockTexture");
		menu.changeGameModeIcon = Prefabs.Texture("changeGameModeIcon");
		menu.defaultLevels1Icon = Prefabs.Texture("defaultLevels1Icon");
		menu.defaultLevels2Icon = Prefabs.Texture("defaultLevels2Icon");
		menu.levels1Logo = Prefabs.Texture("levels1Logo");
		menu.levels2Logo = Prefabs.Texture("levels2Logo");
		menu.bossTextureLevels1 = Prefabs.Texture("bossTextureLevels1");
		menu.bossTextureLevels2 = Prefabs.Texture("bossTextureLevels2");
		menu.skippedLevels1Icon = Prefabs.Texture("skippedLevels1Icon");
		menu.skippedLevels2Icon = Prefabs.Texture("skippedLevels2Icon");
		menu.skippedBossTextureLevels1 = Prefabs.Texture("skippedBossTextureLevels1");
		menu.skippedBossTextureLevels2 = Prefabs.Texture("skippedBossTextureLevels2");
		menu.buyNowIcon = Prefabs.Texture("buyNowIcon");
		menu.toMainMenuIcon = Prefabs.Texture("toMainMenuIcon");
		menu.menuMoveSound = Prefabs.Clip("menuMoveSound", 0.5f);
		// The stars stay empty here: Start then loads them from Resources and uses the padlock as lock.
		menu.lockColor = new Color(1, 1, 1, 0.8f);
		menu.disabledColor = Color.gray;
	}

	private static void Loading()
	{
		MainCamera();
		LoadingScreen loading = new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
		loading.background = Prefabs.Texture("loadingBackground");
		loading.loadingTextTex = Prefabs.Texture("loadingTextTex");
		loading.loadingTextFont = Font("loadingTextFont");
		loading.loadingTexts = new List<string>(hints);
	}

	private static void Settings()
	{
		MainCamera().AddComponent<SettingsScreen>().background = Prefabs.Texture("settingsBackground");
	}

	private static void Credits()
	{
		MainCamera().AddComponent<CreditsScreen>().background = Prefabs.Texture("creditsBackground");
	}

	/// <summary>
	/// Cut scene k: a background, a picture that shows after a moment and zooms, a text in a speech
	/// bubble that show together; the elements draw in the order of their names.
	/// </summary>
	private static void CutSceneScene(int k)
	{
		CutScene cutScene = MainCamera().AddComponent<CutScene>();
		cutScene.duration = 3 + k % 3;
		cutScene.nextSceneType = cutSceneLevels[k] < 0 ? CutScene.SceneType.CutScene : CutScene.SceneType.Level;
		cutScene.nextLevelIndex = cutSceneLevels[k] < 0 ? k + 1 : cutSceneLevels[k];

		Image("1_background", "cutScene" + (k + 1) + "Background", 0, 0, new Vector2(960, 640));
		CutSceneImage picture = Image("2_picture", "cutScene" + (k + 1) + "Picture", 240, 60, new Vector2(480, 320));
		picture.gameObject.AddComponent<CutSceneShowHide>().showTime = 0.5f;
		Animation animation = picture.gameObject.AddComponent<Animation>();
		AnimationClip zoom = Animation(animation, "cutScene" + (k + 1) + "Zoom", 1);
		CutSceneTimedAnimation timed = picture.gameObject.AddComponent<CutSceneTimedAnimation>();
		timed.animationTime = 1;
		timed.animationName = zoom;
		CutSceneImage bubble = Image("3_bubble", "speechBubble", 0, 0, new Vector2(256, 256));
		bubble.drawAsChildOnly = true;
		bubble.flipHorizontal = k % 2 == 1;
		bubble.gameObject.AddComponent<CutSceneShowHide>().showTime = 1;
		CutSceneText text = Text("4_text", "Part " + (k + 1) + " of the story", 330, 440);
		text.childElement = bubble;
		text.gameObject.AddComponent<CutSceneShowHide>().showTime = 1;
	}

	/// <summary>
	/// The finale: the camera flies along its animation through the fog while the closing texts show,
	/// then the title follows.
	/// </summary>
	private static void Finale()
	{
		GameObject camera = MainCamera();
		Animation animation = camera.AddComponent<Animation>();
		animation.clip = Animation(animation, "Cutscene_finale_camera", 12);
		animation.playAutomatically = true;
		CutScene cutScene = camera.AddComponent<CutScene>();
		cutScene.nextSceneType = CutScene.SceneType.Title;
		cutScene.duration = 8;
		camera.AddComponent<CutSceneFinaleText>();

		Text("1_the_end", "The End", 400, 200).useWhiteText = true;
		CutSceneText thanks = Text("2_thanks", "Thank you for playing", 330, 300);
		thanks.useWhiteText = true;
		thanks.gameObject.AddComponent<CutSceneShowHide>().showTime = 3;
		if (Robofonics.lite)
		{
			CutSceneButton buy = new GameObject("3_buy_now").AddComponent<CutSceneButton>();
			buy.buyNowIcon = Prefabs.Texture("buyNowIcon");
			buy.gameObject.AddComponent<CutSceneShowHide>().showTime = 4;
		}
	}

	/// <summary>
	/// A level; the last one also holds the end song that LevelDoneMenu shows in place of the next level:
	/// its singer and its camera stay off until the song, and that camera's cut scene leads to the finale.
	/// </summary>
	private static void Level(int level)
	{
		LevelScenes.Build(level);
		if (level != levelCount - 1) return;
		GameObject song = new GameObject("EndSong");
		song.AddComponent<CutSceneEndSong>();
		GameObject singer = new GameObject("_RobotoSing");
		singer.transform.parent = song.transform;
		AudioSource voice = singer.AddComponent<AudioSource>();
		voice.clip = Prefabs.Clip("endSong", 30);
		voice.loop = true;
		GameObject songCamera = new GameObject("CutSceneCamera");
		songCamera.transform.parent = song.transform;
		songCamera.AddComponent<Camera>();
		CutScene next = songCamera.AddComponent<CutScene>();
		next.warmupShaders = false;
		next.duration = 10;
		next.nextSceneType = CutScene.SceneType.CutScene;
		next.nextLevelIndex = finaleIndex - CutScene.cutSceneOffset;
	}

	private static GameObject MainCamera()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		return camera;
	}

	/// <summary>A cut scene image at (x, y) in the 960 x 640 reference space, y down.</summary>
	private static CutSceneImage Image(string name, string texture, float x, float y, Vector2 dimensions)
	{
		GameObject element = new GameObject(name);
		element.transform.position = new Vector3(x, y, 0);
		CutSceneImage image = element.AddComponent<CutSceneImage>();
		image.image = Prefabs.Texture(texture);
		image.dimensions = dimensions;
		return image;
	}

	private static CutSceneText Text(string name, string words, float x, float y)
	{
		GameObject element = new GameObject(name);
		element.transform.position = new Vector3(x, y, 0);
		CutSceneText text = element.AddComponent<CutSceneText>();
		text.text = words;
		return text;
	}

	private static AnimationClip Animation(Animation animation, string name, float length)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		animation.AddClip(clip, name);
		return clip;
	}

	private static GUISkin Skin(string name)
	{
		GUISkin skin = new GUISkin();
		skin.name = name;
		skin.font = Font(name + "Font");
		GUIStyle[] styles = new GUIStyle[skinStyles.Length];
		for (int i = 0; i < styles.Length; i++)
		{
			styles[i] = new GUIStyle();
			styles[i].name = skinStyles[i];
		}
		styles[1].normal.background = Prefabs.Texture("confirmBackground");
		skin.customStyles = styles;
		return skin;
	}

	private static Font Font(string name)
	{
		Font font = new Font();
		font.name = name;
		return font;
	}
}
