/*
 * Runs one drumming robot: it steps through a pattern string of hits ('o', 'x'), rests ('-') and
 * sub-beat digits on a timer, plays sounds through its slot, and scores the player's taps.
 * DrumTimerHandler advances two counters: referenceBeat, the shared clock, and currentBeat, the
 * robot's own position, which can fall out of step while sleeping. CheckVictoryHandler rebuilds
 * this robot's entries in two static sets shared by all robots: correctly placed, and correct mood
 * or enough taps. IsInProperPlace and ShouldDragBeEnabled read those sets, and they feed dance
 * animation, drag locking and level success. Most input arrives as Unity messages such as
 * TouchedHandler, SlotHandler and the drag handlers, which then call the victory check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

public class Robot : MonoBehaviour
{
	/// <summary>
	/// Raised with referenceBeat each time the shared clock moves to a new whole beat (not on
	/// sub-beats).
	/// </summary>
	public delegate void NextBeatEventHandler(int beatIdx);
	public event NextBeatEventHandler NextBeat;
	
	/// <summary>
	/// Static, so listeners hear tap progress from every robot; arguments are the current correct
	/// count and the target.
	/// </summary>
	public delegate void TapDelegate(int currentTaps, int maxTaps);
	public static event TapDelegate TapEvent;
	
	public List<Transform> drumAnimationRootBones = new List<Transform>();
	
	public List<RobotMood> moods = new List<RobotMood>();
	public AnimationClip drummingAnimation;
	[HideInInspector]
	public int currentMoodIdx;
	public bool noTap = false;
	public bool autoSync = false;
	public bool noMove = false;
	
	public List<RobotTypes> incompatibleRobots = new List<RobotTypes>();
	public List<RobotTypes> dependentRobots = new List<RobotTypes>();
	public List<RobotTypes> lovedRobots = new List<RobotTypes>();
	public List<string> drummingPatterns = new List<string>();
	
	public List<RobotWinningConditions> winningConditions = new List<RobotWinningConditions>();
	
	public AudioClip percussion;
	public int tapMsucAccyracy = 2;
	public float audioVolume = 1.0f;
	public float audioSuppressMultiplier = 1.0f;
	
	/// <summary>
	/// Overrides the computed goalBeats in ResetDrumming whenever it is positive.
	/// </summary>
	public int tapTapNeededTaps = -1;
	
	public List<RobotVictoryDance> victoryDances = new List<RobotVictoryDance>();
	
	public bool backup = false;
	public Material backupMaterial = null;
	/// <summary>
	/// Robot's own pattern position; in msucMode it holds still while sleeping, so it can differ
	/// from referenceBeat.
	/// </summary>
	private int currentBeat = 0;
	/// <summary>
	/// Shared clock position, advanced on every whole beat whatever the sleep state.
	/// </summary>
	private int referenceBeat = 0;
	/// <summary>
	/// Counts ticks spent inside a digit beat; reset to 0 when the pattern moves on.
	/// </summary>
	private int currentSubBeat = 0;

	private int nextMoodIdx;
	private double drummingTimer;
	/// <summary>
	/// Length of the current tick; shortened on digit beats and restored to defaultDrummingLimit
	/// otherwise.
	/// </summary>
	private double drummingLimit;
	private const float drummingSpeed = 1;
	private double defaultDrummingLimit;
	private int slotId = -1;
	private GameObject[] goalMeters;
	/// <summary>
	/// Number of touches still needed to repair; set to 3 or 4 by BrokenHandler.
	/// </summary>
	private int broken;
	private float fixDelayAfterBroken = 1.5f;
	private float lastFixTime;
	private RoboMenu roboMenu;
	private Transform wrench;
	public Transform wrenchPrefab;
	private static Material wrenchMaterial;
	/// <summary>
	/// Shared by every robot; UpdateRobots copies its colour onto the one shared wrench material.
	/// </summary>
	private static Blink blinkWrench = new Blink(15.0f, 1.0f, new Color (0f, 0f, 0f, 1f));
	private float beamFlashTime;
	private int correctBeats;
	/// <summary>
	/// Number of correct taps needed; correctBeats == goalBeats means the tap goal is met.
	/// </summary>
	private int goalBeats = 3;
	private bool sleeping;
	public static bool allowChangeSpeed = true;
	private bool electrified;
	public float speedMultiplier = 1f;
	public bool msucMode = false;
	private List<Transform> electrics = new List<Transform>();
	
	private RobotCrazy robotCrazy;
	private RobotFear robotFear;
	private Transform lastSlot;
	
	/// <summary>
	/// Static sets shared by all robots; a robot is "in proper place" only when it is in both.
	/// </summary>
	private static HashSet<Transform> properlyPlacedRobots = new HashSet<Transform>();
	private static HashSet<Transform> properMoodRobots = new HashSet<Transform>();
	
	private const float disableTappingDuration = 2.0f;
	/// <summary>
	/// Time.time before which TouchedHandler does not call Drum after the goal is reached or
	/// success is forced.
	/// </summary>
	private float disableTappingUntil = 0;
	
	private string danceAnimationName = "dance";
	
	private static HashSet<Transform> noMoveBots = new HashSet<Transform>();
	
	private Transform backupRobot;
	/// <summary>
	/// True while drummingTimer has been pushed forward by half a tick to line up a late wake-up;
	/// CheckCorrectSlot denies proper mood while set.
	/// </summary>
	private bool halfBeat;
	private int tutorialTries = 0;
	/// <summary>
	/// Set by a scored tap so the next timed hit plays at least at 0.3 strength.
	/// </summary>
	private bool nextHitIsProper;
	/// <summary>
	/// Start delay of the last timed hit; TouchedHandler compares drummingTimer against it to
	/// accept a slightly late tap.
	/// </summary>
	private double currentAudioOffset;
	private float lastTouchTime;
	
	public int CurrentBeatIndex {
		get {
			return referenceBeat;
		}
		// Setting moves both counters together, putting the robot back in step.
		set {
			currentBeat = value;
			referenceBeat = value;
		}
	}
	
	public bool IsInSlot {
		get {
			return slotId >= 0;
		}
	}
	
	public Transform LastSlot {
		get {
			return lastSlot;
		}
	}
	
	public bool IsSleeping {
		get {
			return sleeping;
		}
	}
	
	public bool IsElectrified {
		get {
			return electrified;
		}
	}
	
	public static int NumProperRobots {
		get {
			return properMoodRobots.Count;
		}
	}
	
	public bool IsBroken {
		get {
			return broken > 0;
		}
	}

	// Use this for initialization
	void Start () {
		// msucMode is on only when both listen-tap flags are set, and it decides how
		// TouchedHandler treats taps.
		if (GameplayTests.tapModeListen && GameplayTests.msucTap) {
			msucMode = true;
		} else {
			msucMode = false;
		}
		
		currentBeat = 0;
		referenceBeat = 0;
		
		// ResetDrumming needs the current mood's pattern, so moods and currentMoodIdx must already
		// hold valid values.
		ResetDrumming();
		
		// A backup robot stays hidden, on layer 10 and with its animation stopped, until
		// UseBackupHandlerDelayed reveals it.
		if (backup) {
			foreach (Renderer renderer in GetComponentsInChildren<Renderer>()) {
				renderer.enabled = false;
			}
			
			gameObject.layer = 10;
		} else {
			// A visible robot finds its backup as the hidden robot that shares its percussion
			// clip; if several match, the last in robotList wins.
			foreach (Transform robot in Robofonics.robotList) {
				Robot otherRobot = robot.GetComponent<Robot>();
				if (otherRobot.backup && otherRobot.percussion == percussion) backupRobot = otherRobot.transform;
			}
		}
		
		roboMenu = Camera.main.gameObject.GetComponent<RoboMenu>();
		
		nextMoodIdx = currentMoodIdx;
		ApplyCurrentMood();
		
		if (noMove) {
			noMoveBots.Add(transform);
		}
		
		// In msucMode a robot without autoSync starts asleep, so currentBeat waits until a tap
		// wakes it.
		if (!autoSync && msucMode) {
			sleeping = true;
		}
		if (drummingAnimation == null) drummingAnimation = animation.GetClip("drum");
		if (animation.GetClip(drummingAnimation.name) == null) animation.AddClip(drummingAnimation, drummingAnimation.name);
		
		if (animation != null) {
			// Layers sort the blending: idle and dance at 1, drumming at 2 limited to the listed
			// bones, other dance clips at 3, grab at 14.
			animation["idle"].layer = 1;
			animation[drummingAnimation.name].layer = 2;
			animation[drummingAnimation.name].speed = 1;
			
			foreach (Transform bone in drumAnimationRootBones) {
				animation[drummingAnimation.name].AddMixingTransform(bone);
			}
			
			foreach (AnimationState state in animation) {
				if (state.name.Contains("dance")) {
					state.layer = 3;
					state.speed = 1;
					state.normalizedTime = 0f;
				}
			}

			animation["dance"].layer = 1;
			animation["dance"].normalizedTime = UnityEngine.Random.value;
			animation["idle"].normalizedTime = UnityEngine.Random.value;
			
			animation["broken"].layer = 1;
			
			// In listen mode the broken clip is frozen on its last frame at weight 0;
			// TakeDamageHandler then raises that weight as a damage meter.
			if (GameplayTests.tapModeListen)
			{
				animation["broken"].layer = 9;
				animation["broken"].speed = 0;
				animation["broken"].normalizedTime = 1;
				animation["broken"].wrapMode = WrapMode.Loop;
				animation["broken"].weight = 0;
			}
			
			if (animation.GetClip("grab"))
			{
				animation["grab"].layer = 14;
			}
			
			if (animation.GetClip("stretch"))
			{
				// Additive stretch frozen near its end; DragHandler blends it in by weight instead
				// of playing it.
				animation["stretch"].blendMode = AnimationBlendMode.Additive;
				animation["stretch"].layer = 8;
				animation["stretch"].speed = 0;
				animation["stretch"].normalizedTime = 0.99f;
			}
			
		} else {
			Robofonics.Error("No animation for robot " + gameObject.name);
		}
		
		if (backup) animation.Stop();
		
		CheckVictoryHandler();
	}
	
	void Awake() {
		// These sets are static, so clearing them here empties them for every robot, not just this
		// one.
		properlyPlacedRobots.Clear();
		properMoodRobots.Clear();
		noMoveBots.Clear();
		if (backup) {
			foreach (ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>()) {
				emitter.emit = false;
			}
		} else {
			foreach (ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>()) {
				emitter.emit = true;
			}
		}
		// The first beat falls after two tick lengths, because the timer starts at minus one tick.
		drummingLimit = Item.beltDefaultSpeed / 2;
		defaultDrummingLimit = drummingLimit;
		drummingTimer = -drummingLimit;
		goalMeters = GameObject.FindGameObjectsWithTag("GoalMeter");
		
		if (wrenchPrefab != null) {
			wrench = (Transform) Instantiate(wrenchPrefab);
			wrench.parent = transform;
			wrench.localPosition = new Vector3(0.0f, renderer.bounds.size.y * 0.5f, 0.0f);
			if (wrenchMaterial == null) {
				Renderer wrenchRenderer = wrench.GetComponentInChildren<Renderer>();
				wrenchMaterial = wrenchRenderer.sharedMaterial;
				if (!GameplayTests.tapModeListen) blinkWrench.StartBlink();
			}
			
			wrench.gameObject.SetActiveRecursively(false);
		}
		
		// Robots without a victorydance clip get 8 lightning children built from prefab numbers
		// (n+1)%4+1, giving 2,3,4,1,2,3,4,1; ElectricHandler switches them on.
		if (animation.GetClip("victorydance") == null) {
			for (int n = 0; n < 8; ++n) {
				int it = (n+1)%4+1;
				GameObject clone;
				clone = Instantiate(Resources.Load("Prefabs/Lightning" + it)) as GameObject;
				electrics.Add(clone.transform);
				clone.active = false;
				clone.transform.parent = transform;
			}
		}
		if (!noMove) {
			robotCrazy = gameObject.AddComponent<RobotCrazy>();
		}
		robotFear = gameObject.AddComponent<RobotFear>();
	}
	
	/// <summary>
	/// Returns 1 below the level threshold; above it the value grows with level index. Example:
	/// loadedLevel 41 gives 20-18=2, (2+14.66667)*0.6=10, 10^1.3*0.42≈8.38, ceiling 9, so
	/// 9/8=1.125.
	/// </summary>
	public static float CalculateLevelDifficultyMultiplier() {
		float it = 8.0f;
		if (Application.loadedLevel-21 >= 20) {
			it = (Application.loadedLevel-21) - 18;
			it = (it + 14.66667f) * 0.6f;
			it = Mathf.Ceil(Mathf.Pow(it, 1.3f) * 0.42f);
		}
		return it / 8.0f;
	}
	
	public void ResetDrumming() {
		ResetProperSlots();

		// Hit count times repeats that fill 32 steps. Example "o-x-": splitting on o and x gives 3
		// pieces, so 2 hits; 32/4=8 repeats makes 16, which the low-level clamp cuts to 12.
		goalBeats = (GetDrummingPattern().Split(new char[]{'o', 'x'}).Length - 1) * Mathf.Clamp(32/GetDrummingPattern().Length, 1, 32);
		if (Application.loadedLevel-21 >= 20) {
			float it = CalculateLevelDifficultyMultiplier();
			goalBeats = (int)(goalBeats * it);
			goalBeats = Mathf.Clamp(goalBeats, 2, 60);
		} else {
			goalBeats = Mathf.Clamp(goalBeats, 2, 12);
		}
		
		if (tapTapNeededTaps > 0) goalBeats = tapTapNeededTaps;
		
		correctBeats = 0;		
		if (noTap) correctBeats = goalBeats;
		
		StopAudioHandler();
		currentBeat = referenceBeat;
		
		
		
		// msucMode robots without autoSync start at a random hit position and asleep, so the
		// player has to tap them into step.
		if (!autoSync && msucMode) {
			string drummingPattern = GetDrummingPattern();
			currentBeat = UnityEngine.Random.Range(0, drummingPattern.Length-1);
			int newRef = FindNextBeat(drummingPattern, currentBeat);
			if (newRef != -1) {
				currentBeat = newRef;
			} else {
				Debug.Log("ERROR SHOULD NOT HAPPEN, Robot.cs newRef == -1");
			}
		}
		
		if (!autoSync && msucMode) sleeping = true;
	}
	
	/// <summary>
	/// An effectively unreachable goal (int.MaxValue) keeps solo drumming open; a pending half-tick
	/// shift is undone before both counters go back to 0.
	/// </summary>
	public void ResetDrummingForSolo() {
		ResetProperSlots();
		
		disableTappingUntil = 0;
		goalBeats = int.MaxValue;
		correctBeats = 0;
		if (halfBeat) {
			drummingTimer -= drummingLimit * 0.5;
			halfBeat = false;
		}
		currentBeat = 0;
		referenceBeat = 0;
		sleeping = false;
		
		ToggleMaterialColor();
	}
	
	void StopAudioHandler() {
		if (lastSlot != null) lastSlot.SendMessage("StopAudioHandler");
	}
	
	void ForceSuccessHandler() {
		sleeping = false;
		correctBeats = goalBeats;
		currentBeat = referenceBeat;
		// Blocks tap-driven drumming for disableTappingDuration seconds after the goal is forced.
		disableTappingUntil = Time.time + disableTappingDuration;
		ElectricHandler();
		CheckVictoryHandler();
	}
	
	void OnDestroy() {
		Robot.allowChangeSpeed = true;
		CancelInvoke();
	}
	
	public bool IsFeared() {
		return robotFear.IsFeared;
	}
	
	Transform FindChildTransform(string transformName) {
		foreach (Transform child in GetComponentsInChildren<Transform>()) {
			if (child.name == transformName) return child;
		}
		return null;
	}
	
	public static void UpdateRobots() {
		if (wrenchMaterial != null) wrenchMaterial.color = blinkWrench.GetColor();
	}
	
	void DrumStartTimerHandler() {
		drummingTimer = -drummingLimit;
	}
	
	void CheckFear() {
		robotFear.CheckFear();
	}
	
	/// <summary>
	/// Adds the scaled time step; when the tick ends it advances the sub-beat or both counters,
	/// sends the slot a sync offset, plays or flashes the beat type read before the advance,
	/// applies any staged mood on a rest, and sets the next tick length.
	/// </summary>
	void DrumTimerHandler(double dt)
	{
		bool it = true;
		drummingTimer += dt * speedMultiplier;
		if (drummingTimer >= drummingLimit) {
			int sideBeat = currentBeat;
			string drummingPattern = GetDrummingPattern();
			int numSubBeats = 0;
			string currentBeatType = GetCurrentBeatType(out numSubBeats);
			
			// On a digit beat n the robot stays on the same character for n ticks before moving
			// on.
			if (numSubBeats > 0 && currentSubBeat+1 < numSubBeats) {
				++currentSubBeat;
			} else {
				currentSubBeat = 0;
				++referenceBeat;		
				if (referenceBeat == drummingPattern.Length) referenceBeat = 0;
				// A sleeping msucMode robot lets referenceBeat run while currentBeat stays put,
				// which is how it drops out of step.
				if (!msucMode || !IsSleeping) ++currentBeat;
				if (currentBeat == drummingPattern.Length) currentBeat = 0;
				
				if (NextBeat != null) NextBeat(referenceBeat);
			}
		
			if (IsInSlot) {
				// The slot gets the time since the last 'o' at the beat just handled, in seconds
				// at the current speed.
				int distance = GetDistanceToLastBeat(drummingPattern, sideBeat);
				double diff = distance * (defaultDrummingLimit / speedMultiplier);
				lastSlot.SendMessage("SyncAudioHandler", diff);
			}


			if (currentBeatType != "-") {
				if (!IsSleeping) {
					// Timed hits play when tapping is off or its goal is met; otherwise, in a
					// slot, the beam flashes to cue a tap and records the time for TouchedHandler.
					if (!GameplayTests.tapMode || correctBeats == goalBeats) {
						// Tick overshoot comes off a 0.06 lead. Example: overshoot 0.02 at speed 1
						// gives a delay of 0.04; overshoot beyond 0.06 goes negative and Drum
						// clamps it to 0.
						double offset = (drummingTimer - drummingLimit) / speedMultiplier;
						offset = 0.06-offset;
						bool playSync = currentBeatType == "x";
						
						double syncTimeShift = 0.0;
						
						if (playSync) {
							int distance = GetDistanceToLastBeat(drummingPattern, sideBeat);
							syncTimeShift = distance * (defaultDrummingLimit / speedMultiplier);
						}
						
						// it is true, so the last term is just msucMode.
						bool silent = !GameplayTests.tapModeListen || correctBeats == goalBeats || msucMode == it;
						
						// Full strength only for robots in the proper-mood set; a flagged
						// follow-up to a scored tap plays at 0.3 at least.
						float properhit = properMoodRobots.Contains(transform) ? 1 : 0;
						
						if (nextHitIsProper) {
							if (properhit < 1) properhit = 0.3f;
							nextHitIsProper = false;
						}

						currentAudioOffset = offset;
						Drum(offset, properhit, playSync, silent, syncTimeShift);
					} else if (slotId >= 0) {
						Beam.Flash(transform);
						beamFlashTime = Time.time;
					}
				}
			} else {
				//Only change robots mood if at the beginning of the beats
				if (currentSubBeat == 0 && currentMoodIdx != nextMoodIdx) {
					currentMoodIdx = nextMoodIdx;
				}
			}
			
			// If the beat just handled had no digit, the new current beat decides the next tick
			// length.
			int numOfSubBeats = numSubBeats;
			if (numOfSubBeats == 0) {
				GetCurrentBeatType(out numOfSubBeats);
			}
			drummingTimer -= drummingLimit;
			if (numOfSubBeats > 0) {
				// Example: digit 3 gives defaultDrummingLimit*2/4, half a normal tick; digit 1
				// keeps the default length.
				drummingLimit = defaultDrummingLimit * 2 / (numOfSubBeats + 1);
			} else {
				drummingLimit = defaultDrummingLimit;
			}
		}
	}
	
	/// <summary>
	/// Counts steps back from idx to the nearest 'o', wrapping past the start. Example "-o--" with
	/// idx 0: no 'o' at or before 0, last 'o' is 1, so 0+4-1=3. With no 'o' at all it returns 0.
	/// </summary>
	public static int GetDistanceToLastBeat(string pattern, int idx) {
		int distance = 0;
		int lastbeat = pattern.LastIndexOf('o', idx);
		if (lastbeat == -1) {
			lastbeat = pattern.LastIndexOf('o');
			if (lastbeat > idx) { 
				distance = idx + pattern.Length - lastbeat;
			}
		} else {
			distance = idx - lastbeat;
		}
		
		return distance;
	}
	
	public bool IsCrazy() {
		return robotCrazy != null ? robotCrazy.IsCrazy : false;
	}
	
	/// <summary>
	/// Falls back to "o-" with no moods and no listen patterns. In listen mode the pattern index
	/// grows with the share of proper robots: 3 patterns, 1 of 4 proper gives (2*0.25)=0.5, index
	/// 0; all proper gives index 2.
	/// </summary>
	string GetDrummingPattern() {
		string pattern;
		pattern = "o-";
		if (moods.Count > 0) {
			pattern = moods[currentMoodIdx].drummingPattern;
		} else if (GameplayTests.tapModeListen && drummingPatterns.Count > 0) {
			int patternIdx = (int)(((float)(drummingPatterns.Count-1)) * ((float)NumProperRobots / (float)Robofonics.robotList.Count));
			pattern = drummingPatterns[patternIdx];
		}
		return pattern;
	}
	
	string GetCurrentBeatType(out int numSubBeats) {
		return GetBeatType(currentBeat, out numSubBeats);
	}
	
	/// <summary>
	/// A negative beat wraps once (-1 on length 4 becomes 3). A digit character also returns its
	/// value as numSubBeats; 'o', 'x' and '-' fail to parse and leave 0.
	/// </summary>
	string GetBeatType(int beat, out int numSubBeats) {
		string pattern = GetDrummingPattern();
		if (beat < 0) beat = pattern.Length + beat;
		beat %= pattern.Length;
		string currentBeat = "-";
		try {
			currentBeat = pattern.Substring(beat, 1);
		} catch (ArgumentOutOfRangeException e) {
			Debug.Log("Drumming patterns for moods are probably different lenghts for robot: " + gameObject.name);
			Debug.Log(e.StackTrace);
		}
		
		numSubBeats = 0;
		try {
			numSubBeats = System.Convert.ToInt32(currentBeat, CultureInfo.InvariantCulture);
		} catch (FormatException) {
			//Normal
		}
		
		return currentBeat;
	}
	
	/// <summary>
	/// Stops dance and fear only when the robot may really be moved; a tap listener is sent
	/// correctBeats for both arguments.
	/// </summary>
	void StartDragHandler() {
		if (!IsBroken && ShouldDragBeEnabled(transform)) {
			StopAnimations();
		}
		
		if (!msucMode && TapEvent != null) TapEvent(correctBeats, correctBeats);
		
		Robofonics.RestoreAllVolume();
	}
	
	void StopAnimations() {
		animation.Blend("idle");
		
		animation.Stop(danceAnimationName);
		animation.Stop("fear");
		
		robotFear.IsFeared = false;
		
		if (lastSlot != null) {
			if (msucMode || GameplayTests.msucTapHardcore) lastSlot.SendMessage("StopAudio");
		}
	}
	
	/// <summary>
	/// A locked robot does not move; dragging plays grab and sets stretch weight from upward pull,
	/// e.g. a 0.5 lift gives weight 0.6 and grab speed 1.16.
	/// </summary>
	void DragHandler(Vector3 newPos) {
		if (ShouldDragBeEnabled(transform)) {
			transform.localPosition = newPos;
		} else {
			if (animation.GetClip("grab")) {
				if ((newPos-transform.localPosition).sqrMagnitude > 0.001f) {
					if (!animation.IsPlaying("grab")) {
						animation.Play("grab");
						if (animation.GetClip("stretch")) {
							animation.Play("stretch");
							animation["stretch"].normalizedTime = 0.99f;
						}
					}
					if (animation.GetClip("stretch")) {
						float percent = Mathf.Clamp01((newPos.y-transform.localPosition.y)*1.2f);
						animation["stretch"].weight = percent;
						animation["grab"].speed = 0.8f+percent*0.6f;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Dropping runs the fear and victory checks again, since placement may have changed.
	/// </summary>
	void EndDragHandler() {
		if (animation.IsPlaying("grab")) {
			animation.Stop("grab");
			animation.Stop("stretch");
			animation["grab"].speed = 1f;
		}
		
		CheckFear();
		CheckVictoryHandler();
	
		if (msucMode) ToggleMaterialColor();
		
		SuppressAllVolumeButThis();
		
		lastTouched = this;
	}
	
	public static Robot lastTouched = null;
	
	void SuppressAllVolumeButThis() {
   		// In listen mode, a misplaced robot in a slot that needs taps gets its slot at full volume
   		// while all others are turned down, so its pattern stands out.
   		if (GameplayTests.tapModeListen && IsInSlot && !Robofonics.LevelCompletedCached && !noTap && !msucMode && percussion != null && !IsInProperPlace(transform)) {
			Robofonics.SuppressAllVolume();
			lastSlot.SendMessage("RestoreVolume", 1.0f);
		}
	}
	
	void TouchedHandler() {
		// Touches closer than 0.1 s to the last one are ignored, but each one pushes the window
		// on.
		if (Time.time - lastTouchTime < 0.1f) {
			lastTouchTime = Time.time;
			return;
		}
		lastTouched = this;
		if (IsInSlot) {
			Camera.main.SendMessage("PanCameraToRobot", transform);
		}
		// Outside listen mode each touch on a broken robot removes one repair step; the delayed
		// RepairHandler blends the broken pose back while steps remain.
		if (IsBroken && !GameplayTests.tapModeListen)
		{
			broken--;
			animation.CrossFade("idle", 0.2f);
			CancelInvoke("RepairHandler");
			Invoke("RepairHandler", 0.15f);
			if (!IsBroken) {
				animation["broken"].weight = 0;
				if (wrench != null) wrench.gameObject.SetActiveRecursively(false);
				foreach (ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>()) {
					emitter.emit = true;
				}
			}
			lastFixTime = Time.time;
		} else if (!GameplayTests.tapMode && !GameplayTests.tapModeListen && !GameplayTests.msucTap) {
			// Do nothing if tapposaurus or tap tap mode
			if (moods.Count > 1 && Time.time - lastFixTime >= fixDelayAfterBroken) {
				nextMoodIdx++;
				if (nextMoodIdx >= moods.Count) nextMoodIdx = 0;
				ApplyMood(nextMoodIdx);
				CheckVictoryHandler();
			}
		} else if (slotId >= 0 && !msucMode && !IsFeared()) {
			// A tap on a crazy robot zeroes progress unless noTap or autoSync protects it.
			if (IsCrazy()) {
				if (!(!msucMode && noTap)) {
					if (!autoSync) correctBeats = 0;
				}
				
			} else if (correctBeats != goalBeats) {
				float properHit = 1.0f;
				bool wasCompleted = correctBeats == goalBeats;
				if (!wasCompleted) {
					SuppressAllVolumeButThis();
					properHit = 0.0f;
					if (!GameplayTests.tapModeListen) {
						// In beam mode a tap counts if it comes within 0.5 s of the last flash; a
						// late tap resets the streak.
						if (Time.time - beamFlashTime < 0.5f) {
							properHit = 1.0f;
							correctBeats += 1;
						} else {
							correctBeats = 0;
						}
						beamFlashTime = 0f;
					} else {
						int tempPtr;
						// currentBeat has already moved past the beat that just sounded, so
						// currentBeat-1 is that beat, -2 the one before and currentBeat the coming
						// one.
						bool prevbeat = GetBeatType(currentBeat-2, out tempPtr) != "-";
						bool isbeat = GetBeatType(currentBeat-1, out tempPtr) != "-";
						bool nextbeat = GetBeatType(currentBeat, out tempPtr) != "-";
	
						if (Application.platform == RuntimePlatform.Android) {
							// A tap just after a hit still counts for the earlier beat while
							// drummingTimer is inside its offset plus a tolerance of 0.5 on
							// Android and 0.03 elsewhere.
							if (!isbeat && prevbeat && drummingTimer < (currentAudioOffset + 0.5)) {
								isbeat = true;
							}
						} else {
							if (!isbeat) {
								isbeat = prevbeat && drummingTimer < (currentAudioOffset + 0.03);
							}
						}
						// On-beat taps score 1; taps near a beat score only on a targeted robot
						// (0.7) and otherwise just play at 0.5. A less-than-perfect tap cannot be
						// the one that completes the goal.
						if (isbeat || nextbeat || prevbeat) {
							if (isbeat) {
								correctBeats += 1;
								properHit = 1;
							} else if (EnemyTurrisToss.IsTarget(transform)) {
								correctBeats += 1;
								properHit = 0.7f;
							} else {
								properHit = 0.5f;
							}
						
							nextHitIsProper = true;
						
							if (properHit < 1 && correctBeats == goalBeats) {
								correctBeats -= 1;
							}
						} else if (correctBeats > 0) {
							correctBeats -= 1;
						}
						if (TapEvent != null) TapEvent(correctBeats, goalBeats);
					}
					
					CheckVictoryHandler();
					// Reaching proper place through taps briefly blocks more tap drumming and
					// restores every robot's volume.
					if (!wasCompleted && IsInProperPlace(transform)) {
						disableTappingUntil = Time.time + disableTappingDuration;
						
						Robofonics.RestoreAllVolume();
					}
				}

				bool silent = GameplayTests.tapModeListen && (correctBeats != goalBeats || !wasCompleted);
				
				if (!EnemyTurrisToss.ShouldPlaySoloDrum(transform)) silent = true;
				
				if (disableTappingUntil < Time.time) {
					Drum(0, properHit, silent, true, 0f);
				}

			}
		} else if (slotId >= 0 && !autoSync && !IsFeared()) {
			// In msucMode a tap toggles sleep. Falling asleep moves currentBeat to the next hit,
			// clears this robot's set entries and freezes idle and dance.
			bool it = IsInProperPlace(transform);
			if (!IsSleeping && !roboMenu.IsInMenu(transform) && !it) {
				if (!it) {
					string drummingPattern = GetDrummingPattern();
					int newRef = FindNextBeat(drummingPattern, currentBeat);
					if (newRef != -1) {
						currentBeat = newRef;
					} else {
						Debug.Log("ERROR SHOULD NOT HAPPEN, Robot.cs newRef == -1");
					}
				}
				sleeping = true;
				ResetProperSlots();
				animation["idle"].speed = 0;
				animation["dance"].speed = 0;
				StopAudioHandler();
				if (msucMode) ToggleMaterialColor();
			} else if (IsSleeping) {
				sleeping = false;
				animation["idle"].speed = 1;
				animation["dance"].speed = 1;
				
				if (Robofonics.IsTutorialLevel) tutorialTries++;
				
				if (IsElectrified) {
					currentBeat = referenceBeat;
					CheckVictoryHandler();
				} else {
					if (GameplayTests.msucTapHardcore) {
						
					} else {
						// A late or quickly repeated wake shifts the timer by half a tick and sets
						// halfBeat. An early wake undoes any shift and snaps to referenceBeat when
						// close. Example: length 8, accuracy 2, reference 7, current 1: 6 wraps to
						// -2, within 8/2/2=2, so it snaps.
						if (drummingTimer >= drummingLimit*0.5 || (Robofonics.IsTutorialLevel && tutorialTries == 1) || Time.time - lastTouchTime < 0.3f) {
							if (!halfBeat) {
								halfBeat = true;
								drummingTimer += drummingLimit * 0.5;
							}
						} else {
							if (halfBeat) {
								drummingTimer -= drummingLimit * 0.5;
								halfBeat = false;
							}
							string drummingPattern = GetDrummingPattern();
							int distance = referenceBeat - currentBeat;
							if (distance > drummingPattern.Length / 2) distance -= drummingPattern.Length;
							if (distance < -drummingPattern.Length / 2) distance = drummingPattern.Length + distance;
							if (Mathf.Abs(distance) <= drummingPattern.Length / 2 / tapMsucAccyracy) currentBeat = referenceBeat;
						}
						CheckVictoryHandler();
					}
				}
				if (msucMode) ToggleMaterialColor();
			}
		}
		
		lastTouchTime = Time.time;
	}

	/// <summary>
	/// Returns the first non-rest at or after startIdx, wrapping to the start; -1 only if the
	/// pattern has no hit at all.
	/// </summary>
	static int FindNextBeat(string pattern, int startIdx) {
		int newRef = -1;
		for (int n1 = startIdx; n1 < pattern.Length; ++n1) {
			if (pattern[n1] != '-') {
				newRef = n1;
				break;
			}
		}
		if (newRef == -1) {
			for (int n1 = 0; n1 < pattern.Length; ++n1) {
				if (pattern[n1] != '-') {
					newRef = n1;
					break;
				}
			}
		}
		
		return newRef;
	}
	
	void ApplyCurrentMood() {
		ApplyMood(currentMoodIdx);
	}
	
	void ApplyMood(int mood) {
		if (moods.Count > 0 && moods[mood].material != null) {
			foreach (SkinnedMeshRenderer smr in GetComponentsInChildren<SkinnedMeshRenderer>()) {
				smr.material = moods[mood].material;
			}
			if (animation.GetClip("mood")) animation.Play("mood");
		}
	}

	void RepairHandler() {
		if (IsBroken) animation.Blend("broken", 1.0f, 0.2f);
	}
	
	/// <summary>
	/// In listen mode electrifying completes the goal, puts the robot in step, lights its lightning
	/// and switches to a victory dance; outside listen mode it breaks the robot.
	/// </summary>
	void ElectricHandler() {
		if (GameplayTests.tapModeListen) {
			electrified = true;
			currentBeat = referenceBeat;
			correctBeats = goalBeats;
			if (halfBeat) {
				drummingTimer -= drummingLimit * 0.5;
				halfBeat = false;
			}
			foreach (Transform child in electrics) {
				child.gameObject.active = true;
			}
			sleeping = false;
			
			if (!msucMode && TapEvent != null) TapEvent(correctBeats, goalBeats);
			
			UseVictoryDanceHandler();
			CheckVictoryHandler();
			Robofonics.RestoreAllVolume();
			if (msucMode) ToggleMaterialColor();
		} else {
			BrokenHandler();
		}
	}
	
	void BrokenHandler() {
		if (Robofonics.LevelCompletedCached) return;
		
		animation.Blend("broken");
		// Random.Range with ints excludes the upper bound, so 3 or 4 repair touches.
		broken = UnityEngine.Random.Range(3, 5);
		ResetProperSlots();
		StopAudioHandler();
		if (wrench != null && !GameplayTests.tapModeListen) wrench.gameObject.SetActiveRecursively(true);
		foreach (ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>()) {
			emitter.emit = false;
		}
	}
	
	/// <summary>
	/// A movable robot leaving or changing slot drops its set entries first; a newly entered slot
	/// resets the camera from the menu.
	/// </summary>
	void SlotHandler(int slotId) {
		int oldSlotId = this.slotId;
		if (ShouldDragBeEnabled(transform)) {
			ResetProperSlots();
			if (!IsBroken) animation.Blend("idle");
			this.slotId = slotId;
			if (slotId >= 0 && this.slotId != oldSlotId) {
				Camera.main.SendMessage("ResetFromMenuHandler", transform);
			}
			if (IsSleeping) animation["idle"].speed = 0;
		} else {
			this.slotId = slotId;
		}
		
		// Only leaving all slots makes every robot rerun fear and victory checks and stops this
		// robot's slot audio.
		if (this.slotId != oldSlotId && this.slotId == -1) {
			CheckFearAndVictoryForAll();
			StopAudioHandler();
		}
	}
	
	/// <summary>
	/// Fear is checked for all robots before any victory check, so victory sees updated fear
	/// states.
	/// </summary>
	void CheckFearAndVictoryForAll() {
		foreach (Transform robot in Robofonics.robotList) {
			robot.SendMessage("CheckFear");
		}
		foreach (Transform robot in Robofonics.robotList) {
			robot.SendMessage("CheckVictoryHandler");
		}
	}
	
	void LastSlotHandler(Transform slot)
	{
		CheckFearAndVictoryForAll();
		
		// Every robot is checked before lastSlot changes, so those checks still see this robot's
		// previous slot.
		lastSlot = slot;
	}
	
	void InvalidSlotHandler()
	{
		if (lastSlot != null && ShouldDragBeEnabled(transform))
		{
			SlotHandler(slotId);
			lastSlot.SendMessage("ReturnToSlotHandler", gameObject);
		}
	}

	void CheckCorrectSlot() {
		CheckCorrectSlot(false);
	}
	
	/// <summary>
	/// Later rules override earlier ones: winning conditions, then tap goal, then msucMode step
	/// check, then crazy, sleep, fear or halfBeat veto. Mood is matched against nextMoodIdx, the
	/// staged mood.
	/// </summary>
	void CheckCorrectSlot(bool ignoreSlot) {
		if (ignoreSlot || slotId >= 0) {
			if (!IsBroken) {
				bool hasProperSlot = false;
				bool hasProperMood = false;
				foreach (RobotWinningConditions winningCondition in winningConditions) {
					if (LastSlot != null) {
						if (winningCondition.slot == LastSlot) hasProperSlot = true;
						if (winningCondition.moods.Contains(nextMoodIdx)) hasProperMood = true;
					}
				}
				
				if ((GameplayTests.tapMode || GameplayTests.tapModeListen) && correctBeats < goalBeats) {
					hasProperMood = false;
				}
				if ((GameplayTests.tapMode || GameplayTests.tapModeListen) && correctBeats == goalBeats) {
					hasProperMood = true;
				}
				
				if (msucMode && referenceBeat == currentBeat && !IsSleeping) {
					hasProperMood = true;
				} else if  (msucMode && referenceBeat != currentBeat) {
					hasProperMood = false;
				}
				
				if (GameplayTests.tapModeListen || msucMode) {
					hasProperSlot = true;
				}
				
				if (IsCrazy() || IsSleeping || IsFeared() || halfBeat) hasProperMood = false;
				
				if (hasProperSlot) properlyPlacedRobots.Add(transform);
				if (hasProperMood) properMoodRobots.Add(transform);
				
				// Keeps the mood set inside the placed set, so no robot counts for mood without
				// placement.
				properMoodRobots.IntersectWith(properlyPlacedRobots);

				
				if (IsInProperPlace(transform)) SendMessage("ProperMoodHandler");
			}
		}
	}
	
	void ResetProperSlots() {
		// After level completion the sets are frozen, so later drags or breaks cannot undo the
		// result.
		if (!Robofonics.LevelCompletedCached) {
			properlyPlacedRobots.Remove(transform);
			properMoodRobots.Remove(transform);
		}
	}
	
	/// <summary>
	/// Rebuilds this robot's entries; only a fully proper robot schedules the placement check.
	/// </summary>
	void CheckVictoryHandler() {
		ResetProperSlots();
		CheckCorrectSlot();
		if (IsInProperPlace(transform)) {
			CheckLevelComplete();
		}
	}
	
	void CheckLevelComplete() {
		// Restarting the 0.1 s invoke merges several victory checks in a row into one
		// CheckRobotPlacement.
		CancelInvoke("CheckRobotPlacement");
		Invoke("CheckRobotPlacement", 0.1f);
	}
	
	void HideGlowHandler() {

	}
	
	public static int NumElectrifiedRobots() {
		
		int temp = 0;
		foreach (Transform robot in Robofonics.robotList) {
			if (robot.GetComponent<Robot>().IsElectrified) temp++;
		}
		return temp;
	}
	
	/// <summary>
	/// Listen mode locks only noMove robots; slot-stick mode locks any correctly placed robot;
	/// otherwise a robot locks only when fully proper. Level completion unlocks in the last two
	/// modes.
	/// </summary>
	public static bool ShouldDragBeEnabled(Transform robot) {
		if (GameplayTests.tapModeListen) {
			return !noMoveBots.Contains(robot);
		} else if (GameplayTests.robotStickOnlySlot) {
			return !properlyPlacedRobots.Contains(robot) || Robofonics.LevelCompletedCached;
		}
		return (!(properlyPlacedRobots.Contains(robot) && properMoodRobots.Contains(robot)) || Robofonics.LevelCompletedCached);
	}
	
	public static bool IsInProperPlace(Transform robot) {
		return properlyPlacedRobots.Contains(robot) && properMoodRobots.Contains(robot);
	}
	
	void Drum(double offset, float properhit, bool silent, bool visual, double timeSkip) {
		// Broken, grabbed, feared or crazy robots do not drum; in listen mode it also needs a
		// slot.
		if (!IsBroken && !animation.IsPlaying("grab") && !IsFeared()) {
			if (!GameplayTests.tapModeListen || slotId >= 0) {	
				if (!IsCrazy()) {
					bool correctHit = properhit > 0.3f;
				   	bool isProperPlace = IsInProperPlace(transform);
					if (animation != null) 
					{
						if(isProperPlace && !animation.IsPlaying(danceAnimationName))
						{
							animation.Blend(danceAnimationName);
						}
						else if(!isProperPlace && !animation.IsPlaying("idle"))
						{
							animation.Blend("idle");
						}
						
						if (visual) {
							animation[drummingAnimation.name].normalizedTime = 0;
							if (!animation.IsPlaying(drummingAnimation.name)) animation.Blend(drummingAnimation.name, 1.0f, 0f);
							BroadcastMessage("PlayEffectHandler", SendMessageOptions.DontRequireReceiver);
						}
					}
					if (slotId >= 0) {
						Transform item = FindItemInFront();
						ItemBase itemBase = null;
						if (item != null) itemBase = item.GetComponent<ItemBase>();
						
						SoundInfo info;
						if (percussion != null) {
							info = new SoundInfo() {
								Clip = percussion,
								Delay = (ulong) (44100*Math.Max(offset, 0)),
								Silent = silent,
								Offset = timeSkip,
								Volume = audioVolume,
								AudioSuppressMultiplier = audioSuppressMultiplier,
								MsucMode = msucMode
							};
						} else {
							info = new SoundInfo() {
								Clip = null,
								Delay = 0,
								Silent = silent,
								Offset = timeSkip,
								Volume = audioVolume,
								AudioSuppressMultiplier = audioSuppressMultiplier,
								MsucMode = msucMode
							};
						}
						lastSlot.SendMessage("AudioClipHandler", info);
						if (itemBase != null && visual) {
							itemBase.RobotHit(this, properhit);
						}
						if (GameplayTests.tapModeListen) {
							// Listen-mode damage per hit, base 0.02, doubled outside msucMode.
							// Example: outside msucMode a hit above 0.6 gives 0.04*-3=-0.12,
							// lowering the broken weight; a hit between 0.3 and 0.6 gives 0.
							float it = 0.02f;
							if (!msucMode) it *= 2;
							if (correctHit) {
								it *= properhit > 0.6f ? -3 : 0;
							} else {
								if (Robofonics.IsTutorialLevel || !visual) it = 0;
								if (!EnemyTurris.AllDead()) {
									it *= BossLevel.TurrisBreakdownMultiplier;
									if (msucMode) it *= 0.6f;
								}
								else if (msucMode) {
									if (!Robofonics.IsBossLevel || !EnemyTurris.AllDead()) {
										it *= 1.8f;
									}
								}
								if (properhit > 0.1f) it *= 0.6f;
							}
							TakeDamageHandler(it);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Damage builds up as the broken clip's weight, clamped to 0..1; past 0.8 the robot breaks and
	/// its backup takes over, or the game ends.
	/// </summary>
	public void TakeDamageHandler(float damage) {
		animation["broken"].enabled = true;
		animation["broken"].weight = Mathf.Clamp01(animation["broken"].weight + damage);
		if (animation["broken"].weight > 0.8f) { 
			BrokenHandler();
			if (backupRobot != null) {
				backupRobot.SendMessage("UseBackupHandler");
			} else {		
				Camera.main.SendMessage("GameOverHandler");
			}
		}
	}
	
	void CheckRobotPlacement() {
		float percent = 1.0f;
		// While the level is incomplete, success mixes placement and mood.
		if (!Robofonics.LevelCompleted) percent = CalculateSuccessPercent();
		
		float percentForIncomplete = percent;
		// Goal meters get -1 while any slot lacks a placed robot; the camera always gets the real
		// percent.
		if (Robofonics.slotList.Count - properlyPlacedRobots.Count > 0) {
			percentForIncomplete = -1.0f;
		}
		
		
		foreach (GameObject goalMeter in goalMeters) {
			goalMeter.SendMessage("SuccessHandler", percentForIncomplete);
		}
		Camera.mainCamera.SendMessage("SuccessHandler", percent);
	}
	
	/// <summary>
	/// Placement counts 70% and mood 30%. Example: 4 slots, 3 placed, 2 proper mood:
	/// 0.525+0.15=0.675. Capped at 0.99 while enemy turrets are alive.
	/// </summary>
	public static float CalculateSuccessPercent() {
		float percent = (float)properlyPlacedRobots.Count / (float)Robofonics.slotList.Count;
		percent *= 0.7f;
		percent = Mathf.Clamp01(percent+(float)properMoodRobots.Count / (float)Robofonics.slotList.Count * 0.3f);
		
		if (!EnemyTurris.AllDead() && percent > 0.99f) {
			percent = 0.99f;
		}
		
		return percent;
	}
	
	/// <summary>
	/// Picks the item nearest in x and returns it only if within half the item spacing of this
	/// robot; otherwise null.
	/// </summary>
	Transform FindItemInFront() {
		Transform temp = null;
		float lastDist = float.MaxValue;
		foreach (Transform item in Robofonics.itemList) {
			float dist = Mathf.Abs(transform.position.x - item.position.x);
			if (dist < lastDist) {
				lastDist = dist;
				temp = item;
			}
		}
		
		if (temp != null) {
			if (transform.position.x > temp.position.x - Item.distanceBetweenItems*0.5f) {
				if (transform.position.x < temp.position.x + Item.distanceBetweenItems*0.5f) return temp;
			}
		}
		return null;
	}
	
	void MoveToStart() {
		if (ShouldDragBeEnabled(transform))
		{
			roboMenu.SendMessage("ToMenuHandler", transform);
			StopAudioHandler();
			lastSlot = null;
			SlotHandler(-1);
			animation["idle"].speed = 1;
			StopAnimations();
			// ignoreSlot forces the check even though slotId is now -1.
			CheckCorrectSlot(true);
		}
	}
	
	void MoveToMenuHandler() {
		MoveToStart();
	}

	void UseBackupHandler() {
		Invoke("UseBackupHandlerDelayed", 0.1f);
	}
	
	/// <summary>
	/// Reverses the backup hiding done in Start and has the robot lists reordered to take it in.
	/// </summary>
	void UseBackupHandlerDelayed() {
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>()) {
			renderer.enabled = true;
		}
		gameObject.layer = 0;
		backup = false;

		foreach (ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>()) {
			emitter.emit = true;
		}
		animation.Blend("idle");
		Robofonics.ReorderRobots();
		Camera.main.SendMessage("ReorderRobotsHandler", this);
	}
	
	void UseVictoryDanceHandler() {
		string victorydance = "victorydance";
		
		// Song name is the level name after its first '_'; with no '_', IndexOf gives -1 and the
		// whole name is used.
		string songName = Application.loadedLevelName.Substring(Application.loadedLevelName.IndexOf('_')+1);
		
		foreach (RobotVictoryDance dance in victoryDances) {
			if (dance.songName == songName) {
				if (animation.GetClip(dance.victoryDance.name) != null) {
					victorydance = dance.victoryDance.name;
				}
				break;
			}
		}
		
		// Falls back to a clip named victorydance; if that is absent too, danceAnimationName stays
		// unchanged.
		if (animation.GetClip(victorydance) != null) {
			danceAnimationName = victorydance;
			animation.Stop(danceAnimationName);
			animation[danceAnimationName].normalizedTime = 0f;
			animation.Blend(danceAnimationName);
			sleeping = false;
		}
	}
	
	public void ToggleMaterialColor() {
		// Sleeping robots turn grey and awake ones white, so msucMode players can see which robots
		// are paused.
		foreach (SkinnedMeshRenderer smr in GetComponentsInChildren<SkinnedMeshRenderer>()) smr.material.color = IsSleeping ? Color.gray : Color.white;
	}
}
