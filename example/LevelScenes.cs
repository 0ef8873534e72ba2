using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The 40 level scenes (scene index 21 + i), built by one builder and varied by index only where the
/// scripts ask: the boss tiles (a turris that takes robots over, or one that items are thrown at), the
/// tutorial level (helper and pointing hints), the last level (its end song is added by MenuScenes).
/// The camera looks along +z; the belt runs along x at y 0, the slots stand behind it, the robot menu
/// is a strip at the bottom of the camera's view.
/// </summary>
public static class LevelScenes
{
	private static readonly int[] turrisTiles = { 11, 24, 39 };
	private static readonly int[] throwingTiles = { 18, 29, 34 };
	private static readonly string[] robotNames = { "Afrobot", "Babybot", "Ballbot" };
	/// <summary>
	/// Per robot: its winning slot (Slot1..Slot3 from left to right); Afrobot and Ballbot fear each other,
	/// and on level 3 (tile 2) the Babybot is afraid alone without the Afrobot beside it.
	/// </summary>
	private static readonly int[] winningSlots = { 2, 1, 0 };
	private static readonly string[][] moodPatterns = { new[] { "o-", "oo" }, new[] { "-o", "o-" }, new[] { "oo", "o-" } };
	private const float robotDepth = 0.75f, robotHeight = 1.2f, menuY = -2.3f;

	public static string SceneName(int i)
	{
		return "Level" + (i + 1) + "_Song" + (i + 1);
	}

	public static void Build(int i)
	{
		bool turris = System.Array.IndexOf(turrisTiles, i) >= 0;
		bool throwing = System.Array.IndexOf(throwingTiles, i) >= 0;
		bool tutorial = i == 0;
		bool specialItems = !turris && !throwing && i >= 6;
		string song = SceneName(i).Substring(SceneName(i).IndexOf('_') + 1);

		// The tutorial's hints stand first in the scene, so they see a release before the level's own
		// input handling puts the dragged robot in its slot (Unity leaves the Update order open).
		GameObject hudObject = tutorial ? new GameObject("HUD") : null;
		// The slots, left to right, and the robots, standing where the menu shows them. The robots come before
		// the camera, so their drum effects are set up before the level shows them over the loading screen.
		Transform[] slots = new Transform[robotNames.Length];
		for (int s = 0; s < slots.Length; s++)
		{
			slots[s] = Slot("Slot" + (s + 1), s - 1).transform;
		}
		List<Robot> robots = new List<Robot>();
		for (int r = 0; r < robotNames.Length; r++)
		{
			// On boss levels the robots stand by hand above their slots; LevelEditor puts them in at start.
			bool placed = turris || throwing;
			Vector3 position = placed ? slots[winningSlots[r]].position + Vector3.up * 1.2f : new Vector3(-6 + 2 * r, menuY, robotDepth);
			robots.Add(MakeRobot(robotNames[r], r, position, slots[winningSlots[r]], turris, song));
		}
		robots[0].incompatibleRobots.Add(RobotTypes.Ballbot);
		robots[2].incompatibleRobots.Add(RobotTypes.Afrobot);
		if (i == 2) robots[1].dependentRobots.Add(RobotTypes.Afrobot);
		// A hidden backup robot stands by on the turris levels, where robots are shot to pieces.
		if (turris)
		{
			Robot backup = MakeRobot(robotNames[0] + "Backup", 0, new Vector3(-6, menuY, robotDepth), slots[winningSlots[0]], turris, song);
			backup.backup = true;
			// The same drum sound asset as the robot it backs up: Robot pairs them by it.
			backup.percussion = robots[0].percussion;
		}

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 1.5f, -10);
		camera.AddComponent<Camera>().fieldOfView = 50;
		GameObject menuArea = new GameObject("RoboMenuArea");
		menuArea.tag = "ItemPlatform";
		menuArea.transform.position = new Vector3(0, menuY, 1.5f);
		menuArea.transform.parent = camera.transform;
		Prefabs.Box(menuArea, new Vector3(14, 1.6f, 0.4f), false);
		Robofonics robofonics = camera.AddComponent<Robofonics>();
		robofonics.tutorialLevel = tutorial;
		// The camera pans up to 1.5 left of the end product when the level is done.
		robofonics.sceneLimits = new Rect(-8, -2, 17.5f, 6);
		camera.AddComponent<RoboMenu>().menuCollider = menuArea.collider;
		NewRobot newRobot = camera.AddComponent<NewRobot>();
		newRobot.textTexture = Prefabs.Texture("newRobotText");
		newRobot.newRobot = Prefabs.Texture("newRobot");
		newRobot.newRobotFront = Prefabs.Texture("newRobotFront");
		newRobot.newRobotBack = Prefabs.Texture("newRobotBack");
		newRobot.blackTexture = Prefabs.Texture("black");
		newRobot.dropShadow = Prefabs.Texture("dropShadow");
		newRobot.enabled = false;
		camera.AddComponent<BossLevelToss>().enabled = turris;
		if (throwing) camera.AddComponent<BossLevel>();
		camera.AddComponent<LevelEditor>();

		GameObject light = new GameObject("GlobalLight");
		light.AddComponent<Light>().type = LightType.Directional;
		light.AddComponent<GlobalLight>();

		// The belt with its two end markers (they become the item limits) and one item per place.
		GameObject belt = Prefabs.Body("Belt", Vector3.zero, Color.gray);
		belt.transform.localScale = new Vector3(13, 0.4f, 1);
		belt.AddComponent<BeltAnimator>();
		foreach (int x in new int[] { -6, 6 })
		{
			GameObject marker = new GameObject(x < 0 ? "BeltStart" : "BeltEnd");
			marker.tag = "ConveyorBeltMarker";
			marker.transform.position = new Vector3(x, 0, 0);
		}
		for (int x = -6; x < 6; x++)
		{
			string name = specialItems && x == -3 ? Prefabs.roboPowerItem.name : "Item" + (x + 7);
			Vector3 position = new Vector3(x, 0.4f, 0);
			if (turris || throwing) StagedItem(name, position);
			else Prefabs.BeltItem(name, position);
		}

		GameObject audio = new GameObject("BackgroundAudio");
		audio.tag = "BackgroundAudio";
		AudioSource source = audio.AddComponent<AudioSource>();
		source.clip = Prefabs.Clip(song, 13.2f);
		source.playOnAwake = false;
		audio.AddComponent<LevelAudio>().drummingPattern = "o-------";

		Meter("GoalMeterLeft", new Vector3(-5, 5, 2), "GoalMeter").AddComponent<GoalMeter>();
		Meter("GoalMeterRight", new Vector3(3, 5, 2), "GoalMeter").AddComponent<GoalMeter>();
		foreach (GameObject meter in GameObject.FindGameObjectsWithTag("GoalMeter"))
		{
			meter.GetComponent<GoalMeter>().failMaterial = Prefabs.Material("goalFail", Color.red);
			meter.GetComponent<GoalMeter>().successMaterial = Prefabs.Material("goalSuccess", Color.green);
		}
		// The frame round the goal meters takes their success percent as a colour.
		GameObject frame = Prefabs.Body("GoalMeterFrame", new Vector3(-1, 5, 2.1f), Color.gray);
		frame.tag = "GoalMeter";
		GoalMeterColourCycle cycle = frame.AddComponent<GoalMeterColourCycle>();
		cycle.material = frame.renderer.material;
		cycle.successColor = Color.green;

		// The end product the camera flies to when the level is done, with the robot being built on it.
		GameObject product = Prefabs.Body("EndProduct", new Vector3(11, 0.5f, 2), Color.gray);
		product.AddComponent<EndProduct>().finishedMaterial = Prefabs.Material("productFinished", Color.white);
		GameObject productRobot = Prefabs.Body("ProductRobot", new Vector3(11, 1.5f, 2), Color.gray);
		productRobot.tag = "ProductRobot";
		productRobot.transform.parent = product.transform;
		Prefabs.Clips(productRobot, "idle", 2, "dance", 2);
		productRobot.AddComponent<RobotBuildAnimation>();

		if (specialItems)
		{
			GameObject powerMeter = Meter("RoboPowerMeter", new Vector3(-1, 5.6f, 2), "Untagged");
			RoboPowerMeter power = powerMeter.AddComponent<RoboPowerMeter>();
			power.emptyMaterial = Prefabs.Material("powerEmpty", Color.gray);
			power.powerMaterial = Prefabs.Material("power", Color.yellow);
			SpecialItemHandler special = camera.AddComponent<SpecialItemHandler>();
			special.electric = Prefabs.electricItem;
			special.roboPower = Prefabs.roboPowerItem;
			special.roboPowerMeter = powerMeter.transform;
			ElectricPower electric = camera.AddComponent<ElectricPower>();
			electric.electric = Prefabs.electricPowerItem;
			electric.effectPrefab = Prefabs.itemBrokenEffect;
		}
		if (turris) Turris(product.transform);
		if (throwing) ThrowingTurris();
		if (tutorial) Tutorial(hudObject, camera, robots, slots);
	}

	/// <summary>
	/// A slot at place x behind the belt: a trigger a robot wide (on layer 10, which the robot pick ray skips), reaching
	/// down to y 0, where the Xperia keypad carries a robot along the slots.
	/// </summary>
	private static GameObject Slot(string name, float x)
	{
		Vector3 position = new Vector3(x, robotHeight, robotDepth);
		GameObject go = Prefabs.Body(name, position, new Color(0.5f, 0.5f, 0.5f));
		go.layer = 10;
		Prefabs.Box(go, new Vector3(0.6f, 2.4f, 1), true).center = new Vector3(0, -0.6f, 0);
		go.AddComponent<AudioSource>().playOnAwake = false;
		GameObject bot = new GameObject(name + "BotPlaceholder");
		bot.transform.position = position;
		bot.transform.parent = go.transform;
		GameObject particles = new GameObject(name + "ParticlePlaceholder");
		particles.transform.position = new Vector3(x, 0.5f, 0);
		particles.transform.parent = go.transform;
		Slot slot = go.AddComponent<Slot>();
		slot.botPlaceholder = bot.transform;
		slot.particlePlaceholder = particles.transform;
		slot.perfectNotePrefab = Prefabs.perfectNote;
		slot.goodNotePrefab = Prefabs.goodNote;
		slot.badNotePrefab = Prefabs.badNote;
		slot.breakItemParticleEffects.Add(Prefabs.itemHitEffect);
		slot.breakItemParticleEffects.Add(Prefabs.itemBrokenEffect);
		return go;
	}

	/// <summary>
	/// A robot: moods (the second wins) or, on a turris level, drumming patterns the turris can swap;
	/// the animations the scripts play by name; a kinematic body so the slot triggers see it.
	/// </summary>
	private static Robot MakeRobot(string name, int type, Vector3 position, Transform winningSlot, bool turris, string song)
	{
		GameObject go = Prefabs.Body(name, position, Color.white);
		Prefabs.Box(go, new Vector3(0.6f, 1, 0.5f), false);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		GameObject skin = new GameObject(name + "Skin");
		skin.AddComponent<SkinnedMeshRenderer>().material = Prefabs.Material(name + "Skin", Color.white);
		skin.transform.position = position;
		skin.transform.parent = go.transform;
		// The drum effects: a laser the drumming switches on, a shock wave and a spiral played on each hit.
		Prefabs.Body(name + "Laser", position, Color.red).AddComponent<EffectLaser>().transform.parent = go.transform;
		GameObject shockWave = Prefabs.Body(name + "ShockWave", position, Color.white);
		Prefabs.Clips(shockWave, "shockwave", 0.5f).clip = shockWave.animation.GetClip("shockwave");
		shockWave.AddComponent<EffectShockWave>().transform.parent = go.transform;
		GameObject spiral = Prefabs.Body(name + "Spiral", position, Color.blue);
		Prefabs.Clips(spiral, "spiral", 0.3f).clip = spiral.animation.GetClip("spiral");
		spiral.AddComponent<EffectSpiral>().transform.parent = go.transform;
		Animation animation = Prefabs.Clips(go, "idle", 2, "drum", 0.4f, "dance", 2, "broken", 1, "crazy", 1, "mood", 0.5f,
			"fear", 1, "attackl", 0.8f, "attackr", 0.8f, "dance_" + song, 3);
		animation.wrapMode = WrapMode.Loop;
		animation["drum"].wrapMode = WrapMode.Once;
		animation["mood"].wrapMode = WrapMode.Once;
		animation["attackl"].wrapMode = WrapMode.Once;
		animation["attackr"].wrapMode = WrapMode.Once;

		Robot robot = go.AddComponent<Robot>();
		RobotWinningConditions winning = new RobotWinningConditions();
		winning.slot = winningSlot;
		if (turris)
		{
			robot.drummingPatterns.AddRange(moodPatterns[type]);
			winning.moods.Add(0);
		}
		else
		{
			for (int m = 0; m < moodPatterns[type].Length; m++)
			{
				RobotMood mood = new RobotMood();
				mood.drummingPattern = moodPatterns[type][m];
				mood.material = Prefabs.Material(name + "Mood" + m, m == 0 ? Color.gray : Color.yellow);
				robot.moods.Add(mood);
			}
			winning.moods.Add(1);
		}
		robot.winningConditions.Add(winning);
		robot.percussion = Prefabs.Clip(robotNames[type] + "Drum", 0.5f);
		robot.wrenchPrefab = Prefabs.wrench;
		RobotVictoryDance dance = new RobotVictoryDance();
		dance.songName = song;
		dance.victoryDance = animation.GetClip("dance_" + song);
		robot.victoryDances.Add(dance);
		RobotSuccess success = go.AddComponent<RobotSuccess>();
		success.successIcon = Prefabs.successNote;
		success.pitch = 1 + 0.2f * type;
		go.AddComponent<RobotSleeping>().prefab = Prefabs.sleepingZ;
		return robot;
	}

	/// <summary>A boss level item: stage models Stage1..Stage3 that proper hits build up.</summary>
	private static void StagedItem(string name, Vector3 position)
	{
		GameObject item = new GameObject(name);
		item.transform.position = position;
		Prefabs.Box(item, new Vector3(0.4f, 0.4f, 0.4f), true);
		for (int stage = 1; stage <= 3; stage++)
		{
			GameObject model = Prefabs.Body(name + "Stage" + stage, position + Vector3.up * 0.1f * stage, Color.white);
			model.transform.localScale = new Vector3(0.4f, 0.2f + 0.1f * stage, 0.4f);
			model.transform.parent = item.transform;
		}
		item.AddComponent<ItemMod>();
	}

	/// <summary>A meter of five panels (goal meter, robo power meter).</summary>
	private static GameObject Meter(string name, Vector3 position, string tag)
	{
		GameObject meter = new GameObject(name);
		meter.tag = tag;
		meter.transform.position = position;
		for (int p = 0; p < 5; p++)
		{
			Prefabs.Body(name + "Panel" + (p + 1), position + new Vector3(0.45f * p, 0, 0), Color.red).transform.parent = meter.transform;
		}
		return meter;
	}

	/// <summary>The turris that walks to a placed robot, takes it over and shoots it; its likeness joins the end product.</summary>
	private static void Turris(Transform product)
	{
		GameObject go = Prefabs.Body("Turris", new Vector3(5, 0.9f, 2), Color.red);
		Prefabs.Box(go, new Vector3(0.8f, 1.6f, 0.5f), false);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		Bone(go, "spine_1", new Vector3(0, 0.3f, 0));
		Bone(go, "hand_l_nub", new Vector3(-0.4f, 0.4f, 0));
		Bone(go, "hand_r_nub", new Vector3(0.4f, 0.4f, 0));
		Prefabs.Clips(go, "walk", 1, "turn", 0.5f, "turnl", 0.5f, "fear", 1, "fire", 0.5f, "broken", 1).wrapMode = WrapMode.Loop;
		go.animation["fear"].wrapMode = WrapMode.Once;
		go.animation["fire"].wrapMode = WrapMode.Once;
		EnemyTurrisToss turris = go.AddComponent<EnemyTurrisToss>();
		turris.health = 150;
		turris.testPercussion = Prefabs.Clip("turrisDrum", 0.5f);
		turris.energyBallPrefab = Prefabs.energyBall;
		// The floor the turris walks on behind the belt, where a tossed turris lands.
		GameObject floor = new GameObject("Floor");
		floor.transform.position = new Vector3(0, -0.4f, 3);
		Prefabs.Box(floor, new Vector3(60, 1, 3), false);

		GameObject built = Prefabs.Body("ProductTurris", new Vector3(12.5f, 1.5f, 2), Color.red);
		built.transform.parent = product;
		Animation animation = Prefabs.Clips(built, "build", 10, "walk", 1);
		animation.clip = animation.GetClip("build");
		animation.playAutomatically = false;
		animation["walk"].wrapMode = WrapMode.Loop;
		built.AddComponent<TurrisBuildAnimation>();
	}

	private static void Bone(GameObject parent, string name, Vector3 offset)
	{
		GameObject bone = new GameObject(name);
		bone.transform.position = parent.transform.position + offset;
		bone.transform.parent = parent.transform;
	}

	/// <summary>The turris of a throwing boss level: up and to the right, in front of the belt, where thrown items fly.</summary>
	private static void ThrowingTurris()
	{
		GameObject go = Prefabs.Body("Turris", new Vector3(4, 3, -1), Color.red);
		Prefabs.Box(go, new Vector3(1, 2, 1), false);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		Prefabs.Clips(go, "fear", 1, "broken", 1);
		go.AddComponent<EnemyTurris>().splashPrefab = Prefabs.splash;
	}

	/// <summary>
	/// The tutorial: the helper robot that plays each robot's winning pattern when touched, and the
	/// hints that point from the first menu robot to its slot and then ask for the taps.
	/// </summary>
	private static void Tutorial(GameObject hudObject, GameObject camera, List<Robot> robots, Transform[] slots)
	{
		GameObject helperBot = Prefabs.Body("HelperBot", new Vector3(-4, 3, robotDepth), Color.blue);
		Prefabs.Box(helperBot, new Vector3(0.6f, 0.6f, 0.5f), false);
		Helper helper = camera.AddComponent<Helper>();
		helper.helper = helperBot.transform;
		helper.levelAudioPrefab = Prefabs.helperAudio;

		Camera view = camera.camera;
		Vector3 from = view.WorldToScreenPoint(robots[0].transform.position);
		Vector3 to = view.WorldToScreenPoint(robots[0].winningConditions[0].slot.position);
		HUD hud = hudObject.AddComponent<HUD>();
		GameObject first = new GameObject("TutorialHint1");
		first.transform.parent = hudObject.transform;
		HUDTextWithPointer pointer = first.AddComponent<HUDTextWithPointer>();
		pointer.text = "Drag the " + robots[0].name + " into its slot";
		pointer.image = Prefabs.Texture("pointer");
		pointer.startPosition = new Vector2(from.x / Screen.width, 1 - from.y / Screen.height);
		pointer.targetPosition = new Vector2(to.x / Screen.width, 1 - to.y / Screen.height);
		pointer.loopPointer = true;
		pointer.closeWhenRobotInSlot = true;
		pointer.triggerRobot = robots[0].transform;
		GameObject second = new GameObject("TutorialHint2");
		second.transform.parent = hudObject.transform;
		HUDText tap = second.AddComponent<HUDText>();
		tap.text = "Tap the robot on its beat. Touch the helper to hear how";
		hud.tapModeElements = new List<HUDElement> { pointer, tap };
		hud.msucModeElements = new List<HUDElement> { pointer, tap };
	}
}
