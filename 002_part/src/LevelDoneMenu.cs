/*
 * Runs the end-of-level sequence after a success or failure message and draws the result menu.
 * SuccessHandler scores the run in stars, saves the best score, and polls
 * StartCameraSequenceHandler until no enabled NewRobot remains. GameOverHandler goes straight to
 * the MoveBroken state. Update eases this object's transform toward a robot, then toward the end
 * product, and finally into the Menu state, where IncreaseVisibleStars reveals stars on a timer.
 * DrawGUI, which must be called from another component's OnGUI pass, reads the shared state to
 * draw the bars, title, stars, time and buttons, and each button handler hides the menu and loads
 * a scene while signalling sibling components through SendMessage.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Only the first of SuccessHandler or GameOverHandler takes effect, because both set
/// neverShowAgain and check it before acting.
/// </summary>
public class LevelDoneMenu : MonoBehaviour
{
	/// <summary>
	/// Read-only to other components; the state only changes inside this class.
	/// </summary>
	public LevelDoneMenu.State CurrentState
	{
		get
		{
			return this.currentState;
		}
	}

	/// <summary>
	/// The total is subtracted from wall-clock elapsed time in SuccessHandler. For example, 60 s of
	/// real time with 10 s added here gives a level time of 50 s.
	/// </summary>
	public void AddPausedTime(float elapsed)
	{
		this.timePaused += elapsed;
	}

	/// <summary>
	/// Loads textures, fonts and sound prefabs once, and sizes the layout from the screen height.
	/// For example, a 720-pixel screen gives stars 80 px wide and buttons 72 px tall, scaled 2.5
	/// times to 180 px.
	/// </summary>
	private void Start()
	{
		base.useGUILayout = false;
		this.endSong = (UnityEngine.Object.FindObjectOfType(typeof(CutSceneEndSong)) as CutSceneEndSong);
		this.endLevelAnimators = (UnityEngine.Object.FindObjectsOfType(typeof(IBuildAnimation)) as IBuildAnimation[]);
		this.skin = (Resources.Load("DefaultSkin") as GUISkin);
		this.font = (Resources.Load("Fonts/CCWildWordsLowerRegularBig") as Font);
		this.starFull = (Resources.Load("Textures/star_full") as Texture2D);
		this.starEmpty = (Resources.Load("Textures/star_empty") as Texture2D);
		this.starSize = (float)Screen.height / 9f;
		// Kept so the pop effect set by IncreaseVisibleStars can shrink back to this size in
		// DrawGUI.
		this.starSizeOrig = this.starSize;
		this.blackTexture = (Resources.Load("Textures/black") as Texture2D);
		this.endProduct = (UnityEngine.Object.FindObjectOfType(typeof(EndProduct)) as EndProduct);
		if (!this.endProduct)
		{
			Robofonics.Error("Missing EndProduct game object");
		}
		this.productionTexture = (Resources.Load("Textures/production_production") as Texture2D);
		this.completeTexture = (Resources.Load("Textures/production_complete") as Texture2D);
		this.levelFailedTexture = (Resources.Load("Textures/production_failed") as Texture2D);
		this.levelCompleteSound = (Resources.Load("Prefabs/ProductionComplete") as GameObject);
		this.levelFailedSound = (Resources.Load("Prefabs/ProductionFailed") as GameObject);
		this.starSoundEffects[0] = (Resources.Load("Prefabs/StarLevel1") as GameObject);
		this.starSoundEffects[1] = (Resources.Load("Prefabs/StarLevel2") as GameObject);
		this.starSoundEffects[2] = (Resources.Load("Prefabs/StarLevel3") as GameObject);
		this.menuButtonHeight = (float)Screen.height / 10f;
		this.fullScreenMenuTop = (float)Screen.height * 0.45f;
		this.menuCompleteButtonsize = this.menuButtonHeight * 2.5f;
		// The timer starts later by the loading delay, and real time keeps counting while
		// timeScale is changed, which is why pauses are subtracted separately.
		this.timeSinceStart = Time.realtimeSinceStartup + Robofonics.loadingScreenDelay;
		this.levelHash = (Resources.Load("Textures/digits/digit_hash") as Texture2D);
		// The shown level number comes from the scene index. For example, index 32 gives 12, which
		// loads the digit_1 and digit_2 textures, while index 25 gives "5" and leaves
		// levelNumberSecond null. Only the first two characters are used.
		int num = Application.loadedLevel - 21 + 1;
		string text = num.ToString();
		string text2 = null;
		string text3 = null;
		if (text.Length > 0)
		{
			text2 = text[0].ToString();
		}
		if (text.Length > 1)
		{
			text3 = text[1].ToString();
		}
		if (text2 != null)
		{
			this.levelNumberFirst = (Resources.Load("Textures/digits/digit_" + text2) as Texture2D);
		}
		if (text3 != null)
		{
			this.levelNumberSecond = (Resources.Load("Textures/digits/digit_" + text3) as Texture2D);
		}
		// Enemy health is read when the level starts, before any damage, and feeds the boss-level
		// par time in SuccessHandler.
		if (EnemyTurrisToss.turris.Count > 0)
		{
			this.enemyHealth = EnemyTurrisToss.turris[0].health;
		}
	}

	private void OnDestroy()
	{
		base.CancelInvoke();
	}

	private void Update()
	{
		// In any moving or waiting state, holding a touch, the mouse button or the Xperia button 0
		// for more than 0.4 s skips straight to the menu.
		if (this.currentState == LevelDoneMenu.State.MoveStart || this.currentState == LevelDoneMenu.State.MoveEnd || this.currentState == LevelDoneMenu.State.WaitMenu || this.currentState == LevelDoneMenu.State.MoveBroken)
		{
			if (Input.touchCount > 0 || Input.GetMouseButton(0) || (TitleScreen.isSonyXperia && TitleScreen.isSlideOpen() && Input.GetKey("joystick button 0")))
			{
				this.touchTime += Time.deltaTime;
			}
			else
			{
				// The counter resets whenever input lapses, so the hold has to be continuous.
				this.touchTime = 0f;
			}
			if (this.touchTime > 0.4f)
			{
				this.currentState = LevelDoneMenu.State.Menu;
				// The star reveal starts here as well as on the WaitMenu timeout. Because the
				// check above excludes Menu, InvokeRepeating is only scheduled once per skip.
				base.InvokeRepeating("IncreaseVisibleStars", this.starTime, this.starTime);
			}
		}
		if (this.currentState == LevelDoneMenu.State.MoveStart || this.currentState == LevelDoneMenu.State.MoveBroken)
		{
			Vector3 localPosition = base.transform.localPosition;
			// Easing starts from the current x, and the change is the remaining world-space
			// distance, both recomputed every frame over a 10 s duration, so the object closes in
			// gradually on firstTargetX.
			localPosition.x = LevelDoneMenu.EaseInOutCubic(Time.time - this.menuVisibleTime, localPosition.x, this.firstTargetX - base.transform.position.x, 10f);
			base.transform.localPosition = localPosition;
			// Leaving this state needs both closeness (within 0.01) and at least 5 s since the
			// state began.
			if (Mathf.Abs(this.firstTargetX - base.transform.position.x) < 0.01f && Time.time - this.menuVisibleTime > 5f)
			{
				// Without an end song, and outside tutorials, a success moves on to the end
				// product while a failure opens the menu. Otherwise the object waits in WaitMenu.
				if (this.endSong == null && !Robofonics.IsTutorialLevel)
				{
					if (this.currentState == LevelDoneMenu.State.MoveBroken)
					{
						this.currentState = LevelDoneMenu.State.Menu;
					}
					else
					{
						this.currentState = LevelDoneMenu.State.MoveEnd;
					}
				}
				else
				{
					this.currentState = LevelDoneMenu.State.WaitMenu;
				}
				// Resets the clock so the next state's easing and the WaitMenu timeout measure
				// from this moment.
				this.menuVisibleTime = Time.time;
			}
		}
		else if (this.currentState == LevelDoneMenu.State.MoveEnd)
		{
			Vector3 localPosition2 = base.transform.localPosition;
			// The start time is shifted back by 0.4 s, so the curve begins partway in. The target
			// is the end product's position offset by +1.5 x (approached from its left), -9.6 z
			// and +6.4 y, eased over 8 s.
			localPosition2.x = LevelDoneMenu.EaseInOutCubic(Time.time - (this.menuVisibleTime - 0.4f), localPosition2.x, this.endProduct.transform.position.x - base.transform.position.x - 1.5f, 8f);
			localPosition2.z = LevelDoneMenu.EaseInOutCubic(Time.time - (this.menuVisibleTime - 0.4f), localPosition2.z, this.endProduct.transform.position.z - 9.6f - base.transform.position.z, 8f);
			localPosition2.y = LevelDoneMenu.EaseInOutCubic(Time.time - (this.menuVisibleTime - 0.4f), localPosition2.y, this.endProduct.transform.position.y + 6.4f - base.transform.position.y, 8f);
			base.transform.localPosition = localPosition2;
			// Only the x axis decides arrival, within 0.1.
			if (Mathf.Abs(this.endProduct.transform.position.x - base.transform.position.x - 1.5f) < 0.1f)
			{
				this.currentState = LevelDoneMenu.State.WaitMenu;
				this.menuVisibleTime = Time.time;
				// Each IBuildAnimation found in Start gets PlayAnimationHandler once arrival is
				// reached. The cast means every implementer must be a MonoBehaviour.
				IBuildAnimation[] array = this.endLevelAnimators;
				for (int i = 0; i < array.Length; i++)
				{
					IBuildAnimation buildAnimation = array[i];
					((MonoBehaviour)buildAnimation).SendMessage("PlayAnimationHandler");
				}
			}
		}
		else if (this.currentState == LevelDoneMenu.State.WaitMenu && Time.time - this.menuVisibleTime > this.timeForMenuAppear)
		{
			// In WaitMenu the menu opens after timeForMenuAppear seconds, which defaults to 2.
			this.currentState = LevelDoneMenu.State.Menu;
			base.InvokeRepeating("IncreaseVisibleStars", this.starTime, this.starTime);
		}
		// Arrow, button and Escape navigation only applies on an Xperia with the slide open, when
		// no exit dialog is shown and the menu is up.
		if (TitleScreen.isSonyXperia && TitleScreen.isSlideOpen() && !ExitConfirmDialog.visible && this.currentState == LevelDoneMenu.State.Menu)
		{
			// Indices wrap within 0..2. Index 0 is the right-hand button in DrawGUI and 2 the
			// left-hand one, so the left arrow moves the highlight left on screen.
			if (Input.GetKeyUp(KeyCode.LeftArrow))
			{
				this.selectedMenuItem++;
				if (this.selectedMenuItem > 2)
				{
					this.selectedMenuItem = 0;
				}
			}
			if (Input.GetKeyUp(KeyCode.RightArrow))
			{
				this.selectedMenuItem--;
				if (this.selectedMenuItem < 0)
				{
					this.selectedMenuItem = 2;
				}
			}
			if (Input.GetKeyUp("joystick button 0"))
			{
				// The mapping mirrors the DrawGUI layout. On completion 0 is Next, 1 Main menu and
				// 2 Restart. On failure 0 is Main menu, 1 Restart and 2 Skip, which only works
				// when LevelSkip allows it.
				switch (this.selectedMenuItem)
				{
				case 0:
					if (Robofonics.LevelCompletedCached)
					{
						this.NextButtonPressed();
					}
					else
					{
						this.MainMenuButtonPressed();
					}
					break;
				case 1:
					if (Robofonics.LevelCompletedCached)
					{
						this.MainMenuButtonPressed();
					}
					else
					{
						this.RestartButtonPressed();
					}
					break;
				case 2:
					if (Robofonics.LevelCompletedCached)
					{
						this.RestartButtonPressed();
					}
					else if (LevelSkip.CanSkipLevel())
					{
						this.SkipButtonPressed();
					}
					break;
				}
			}
			// Button 3 and Escape both act as a shortcut to the main menu.
			if (Input.GetKeyUp("joystick button 3"))
			{
				this.MainMenuButtonPressed();
			}
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				this.MainMenuButtonPressed();
			}
		}
	}

	/// <summary>
	/// Cubic ease-in-out with elapsed time t, start b, change c and duration d. It returns b at
	/// t=0, b+c/2 at t=d/2 and b+c at t=d. For example, t=5, d=10, b=0, c=4 makes t=1, so the
	/// second branch gives 2*(-1+2)=2. t is not clamped to d.
	/// </summary>
	private static float EaseInOutCubic(float t, float b, float c, float d)
	{
		if ((t /= d / 2f) < 1f)
		{
			return c / 2f * t * t * t + b;
		}
		float num = c / 2f;
		float num2 = t - 2f;
		t = num2;
		return num * (num2 * t * t + 2f) + b;
	}

	/// <summary>
	/// Uses immediate-mode GUI calls, so it only works when invoked during an OnGUI pass.
	/// </summary>
	public void DrawGUI()
	{
		if (this.currentState == LevelDoneMenu.State.Menu)
		{
			Robofonics.drawMenuAlphaBG();
		}
		// Top and bottom bars, each one tenth of the screen height, cover every state except
		// Hidden and Wait.
		if (this.currentState != LevelDoneMenu.State.Hidden && this.currentState != LevelDoneMenu.State.Wait)
		{
			float num = (float)Screen.height / 10f;
			GUI.DrawTexture(new Rect(0f, 0f, (float)Screen.width, num), this.blackTexture, ScaleMode.StretchToFill);
			GUI.DrawTexture(new Rect(0f, (float)Screen.height - num, (float)Screen.width, num), this.blackTexture, ScaleMode.StretchToFill);
		}
		// The completed title shows during the camera moves and the menu. The failed title is
		// drawn only in Menu, in the branch further down.
		if (Robofonics.LevelCompletedCached && (this.currentState == LevelDoneMenu.State.MoveStart || this.currentState == LevelDoneMenu.State.MoveEnd || this.currentState == LevelDoneMenu.State.WaitMenu || this.currentState == LevelDoneMenu.State.Menu))
		{
			// Widths are scaled from a 960-wide reference and heights from a 640-high one, so the
			// art keeps its proportion of the screen.
			float num2 = 0f;
			if (this.levelNumberSecond != null)
			{
				// When the second digit exists, the first one does too, since Start fills them
				// from the same string in order.
				num2 = (float)this.levelHash.width / 960f * (float)Screen.width + (float)this.levelNumberFirst.width / 960f * (float)Screen.width + (float)this.levelNumberSecond.width / 960f * (float)Screen.width;
			}
			else if (this.levelNumberFirst != null)
			{
				num2 = (float)this.levelHash.width / 960f * (float)Screen.width + (float)this.levelNumberFirst.width / 960f * (float)Screen.width;
			}
			float num3 = (float)this.productionTexture.width / 960f * (float)Screen.width + num2 + 0.010416667f * (float)Screen.width;
			// Places the hash-and-digits group right of centre, offset from the production
			// banner's centred layout by fixed screen fractions.
			float num4 = (float)Screen.width / 2f - num3 / 2f + 0.06458333f * (float)Screen.width + 0.4f * (float)Screen.width + 0.010416667f * (float)Screen.width;
			float num5 = 0.1015625f * (float)Screen.height;
			GUI.DrawTexture(new Rect(num4, num5, (float)this.levelHash.width / 960f * (float)Screen.width, (float)this.levelHash.height / 640f * (float)Screen.height), this.levelHash);
			if (this.levelNumberFirst)
			{
				GUI.DrawTexture(new Rect(num4 + (float)this.levelHash.width / 960f * (float)Screen.width, num5, (float)this.levelNumberFirst.width / 960f * (float)Screen.width, (float)this.levelNumberFirst.height / 640f * (float)Screen.height), this.levelNumberFirst);
			}
			if (this.levelNumberSecond)
			{
				GUI.DrawTexture(new Rect(num4 + (float)this.levelHash.width / 960f * (float)Screen.width + (float)this.levelNumberFirst.width / 960f * (float)Screen.width, num5, (float)this.levelNumberSecond.width / 960f * (float)Screen.width, (float)this.levelNumberSecond.height / 640f * (float)Screen.height), this.levelNumberSecond);
			}
			// The negative y starts the banner above the top edge, so only its lower part shows.
			GUI.DrawTexture(new Rect((float)(Screen.width / 2) - num3 / 2f, -0.265625f * (float)Screen.height, (float)this.productionTexture.width / 960f * (float)Screen.width, (float)this.productionTexture.height / 640f * (float)Screen.height), this.productionTexture);
			GUI.DrawTexture(new Rect((float)(Screen.width / 2) - (float)this.completeTexture.width / 960f * (float)Screen.width / 2f, -0.1875f * (float)Screen.height, (float)this.completeTexture.width / 960f * (float)Screen.width, (float)this.completeTexture.height / 640f * (float)Screen.height), this.completeTexture);
		}
		if (this.currentState == LevelDoneMenu.State.Menu)
		{
			if (Robofonics.LevelCompletedCached)
			{
				// Pop effect: IncreaseVisibleStars enlarges a star to 1.15 times its size, and it
				// shrinks back at 40 px/s. For example, 80 px grows to 92 px and returns in 0.3 s.
				if (this.starSize > this.starSizeOrig)
				{
					this.starSize -= Time.deltaTime * 40f;
				}
				else
				{
					this.starSize = this.starSizeOrig;
				}
				// The star row is centred on 33% of the screen height. The three slots start 1.5,
				// 0.5 and -0.5 star widths from the centre, so the row is centred horizontally.
				float num6 = (float)Screen.height * 0.33f - this.starSize * 0.5f;
				Color color = GUI.color;
				// Revealed stars draw full and the rest draw empty. Empty slots are at half alpha
				// only while stars remain to be revealed, then return to full alpha.
				switch (this.starsVisible)
				{
				case 1:
					GUI.DrawTexture(new Rect((float)Screen.width / 2f - 3f * this.starSize / 2f, num6, this.starSize, this.starSize), this.starFull);
					if (this.stars != this.starsVisible)
					{
						GUI.color = new Color(color.r, color.g, color.b, 0.5f);
					}
					GUI.DrawTexture(new Rect((float)Screen.width / 2f - this.starSize / 2f, num6, this.starSize, this.starSize), this.starEmpty);
					GUI.DrawTexture(new Rect((float)Screen.width / 2f + this.starSize / 2f, num6, this.starSize, this.starSize), this.starEmpty);
					break;
				case 2:
					GUI.DrawTexture(new Rect((float)Screen.width / 2f - 3f * this.starSize / 2f, num6, this.starSize, this.starSize), this.starFull);
					GUI.DrawTexture(new Rect((float)Screen.width / 2f - this.starSize / 2f, num6, this.starSize, this.starSize), this.starFull);
					if (this.stars != this.starsVisible)
					{
						GUI.color = new Color(color.r, color.g, color.b, 0.5f);
					}
					GUI.DrawTexture(new Rect((float)Screen.width / 2f + this.starSize / 2f, num6, this.starSize, this.starSize), this.starEmpty);
					break;
				case 3:
					GUI.DrawTexture(new Rect((float)Screen.width / 2f - 3f * this.starSize / 2f, num6, this.starSize, this.starSize), this.starFull);
					GUI.DrawTexture(new Rect((float)Screen.width / 2f - this.starSize / 2f, num6, this.starSize, this.starSize), this.starFull);
					GUI.DrawTexture(new Rect((float)Screen.width / 2f + this.starSize / 2f, num6, this.starSize, this.starSize), this.starFull);
					break;
				default:
					if (this.stars != this.starsVisible)
					{
						GUI.color = new Color(color.r, color.g, color.b, 0.5f);
					}
					GUI.DrawTexture(new Rect((float)Screen.width / 2f - 3f * this.starSize / 2f, num6, this.starSize, this.starSize), this.starEmpty);
					GUI.DrawTexture(new Rect((float)Screen.width / 2f - this.starSize / 2f, num6, this.starSize, this.starSize), this.starEmpty);
					GUI.DrawTexture(new Rect((float)Screen.width / 2f + this.starSize / 2f, num6, this.starSize, this.starSize), this.starEmpty);
					break;
				}
				// Restores the colour so later GUI calls aren't drawn translucent.
				GUI.color = color;
				Font font = GUI.skin.font;
				if (this.font != null)
				{
					GUI.skin.font = this.font;
					TitleScreen.AdjustFontSize(GUI.skin);
				}
				// The time is truncated to whole seconds. For example, 125.7 s reads "2 minutes 5
				// seconds spent." and 61 s reads "1 minute 1 second spent.".
				int num7 = (int)this.levelCompleteTime % 60;
				int num8 = (int)this.levelCompleteTime / 60;
				string text = string.Empty;
				if (num8 > 0)
				{
					if (num8 == 1)
					{
						text = text + num8.ToString(CultureInfo.InvariantCulture) + " minute ";
					}
					else
					{
						text = text + num8.ToString(CultureInfo.InvariantCulture) + " minutes ";
					}
				}
				if (num7 == 1)
				{
					text = text + num7.ToString(CultureInfo.InvariantCulture) + " second spent.";
				}
				else
				{
					text = text + num7.ToString(CultureInfo.InvariantCulture) + " seconds spent.";
				}
				Rect position = new Rect(0f, 0.45f * (float)Screen.height, (float)Screen.width, (float)Screen.height / 7f);
				Robofonics.drawBlackTextOutLinesForLabel(text, position, GUI.skin.GetStyle("label"));
				GUI.Label(position, text);
				GUI.skin.font = font;
				// buttonScale is reused for each button. The selected one grows by selectionScale
				// and is shifted by (1 - scale) * size / 2, so it grows about its centre: at 1.2
				// it is 0.2 wider and moved 0.1 left and up.
				if (this.selectedMenuItem == 1 && TitleScreen.isSlideOpen())
				{
					this.buttonScale = this.selectionScale;
				}
				else
				{
					this.buttonScale = 1f;
				}
				// The centre button returns to the main menu; restart sits on the left.
				if (GUI.Button(new Rect((float)Screen.width / 2f - this.menuCompleteButtonsize * 0.5f + (1f - this.buttonScale) * this.menuCompleteButtonsize * 0.5f, this.fullScreenMenuTop + this.menuButtonHeight + (1f - this.buttonScale) * this.menuCompleteButtonsize * 0.5f, this.menuCompleteButtonsize * this.buttonScale, this.menuCompleteButtonsize * this.buttonScale), string.Empty, this.skin.GetStyle("MainMenuButton")))
				{
					this.MainMenuButtonPressed();
				}
				if (this.selectedMenuItem == 2 && TitleScreen.isSlideOpen())
				{
					this.buttonScale = this.selectionScale;
				}
				else
				{
					this.buttonScale = 1f;
				}
				if (GUI.Button(new Rect((float)Screen.width / 2f - this.menuCompleteButtonsize * 1.75f + (1f - this.buttonScale) * this.menuCompleteButtonsize * 0.5f, this.fullScreenMenuTop + this.menuButtonHeight + (1f - this.buttonScale) * this.menuCompleteButtonsize * 0.5f, this.menuCompleteButtonsize * this.buttonScale, this.menuCompleteButtonsize * this.buttonScale), string.Empty, this.skin.GetStyle("RestartButton")))
				{
					this.RestartButtonPressed();
				}
				if (this.selectedMenuItem == 0 && TitleScreen.isSlideOpen())
				{
					this.buttonScale = this.selectionScale;
				}
				else
				{
					this.buttonScale = 1f;
				}
				// The right-hand button uses the FreestyleButton style but advances to the next
				// level.
				if (GUI.Button(new Rect((float)Screen.width * 0.5f + this.menuCompleteButtonsize * 0.75f + (1f - this.buttonScale) * this.menuCompleteButtonsize * 0.5f, this.fullScreenMenuTop + this.menuButtonHeight + (1f - this.buttonScale) * this.menuCompleteButtonsize * 0.5f, this.menuCompleteButtonsize * this.buttonScale, this.menuCompleteButtonsize * this.buttonScale), string.Empty, this.skin.GetStyle("FreestyleButton")))
				{
					this.NextButtonPressed();
				}
			}
			else
			{
				// Failure menu: same title layout as the completed one, with the failed texture
				// and skip, restart and main-menu buttons.
				Font font2 = GUI.skin.font;
				if (this.font != null)
				{
					GUI.skin.font = this.font;
					TitleScreen.AdjustFontSize(GUI.skin);
				}
				float num9 = 0f;
				if (this.levelNumberSecond != null)
				{
					num9 = (float)this.levelHash.width / 960f * (float)Screen.width + (float)this.levelNumberFirst.width / 960f * (float)Screen.width + (float)this.levelNumberSecond.width / 960f * (float)Screen.width;
				}
				else if (this.levelNumberFirst != null)
				{
					num9 = (float)this.levelHash.width / 960f * (float)Screen.width + (float)this.levelNumberFirst.width / 960f * (float)Screen.width;
				}
				float num10 = (float)this.productionTexture.width / 960f * (float)Screen.width + num9 + 0.010416667f * (float)Screen.width;
				float num11 = (float)Screen.width / 2f - num10 / 2f + 0.06458333f * (float)Screen.width + 0.4f * (float)Screen.width + 0.010416667f * (float)Screen.width;
				float num12 = 0.1015625f * (float)Screen.height;
				GUI.DrawTexture(new Rect(num11, num12, (float)this.levelHash.width / 960f * (float)Screen.width, (float)this.levelHash.height / 640f * (float)Screen.height), this.levelHash);
				if (this.levelNumberFirst)
				{
					GUI.DrawTexture(new Rect(num11 + (float)this.levelHash.width / 960f * (float)Screen.width, num12, (float)this.levelNumberFirst.width / 960f * (float)Screen.width, (float)this.levelNumberFirst.height / 640f * (float)Screen.height), this.levelNumberFirst);
				}
				if (this.levelNumberSecond)
				{
					GUI.DrawTexture(new Rect(num11 + (float)this.levelHash.width / 960f * (float)Screen.width + (float)this.levelNumberFirst.width / 960f * (float)Screen.width, num12, (float)this.levelNumberSecond.width / 960f * (float)Screen.width, (float)this.levelNumberSecond.height / 640f * (float)Screen.height), this.levelNumberSecond);
				}
				GUI.DrawTexture(new Rect((float)(Screen.width / 2) - num10 / 2f, -0.265625f * (float)Screen.height, (float)this.productionTexture.width / 960f * (float)Screen.width, (float)this.productionTexture.height / 640f * (float)Screen.height), this.productionTexture);
				GUI.DrawTexture(new Rect((float)(Screen.width / 2) - (float)this.levelFailedTexture.width / 960f * (float)Screen.width / 2f, -0.1875f * (float)Screen.height, (float)this.levelFailedTexture.width / 960f * (float)Screen.width, (float)this.levelFailedTexture.height / 640f * (float)Screen.height), this.levelFailedTexture);
				int remainingSkips = LevelSkip.GetRemainingSkips();
				// With no skips left, the skip button is drawn disabled. GUI.enabled is turned
				// back on right after, so the later buttons still respond.
				if (remainingSkips == 0)
				{
					GUI.enabled = false;
				}
				if (this.selectedMenuItem == 2 && TitleScreen.isSlideOpen())
				{
					this.buttonScale = this.selectionScale;
				}
				else
				{
					this.buttonScale = 1f;
				}
				if (GUI.Button(new Rect((float)Screen.width / 2f - this.menuCompleteButtonsize * 1.75f + (1f - this.buttonScale) * this.menuCompleteButtonsize * 0.5f, this.fullScreenMenuTop + this.menuButtonHeight + (1f - this.buttonScale) * this.menuCompleteButtonsize * 0.5f, this.menuCompleteButtonsize * this.buttonScale, this.menuCompleteButtonsize * this.buttonScale), string.Empty, this.skin.GetStyle("SkipButton")))
				{
					this.SkipButtonPressed();
				}
				GUI.enabled = true;
				// The skip count label sits under the skip button and uses the singular form for
				// exactly one.
				Rect position2 = new Rect((float)Screen.width / 2f - this.menuCompleteButtonsize * 2.1f, this.fullScreenMenuTop + this.menuButtonHeight + this.menuCompleteButtonsize, this.menuCompleteButtonsize * 1.7f, this.menuCompleteButtonsize);
				string text2 = remainingSkips + " skips left";
				if (remainingSkips == 1)
				{
					text2 = remainingSkips + " skip left";
				}
				Robofonics.drawBlackTextOutLinesForLabel(text2, position2, GUI.skin.GetStyle("label"));
				GUI.Label(position2, text2);
				if (this.selectedMenuItem == 1 && TitleScreen.isSlideOpen())
				{
					this.buttonScale = this.selectionScale;
				}
				else
				{
					this.buttonScale = 1f;
				}
				if (GUI.Button(new Rect((float)Screen.width / 2f - this.menuCompleteButtonsize * 0.5f + (1f - this.buttonScale) * this.menuCompleteButtonsize * 0.5f, this.fullScreenMenuTop + this.menuButtonHeight + (1f - this.buttonScale) * this.menuCompleteButtonsize * 0.5f, this.menuCompleteButtonsize * this.buttonScale, this.menuCompleteButtonsize * this.buttonScale), string.Empty, this.skin.GetStyle("RestartButton")))
				{
					this.RestartButtonPressed();
				}
				if (this.selectedMenuItem == 0 && TitleScreen.isSlideOpen())
				{
					this.buttonScale = this.selectionScale;
				}
				else
				{
					this.buttonScale = 1f;
				}
				if (GUI.Button(new Rect((float)Screen.width / 2f + this.menuCompleteButtonsize * 0.75f + (1f - this.buttonScale) * this.menuCompleteButtonsize * 0.5f, this.fullScreenMenuTop + this.menuButtonHeight + (1f - this.buttonScale) * this.menuCompleteButtonsize * 0.5f, this.menuCompleteButtonsize * this.buttonScale, this.menuCompleteButtonsize * this.buttonScale), string.Empty, this.skin.GetStyle("MainMenuButton")))
				{
					this.MainMenuButtonPressed();
				}
				GUI.skin.font = font2;
			}
		}
	}

	/// <summary>
	/// Sets LoadingScreen.nextScreen to 1 before loading the LoadingScreen scene, which overwrites
	/// the current level id stored there.
	/// </summary>
	private void MainMenuButtonPressed()
	{
		base.SendMessage("MuteHandler");
		this.currentState = LevelDoneMenu.State.Hidden;
		LoadingScreen.nextScreen = 1;
		base.SendMessage("LoadingNewLevelHandler");
		Application.LoadLevel("LoadingScreen");
	}

	/// <summary>
	/// Reloads the scene whose index is in LoadingScreen.nextScreen. SuccessHandler and
	/// SkipButtonPressed also use that value as the current level's id.
	/// </summary>
	private void RestartButtonPressed()
	{
		base.SendMessage("MuteHandler");
		this.currentState = LevelDoneMenu.State.Hidden;
		base.SendMessage("LoadingNewLevelHandler");
		Application.LoadLevel(LoadingScreen.nextScreen);
	}

	/// <summary>
	/// Music is muted only when there is no end song, so the cut scene song can still play.
	/// </summary>
	private void NextButtonPressed()
	{
		base.SendMessage("EnableInput");
		if (this.endSong == null)
		{
			base.SendMessage("MuteHandler");
		}
		this.currentState = LevelDoneMenu.State.Hidden;
		this.LoadNextLevel();
	}

	/// <summary>
	/// A skip is charged only if the level isn't already completed, and the level is then marked
	/// completed either way. A later real completion refunds it in SuccessHandler.
	/// </summary>
	private void SkipButtonPressed()
	{
		base.SendMessage("EnableInput");
		if (this.endSong == null)
		{
			base.SendMessage("MuteHandler");
		}
		if (!DataStorage.HasCommaListValue(DataTypes.LevelCompleted, LoadingScreen.nextScreen))
		{
			LevelSkip.ConsumeSkipLevel(LoadingScreen.nextScreen);
		}
		DataStorage.AddCommaListValue(DataTypes.LevelCompleted, LoadingScreen.nextScreen);
		this.currentState = LevelDoneMenu.State.Hidden;
		this.LoadNextLevel();
	}

	/// <summary>
	/// With an end song, the cut scene takes over. Otherwise the level after
	/// LoadingScreen.nextScreen is loaded.
	/// </summary>
	private void LoadNextLevel()
	{
		if (this.endSong == null)
		{
			base.SendMessage("LoadingNewLevelHandler");
			LevelSelectionMenu.LoadLevel(base.gameObject, LoadingScreen.nextScreen + 1, true);
		}
		else
		{
			this.endSong.SendMessage("ShowHandler");
		}
	}

	/// <summary>
	/// Targets the first broken robot, falling back to the first robot, so Robofonics.robotList
	/// must not be empty. The failed-sound field is replaced by the instance it spawns.
	/// </summary>
	private void GameOverHandler()
	{
		if (!this.neverShowAgain)
		{
			this.levelFailedSound = (UnityEngine.Object.Instantiate(this.levelFailedSound) as GameObject);
			this.neverShowAgain = true;
			base.SendMessage("DisableInput");
			base.SendMessage("HideMainMenuHandler");
			base.SendMessage("HideHelpHandler");
			this.currentState = LevelDoneMenu.State.MoveBroken;
			this.menuVisibleTime = Time.time;
			this.firstTargetX = Robofonics.robotList[0].position.x;
			foreach (Transform transform in Robofonics.robotList)
			{
				Robot component = transform.GetComponent<Robot>();
				if (component.IsBroken)
				{
					this.firstTargetX = transform.position.x;
					break;
				}
			}
		}
	}

	private void SuccessHandler(float successPrecent)
	{
		if (Robofonics.LevelCompleted && !this.neverShowAgain)
		{
			// Elapsed real time since the delayed start, minus the time reported through
			// AddPausedTime.
			this.levelCompleteTime = Time.realtimeSinceStartup - this.timeSinceStart - this.timePaused;
			this.neverShowAgain = true;
			base.SendMessage("HideMainMenuHandler");
			DataStorage.AddCommaListValue(DataTypes.LevelCompleted, LoadingScreen.nextScreen);
			// Completing a previously skipped level gives its skip back.
			if (LevelSkip.HasSkippedLevel(LoadingScreen.nextScreen))
			{
				LevelSkip.RefundSkipLevel(LoadingScreen.nextScreen);
			}
			// The best-star key is "s" plus the level id, with "tap" appended in tap-listen mode,
			// so tap runs keep a separate record.
			string text = "s" + LoadingScreen.nextScreen;
			if (GameplayTests.tapModeListen && GameplayTests.msucTap)
			{
				text += "tap";
			}
			// Par seconds per slot: 14 in tutorials, otherwise 8, then scaled. For example, in a
			// non-boss level with 10 slots and a multiplier of 1, par is 8 and the slot count
			// becomes 10^0.97 ≈ 9.33. A 60 s run gives 6.43 s per slot, a ratio of 0.80, and so 3
			// stars.
			float num = (float)(Robofonics.IsTutorialLevel ? 14 : 8);
			float num2 = (float)Robofonics.slotList.Count;
			if (GameplayTests.msucTap || GameplayTests.msucTapHardcore)
			{
				num = num * 0.5f + num2 / 5f;
			}
			else
			{
				num *= Robot.CalculateLevelDifficultyMultiplier();
			}
			// On a boss level, par is raised by 10% plus the enemy's starting health spread over
			// the slots, and the slot count stays linear.
			if (Camera.main.GetComponent<BossLevelToss>() && Camera.main.GetComponent<BossLevelToss>().enabled)
			{
				num *= 1.1f;
				num += this.enemyHealth / 17.6f / num2;
			}
			else
			{
				num2 = Mathf.Pow(num2, 0.97f);
			}
			float num3 = this.levelCompleteTime / num2;
			// A ratio up to 1 earns 3 stars, up to 2 earns 2, up to 3.5 earns 1, and anything
			// above earns 0.
			if (num3 / num <= 1f)
			{
				this.stars = 3;
			}
			else if (num3 / num <= 2f)
			{
				this.stars = 2;
			}
			else if (num3 / num <= 3.5f)
			{
				this.stars = 1;
			}
			else
			{
				this.stars = 0;
			}
			// Only a better result overwrites the stored best.
			if (DataStorage.GetInt(text) < this.stars)
			{
				DataStorage.AddInt(text, this.stars);
			}
			// Wait hides all GUI. The camera sequence is polled every 1 s, starting 1.5 s after
			// completion.
			this.currentState = LevelDoneMenu.State.Wait;
			base.SendMessage("LevelCompletedHandler");
			base.InvokeRepeating("StartCameraSequenceHandler", 1.5f, 1f);
			base.SendMessage("DisableInput");
		}
	}

	/// <summary>
	/// Polls until no enabled NewRobot sits on this object. It then aims at whichever robot edge is
	/// farther, the leftmost x+1 or the rightmost x-1. For example, at x=0 with robots from 2 to
	/// 10, it compares 3 with 9 and picks 9.
	/// </summary>
	private void StartCameraSequenceHandler()
	{
		NewRobot component = base.GetComponent<NewRobot>();
		if (component == null || !component.enabled)
		{
			base.CancelInvoke("StartCameraSequenceHandler");
			base.SendMessage("HideMainMenuHandler");
			this.levelCompleteSound = (UnityEngine.Object.Instantiate(this.levelCompleteSound) as GameObject);
			base.SendMessage("DisableInput");
			this.menuVisibleTime = Time.time;
			float num = float.MaxValue;
			float num2 = float.MinValue;
			foreach (Transform transform in Robofonics.robotList)
			{
				num = Mathf.Min(transform.position.x + 1f, num);
				num2 = Mathf.Max(transform.position.x - 1f, num2);
			}
			if (Mathf.Abs(base.transform.position.x - num) > Mathf.Abs(base.transform.position.x - num2))
			{
				this.firstTargetX = num;
			}
			else
			{
				this.firstTargetX = num2;
			}
			// Without an end product, the move is skipped and the menu opens straight away.
			if (this.endProduct != null)
			{
				this.currentState = LevelDoneMenu.State.MoveStart;
			}
			else
			{
				this.currentState = LevelDoneMenu.State.Menu;
			}
		}
	}

	/// <summary>
	/// Hides the menu immediately, whatever state it was in.
	/// </summary>
	private void HideMenusHandler()
	{
		this.currentState = LevelDoneMenu.State.Hidden;
	}

	/// <summary>
	/// Each call reveals one star with a pop and that star's sound, and the call after the last
	/// star cancels the repeat. With 0 stars, the first call cancels at once.
	/// </summary>
	private void IncreaseVisibleStars()
	{
		if (this.stars > this.starsVisible)
		{
			this.starSize = this.starSizeOrig * 1.15f;
			this.starsVisible++;
			if (this.starsVisible <= this.starSoundEffects.Length)
			{
				UnityEngine.Object.Instantiate(this.starSoundEffects[this.starsVisible - 1]);
			}
		}
		else
		{
			base.CancelInvoke("IncreaseVisibleStars");
		}
	}

	/// <summary>
	/// Seconds spent in WaitMenu before the menu opens.
	/// </summary>
	private float timeForMenuAppear = 2f;

	/// <summary>
	/// Both the delay before the first star appears and the gap between stars.
	/// </summary>
	private float starTime = 0.85f;

	/// <summary>
	/// Size factor for the button highlighted by keyboard or gamepad.
	/// </summary>
	private float selectionScale = 1.2f;

	[NonSerialized]
	private float buttonScale = 1f;

	private const float continueTouchDuration = 0.4f;

	private const float waitBeforeCompletedMessage = 1.5f;

	private GUISkin skin;

	private Font font;

	private Texture2D starFull;

	private Texture2D starEmpty;

	private Texture2D productionTexture;

	private Texture2D completeTexture;

	private Texture2D levelFailedTexture;

	private Texture2D levelNumberFirst;

	private Texture2D levelNumberSecond;

	private Texture2D levelHash;

	private GameObject levelCompleteSound;

	private GameObject levelFailedSound;

	/// <summary>
	/// Set by the first success or game-over, so later messages are ignored.
	/// </summary>
	private bool neverShowAgain;

	private float menuButtonHeight;

	private float menuCompleteButtonsize;

	private float starSize;

	private float starSizeOrig;

	private float fullScreenMenuTop;

	private Rect labelRect;

	private LevelDoneMenu.State currentState;

	private Texture2D blackTexture;

	private EndProduct endProduct;

	/// <summary>
	/// Time at which the current state began, read by the easing and WaitMenu timeouts.
	/// </summary>
	private float menuVisibleTime;

	private CutSceneEndSong endSong;

	private IBuildAnimation[] endLevelAnimators;

	private float timeSinceStart;

	private float levelCompleteTime;

	/// <summary>
	/// World x the first move eases toward, chosen by StartCameraSequenceHandler or
	/// GameOverHandler.
	/// </summary>
	private float firstTargetX;

	private float touchTime;

	/// <summary>
	/// Earned rating, 0 to 3, set in SuccessHandler.
	/// </summary>
	private int stars;

	/// <summary>
	/// Stars revealed so far; it counts up to stars.
	/// </summary>
	private int starsVisible;

	/// <summary>
	/// One prefab per star position, indexed by starsVisible - 1.
	/// </summary>
	private GameObject[] starSoundEffects = new GameObject[3];

	private float enemyHealth;

	/// <summary>
	/// Highlighted button, 0 to 2; 0 is the right-hand button.
	/// </summary>
	private int selectedMenuItem;

	/// <summary>
	/// Seconds accumulated by AddPausedTime.
	/// </summary>
	private float timePaused;

	/// <summary>
	/// Flow for a success is Wait, then MoveStart, MoveEnd, WaitMenu and Menu. A failure uses
	/// MoveBroken and then Menu, and any button press ends in Hidden.
	/// </summary>
	public enum State
	{
		Hidden,
		Wait,
		Movie,
		MoveStart,
		MoveBroken,
		MoveEnd,
		WaitMenu,
		Menu,
		MoveBack
	}

	public enum MenuSide
	{
		Left,
		Right
	}
}
