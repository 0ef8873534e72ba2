/*
 * Runs one level of the game. Awake resets static level state and gathers the scene's items,
 * slots, robots, belts, lights and background audio into lists. Each Update then applies any
 * pending speed change, handles mouse, touch or keyboard/gamepad input, moves and clamps the
 * camera, and, once loading is over, sends an elapsed-time tick to those objects by SendMessage.
 * Robot dragging runs CheckStartBotDrag on press, BotDrag while held and EndBotDrag on release,
 * sharing per-finger state in selected and the set of robots past the drag threshold in
 * draggedRobots. Much of the state is static (speed, input gating, object lists, level flags), so
 * other components can read it without a reference. Drags, edge scrolling and panning all add to
 * one damped camera velocity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class Robofonics : MonoBehaviour {
	public const string buyURL = "http://www.gamestudio.example/";
	public const bool lite = false;
	public const int liteCutSceneFinaleIndex = 61;
	public const bool debug = false;
	/// <summary>
	/// Per-scene speed bounds. Awake copies them into the static MinimumSpeed and MaximumSpeed and
	/// starts the level at minimumSpeed.
	/// </summary>
	public float minimumSpeed = 2;
	public float maximumSpeed = 7;
	/// <summary>
	/// x runs from -8 to 8 and y from -2 to 4, since yMax is y plus height. Update clamps the
	/// camera's x to [-8, 8], and BotDrag clamps a dragged robot's y to [-2, 4].
	/// </summary>
	public Rect sceneLimits = new Rect(-8,-2,16,6);
	public Vector2 sceneDepthLimits = new Vector2(-20, -40);
	/// <summary>
	/// Widens sceneLimits on x for dragged robots only. With the defaults a robot may go from -16
	/// to 16 while the camera stays within -8 to 8.
	/// </summary>
	private Vector2 robotLimitOffsets = new Vector2(-8, 8);
	/// <summary>
	/// Awake replaces this with the x range of the ConveyorBeltMarker objects when exactly two of
	/// them exist.
	/// </summary>
	public Vector2 itemLimits = new Vector2(-12,12);
	public bool moveBelt = true;
	/// <summary>
	/// Fractions of Screen.width used for edge scrolling in BotDrag. Inside the outer 13% both the
	/// fast and the slow speed apply; between 13% and 23% only the slow one does.
	/// </summary>
	private float screenMargin = 0.13f;
	private float screenMarginWide = 0.23f;
	private float edgeScrollSpeedSlow = 5;
	private float edgeScrollSpeedFast = 12;
	/// <summary>
	/// Scales SceneDrag's pixel delta, at 1.5 units of camera speed per screen width.
	/// </summary>
	private float scrollSpeed = 1.5f;
	/// <summary>
	/// BotDrag compares this with the squared distance the finger has moved since it went down.
	/// Below the threshold, the press stays a tap.
	/// </summary>
	private float dragThresholdSqr = Screen.width * 0.2f;

	private GlobalLight[] sceneLights;

	/// <summary>
	/// Per-finger drag state, kept in selected under the finger id; the mouse uses id 0. Offset
	/// keeps the grab point under the finger, and FingerPosition is the last position BotDrag
	/// accepted.
	/// </summary>
	private class Selection {
		public GameObject Robot { get; set; }
		public Vector3 Offset { get; set; }
		public Vector2 FingerPosition { get; set; }
		public Vector2 InitialFingerPosition { get; set; }
		public bool Dragging { get; set; }
	}
	private Dictionary<int, Selection> selected = new Dictionary<int, Selection>();
	/// <summary>
	/// Holds robots that have moved past the drag threshold. EndBotDrag uses membership here to
	/// tell a drag from a tap.
	/// </summary>
	private HashSet<GameObject> draggedRobots = new HashSet<GameObject>();

	private static string debugMessage = string.Empty;
        
	//tutorial level check
	public bool tutorialLevel = false;
    private static bool sTutorialLevel = false;
    public static bool IsTutorialLevel { get { return sTutorialLevel; } }
    private static bool bossLevel = false;
    public static bool IsBossLevel { get { return bossLevel; } }
    
	/// <summary>
	/// receiveInput gates all input handling and the Speed setter. DisableInput clears it during
	/// loading and pauses.
	/// </summary>
	public static bool dragEnabled = true;  //drag control
	private static bool receiveInput = true;

	//speed
	public static float Speed { get { return speed; } 
		set { if (receiveInput) {
				newSpeed = value;
			}
		} }
	public static float MinimumSpeed { get { return sminimumSpeed; } }
	public static float MaximumSpeed { get { return smaximumSpeed; } }
	private static float speed = 1f;
	/// <summary>
	/// -1 means no pending change; Update only applies values of 0 or more.
	/// </summary>
	private static float newSpeed = -1f;
	private static float sminimumSpeed = 1f;
	private static float smaximumSpeed = 1f;

	//items
	public static List<Transform> slotList = new List<Transform>();
	public static List<Transform> itemList = new List<Transform>();
	public static List<Transform> robotList = new List<Transform>();
	private List<Transform> animatedBelts = new List<Transform>();
	
	public delegate void SpeedChangedDelegate(float newSpeed);
	public delegate void VolumeChangedDelegate(float newVolume);
	public static event SpeedChangedDelegate SpeedChanged;
	public static event VolumeChangedDelegate SuppressVolume;
	public static event VolumeChangedDelegate RestoreVolume;
	
	private List<AudioSource> mutedAudioSources = new List<AudioSource>();

	//camera moving speed
	private float currentTranslationSpeed;
	private float currentZoomSpeed;

	//audio
	public const float audioSupressVolume = 0.3f;

	public static readonly GameObjectPoolManager PoolManager = new GameObjectPoolManager();

	public static bool AudioMuted { get { return false; } }
	/// <summary>
	/// Latches: once Robot.CalculateSuccessPercent() is approximately 1, the static flag stays true
	/// until Awake clears it for the next scene, even if the percentage later drops.
	/// </summary>
	public static bool LevelCompleted {
		get
		{ 
			bool result = levelCompleted;
			if (!result)
				result = Mathf.Approximately(Robot.CalculateSuccessPercent(), 1);
			if (result)
				levelCompleted = true;
			return result;
		}
	}
	/// <summary>
	/// Reads the latch without recomputing the success percentage.
	/// </summary>
	public static bool LevelCompletedCached { get { return levelCompleted; } }

	NewRobot newRobotMenu;
	private EndProduct endProduct;
	private bool sceneDragged = false;
	private static bool levelCompleted = false;

	//audio sources
	private GameObject[] levelAudios;
    /// <summary>
    /// Last tick time from ElapsedTime.getTime(), which Update treats as milliseconds. It is reset
    /// after loading and after unpausing, so the next tick does not include that gap.
    /// </summary>
    private double prevTimeStamp = 0; 
    /// <summary>
    /// Caps a mobile tick at 0.2 s, so a long stall cannot make the simulation jump.
    /// </summary>
    private const float maximumDeltaTime = 0.2f;

	//audio mute
	private double audioMuteTime;
	
	//robot menu
	private RoboMenu roboMenu;
	
	//pause
	private float storedTimeScale;
	private bool paused;
	
	//for dragging robot menu
	private bool roboMenuDragged = false;
	
	//menus
	private MainMenu mainMenu;
	private LevelDoneMenu levelDoneMenu;

	//g roboMenu
	private static Color menuBGColor = new Color(0,0,0,0.25f);
	
	//game progress
	GameProgressBar gameProgressBar;

	//loading screen
	public static bool isLoading = true;
	public static float loadingScreenDelay = 3;
	private static bool firstLevelLoading = true;
	private const float firstLoadingScreenDelay = 0.5f;
	private const float normalLoadingScreenDelay = 0.5f;
	
	//effect
	private float originalFOV;

	//level count
	private static int levelStartCount = 0;

	//assets
	private static Texture2D blackTexture = null;
	private GUISkin defaultSkin = null;
	private HUD[] hudElements;
	private CutSceneEndSong cutSceneEndSong;

	//audio
	private int pauseAudio = 0;

	#region Xperia variables
	/// <summary>
	/// Index of the highlighted robot in keyboard/gamepad mode. It indexes roboMenu.Robots when
	/// hlRobotMenu is true and xpSlotList otherwise; -1 means nothing is highlighted.
	/// </summary>
	private int highlightedRobot = 0;
	private bool hlRobotMenu = true;
	/// <summary>
	/// HandleHighlight compares this with highlightedRobot, and any difference moves the outline.
	/// Setting it to -1 forces a redraw.
	/// </summary>
	private int prevHighlightedRobot = -1;
	/// <summary>
	/// The highlighted robot's original first material, which RemoveHighlight puts back.
	/// </summary>
	private Material prevRobotMaterial;
	private Shader outlineShader;
	private GameObject xpHighlightedRobot = null;
	
	//pulsate
	private Material pulseMaterial = null;
	private float pulseTime = 0;
	private bool pulsePhase = true;
	private float pulseSpeed = 1.5f;
	Color pulseColor = new Color(0.2f, 0.2f, 0.2f);
	Color pulseOneColor = new Color(0.2f, 0.2f, 0.2f);
	Color pulseTwoColor = Color.white;

	//xperia controls
	private bool xpDragged = false;
	/// <summary>
	/// Slot the carried robot is held over in keyboard/gamepad mode. It is -1 when no empty slot
	/// was found.
	/// </summary>
	private int xpSelectedSlot;
	/// <summary>
	/// Sorted left to right by x in Awake, so the arrow keys step across the screen in order.
	/// </summary>
	private List<Slot> xpSlotList = new List<Slot>();
	#endregion

	// Use this for initialization
	void Start () {
		defaultSkin = Resources.Load("DefaultSkin") as GUISkin;
		// blackTexture is static, so it is loaded once and reused across levels.
		if (blackTexture == null) {
			blackTexture = Resources.Load("Textures/black") as Texture2D;
		}
		TitleScreen.AdjustFontSize(defaultSkin);

		prevTimeStamp = ElapsedTime.getTime();
		originalFOV = camera.fieldOfView;
		
        levelStartCount++;
		//loading screen
		AudioListener.volume = 1;
		if (isLoading) {
			AudioListener.volume = 0;
			camera.fieldOfView = 150;
			Shader.WarmupAllShaders();
			LightningHandler();
			//robot cast shadows ON at the start of the loading screen
			foreach (Transform robot in robotList) {
				robot.BroadcastMessage("PlayEffectHandler", SendMessageOptions.DontRequireReceiver);
			}
			GC.Collect();
			if (firstLevelLoading) {
				firstLevelLoading = false;
				loadingScreenDelay = firstLoadingScreenDelay;
			} else {
				loadingScreenDelay = normalLoadingScreenDelay;
			}
			// Ends any active drags and blocks input until the loading screen closes.
			DisableInput();
			Invoke("CloseLoadingScreen", loadingScreenDelay);
		} else {
			camera.fieldOfView = 50;
		}
		
		newRobotMenu = GetComponent<NewRobot>();
		
		RefetchAllHUDsHandler();
		
		cutSceneEndSong = FindObjectOfType(typeof(CutSceneEndSong)) as CutSceneEndSong;
		
		endProduct = FindObjectOfType(typeof
		                              (EndProduct)) as EndProduct;
		
		#region XperiaPlayStream

		outlineShader = Resources.Load("Shaders/Reflect-VertexLit") as Shader;
		// In keyboard/gamepad mode the drag threshold is taken from Screen.width, and on boss
		// levels the highlight starts at the slot count.
		if (TitleScreen.isSonyXperia) {
			dragThresholdSqr = Screen.width * audioSupressVolume;
			if (IsBossLevel) {
				highlightedRobot = xpSlotList.Count;
			}
		}
		
		#endregion
	}
	
	/// <summary>
	/// Start invokes this after the delay. It re-enables input and audio, stops the loading effects
	/// on the robots and sets the 50-degree view. It also resets prevTimeStamp so the first tick is
	/// not measured from Start.
	/// </summary>
	void CloseLoadingScreen() {
		GameObject loadingScreen = GameObject.Find("LoadingScreen");
		if (loadingScreen) {
			DestroyImmediate(loadingScreen);
		}

		isLoading = false;
		EnableInput();
		AudioListener.volume = 1;

		//robot cast shadows OFF at the end of the loading screen
		foreach (Transform robot in robotList) {
			robot.BroadcastMessage("StopEffectHandler", SendMessageOptions.DontRequireReceiver);
		}
		camera.fieldOfView = 50;
		prevTimeStamp = ElapsedTime.getTime();
	}
			
	/// <summary>
	/// Raises SuppressVolume with 0.3 only when there are subscribers, since invoking a null event
	/// would throw.
	/// </summary>
	public static void SuppressAllVolume() {
		if (SuppressVolume != null)
			SuppressVolume(audioSupressVolume);
	}
	
	/// <summary>
	/// Raises RestoreVolume with full volume only when there are subscribers.
	/// </summary>
	public static void RestoreAllVolume() {
		if (RestoreVolume != null)
			RestoreVolume(1);
	}
    
	/// <summary>
	/// Resets the static state left by the previous scene and fills the object lists, so Start and
	/// Update find them ready.
	/// </summary>
	void Awake() {
		GameObject loadingScreen = GameObject.Find("LoadingScreen");
		// isLoading depends only on whether an object named LoadingScreen exists in the scene.
		isLoading = loadingScreen != null;

		// A BossLevelToss component must be on this object; whether it is enabled marks a boss
		// level.
		bossLevel = GetComponent<BossLevelToss>().enabled;
		sTutorialLevel = tutorialLevel;
		
		useGUILayout = false;
		debugMessage = string.Empty;
		levelCompleted = false;

		//gather items
		itemList.Clear();
        ItemBase[] items = FindObjectsOfType(typeof(ItemBase)) as ItemBase[];
        foreach (ItemBase item in items) {
			itemList.Add(item.transform);
			// Turns off the snapping helper on items at runtime; slots get the same treatment
			// below.
			if(item.gameObject.GetComponent<EdSnapToPlace>()!=null)
				item.gameObject.GetComponent<EdSnapToPlace>().enabled = false;
		}
		
		//gather slots
		slotList.Clear();
        Slot[] slots = FindObjectsOfType(typeof(Slot)) as Slot[];
        foreach (Slot slot in slots) {
			slotList.Add(slot.transform);
			if(slot.gameObject.GetComponent<EdSnapToPlace>()!=null)
				slot.gameObject.GetComponent<EdSnapToPlace>().enabled = false;
			
			#region XperiaPlayStream
			
			if (TitleScreen.isSonyXperia) {
				xpSlotList.Add(slot);
			}
			
			#endregion
		}
		
		#region XperiaPlayStream
		
		// Orders the slots by x and starts the drag target at the rightmost slot.
		if (TitleScreen.isSonyXperia) {
			TransformComparer tc = new TransformComparer();
			xpSlotList.Sort(0, xpSlotList.Count, tc);
			xpSelectedSlot = xpSlotList.Count - 1;
		}
		
		#endregion

		//gather robots
		robotList.Clear();
		Robot[] robots = GetRobots();
		for (int i = 0; i < robots.Length; i++) {
			robotList.Add(robots[i].transform);
		}
		
		//gather belts
		animatedBelts.Clear();
		BeltAnimator[] animators = FindObjectsOfType(typeof(BeltAnimator)) as BeltAnimator[];
		foreach (BeltAnimator animator in animators)
		{
			animatedBelts.Add(animator.transform);
		}

		//find helper objects
		GameObject helper = GameObject.Find("Helper");
		if (helper != null) {
			helper.active = false;
			for (int i = 0; i < helper.transform.childCount; i++) {
				helper.transform.GetChild(i).gameObject.active = false;
			}
		}
		
		//look for markers and turn them into item limits
		GameObject[] markers = GameObject.FindGameObjectsWithTag("ConveyorBeltMarker");
		// With exactly two markers, itemLimits becomes their x range in either order: markers at 6
		// and -4 give (-4, 6). Any other count keeps the inspector values, but every marker is
		// destroyed either way.
		if (markers.Length == 2) {
			float minLimit = Mathf.Min(markers[0].transform.position.x, markers[1].transform.position.x);
			float maxLimit = Mathf.Max(markers[0].transform.position.x, markers[1].transform.position.x);
			itemLimits.x = minLimit;
			itemLimits.y = maxLimit;
		}
		foreach (GameObject marker in markers) {
			Destroy(marker);
		}

		//gather lights
		sceneLights = FindObjectsOfType(typeof(GlobalLight)) as GlobalLight[];

		//speed and input
		Speed = minimumSpeed;
		sminimumSpeed = minimumSpeed;
		smaximumSpeed = maximumSpeed;
		newSpeed = minimumSpeed;
		receiveInput = true;

		//roboMenu
		roboMenu = GetComponent<RoboMenu>();

		//menus
		mainMenu = gameObject.AddComponent<MainMenu>();
		levelDoneMenu = gameObject.AddComponent<LevelDoneMenu>();

		// These SendMessage calls require a receiver, so every item, robot and background audio
		// object must handle the message.
		foreach (Transform item in itemList) { item.gameObject.SendMessage("AwakeHandler"); }
		foreach (Transform robot in robotList) { robot.gameObject.SendMessage("DrumStartTimerHandler"); }
		levelAudios = GameObject.FindGameObjectsWithTag("BackgroundAudio");
		foreach (GameObject audio in levelAudios) { audio.SendMessage("AudioStartTimerHandler"); }

		gameProgressBar = gameObject.AddComponent<GameProgressBar>();
	}

	/// <summary>
	/// Returns every Robot with backup robots first, then by ordinal name. For example, normal
	/// Bot1, backup Spare and normal Bot0 come out as Spare, Bot0, Bot1. This order defines
	/// robotList indices.
	/// </summary>
	public static Robot[] GetRobots() {
		Robot[] robots = FindObjectsOfType(typeof(Robot)) as Robot[];
		Array.Sort(robots, delegate(Robot r1, Robot r2) {
			if(r2.backup && !r1.backup)
				return 1;
			else if(r1.backup && !r2.backup)
				return -1;
			else
				return String.Compare(r1.name,r2.name,StringComparison.Ordinal);
		});
		return robots;
	}
	
	/// <summary>
	/// Rebuilds robotList in GetRobots order.
	/// </summary>
	public static void ReorderRobots()
	{
		robotList.Clear();
		Robot[] robots = GetRobots();
		
		for (int i = 0; i < robots.Length; i++) {
			robotList.Add(robots[i].transform);
		}
	}

	/// <summary>
	/// Frees the pooled objects when this message arrives.
	/// </summary>
	void LoadingNewLevelHandler() {
		PoolManager.FreePoolObjects();
	}

	/// <summary>
	/// Cancels pending Invoke calls, such as CloseLoadingScreen or the victory dance, so they
	/// cannot fire after this object is destroyed.
	/// </summary>
	void OnDestroy () {
		CancelInvoke();
	}
	
	/// <summary>
	/// Caches the HUD components that OnGUI draws. HUDs created later are only drawn after this
	/// message runs again.
	/// </summary>
	void RefetchAllHUDsHandler () {
		hudElements = FindObjectsOfType(typeof(HUD)) as HUD[];
	}
	
	// Update is called once per frame
	void Update () {

		// Applies at most one pending speed change per frame and notifies listeners once.
		if (newSpeed >= 0) {
			speed = newSpeed;
			newSpeed = -1;
			if (SpeedChanged != null)
				SpeedChanged(speed);
		}

		// MuteHandler sets 3, so the audio sources pause on the third Update after muting.
		if (pauseAudio > 0) {
			pauseAudio--;
			if (pauseAudio == 0) {
				PauseAudioSourcesHandler();
			}
		}
		
		HandleInput();
		
		#region XperiaPlayStream
		
		if (TitleScreen.isSonyXperia) {
			
			if (TitleScreen.isSlideOpen ()) {
				HandleXperiaInput();
				HandleHighlight();
			} else {
				// When the slide closes, this removes the outline and resets prevHighlightedRobot
				// so the outline is redrawn on reopening.
				if (xpHighlightedRobot && prevRobotMaterial) {
					RemoveHighlight(xpHighlightedRobot);
					xpHighlightedRobot = null;
					prevHighlightedRobot = -1;
				}
			}
		}
		
		if (pulseMaterial) {
			PulsateMaterial();
		}
		
		TitleScreen.SetOrientation();
	
		#endregion
		
		// Camera velocity step. x is clamped to sceneLimits and z is not. Both speeds decay by 0.8
		// each frame (1.0 becomes 0.8, 0.64, 0.51), so a push fades out in about 20 frames.
		Vector3 position = transform.position;
		position.x += currentTranslationSpeed;
		if (position.x < sceneLimits.xMin)
			position.x = sceneLimits.xMin;
		if (position.x > sceneLimits.xMax)
			position.x = sceneLimits.xMax;
		position.z += currentZoomSpeed;
		transform.position = position;
		currentTranslationSpeed *= 0.8f;
		currentZoomSpeed *= 0.8f;
        
        double elapsed;
        
		// Mobile ticks come from ElapsedTime in milliseconds, scaled by Time.timeScale and capped.
		// A 350 ms gap gives 0.35 s, which is clamped to 0.2.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			//on mobile devices we use much more accurate timers
			double currTimeStamp = ElapsedTime.getTime();
	        elapsed = (currTimeStamp - prevTimeStamp) / 1000.0 * Time.timeScale;
	        if (elapsed > maximumDeltaTime) 
				elapsed = maximumDeltaTime;
	        prevTimeStamp = currTimeStamp; 	
		} else {
	        elapsed = Time.deltaTime;
		}
		
		
		//field of view decreasing at load
		if (camera.fieldOfView > originalFOV) {
			if (!isLoading || Time.timeSinceLevelLoad > loadingScreenDelay) {
				camera.fieldOfView -= Time.deltaTime * (camera.fieldOfView - originalFOV + 2) * 1.2f; 
				if(camera.fieldOfView < originalFOV)
					camera.fieldOfView = originalFOV; 
			}
		}
		
		// Ticks are sent only after loading. Items, robots and audio objects must handle them,
		// this object's own UpdateHandler is optional, and inactive belts are skipped.
		if (!isLoading) {
			this.SendMessage("UpdateHandler", elapsed, SendMessageOptions.DontRequireReceiver);
			foreach (Transform item in itemList) { item.gameObject.SendMessage("UpdateHandler", elapsed); }
			foreach (Transform robot in robotList) { robot.gameObject.SendMessage("DrumTimerHandler", elapsed); }
			foreach (GameObject audio in levelAudios) { audio.SendMessage("AudioTimerHandler", elapsed); }

			//belt animation
			foreach(Transform belt in animatedBelts)
			{
				if (belt.gameObject.active) {
					belt.SendMessage("UpdateHandler", elapsed);
				}
			}
		}
	}
	
	/// <summary>
	/// Called by message. It pans only when the robot is more than 1.5 units away, setting the
	/// camera speed to 7% of the gap: 5 units gives 0.35, which then decays.
	/// </summary>
	void PanCameraToRobot (Transform robot) {
		Vector3 pos = robot.position;
		if (Mathf.Abs(pos.x - transform.position.x) > 1.5f) {
			currentTranslationSpeed = 0.07f * (pos.x - transform.position.x);
		}
	}


	/// <summary>
	/// Draws nothing during loading. Later calls draw over earlier ones, so HUDs sit at the bottom
	/// and the cut-scene overlay on top.
	/// </summary>
	void OnGUI () {

		if (isLoading)
			return;
		
		GUI.skin = defaultSkin;

		foreach (HUD hud in hudElements) {
			if (hud.enabled) {
				hud.DrawGUI();
			}
		}
		
		mainMenu.DrawHUD();

		// game progress bar...
		if (gameProgressBar)
			gameProgressBar.DrawGUI();
		
		mainMenu.DrawGUI();
		levelDoneMenu.DrawGUI();
		if (newRobotMenu.enabled) {
			newRobotMenu.DrawGUI();
		}

		if (cutSceneEndSong != null) {
			cutSceneEndSong.DrawGUI();
		}
	}
	
	/// <summary>
	/// Starts a flash on every GlobalLight gathered in Awake; Start calls this while loading.
	/// </summary>
	void LightningHandler () {
		foreach (GlobalLight light in sceneLights) {
			light.SendMessage("StartFlashHandler");
		}
	}
	
    /// <summary>
    /// Lets the camera pan to at least x = 2, finishes the end product, restores volume and starts
    /// the victory dance 0.1 s later.
    /// </summary>
    void LevelCompletedHandler() {
		if (sceneLimits.xMax < 2)
			sceneLimits.xMax = 2;
		if (endProduct != null)
			endProduct.SendMessage("FinishHandler");
		
        RestoreAllVolume();
        Invoke("UseRobotVictoryDanceHandler", 0.1f);
    }
	
	void UseRobotVictoryDanceHandler() {
	    foreach (Transform robot in robotList) { robot.SendMessage("UseVictoryDanceHandler"); }
	}
	
	/// <summary>
	/// On Android the back key arrives as Escape. Keyboard/gamepad mode is excluded here.
	/// </summary>
	public static void CheckExit()
	{
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape) && !TitleScreen.isSonyXperia)
		{
			ExitWithConfirm();
		}
	}
	
	/// <summary>
	/// Enables the ExitConfirmDialog on the main camera, adding one if none exists. It also sets
	/// the static visible flag that HandleXperiaInput checks.
	/// </summary>
	public static void ExitWithConfirm()
	{
		ExitConfirmDialog cdc = Camera.main.GetComponent<ExitConfirmDialog>();
		if (cdc) {
			cdc.enabled = true;
			ExitConfirmDialog.visible = true;
		} else {
			cdc = Camera.main.gameObject.AddComponent<ExitConfirmDialog>();
			ExitConfirmDialog.visible = true;
		}
	}
	
	/// <summary>
	/// On desktop, mouse button 0 acts as finger 0; on mobile, each touch is handled by its
	/// fingerId. A press may start a robot selection, a hold drags the robot, the menu or the
	/// scene, and a release ends the drag or reports a tap.
	/// </summary>
	void HandleInput() {
		bool moved = false;

		CheckExit();

		if (receiveInput)
		{
			if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
			{
				
				//mouse
				moved = true;
				if (Input.GetMouseButtonDown(0))
				{
					sceneDragged = false;
					CheckStartBotDrag(new Vector2(Input.mousePosition.x, Input.mousePosition.y), 0);
					ContinuousTouch(0,new Vector2(Input.mousePosition.x, Input.mousePosition.y),true);
				}
				else if (Input.GetMouseButton(0))
				{
					sceneDragged = true;
					if (selected.ContainsKey(0)) {
						this.BotDrag(new Vector2(Input.mousePosition.x, Input.mousePosition.y), 0);
					} else if (dragEnabled && !roboMenuDragged) {
						// Scales the Mouse X axis by 20 so it is comparable to a touch delta in
						// pixels.
						this.SceneDrag(Input.GetAxis("Mouse X")*20);
					}
					ContinuousTouch(0,new Vector2(Input.mousePosition.x, Input.mousePosition.y),true);
				}
				else if (Input.GetMouseButtonUp(0))
				{
					roboMenuDragged = false;
					EndBotDrag(0);
					ContinuousTouch(0,new Vector2(Input.mousePosition.x, Input.mousePosition.y),false);
				}
				else if(Input.GetKeyDown(KeyCode.Space) && Robot.lastTouched != null)
				{
					//space keypress touches the last touched object
					Robot.lastTouched.SendMessage("TouchedHandler");
				}
			} 
			else 
			{
				//touches
				foreach (Touch touch in Input.touches)
				{
					// A touch that ends with a selection goes through EndBotDrag. Otherwise it is
					// reported through ContinuousTouch.
					if (touch.phase == TouchPhase.Began) {
                        CheckStartBotDrag(touch.position, touch.fingerId);
						sceneDragged = false;
					} else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
						roboMenuDragged = false;
						if (selected.ContainsKey(touch.fingerId))
						{
							EndBotDrag(touch.fingerId);
						}
						else
						{
							// sceneDragged doubles as the continuous flag, so a touch that
							// followed a scene drag does not count as a single tap.
							ContinuousTouch(touch.fingerId,touch.position,sceneDragged);
						}
					} else if (touch.phase == TouchPhase.Moved) {
						moved = true;
						// While the robot menu is being dragged, moves go to BotDrag, which drags
						// the menu when the finger has no selection.
						if (selected.ContainsKey(touch.fingerId) || roboMenuDragged)
						{
							BotDrag(touch.position, touch.fingerId);
						}
						else
						{
							sceneDragged = true;
							SceneDrag(touch.deltaPosition.x);
						}
						ContinuousTouch(touch.fingerId,touch.position,true);
					}
				}
			}
			// When fingers hold robots but none moved, BotDrag is replayed with their last
			// positions. The robot's point is recomputed through the moved camera, so it keeps
			// pace with edge scrolling.
			if (!moved && selected.Count > 0)
			{
				foreach (KeyValuePair<int, Selection> selection in selected)
				{
					BotDrag(selection.Value.FingerPosition, selection.Key);
				}
			}
		}
	}
	
	/// <summary>
	/// Keyboard/gamepad mode: a highlight walks either the menu robots or the occupied slots, and
	/// button 0 or Space carries the highlighted robot to a slot chosen with the arrows. Runs only
	/// while input is on, the slide is open and no exit dialog is visible.
	/// </summary>
	void HandleXperiaInput() {

		if (receiveInput && TitleScreen.isSlideOpen() && !ExitConfirmDialog.visible)
		{
			// Records the index before this frame's keys change it, so HandleHighlight only
			// redraws when the index actually moves.
			if (xpHighlightedRobot != null){
				prevHighlightedRobot = highlightedRobot;
			}
			
			//j1b0 or space button press
			if (Input.GetKeyDown("joystick button 0") || Input.GetKeyDown(KeyCode.Space))
			{
				if (xpHighlightedRobot != null) {
					// A robot picked from the menu starts over the first empty slot; one picked
					// from a slot starts over its own slot.
					if (hlRobotMenu) {
						xpSelectedSlot = GetFirstAvailableSlotIndex();
					} else {
						xpSelectedSlot = highlightedRobot;
					}
					xpDragged = true;
					xpHighlightedRobot.SendMessage("StartDragHandler");
				}
			}
			
			//j1b0 held down or space held down
			if (Input.GetKey("joystick button 0") || Input.GetKey(KeyCode.Space))
			{
				// xpSelectedSlot is -1 when no slot was empty, and then nothing is dragged.
				if (xpDragged && xpHighlightedRobot != null && xpSelectedSlot >= 0) {
	                xpHighlightedRobot.SendMessage("DragHandler", new Vector3(xpSlotList[xpSelectedSlot].transform.position.x, 0.0f, xpHighlightedRobot.transform.localPosition.z));
	                this.SendMessage("RobotDraggedHandler", xpHighlightedRobot);

					Camera.main.SendMessage("PanCameraToRobot", xpHighlightedRobot.transform);
				}
			}
			
			//j1b0 or space button up
			if (Input.GetKeyUp("joystick button 0") || Input.GetKeyUp(KeyCode.Space))
			{
				if (xpHighlightedRobot != null && xpDragged)
				{
					bool isInSlot = false;
					int slotIndex = -1;
					 // Every slot is notified. The last slot that reports holding the robot
					 // becomes the new highlight index.
					 for (int x = 0; x < xpSlotList.Count; x++) {
                       xpSlotList[x].gameObject.SendMessage("EndBotDragHandler", xpHighlightedRobot);
						if (xpSlotList[x].ContainsBot(xpHighlightedRobot)){
							isInSlot = true;
							slotIndex = x;
						}
                    }
					
					// A robot left outside every slot goes back to the menu, and the highlight
					// moves to the menu.
					if (!isInSlot) {
						hlRobotMenu = true;
						xpHighlightedRobot.SendMessage("MoveToMenuHandler");
					} else {
						hlRobotMenu = false;
					}
					
					xpHighlightedRobot.SendMessage("EndDragHandler");
					xpDragged = false;
					
					//reset the highlighted robot
					if (slotIndex != -1){
						highlightedRobot = slotIndex;
					}
				}
			}
			
			//j1b1 or enter
			if (Input.GetKeyDown("joystick button 1") || Input.GetKeyDown(KeyCode.Return)) {
				if (xpHighlightedRobot) {
					Robot.lastTouched = xpHighlightedRobot.GetComponent<Robot>();
					Robot.lastTouched.SendMessage("TouchedHandler");
				}
			}
			
			// j1b2 or e
			if (Input.GetKeyUp("joystick button 2") || Input.GetKeyUp("e")) {
				SendMessage("TouchWithXperiaHandler", SendMessageOptions.DontRequireReceiver);
			}
			
			// j1b3 or backspace
			if (Input.GetKeyUp("joystick button 3") || Input.GetKeyUp(KeyCode.Backspace)) {
				if (xpHighlightedRobot && !hlRobotMenu) {
					xpHighlightedRobot.SendMessage("MoveToMenuHandler");
	                xpHighlightedRobot.SendMessage("EndDragHandler");
					xpDragged = false;
					hlRobotMenu = true;
					// Yields -1 when the robot is not in the menu list, which
					// SwitchHighlightedRobot treats as no highlight.
					highlightedRobot = roboMenu.Robots.IndexOf(xpHighlightedRobot.transform);
				}
			}
			
			//j2ycl1 - left key keyboard
			// Cycles through the slots when dragging a robot
			if (Input.GetKeyUp(KeyCode.LeftArrow)) {
				if (xpDragged) {
					// While carrying, left wraps around: with 4 slots, slot 0 goes to 3.
					int moveToSlot = xpSelectedSlot;
					moveToSlot--;
					if (moveToSlot < 0) {
						moveToSlot = xpSlotList.Count - 1; //last element
					}
					xpSelectedSlot = moveToSlot;
				} else {
				
					//make sure we have a target to go to (robot or slot)
					if (hlRobotMenu) {
						if (GetFirstAvailableMenuRobot() == -1) {
							hlRobotMenu = !hlRobotMenu;
						}
					} else {
						if (GetFirstOccupiedSlotIndex() == -1) {
							hlRobotMenu = !hlRobotMenu;
						}
					}
				
					//cycle the menu robots or selected slots
					if (hlRobotMenu) {
						// Steps back, wrapping to the last available menu robot or the last
						// occupied slot.
						highlightedRobot = GetPreviousAvailableMenuRobot(highlightedRobot);

						if (highlightedRobot == -1) {
							highlightedRobot = GetLastAvailableMenuRobot();
						}
					} else {
						highlightedRobot = GetPreviousOccupiedSlotIndex(highlightedRobot);
						if (highlightedRobot == -1) {
							highlightedRobot = GetLastOccupiedSlotIndex();
						}
					}
				}
			}
			
			//j2ycr1 - right key keyboard
			if (Input.GetKeyUp(KeyCode.RightArrow)) {
				if (xpDragged) { // cycling through the slots when dragging
					// Right wraps the other way: with 4 slots, slot 3 goes to 0.
					int moveToSlot = xpSelectedSlot;
					moveToSlot++;
					if (moveToSlot >= xpSlotList.Count) {
						moveToSlot = 0;
					}
					xpSelectedSlot = moveToSlot;
				} else {
					
					//make sure we have a target to go to (robot or slot)
					if (hlRobotMenu) {
						if (GetFirstAvailableMenuRobot() == -1) {
							hlRobotMenu = !hlRobotMenu;
						}
					} else {
						if (GetFirstOccupiedSlotIndex() == -1) {
							hlRobotMenu = !hlRobotMenu;
						}
					}
					
					//cycle the menu robots or selected slots
					if (hlRobotMenu) {
						highlightedRobot = GetNextAvailableMenuRobot(highlightedRobot);
	
						if (highlightedRobot == -1) {
							if (roboMenu.Robots.Count > 0) {
								highlightedRobot = GetFirstAvailableMenuRobot();
							} else {
								highlightedRobot = -1;
							}
						}
					} else {
						highlightedRobot = GetNextOccupiedSlotIndex(highlightedRobot);
	
						if (highlightedRobot == -1) {
							highlightedRobot = GetFirstOccupiedSlotIndex();
						}
					}
				}
			}
			
			//j2ycl2 - down key keyboard
			if (Input.GetKeyUp(KeyCode.DownArrow)) {
				// Down moves the highlight from the menu to the first occupied slot, but only when
				// no carry is in progress or starting.
				if (!xpDragged && !Input.GetKey("joystick button 0") && !Input.GetKey(KeyCode.Space)) {
					if (hlRobotMenu && GetFirstOccupiedSlotIndex() != -1) {
						hlRobotMenu = false;
						highlightedRobot = GetFirstOccupiedSlotIndex();

						//reset robot switching
						prevHighlightedRobot = -1;
					}
				}
			}
			
			//j2yc12 - up key keyboard
			if (Input.GetKeyUp(KeyCode.UpArrow)) {
				// Up during a carry cancels it: the robot returns to the menu and is touched.
				// Otherwise the highlight moves to the first menu robot.
				if (xpDragged) {
					xpHighlightedRobot.SendMessage("MoveToMenuHandler");
	                xpHighlightedRobot.SendMessage("EndDragHandler");
					xpHighlightedRobot.SendMessage("TouchedHandler");
					xpDragged = false;
					hlRobotMenu = true;
					highlightedRobot = roboMenu.Robots.IndexOf(xpHighlightedRobot.transform);
				} else {
					if (!hlRobotMenu && roboMenu.Robots.Count > 0) {
						hlRobotMenu = true;
						highlightedRobot = GetFirstAvailableMenuRobot();
						
						//reset robot switching
						prevHighlightedRobot = -1;
					}
				}
			}
			
			//pushing direction controls on sony xperia
			if (Input.GetKey(KeyCode.LeftShift)) {
				SceneDrag(10);
			} else if (Input.GetKey(KeyCode.RightShift)) {
				SceneDrag(-10);
			}
		}
	}
	
	void HandleHighlight() {
		if (prevHighlightedRobot != highlightedRobot) {
			SwitchHighlightedRobot();
		}
	}
	
	/// <summary>
	/// Removes the old outline, then outlines the robot at highlightedRobot, taken from the menu
	/// list or from the slot at that index.
	/// </summary>
	void SwitchHighlightedRobot() {
		if (xpHighlightedRobot) {
			RemoveHighlight(xpHighlightedRobot);
		}
		
		Transform nextRobot = null;
		if (hlRobotMenu) {
			//menu selection
			if (highlightedRobot != -1 && roboMenu.Robots.Count > 0) {
				nextRobot = roboMenu.Robots[highlightedRobot];
				if (nextRobot) {
					xpHighlightedRobot = nextRobot.gameObject;
					HighlightNewRobot();
				}
			} 
		} else {
			//slot selection - from xpSlotList
			if (highlightedRobot != -1) {
				Slot intendedSlot = xpSlotList[highlightedRobot];
				if (intendedSlot) {
					nextRobot = intendedSlot.GetBot();
					if (nextRobot) {
						xpHighlightedRobot = nextRobot.gameObject;
						HighlightNewRobot();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Puts the stored original back into material slot 0 and destroys the pulsing copy.
	/// </summary>
	void RemoveHighlight(GameObject prevRobot) {
		SkinnedMeshRenderer smr = prevRobot.GetComponentInChildren<SkinnedMeshRenderer>();
		if (smr) {
			Material[] prevMaterials = smr.materials;
			prevMaterials[0] = prevRobotMaterial;
			smr.materials = prevMaterials;
			Destroy(pulseMaterial);
			pulseMaterial = null;
		}
	}
	
	/// <summary>
	/// Copies material 0 and keeps the original in prevRobotMaterial. If the outline shader loaded,
	/// it swaps in the white, non-shiny copy and hands it to PulsateMaterial through pulseMaterial.
	/// </summary>
	void HighlightNewRobot() {
		SkinnedMeshRenderer nSmr = xpHighlightedRobot.GetComponentInChildren<SkinnedMeshRenderer>();
		if (nSmr) {
			Material tMat = nSmr.materials[0];
			if (tMat) {
				Material mat = new Material(tMat);
				prevRobotMaterial = tMat;
				
				if (outlineShader) {
					mat.shader = outlineShader;
					mat.SetColor("_SpecColor", Color.white);
					mat.SetColor("_Color", Color.white);
					mat.SetColor("_ReflectColor", Color.white);
					mat.SetFloat("_Shininess", 0.0f);
					
					Material[] materials = nSmr.materials;
					materials[0] = mat;
					nSmr.materials = materials;
					pulseMaterial = mat;
				}
			}
		}
	}
	
	/// <summary>
	/// Ping-pongs the highlight between dark grey and white. pulseTime moves 1.5 per second and
	/// reverses past 0 or 1, so each sweep takes about 0.67 s.
	/// </summary>
	void PulsateMaterial() {
		if (pulseMaterial) {
			pulseTime = pulsePhase ? pulseTime + Time.deltaTime * pulseSpeed : pulseTime - Time.deltaTime * pulseSpeed;
			if (pulseTime > 1 || pulseTime < 0) {
				pulsePhase = !pulsePhase;
			}
			pulseTime = Mathf.Clamp01(pulseTime);
			
			pulseColor = Color.Lerp(pulseOneColor, pulseTwoColor, pulseTime);
			pulseMaterial.SetColor("_SpecColor", pulseColor);
			pulseMaterial.SetColor("_Color", pulseColor);
			pulseMaterial.SetColor("_ReflectColor", pulseColor);
		}
	}
	
	/// <summary>
	/// Returns the first occupied slot after currentIndex, or -1; it does not wrap.
	/// </summary>
	int GetNextOccupiedSlotIndex(int currentIndex) {
		int nextIndex = -1;

		for (int i = currentIndex + 1; i < xpSlotList.Count; i++) {
			if (xpSlotList[i] != null && xpSlotList[i].ContainsBot()) {
				if (nextIndex == -1) {
					nextIndex = i;
				} else if (i < nextIndex) {
					nextIndex = i;
				}
			}
		}
		
		return nextIndex;
	}
	
	/// <summary>
	/// On boss levels, skips menu robots whose SkinnedMeshRenderer is missing or disabled.
	/// Elsewhere it returns the next index, or -1 past the end: with 2 robots and current 1, the
	/// result is -1.
	/// </summary>
	int GetNextAvailableMenuRobot(int currentIndex) {
		int nextIndex = -1;
		
		if (IsBossLevel) {
			for (int i = currentIndex + 1; i < roboMenu.Robots.Count; i++) {
				SkinnedMeshRenderer renderer = roboMenu.Robots[i].GetComponentInChildren<SkinnedMeshRenderer>();
				if (renderer) {
					if (renderer.enabled) {
						return i;
					}
				}
			}
		} else {
			//normal level
			nextIndex = currentIndex + 1;
			if (nextIndex > roboMenu.Robots.Count - 1)
				return -1;
		}
		
		return nextIndex;
	}
	
	/// <summary>
	/// Works like GetNextAvailableMenuRobot going down; current 0 gives -1.
	/// </summary>
	int GetPreviousAvailableMenuRobot(int currentIndex) {
		int previousIndex = -1;
		
		if (IsBossLevel) {
			if(currentIndex - 1 < 0) {
				return -1;
			}

			for (int i = currentIndex - 1; i >= 0; i--) {
				SkinnedMeshRenderer renderer = roboMenu.Robots[i].GetComponentInChildren<SkinnedMeshRenderer>();
				if (renderer) {
					if (renderer.enabled) {
						return i;
					}
				}
			}
		} else {
			previousIndex = currentIndex - 1;
			if (previousIndex < 0)
				return -1;
		}
		
		return previousIndex;
	}
	
	/// <summary>
	/// Scans below currentIndex and keeps the last match, which is the nearest occupied slot to the
	/// left. With slots 0 and 2 occupied, current 3 gives 2 and current 0 gives -1.
	/// </summary>
	int GetPreviousOccupiedSlotIndex(int currentIndex) {
		int previousIndex = -1;
		for (int i = 0; i < currentIndex; i++) {
			if (xpSlotList[i].ContainsBot()) {
				previousIndex = i;
			}
		}
		return previousIndex;
	}
	
	/// <summary>
	/// On boss levels, returns the first robot with an enabled SkinnedMeshRenderer; elsewhere
	/// returns 0 for any non-empty menu.
	/// </summary>
	int GetFirstAvailableMenuRobot() {
		if (IsBossLevel) {
			for (int i = 0; i < roboMenu.Robots.Count; i++) {
				SkinnedMeshRenderer renderer = roboMenu.Robots[i].GetComponentInChildren<SkinnedMeshRenderer>();
				if (renderer) {
					if (renderer.enabled) {
						return i;
					}
				}
			}
		} else if (roboMenu.Robots.Count > 0) {
			return 0;
		}
		return -1;
	}
	
	/// <summary>
	/// Uses the same boss-level visibility rule as GetFirstAvailableMenuRobot, scanning from the
	/// end.
	/// </summary>
	int GetLastAvailableMenuRobot() {
		if (IsBossLevel) {
			for (int i = roboMenu.Robots.Count - 1; i >= 0; i--) {
				SkinnedMeshRenderer renderer = roboMenu.Robots[i].GetComponentInChildren<SkinnedMeshRenderer>();
				if (renderer) {
					if (renderer.enabled) {
						return i;
					}
				}
			}
		} else if (roboMenu.Robots.Count > 0) {
			return roboMenu.Robots.Count - 1;
		}
		return -1;
	}
	
	int GetFirstOccupiedSlotIndex() {
		for (int i = 0; i < xpSlotList.Count; i++) {
			if (xpSlotList[i].ContainsBot()) {
				return i;
			}
		}
		return -1;
	}
	
	int GetLastOccupiedSlotIndex() {
		for (int i = xpSlotList.Count - 1; i >= 0; i--) {
			if (xpSlotList[i].ContainsBot()) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Returns the first empty slot, which is where a robot picked from the menu starts.
	/// </summary>
	int GetFirstAvailableSlotIndex() {
		for (int i = 0; i < xpSlotList.Count; i++) {
			if (!xpSlotList[i].ContainsBot()) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Starts a selection when the ray, which ignores layer 10, hits a robot in robotList that has
	/// an Animation component. Hitting an ItemPlatform instead marks a robot-menu drag. A finger
	/// that already has a selection is ignored.
	/// </summary>
	void CheckStartBotDrag(Vector2 position, int fingerId) {
		if (!selected.ContainsKey(fingerId)) {
			Ray ray = camera.ScreenPointToRay (position);
			RaycastHit hit;
			int layerMask = ~(1 << 10);
			if (Physics.Raycast(ray, out hit, 1000, layerMask)) {
				GameObject robot = hit.collider.gameObject;
				if (robot != null && robot.animation != null && robotList.Contains(robot.transform)) {
					// Plane(forward, -z) holds every point whose z equals the robot's. Offset is
					// the robot position minus the ray's point on that plane, which lets BotDrag
					// keep the grab point fixed.
					Vector3 normal = Vector3.forward;
					Plane plane = new Plane(normal, -robot.transform.position.z);
					float distance = 0f;
					plane.Raycast(ray, out distance);
					Vector3 offset = robot.transform.position - ray.GetPoint(distance);
					selected[fingerId] = new Selection() {Robot = robot, FingerPosition = position, InitialFingerPosition = position, Offset = offset};
				} else {
					if (hit.collider.tag == "ItemPlatform") {
						roboMenuDragged = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Sends StartDragHandler at most once per selection.
	/// </summary>
	void StartRobotDrag (int fingerId) {
		Selection selection;
		if (selected.TryGetValue(fingerId, out selection)) {
			if (!selection.Dragging)
			{
				selection.Robot.SendMessage("StartDragHandler");
				selection.Dragging = true;
			}
		}
	}
	
	/// <summary>
	/// Raycasts the screen point with no distance or layer limit and reports the hit to this
	/// object. When continuous is false, it also sends SingleTouchHandler to both the hit object
	/// and this object.
	/// </summary>
	void ContinuousTouch (int fingerId, Vector2 touchPosition, bool continuous) {
		Ray ray = Camera.mainCamera.ScreenPointToRay (new Vector3(touchPosition.x, touchPosition.y));
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit)) {
			this.SendMessage("ContinuousTouchHandler", hit.collider.transform, SendMessageOptions.DontRequireReceiver);
			if (!continuous) {
				hit.collider.gameObject.SendMessage("SingleTouchHandler", SendMessageOptions.DontRequireReceiver);
				this.SendMessage("SingleTouchHandler", hit.collider.transform, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Finishes a selection; unknown finger ids do nothing. A dragged robot is offered to every
	/// slot and sent back to the menu if no slot holds it. A robot that never passed the threshold
	/// gets TouchedHandler as a tap. The selection is removed either way.
	/// </summary>
	void EndBotDrag (int fingerId) {
		Selection selection;
		if (selected.TryGetValue(fingerId, out selection)) {
			GameObject robot = selection.Robot;
			bool isInSlot = false;
			bool robotWasDragged = draggedRobots.Contains(robot);
			if (robotWasDragged) {
				foreach (Transform slot in slotList) {
	                slot.SendMessage("EndBotDragHandler", robot);
					Slot slotComponent = slot.GetComponent<Slot>();
					if (slotComponent.ContainsBot(robot))
					{
						isInSlot = true;
					}
	            }
				if (!isInSlot) {
	                robot.SendMessage("MoveToMenuHandler");
				}
				
	            robot.SendMessage("EndDragHandler");
			}
			
			//send touched message if not dragged
			if (!robotWasDragged) {
				robot.SendMessage("TouchedHandler");
			} else {
				draggedRobots.Remove(robot);
			}
			
			selected.Remove(fingerId);
		}
	}
	
	/// <summary>
	/// With a selection, this moves the robot once the finger is past dragThresholdSqr from where
	/// it went down. Without a selection, it drags the robot menu when the ray hits the menu's
	/// collider.
	/// </summary>
	void BotDrag (Vector2 position, int fingerId) {
		Ray ray = camera.ScreenPointToRay(position);
		
		Selection selection;
		if (selected.TryGetValue(fingerId, out selection)) {
			if ((selection.InitialFingerPosition - position).sqrMagnitude > dragThresholdSqr)
			{
				//draggin a robot
				GameObject robot = selection.Robot;
				Plane plane = new Plane(Vector3.forward, -robot.transform.position.z);
				float distance = 0f;
				if (plane.Raycast(ray, out distance))
				{
					bool initDrag = false;
					// The drag start is signalled on the first accepted move: the robot is not yet
					// in draggedRobots and the finger moved since the last accepted position.
					if (!draggedRobots.Contains(robot) && (selection.FingerPosition - position).sqrMagnitude > 0.001f)
					{
						//initial drag
						initDrag = true;
						robot.SendMessage("StartDragHandler");
					}
					
					Vector3 point = ray.GetPoint(distance);
					// Re-applies the grab offset so the same point of the robot stays under the
					// finger.
					point += selection.Offset;
					
					bool isInRoboMenu = false;
					if (roboMenu != null)
						isInRoboMenu = roboMenu.IsInMenu(point);
					
					// Points inside the menu are not clamped. Outside it, x stays within
					// sceneLimits widened by robotLimitOffsets and y within sceneLimits; for
					// example, x = 20 becomes 16.
					if (!isInRoboMenu)
					{
						//limit editing area
						if(point.x < sceneLimits.xMin + robotLimitOffsets.x) 
							point.x = sceneLimits.xMin + robotLimitOffsets.x;
						if (point.x > sceneLimits.xMax + robotLimitOffsets.y) 
							point.x = sceneLimits.xMax + robotLimitOffsets.y;
						if (point.y < sceneLimits.yMin)
							point.y = sceneLimits.yMin;
						if (point.y > sceneLimits.yMax)
							point.y = sceneLimits.yMax;
					}

					//dragging around on the scene
					robot.SendMessage("DragHandler", new Vector3(point.x, point.y, robot.transform.localPosition.z));
					
					//moving camera when dragging at screen edges
					#region dragging at screen edges
					if (!isInRoboMenu && Robot.ShouldDragBeEnabled(robot.transform))
					{						
						// The edge zones add up. On a 1000 px screen, x below 130 adds 0.012 +
						// 0.005 = 0.017 to the camera speed per frame, and 130 to 230 adds 0.005.
						// The right edge mirrors this.
						if (position.x < screenMargin * Screen.width)
						{
							currentTranslationSpeed -= edgeScrollSpeedFast / Screen.width;
						
						}
						if (position.x > Screen.width - screenMargin * Screen.width)
						{
							currentTranslationSpeed += edgeScrollSpeedFast / Screen.width;
						}
						
						if (position.x < screenMarginWide * Screen.width)
						{
							currentTranslationSpeed -= edgeScrollSpeedSlow / Screen.width;
						
						}
						if (position.x > Screen.width - screenMarginWide * Screen.width)
						{
							currentTranslationSpeed += edgeScrollSpeedSlow / Screen.width;
						}
					}
					
					#endregion
					
					if (Robot.ShouldDragBeEnabled(robot.transform))
					{
						this.SendMessage("RobotDraggedHandler", robot);
					}
					
					if (initDrag)
					{
						// Recording the robot here makes EndBotDrag treat the release as a drop.
						// SlotHandler receives -1 on the first move of each drag.
						draggedRobots.Add(robot);
						robot.SendMessage("SlotHandler", -1);

					}
					// Only accepted moves update FingerPosition, which HandleInput's replay loop
					// reuses.
					selection.FingerPosition = position;
				}
			}
		} else {
			RaycastHit hit;
			if (roboMenu.MenuCollider.Raycast(ray, out hit, 1000)) {
				roboMenu.MenuDraggedHandler (hit.point);
			}
		}
	}
	
	/// <summary>
	/// Converts a pixel delta into camera speed: 100 px on a 1000 px screen subtracts 0.15.
	/// Positive deltas move the camera toward lower x.
	/// </summary>
	void SceneDrag (float delta)
	{
		float move = delta * (scrollSpeed / Screen.width);
		currentTranslationSpeed -= move;
	}

	/// <summary>
	/// A second call does nothing. The stored time scale lets UnPause restore it, so a 0.5 comes
	/// back as 0.5.
	/// </summary>
	void Pause () {
		if (paused)
			return;
		storedTimeScale = Time.timeScale;
		Time.timeScale = 0f;
		paused = true;
		DisableInput();
	}

	/// <summary>
	/// Resets prevTimeStamp so the first mobile tick after the pause does not count the paused
	/// time.
	/// </summary>
	void UnPause () {
		if (!paused)
			return;
		Time.timeScale = storedTimeScale;
		paused = false;
		prevTimeStamp = ElapsedTime.getTime();
        EnableInput();
	}

	public void EnableInput () {
		receiveInput = true;
	}

	/// <summary>
	/// Ends every selection. The keys are copied first because EndBotDrag removes entries, and
	/// removing them while enumerating the dictionary would throw.
	/// </summary>
	public void DisableInput () {
		receiveInput = false;
		List<int> fingerIds = new List<int>();
		foreach (int finger in selected.Keys) {
			fingerIds.Add(finger);
		}
		foreach (int finger in fingerIds) {
			EndBotDrag(finger);
		}
	}

	/// <summary>
	/// Silences the listener immediately and records the time. PauseAudioSourcesHandler pauses the
	/// sources three frames later.
	/// </summary>
	private void MuteHandler() {
		pauseAudio = 3;
		AudioListener.volume = 0;
		audioMuteTime = ElapsedTime.getTime();
	}

	private void PauseAudioSourcesHandler()	{
		mutedAudioSources.Clear();
		foreach (AudioSource source in FindObjectsOfType(typeof(AudioSource)) as AudioSource[]) {
			if (source.isPlaying) {
				mutedAudioSources.Add(source);
				source.Pause();
				// Rewinds each source by the seconds since MuteHandler, so 60 ms later it moves
				// back 0.06 s. Resuming then picks up where muting began.
				source.time -= (float)((ElapsedTime.getTime() - audioMuteTime) / 1000.0);
			}
		}
	}

	/// <summary>
	/// Restarts only the sources paused by the last PauseAudioSourcesHandler, and stops a countdown
	/// that has not yet reached it.
	/// </summary>
	private void UnmuteHandler() {
		pauseAudio = 0;
		AudioListener.volume = 1;
		foreach (AudioSource source in mutedAudioSources) {
			source.Play();
		}
		mutedAudioSources.Clear();
	}

	public bool IsRobotSelected(GameObject robot) {
		foreach (KeyValuePair<int, Selection> pair in selected)
		{
			if (pair.Value.Robot == robot)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Stores the message in a static field.
	/// </summary>
	public static void Error (string error) {
		debugMessage = error;
	}
	
	/// <summary>
	/// Orders slots by ascending world x; equal x compares as equal.
	/// </summary>
	class TransformComparer : IComparer<Slot> {
		public int Compare (Slot a, Slot b) {
			if (a.transform.position.x > b.transform.position.x) {
				return 1;
			} else if (a.transform.position.x < b.transform.position.x) {
				return -1;
			}
			return 0;
		}
	}
	
	/// <summary>
	/// Draws the label in black at all eight 1-pixel offsets around r, walking the ring, then
	/// restores GUI.color. Rect is a struct, so the caller's rect is unchanged.
	/// </summary>
	public static void drawBlackTextOutLinesForLabel(string currentText, Rect r, GUIStyle style){
		Color prevColour = GUI.color;
		GUI.color = Color.black;
		int textOffset = 1;
		r.x -= textOffset;
		r.y -= textOffset;
		GUI.Label (r, currentText, style);
		r.x += textOffset;
		GUI.Label (r, currentText, style);
		r.x += textOffset;
		GUI.Label (r, currentText, style);
		r.y += textOffset;
		GUI.Label (r, currentText, style);
		r.y += textOffset;
		GUI.Label (r, currentText, style);
		r.x -= textOffset;
		GUI.Label (r, currentText, style);
		r.x -= textOffset;
		GUI.Label (r, currentText, style);
		r.y -= textOffset;
		GUI.Label (r, currentText, style);
		GUI.color = prevColour;
	}
	
	/// <summary>
	/// Darkens the whole screen with the black texture at 25% alpha, then restores GUI.color.
	/// </summary>
	public static void drawMenuAlphaBG() {
		Color tempAlpha = GUI.color;
		GUI.color = menuBGColor;		
		GUI.DrawTexture (new Rect(0,0,Screen.width,Screen.height), blackTexture, ScaleMode.StretchToFill);
		GUI.color = tempAlpha;
	}
	
	/// <summary>
	/// Fits the 960×640 image by screen height. If that leaves it narrower than the screen, it
	/// scales by width instead and anchors the image to the bottom, cropping the top. Otherwise it
	/// is centred and the sides are cropped.
	/// </summary>
	public static void drawBGImage(Texture2D background) {
		float scale = Screen.height / CutScene.referenceResolution.y;
		float textureWidth = 960 * scale;
		float textureHeight = 640 * scale;
		if (textureWidth < Screen.width) {
			scale = Screen.width / CutScene.referenceResolution.x;
			textureWidth = 960 * scale;
			textureHeight = 640 * scale;
			GUI.DrawTexture (new Rect(Screen.width * 0.5f - textureWidth * 0.5f, Screen.height - textureHeight, textureWidth, textureHeight), background);
		} else {		
			GUI.DrawTexture (new Rect(Screen.width * 0.5f - textureWidth * 0.5f, Screen.height * 0.5f - textureHeight * 0.5f, textureWidth, textureHeight), background);
		}
	}
	
}
