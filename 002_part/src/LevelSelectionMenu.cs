/*
 * A Unity IMGUI level-selection screen that shows two rows of levels, one per game mode, each
 * split into pages of eight tiles laid out four by two. Start builds both rows from stored
 * progress and restores the row and page viewed before the last level was launched, which are kept
 * in static fields. Each frame, Update turns mouse drags, touch swipes or Xperia keys into a
 * horizontal offset for MovePages, which slides the current page and one neighbour; otherwise it
 * drives MoveInModeChange, which animates switching rows. OnGUI draws the pages, buttons and page
 * dots, and a tile click goes through SuggestLoadLevel to the static LoadLevel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class LevelSelectionMenu : MonoBehaviour
{
	/// <summary>
	/// Tile index i stands for stored level number i + 21, so tile 0 is level 21 and tile 39 is
	/// level 60.
	/// </summary>
	public const int levelIndexOffset = 21;
	
	public Texture2D background;
	public Texture2D padlockTexture;
	public Texture2D changeGameModeIcon;
	public Texture2D defaultLevels1Icon;
	public Texture2D defaultLevels2Icon;
	public Texture2D levels1Logo;
	public Texture2D levels2Logo;
	public Texture2D bossTextureLevels1;
	public Texture2D bossTextureLevels2;
	public Texture2D skippedLevels1Icon;
	public Texture2D skippedLevels2Icon;
	public Texture2D skippedBossTextureLevels1;
	public Texture2D skippedBossTextureLevels2;
	public Texture2D buyNowIcon;
	public Texture2D toMainMenuIcon;
	public AudioClip menuMoveSound;
	public Texture2D starFullTexture;
	public Texture2D starEmptyTexture;
	public Texture2D lockedTexture;
	public Color lockColor;
	public Color disabledColor;
	
	/// <summary>
	/// targetPage is -1 whenever no neighbour page is sliding in; setTargetPage(-1) also clears
	/// targetPageObj, so both are drawn or skipped together.
	/// </summary>
	private LevelMenuPage currentPageObj;
	private int currentPage = 0;
	private LevelMenuPage targetPageObj = null;
	private int targetPage = -1;
	
	/// <summary>
	/// 0 or 1; selects the entry of levelLists, the logo, the page-dot texture and the tap-mode
	/// flags.
	/// </summary>
	private int currentRow = 0;
	
	private const float modeChangeMovingTime = 0.75f;
	private const float fadeSpeed = 2f;
	
	/// <summary>
	/// Static so the values outlive a scene load; they are written just before a level is launched
	/// and read back in Start when this menu returns.
	/// </summary>
	private static int prevViewedPage = 0;
	private static int prevViewedRow = 0;
	
	private Rect pageBlipArea;
	private Rect levelLogoRect;
	private float levelLogoDefaultY;
	private Rect modeChangeRect;
	private Rect backButtonRect;
	
	private Rect buyNowRect;
	
	/// <summary>
	/// These are 0-based tile indices compared against the loop index in createPages, not stored
	/// level numbers; tile 11 shows the label "12".
	/// </summary>
	private List<int> level1BossLevels = new List<int>(){11, 18, 24, 29, 34, 39};
	private List<int> level2BossLevels = new List<int>(){11, 18, 24, 29, 34, 39};
	
	/// <summary>
	/// A value type, so DrawGUI works on copies and only writes of the form items[k].rect = ...
	/// change the stored tile.
	/// </summary>
	private struct LevelMenuItem
	{
		public byte numStars;
		public byte id;
		public Texture2D texture;
		public bool enabled;
		public Rect rect;
		
		public LevelMenuItem(byte newId, Texture2D newTex, byte newNumStars, bool newEnabled, Rect newRect)
		{
			this.id = newId;
			this.texture = newTex;
			this.numStars = newNumStars;
			this.enabled = newEnabled;
			this.rect = newRect;
		}
	}
	
	private class LevelMenuGrid
	{
		public List<LevelMenuPage> pages = new List<LevelMenuPage>();
		
		public LevelMenuGrid(){}
		
		public void AddPage(LevelMenuPage newPage)
		{
			this.pages.Add(newPage);
		}
	}
	
	private class LevelMenuPage
	{
		private LevelSelectionMenu parentMenu;
		/// <summary>
		/// Sized by the static itemsPerPage (8); a slot with a null texture stops drawing at that
		/// point.
		/// </summary>
		public LevelMenuItem[] items = new LevelMenuItem[itemsPerPage];
		public Rect rect;
		
		public LevelMenuPage(LevelSelectionMenu newParentMenu, Rect newRect)
		{
			this.parentMenu = newParentMenu;
			this.rect = newRect;
		}
		
		public void Add(int index, LevelMenuItem item)
		{
			this.items[index] = item;
		}
		
		/// <summary>
		/// Tiles are drawn inside a group at the page rect, so tile rects are page-relative and
		/// shifting rect.x slides every tile at once.
		/// </summary>
		public void DrawGUI()
		{
			float numStarsWidth = 0f;
			int i = 0;
			
			GUI.BeginGroup(this.rect);
			
			LevelMenuItem item;
			Color colorSave;
			for(int j = 0; j < itemsPerPage; j++)
			{
				item = this.items[j];
				
				// With 40 levels and 8 per page every slot is filled, so this only triggers on a
				// page built with fewer items.
				if(item.texture == null) break;
				
				// The gray, lock and black tints below are set on the shared GUI.color; saving it
				// first lets the stars and the next tile draw untinted.
				colorSave = GUI.color;
					
				if(!item.enabled)
				{
					GUI.color = new Color(Color.gray.r, Color.gray.g, Color.gray.b, GUI.color.a);
				}
				GUI.DrawTexture(item.rect, item.texture);
				
				// Locked tiles get no button, so they cannot be clicked.
				if(item.enabled && GUI.Button(item.rect, string.Empty, this.parentMenu.skin.GetStyle("InvisibleButton")))
				{
					this.parentMenu.SuggestLoadLevel(item.id);
				}
				
				if(!item.enabled)
				{
					GUI.color = new Color(this.parentMenu.lockColor.r, this.parentMenu.lockColor.g, this.parentMenu.lockColor.b, GUI.color.a);
					// The padlock covers 70% of the tile, offset 15% in and 10% down; on a 100 px
					// tile it sits at (15, 10) and is 70 px square.
					GUI.DrawTexture(new Rect(item.rect.x + item.rect.width*0.15f, item.rect.y + item.rect.height*0.1f, item.rect.width*0.7f, item.rect.height*0.7f), this.parentMenu.lockedTexture);
				}
				
				GUI.color = new Color(Color.black.r, Color.black.g, Color.black.b, GUI.color.a);
				
				// Labels are 1-based: tile id 0 shows "1".
				string levelString = (item.id + 1).ToString(CultureInfo.InvariantCulture);
				Rect numberLabelRect = new Rect(item.rect.x + item.rect.width * 0.19f, item.rect.y + item.rect.height * 0.76f, 
					item.rect.width * 0.28f, item.rect.height * 0.22f);
				GUI.Label(numberLabelRect, levelString, this.parentMenu.levelNumberStyle);
	
				GUI.color = colorSave;
				
				if(item.enabled && item.id != 40) 
				{ 
					// Three stars, each 30% of the tile width, centred at 25%, 50% and 75% across;
					// for a 100 px tile they are 30 px wide at x 10, 35 and 60, drawn full up to
					// numStars and empty after that.
					numStarsWidth = item.rect.width * 0.30f;
					for(i = 0; i < 3; i++)
					{
						if(i < item.numStars)
						{
							GUI.DrawTexture(new Rect(item.rect.x + item.rect.width * 0.25f * (i + 1) - numStarsWidth * 0.5f, 
								item.rect.y + item.rect.height * 0.9f, numStarsWidth, numStarsWidth), this.parentMenu.starFullTexture);
						}
						else
						{
							GUI.DrawTexture(new Rect(item.rect.x + item.rect.width * 0.25f * (i + 1) - numStarsWidth * 0.5f, 
								item.rect.y + item.rect.height * 0.9f, numStarsWidth, numStarsWidth), this.parentMenu.starEmptyTexture);
						}
					}
				}
			}
			
			GUI.EndGroup();
		}
	}
	
	private List<LevelMenuGrid> levelLists = new List<LevelMenuGrid>();
	
	private float maxSlideX;
	private bool showAllLevels = false;
	 
	private GUISkin skin;
	
	private GUIStyle levelNumberStyle;
	
	private Font font = null;
	
	private static int levelsCount = 40;
	private static int itemsPerPage = 8;
	/// <summary>
	/// 40 / 8 = 5 pages per row; LoadLevel and the Xperia right arrow use it as the page limit.
	/// </summary>
	private static int maxNumPages = levelsCount / itemsPerPage;
	
	void Awake()
	{	
		AudioListener.volume = 1.0f;
		
		this.useGUILayout = false;
		// Marks the background texture to survive scene loads.
		DontDestroyOnLoad(this.background);
		
		this.skin = Resources.Load("DefaultSkin") as GUISkin;
		// The skin is loaded once here, then font sizes are scaled through
		// TitleScreen.AdjustFontSize.
		TitleScreen.AdjustFontSize(this.skin);
		
		font = Resources.Load("Fonts/CCWildWordsLowerRegularBig") as Font;
	}		
	
	void Start()
	{
		// The component added here is the one this.audio reaches later; MovePages and
		// MoveInModeChange change its pitch and start or stop it.
		AudioSource audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.playOnAwake = false;
		audioSource.clip = this.menuMoveSound;
		audioSource.volume = 0.07f;

		// If the inspector left the star texture unset, both star textures are loaded from
		// Resources and the padlock texture is also used as the lock overlay.
		if(this.starFullTexture == null)
		{
			this.starFullTexture = Resources.Load("Textures/star_full") as Texture2D;
			this.starEmptyTexture = Resources.Load("Textures/star_empty") as Texture2D;
			this.lockedTexture = this.padlockTexture;
		}
		
		// Both the slide step and its clamps scale with screen width: an 800 px screen gives 48
		// px.
		this.maxSlideX = Screen.width*0.06f;
		
		this.pageBlipArea = new Rect(Screen.width*0.4f, Screen.height*0.96f, Screen.width*0.2f, Screen.height*0.05f);
		
		float buttonWidth = Screen.width*0.3f;
		// Buttons take 30% of the width and keep a 256x64 shape; on an 800 px screen that is
		// 240x60.
		float buttonHeight = 64f * (buttonWidth/256f);
		this.modeChangeRect = new Rect(Screen.width*0.99f - buttonWidth, Screen.height*0.87f, buttonWidth, buttonHeight);
		float buttonWidth2 = Screen.width*0.3f;
		float buttonHeight2 = 64f * (buttonWidth2/256f);
		this.backButtonRect = new Rect(Screen.width*0.01f, Screen.height*0.87f, buttonWidth2, buttonHeight2);
		
		float logoWidth = Screen.width*0.33f;
		// The logo keeps a 512x64 shape: 800 px wide gives 264x33, centred at 87% of the height.
		float logoHeight = 64f * (logoWidth/512f);
		this.levelLogoDefaultY = Screen.height*0.87f;
		this.levelLogoRect = new Rect(Screen.width*0.5f - logoWidth*0.5f, this.levelLogoDefaultY, logoWidth, logoHeight);
		
		LevelMenuGrid levelList1 = new LevelMenuGrid();
		LevelMenuGrid levelList2 = new LevelMenuGrid();
		
		this.SetTapMode(false);
		
		createPages(levelsCount, level1BossLevels, ref levelList1.pages, 0);
		createPages(levelsCount, level2BossLevels, ref levelList2.pages, 1);
		
		levelLists.Add(levelList1);
		levelLists.Add(levelList2);
		
		// Restores the previous row and page; the same page index is valid in both rows because
		// both are built with levelsCount tiles.
		currentRow = prevViewedRow;
		this.SetTapMode(currentRow != 0);
		currentPage = prevViewedPage;
		currentPageObj = levelLists[currentRow].pages[currentPage];
		currentPageObj.rect.x = 0;
		
		// A copy of the skin's Label style with top/right padding and margins zeroed and no
		// background, so the number starts at the top-left of its small rect on the tile.
		levelNumberStyle = new GUIStyle(skin.GetStyle("Label"));
		levelNumberStyle.alignment = TextAnchor.UpperLeft;
		levelNumberStyle.padding.right = 0;
		levelNumberStyle.padding.top = 0;
		levelNumberStyle.margin.right = 0;
		levelNumberStyle.margin.top = 0;
		levelNumberStyle.normal.background = null;
	}
	
	/// <summary>
	/// Appends pages to pageList, creating a new page every itemsPerPage tiles, and fills each slot
	/// from stored completion, skip and star data for the row given by menuRow.
	/// </summary>
	void createPages(int levelCount, List<int> bossLevels, ref List<LevelMenuPage> pageList, int menuRow)
	{
		float itemWidth;
		float margin;
		
		int itemsPerRow = 4;
		
		Rect levelItemRect;
		int numStars;
		Texture2D defaultTexture;
		bool unlocked;
		LevelMenuPage page = null;
		bool skippedLevel;
		
		itemWidth = Screen.width * 0.175f;
		// Equal gaps around four tiles of 17.5% width: on 800 px, tiles are 140 px and margin =
		// (800 - 560) / 5 = 48, so columns start at 48, 236, 424 and 612.
		margin = (Screen.width - itemWidth * itemsPerRow) / (itemsPerRow + 1);
		
		for(int i = 0; i < levelCount; i++)
		{
			if(i % itemsPerPage == 0)
			{
				// Every page starts at x 0 and 5% down the screen; MovePages later moves only the
				// current page and the target page.
				page = new LevelMenuPage(this, new Rect(0, Screen.height*0.05f, Screen.width, Screen.height));
				pageList.Add(page);
			}
			
			// A tile unlocks when the previous stored level number is in the row's completed list, when it
			// is the first tile, or when showAllLevels is set. Tile 3 checks stored level 23 (3 +
			// 21 - 1).
			unlocked = DataStorage.HasCommaListValue((menuRow == 0 ? DataTypes.LevelCompleted : DataTypes.LevelCompletedTap), i + levelIndexOffset - 1) || 
				i + levelIndexOffset == levelIndexOffset
				|| showAllLevels;
			
			// Row 0 reads the LevelSkippedTap list and row 1 the LevelSkippedPuzzle list; the
			// result only picks the skipped variant of the tile texture.
			skippedLevel = LevelSkip.HasSkippedLevel(i+ LevelSelectionMenu.levelIndexOffset, (menuRow == 0 ? DataTypes.LevelSkippedTap : DataTypes.LevelSkippedPuzzle));
			
			if(menuRow == 1)
			{
				// Row 1 reads keys with a "tap" suffix: tile 2 reads "s23tap", while row 0 reads
				// "s23".
				numStars = DataStorage.GetInt("s" + (LevelSelectionMenu.levelIndexOffset + i) + "tap");
			}
			else
			{
				numStars = DataStorage.GetInt("s" + (LevelSelectionMenu.levelIndexOffset + i));
			}
			
			levelItemRect = new Rect();
			levelItemRect.width = itemWidth;
			levelItemRect.height = itemWidth;
			levelItemRect.x = margin + (i % itemsPerRow) * (itemWidth + margin);
			// (i / 4) % 2 alternates the row within the page: tile 5 is column 1, row 1, so y =
			// 2.5% of page height + 1.3 × tile size.
			levelItemRect.y = (page.rect.height * 0.025f) + ((i / itemsPerRow) % 2) * levelItemRect.height * 1.3f;
			
			if(bossLevels.IndexOf(i) != -1)
			{
				if(menuRow == 0)
				{
					defaultTexture = skippedLevel ? skippedBossTextureLevels1 : this.bossTextureLevels1;
				}
				else
				{
					defaultTexture = skippedLevel ? skippedBossTextureLevels2 : this.bossTextureLevels2;
				}
			}
			else
			{
				if(menuRow == 0)
				{
					defaultTexture = skippedLevel ? skippedLevels1Icon : this.defaultLevels1Icon;
				}
				else
				{
					defaultTexture = skippedLevel ? skippedLevels2Icon : this.defaultLevels2Icon;
				}
			}
			
			// The id is the 0-based tile index (0..39), and stars are narrowed to a byte.
			page.Add(i % itemsPerPage, new LevelMenuItem((byte)i, defaultTexture, (byte)numStars, unlocked, levelItemRect));
		}
	}
	 
	void Update()
	{
		TitleScreen.SetOrientation();
		
		Robofonics.CheckExit();
		
		// alpha rises by 2 per second, so the screen fades in over half a second.
		if(alpha < 1f)
		{
			alpha += Time.deltaTime * fadeSpeed;
		}
		else
		{
			alpha = 1f;
		}
		
		float deltaX = 0f;
		bool pressedDown = false;
		
		if(TitleScreen.isSonyXperia && !ExitConfirmDialog.visible)
		{
			if(TitleScreen.isSlideOpen())
			{
				this.XperiaControls();
			}
			else
			{
				this.ResetSelectedScale();
			}
			
			if(Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp("joystick button 3"))
			{
				LoadTitleScreen();
			}
		}
		
		if((Application.platform != RuntimePlatform.IPhonePlayer) && (Application.platform != RuntimePlatform.Android))
		{
			// On desktop, deltaX is the mouse's horizontal movement in pixels since last frame
			// while the left button is held.
			if(!dragging && Input.GetMouseButton(0))
			{
				dragging = true;
			}
			
			if(dragging && !Input.GetMouseButton(0))
			{
				dragging = false;
			}
			
			if(dragging)
			{
				pressedDown = true;
				deltaX = Input.mousePosition.x - mousePrevInputPos.x;
				prevDeltaX = deltaX;
			}
			
			mousePrevInputPos = Input.mousePosition;
		}
		else
		{
			if(Input.touchCount > 0)
			{
				Touch touch = Input.GetTouch(0);
				if(touch.phase == TouchPhase.Canceled)
				{
					prevDeltaX = 0;
				}
				else if(touch.phase == TouchPhase.Ended)
				{
					deltaX = 0;
					if(touch.deltaTime != 0f) prevDeltaX = touch.deltaPosition.x/touch.deltaTime;
					else prevDeltaX = 0f;
				}
				else
				{
					// A touch that stays within 5 px of where it began moves nothing, so taps on
					// tiles don't nudge the page; once it passes 5 px, startSlideX becomes -1 and
					// the check stops.
					if(touch.phase == TouchPhase.Began) startSlideX = touch.position.x;
					
					pressedDown = true;
					deltaX = touch.deltaPosition.x;
					
					if(startSlideX >= 0f) if(Mathf.Abs(startSlideX - touch.position.x) < 5f) deltaX = 0f;
					if(startSlideX >= 0f)if(Mathf.Abs(startSlideX - touch.position.x) > 5f) startSlideX = -1f;
					
					prevDeltaX = deltaX;
				}
				
				mousePrevInputPos = touch.position;
			}
		}
		
		// While rows are switching, swipes are ignored and any fling is dropped.
		if(inModeChange)
		{
			prevDeltaX = 0f;
			MoveInModeChange();
		}
		else
		{
			MovePages(deltaX, pressedDown);
		}
	}
	
	private void LoadTitleScreen()
	{
		Application.LoadLevel("TitleScreen");
	}
	
	private bool dragging = false;
	private Vector2 mousePrevInputPos;
	private float prevDeltaX = 0;
	private float startSlideX = 0;
	/// <summary>
	/// Moves the current page by deltaX, attaches or drops a neighbour target page, and swaps pages
	/// once the current one is a full screen off.
	/// </summary>
	private void MovePages(float deltaX, bool pressedDown)
	{
		bool sliding = false; 
		
		// After release, a started slide keeps going at the fling speed, or at half maxSlideX
		// toward the target if there is none.
		if(!pressedDown && targetPage != -1)
		{
			if(prevDeltaX != 0)
			{
				deltaX = prevDeltaX;
			}
			else
			{
				if(targetPage > currentPage)
				{
					deltaX = -maxSlideX*0.5f;
				}
				else
				{
					deltaX = maxSlideX*0.5f;
				}
			}
			sliding = true;
		}
		
		// Magnitude is kept between 10% of maxSlideX and maxSlideX × deltaTime × 30; at 30 fps
		// with maxSlideX 48 that is 4.8 to 48 px per frame.
		if(deltaX < 0)
		{
			deltaX = Mathf.Clamp(deltaX, -maxSlideX*Time.deltaTime*30, -maxSlideX*0.1f);
		}
		else if(deltaX > 0)
		{
			deltaX = Mathf.Clamp(deltaX, maxSlideX*0.1f, maxSlideX*Time.deltaTime*30);
		}
		
		currentPageObj.rect.x += deltaX;
		if(deltaX != 0)
		{
			// Pitch eases toward |deltaX| × 0.1 clamped to 0.2..0.7; the sound plays only on
			// frames that move.
			float newSoundSpeed = Mathf.Abs(deltaX*0.1f);
			newSoundSpeed = Mathf.Clamp(newSoundSpeed, 0.2f, 0.7f);
			
			this.audio.pitch += (newSoundSpeed - this.audio.pitch)*Time.deltaTime*6;
		}
		
		if(deltaX != 0 && !this.audio.isPlaying)
		{
			this.audio.Play();
		}
		else if(deltaX == 0 && this.audio.isPlaying)
		{
			this.audio.Stop();
		}
		
		// A released slide stops at exactly one screen width, the position that triggers the page
		// swap below.
		if(sliding)
		{
			if(targetPage > currentPage)
			{
				if(currentPageObj.rect.x < -Screen.width)
				{
					currentPageObj.rect.x = -Screen.width;
				}
			}
			else
			{
				if(currentPageObj.rect.x > Screen.width)
				{
					currentPageObj.rect.x = Screen.width;
				}
			}
		}
		
		// The first page can't be pulled right and the last can't be pulled left; each snaps back
		// to 0 and drops any target.
		if(currentPage == 0 && currentPageObj.rect.x > 0)
		{
			currentPageObj.rect.x = 0;
			setTargetPage(-1);
		}
		if(currentPage == (levelLists[currentRow].pages.Count-1) && currentPageObj.rect.x < 0)
		{
			currentPageObj.rect.x = 0;
			setTargetPage(-1);
		}
		
		// With no target, the neighbour in the drag direction is placed flush against the current
		// page.
		if(targetPage == -1)
		{
			if(deltaX < 0 && currentPage + 1 < levelLists[currentRow].pages.Count)
			{
				setTargetPage(currentPage + 1);
				targetPageObj = levelLists[currentRow].pages[targetPage];
				targetPageObj.rect.x = currentPageObj.rect.x + currentPageObj.rect.width;
				targetPageObj.rect.y = Screen.height*0.05f;
			}
			if(deltaX > 0 && currentPage - 1 >= 0)
			{
				setTargetPage(currentPage - 1);
				targetPageObj = levelLists[currentRow].pages[targetPage];
				targetPageObj.rect.x = currentPageObj.rect.x - targetPageObj.rect.width;
				targetPageObj.rect.y = Screen.height*0.05f;
			}
		}
		else
		{
			// An existing target stays flush against the current page; if it is pushed a full
			// screen off the far side, it is dropped.
			if(targetPage > currentPage)
			{
				targetPageObj.rect.x = currentPageObj.rect.x + currentPageObj.rect.width;
			}
			else
			{
				targetPageObj.rect.x = currentPageObj.rect.x - targetPageObj.rect.width;
			}
			
			if(targetPage > currentPage && targetPageObj.rect.x > Screen.width)
			{
				setTargetPage(-1);
			}
			else if(targetPage < currentPage && targetPageObj.rect.x < -Screen.width)
			{
				setTargetPage(-1);
			}
		}
		
		if(targetPage != -1)
		{
			// Pages are a screen wide, so when the current page reaches ±Screen.width the target
			// sits at x 0 and becomes the current page.
			if(currentPageObj.rect.x <= -Screen.width || currentPageObj.rect.x >= Screen.width)
			{
				currentPage = targetPage;
				currentPageObj = levelLists[currentRow].pages[currentPage];
				setTargetPage(-1);
			}
		}
	}
	
	/// <summary>
	/// Clearing also nulls targetPageObj, while setting a page leaves the caller to assign
	/// targetPageObj.
	/// </summary>
	private void setTargetPage(int newValue)
	{
		targetPage = newValue;
		
		if(targetPage == -1)
		{
			targetPageObj = null;
		}
	}
	
	private bool inModeChange = false;
	private int modeChangeStatus = 0;
	private float modeChangeTime = 0f;
	/// <summary>
	/// Switches rows in two timed phases of 0.75 s each: phase 0 lifts the page up off screen while
	/// the logo drops below it; then the row flips, the same page index of the other row starts
	/// above the screen and slides down while the logo returns.
	/// </summary>
	private void MoveInModeChange()
	{
		this.audio.pitch = 0.85f;
		
		if(!this.audio.isPlaying)
		{
			this.audio.Play();
		}
		
		modeChangeTime += Time.deltaTime;
		
		// When a phase runs out, phase 0 swaps the row and resets the timer, later phases snap
		// positions to rest, and the status then moves on; status 2 ends the change.
		if(modeChangeTime > modeChangeMovingTime)
		{
			switch(modeChangeStatus)
			{
				case 0:
				{
					currentRow = currentRow == 0 ? 1 : 0;
					currentPageObj = levelLists[currentRow].pages[currentPage];
					currentPageObj.rect.x = 0;
					currentPageObj.rect.y = (Screen.height*0.05f)-Screen.height;
					this.SetTapMode(currentRow != 0);
					modeChangeTime = 0;
				}
				break;
				
				default:
				{
					currentPageObj.rect.y = Screen.height*0.05f;
					levelLogoRect.y = levelLogoDefaultY;
				}
				break;
			}
			
			modeChangeStatus++;
		}
		
		switch(modeChangeStatus)
		{
			case 0:
			{
				currentPageObj.rect.y = Mathf.Lerp(Screen.height*0.05f, (Screen.height*0.05f)-Screen.height, modeChangeTime/modeChangeMovingTime);
				levelLogoRect.y = Mathf.Lerp(levelLogoDefaultY, Screen.height+levelLogoRect.height, modeChangeTime/modeChangeMovingTime);
			}
			break;
			
			case 1:
			{
				currentPageObj.rect.y = Mathf.Lerp((Screen.height*0.05f)-Screen.height, Screen.height*0.05f, modeChangeTime/modeChangeMovingTime);
				levelLogoRect.y = Mathf.Lerp(Screen.height+levelLogoRect.height, levelLogoDefaultY, modeChangeTime/modeChangeMovingTime);
			}
			break;
			
			default:
			{
				endModeChange();
			}
			break;
		}
	}
	
	private void startModeChange()
	{
		inModeChange = true;
	}
	
	private void endModeChange()
	{
		inModeChange = false;
		modeChangeStatus = 0;
		modeChangeTime = 0f;
	}
	 
	void OnGUI()
	{
		GUI.skin = this.skin;
		
		// The fade-in alpha is applied to everything drawn this frame.
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, this.alpha);
		
		Color colorSave = GUI.color;
		Robofonics.drawBGImage(this.background);
		
		if(currentRow == 0)
		{
			GUI.DrawTexture(levelLogoRect, levels1Logo);
		}
		else
		{
			GUI.DrawTexture(levelLogoRect, levels2Logo);
		}
		
		// The buttons are grayed and not clickable while a mode change or a page slide is running.
		if(inModeChange || targetPage != -1) GUI.color = new Color(Color.gray.r, Color.gray.g, Color.gray.b, GUI.color.a);
		GUI.DrawTexture(modeChangeRect, changeGameModeIcon);
		if(!inModeChange && targetPage == -1 && GUI.Button(modeChangeRect, string.Empty, skin.GetStyle("InvisibleButton")))
		{
			startModeChange();
		}
		GUI.DrawTexture(backButtonRect, toMainMenuIcon);
		if(!inModeChange && targetPage == -1 && GUI.Button(backButtonRect, string.Empty, skin.GetStyle("InvisibleButton")))
		{
			LoadTitleScreen();
		}
		
		GUI.color = colorSave;
		
		Font saveFont = GUI.skin.font;
		
		// The level font is swapped in only while pages draw and restored after them.
		if(font != null)
		{
			GUI.skin.font = font;
			TitleScreen.AdjustFontSize(GUI.skin);
		}
		
		if(this.currentPageObj != null) currentPageObj.DrawGUI();
		if(this.targetPageObj != null) targetPageObj.DrawGUI();
		
		GUI.skin.font = saveFont;

		int numPages = levelLists[currentRow].pages.Count;
		if(numPages > 1)
		{
			GUI.BeginGroup(this.pageBlipArea);
			float defaultLevelIconWidth = 128f;
			Texture2D blipTexture = defaultLevels1Icon;
			if(currentRow == 1) blipTexture = defaultLevels2Icon;
			// Dots are square at the area's height; on an 800x480 screen the area is 160x24, so
			// five pages give 24 px dots with (160 - 120) / 6 ≈ 6.7 px gaps, white for the current
			// page and black for the rest.
			float blipWidth = defaultLevelIconWidth*(this.pageBlipArea.height/defaultLevelIconWidth);
			float blipMargin = (this.pageBlipArea.width - blipWidth * numPages)/(numPages + 1);
			Rect blipRect = new Rect(0, 0, blipWidth, this.pageBlipArea.height);
			for(int i = 0; i < numPages; i++)
			{
				GUI.color = (i == currentPage)?
					new Color(Color.white.r, Color.white.g, Color.white.b, GUI.color.a):
					new Color(Color.black.r, Color.black.g, Color.black.b, GUI.color.a);
				blipRect.x = blipMargin + (i % numPages) * (blipWidth + blipMargin);
				GUI.DrawTexture(blipRect, blipTexture);
			}
			GUI.EndGroup();
		}
		
		GUI.color = colorSave;
	}
	
	/// <summary>
	/// Adds a FadeOutLevelLoader to gameObject and sends it a load message by name; a cut scene for
	/// the level, when CutScene returns one, is loaded instead of the level.
	/// </summary>
	public static void LoadLevel(GameObject gameObject, int level, bool useLoaderScene)
	{
		gameObject.AddComponent<FadeOutLevelLoader>();
		
		// Records the page holding the level: level 38 gives (38 - 21) / 8 = 2, clamped to 0..4.
		prevViewedPage = Mathf.Clamp((level - levelIndexOffset)/itemsPerPage, 0, maxNumPages - 1);
		
		int cutSceneToLoad = CutScene.GetLevelCutScene(level);
		
		if(cutSceneToLoad == -1)
		{
			if(!useLoaderScene)
			{
				gameObject.SendMessage("LoadLevelNoLoader", level);
			}
			else
			{
				gameObject.SendMessage("FadeOutAndLoad", level);
			}
		}
		else
		{
			gameObject.SendMessage("FadeOutAndLoad", cutSceneToLoad);
		}
	}
	
	/// <summary>
	/// level is a 0-based tile index.
	/// </summary>
	private void SuggestLoadLevel(int level)
	{
		// Clicks are ignored while a neighbour page is sliding.
		if(targetPageObj != null) return;
		
		int totalLevel = level + levelIndexOffset;
		
		// Tile 5 becomes level 26 and loads only if 25 is in the LevelCompleted list, or it is the
		// first tile, or showAllLevels is set.
		if(DataStorage.HasCommaListValue(DataTypes.LevelCompleted, totalLevel-1) || showAllLevels || level == 0)
		{
			prevViewedRow = currentRow;
			prevViewedPage = currentPage;
			DataStorage.AddCommaListValue(DataTypes.LevelStarted, totalLevel);
			
			LoadLevel(this.gameObject, totalLevel, true);
		}
	}
	
	/// <summary>
	/// Both branches set tapMode false and tapModeListen true; only msucTap follows the argument.
	/// </summary>
	private void SetTapMode(bool tapMode)
	{
		if(tapMode)
        {
            GameplayTests.tapMode = false;
            GameplayTests.tapModeListen = true;
            GameplayTests.msucTap = true;
        }
        else
        {
            GameplayTests.tapMode = false;
            GameplayTests.tapModeListen = true;
            GameplayTests.msucTap = false;
        }
	}
	
	/// <summary>
	/// Starts at 0 so the menu fades in from transparent.
	/// </summary>
	private float alpha = 0;
	
	private int x_selectedItem = 0;
	private int x_lastSelectedItem = 0;
	
	/// <summary>
	/// One saved size and position shared by ScaleButton and ResetButton; Vector2.zero means
	/// nothing is enlarged, so only one tile or button can be enlarged at a time.
	/// </summary>
	private Vector2 x_originalScale = Vector2.zero;
	private Vector2 x_originalPos = Vector2.zero;
	/// <summary>
	/// x_row 0 and 1 are tile rows, 2 is the button row; x_buttonOpen is 0 for none, 1 for back and
	/// 2 for mode change.
	/// </summary>
	private int x_col = 0;
	private int x_row = 0;
	
	private float x_scale = 1.2f;
	private float x_MenuBtnScale = 1.1f;
	
	private int x_buttonOpen = 0;
	private int x_lastPage = 0;
		
	/// <summary>
	/// Keyboard and joystick navigation: arrows move a highlight that enlarges one tile or button,
	/// and confirm triggers it.
	/// </summary>
	private void XperiaControls()
	{
		if(inModeChange)
		{
			this.ResetSelectedScale();
			return;
		}
		// After a page change, the highlight jumps to column 0 when paging forward and column 3
		// when paging back.
		if(x_lastPage != this.currentPage)
		{
			if(this.currentPage > x_lastPage)
			{
				x_col = 0;
			}
			else
			{
				x_col = 3;
			}
		}
		
		// In the button row, left selects the back button; otherwise moving past column 0 pages
		// back with a slide speed of 20.
		if(Input.GetKeyUp(KeyCode.LeftArrow))
		{
			if(x_buttonOpen != 0)
			{
				ResetSelectedScale();
				x_buttonOpen = 1;
				x_col = 0;
			}
			else
			{
				x_col--;
				
				if(x_col < 0)
				{
					if(this.currentPage > 0)
					{
						x_col = 3;
						MovePagesXperia(20f);
					}
					else
					{
						x_col = 0;
					}
				}
			}
		}
		else if(Input.GetKeyUp(KeyCode.RightArrow))
		{
			if(x_buttonOpen != 0)
			{
				ResetSelectedScale();
				x_buttonOpen = 2;
				x_col = 3;
			}
			else
			{
				x_col++;
				
				if(x_col > 3)
				{
					if(this.currentPage < maxNumPages-1)
					{
						x_col = 0;
						MovePagesXperia(-20f);
					}
					else
					{
						x_col = 3;
					}
				}
			}
		}
		
		if(Input.GetKeyUp(KeyCode.UpArrow) && this.targetPage == -1)
		{
			x_row--;
			if(x_row < 0)
			{
				x_row = 0;
			}
		}
		else if(Input.GetKeyUp(KeyCode.DownArrow) && this.targetPage == -1)
		{
			x_row++;
			if(x_row > 2)
			{
				x_row = 2;
			}
		}
		
		// Rows above 1 map onto the second tile row: row 1 column 2 is slot 6, and row 2 column 3
		// is slot 7, used only to restore that tile.
		x_selectedItem = Mathf.Clamp(x_row, 0, 1) * itemsPerPage/2 + x_col;
		
		// Entering the button row picks the button by column and resets the tile before enlarging
		// the button, because both share the single saved size.
		if(x_row == 2 && x_buttonOpen == 0)
		{
			if(x_col > 1)
			{
				x_buttonOpen = 2;
			}
			else
			{
				x_buttonOpen = 1;
			}
			
			Rect currentSelectedRect = currentPageObj.items[x_selectedItem].rect;
			currentPageObj.items[x_selectedItem].rect = ResetButton(currentSelectedRect);
			
			if(x_buttonOpen == 1)
			{
				backButtonRect = ScaleButton(backButtonRect, x_MenuBtnScale);
			}
			else
			{
				modeChangeRect = ScaleButton(modeChangeRect, x_MenuBtnScale);
			}
		}
		else if(x_row != 2 && x_buttonOpen != 0)
		{
			if(x_buttonOpen == 1)
			{
				backButtonRect = ResetButton(backButtonRect);
			}
			else
			{
				modeChangeRect = ResetButton(modeChangeRect);
			}
			
			x_buttonOpen = 0;
			
			Rect currentSelectedRect = currentPageObj.items[x_selectedItem].rect;
			currentPageObj.items[x_selectedItem].rect = ScaleButton(currentSelectedRect);
		}
		
		// When nothing is enlarged, for example after ResetSelectedScale, the current selection is
		// enlarged again.
		if(x_originalScale == Vector2.zero)
		{
			if(x_buttonOpen == 1)
			{
				backButtonRect = ScaleButton(backButtonRect, x_MenuBtnScale);
			}
			else if(x_buttonOpen == 2)
			{
				modeChangeRect = ScaleButton(modeChangeRect, x_MenuBtnScale);
			}
			else
			{
				Rect currentSelectedRect = currentPageObj.items[x_selectedItem].rect;
				currentPageObj.items[x_selectedItem].rect = ScaleButton(currentSelectedRect);
			}
			
			x_lastSelectedItem = x_selectedItem;
		}
		else
		{
			if(x_selectedItem != x_lastSelectedItem && x_buttonOpen == 0)
			{			
				Rect resetLastSelectedRect = currentPageObj.items[x_lastSelectedItem].rect;
				currentPageObj.items[x_lastSelectedItem].rect = ResetButton(resetLastSelectedRect);
				
				Rect currentSelectedRect = currentPageObj.items[x_selectedItem].rect;
				currentPageObj.items[x_selectedItem].rect = ScaleButton(currentSelectedRect);
				
				x_lastSelectedItem = x_selectedItem;
			}
		}
		
		if(Input.GetKeyUp("joystick button 0") || Input.GetKeyUp(KeyCode.Space))
		{
			if(x_buttonOpen == 2)
			{
				startModeChange();
			}
			else if(x_buttonOpen == 1)
			{
				LoadTitleScreen();
			}
			else
			{
				// Confirm on a tile passes page × 8 + slot, so page 2 slot 3 suggests tile 19.
				SuggestLoadLevel((currentPage*itemsPerPage) + x_selectedItem);
			}
		}

		x_lastPage = this.currentPage;
		
		// The highlight is undone while a page slides so no tile is left enlarged on a page moving
		// away.
		if(this.targetPage != -1)
		{
			this.ResetSelectedScale();
		}
	}
	
	/// <summary>
	/// Restores whichever element is enlarged and clears the saved size so XperiaControls enlarges
	/// the current selection again.
	/// </summary>
	private void ResetSelectedScale()
	{
		if(x_originalScale != Vector2.zero)
		{
			if(x_buttonOpen == 1)
			{
				backButtonRect = ResetButton(backButtonRect);
			}
			else if(x_buttonOpen == 2)
			{
				modeChangeRect = ResetButton(modeChangeRect);
			}
			else
			{
				Rect currentSelectedRect = currentPageObj.items[x_selectedItem].rect;
				currentPageObj.items[x_selectedItem].rect = ResetButton(currentSelectedRect);
			}
			
			x_originalScale = Vector2.zero;
			x_originalPos = Vector2.zero;
		}
	}
	
	/// <summary>
	/// Setting prevDeltaX makes MovePages keep sliding at this speed on later frames, as after a
	/// fling.
	/// </summary>
	public void MovePagesXperia(float speed)
	{
		prevDeltaX = speed;
		this.MovePages(speed, true);
	}
	
	public Rect ScaleButton(Rect rect)
	{
		return ScaleButton(rect, x_scale);
	}
	
	/// <summary>
	/// Grows the rect around its centre and saves the original: 100x100 at (10, 10) with scale 1.2
	/// becomes 120x120 at (0, 0).
	/// </summary>
	public Rect ScaleButton(Rect rect, float scale)
	{
		Rect ret = new Rect(rect);
		
		x_originalScale = new Vector2(ret.width, ret.height);
		x_originalPos = new Vector2(rect.x, rect.y);
		
		ret.width = ret.width * scale;
		ret.height = ret.height * scale;
		
		ret.x -= ((ret.width - x_originalScale.x)*0.5f);
		ret.y -= ((ret.height - x_originalScale.y)*0.5f);
		
		return ret;
	}
	
	/// <summary>
	/// Returns the saved size and position; none of the four values of the given rect survives.
	/// </summary>
	public Rect ResetButton(Rect rect)
	{
		Rect ret = new Rect(rect);
		ret.width = x_originalScale.x;
		ret.height = x_originalScale.y;
		
		ret.x = x_originalPos.x;
		ret.y = x_originalPos.y;
		
		return ret;
	}
}
