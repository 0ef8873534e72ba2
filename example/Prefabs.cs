using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefabs and assets the game's scripts load from Resources in code, and the prefabs the level
/// scenes hand to the scripts' inspector fields, built as templates (Unity would load them from its
/// asset files). Textures, sounds, fonts and shaders are blank placeholders named after what they stand for.
/// </summary>
public static class Prefabs
{
	public static Transform perfectNote, goodNote, badNote, sleepingZ, successNote, wrench;
	public static Transform itemHitEffect, itemBrokenEffect, electricItem, roboPowerItem, electricPowerItem;
	public static Transform helperAudio, energyBall, splash;

	public static void RegisterAll()
	{
		foreach (string path in new string[] { "Textures/enemy_healthbar", "Textures/hudtext_bg", "Textures/production_production",
			"Textures/production_complete", "Textures/production_failed", "Textures/digits/digit_hash" })
		{
			Resources.Register(path, Texture(path.Substring(path.LastIndexOf('/') + 1)));
		}
		for (int digit = 0; digit < 10; digit++)
		{
			Resources.Register("Textures/digits/digit_" + digit, Texture("digit_" + digit));
		}
		Resources.Register("Shaders/Reflect-VertexLit", Shader.Find("Reflect-VertexLit"));

		Resources.Register("Prefabs/BasicHelpHUD", Hud("BasicHelpHUD", false,
			new string[] { "Drag the robots from the menu into the slots", "Tap a robot on its beat until it plays along" },
			new string[] { "Drag the robots from the menu into the slots", "Tap a sleeping robot on its beat to wake it" }));
		Resources.Register("Prefabs/BossHelpHUD", Hud("BossHelpHUD", false,
			new string[] { "The turris takes over a robot and shoots at it", "Tap that robot on its beat: its notes hit the turris" },
			new string[] { "The turris takes over a robot and shoots at it", "Keep that robot awake: its notes hit the turris" }));
		Resources.Register("Prefabs/RobotCrazyHUD", Hud("RobotCrazyHUD", true,
			new string[] { "Too many taps drove this robot crazy: drag it to the menu to calm it" }, null));
		Resources.Register("Prefabs/LoneBotHUD", Hud("LoneBotHUD", true,
			new string[] { "This robot is afraid alone: put a friend next to it" }, null));
		Resources.Register("Prefabs/AttackedBotHUD", Hud("AttackedBotHUD", true,
			new string[] { "These robots don't get along: move them apart" }, null));

		Resources.Register("Prefabs/ProductionComplete", Sound("ProductionComplete", 2));
		Resources.Register("Prefabs/ProductionFailed", Sound("ProductionFailed", 2));
		for (int star = 1; star <= 3; star++)
		{
			Resources.Register("Prefabs/StarLevel" + star, Sound("StarLevel" + star, 1));
		}
		for (int n = 1; n <= 4; n++)
		{
			string name = "Lightning" + n;
			Resources.Register("Prefabs/" + name, Engine.MakePrefab(() =>
			{
				GameObject lightning = Body(name, Vector3.zero, Color.white);
				lightning.AddComponent<LightningEffect>();
				return lightning;
			}));
		}

		perfectNote = Note("PerfectNote", "Untagged");
		goodNote = Note("GoodNote", "Untagged");
		badNote = Note("BadNote", "BadNote");
		sleepingZ = Engine.MakePrefab(() =>
		{
			GameObject z = Body("SleepingZ", Vector3.zero, Color.white);
			z.AddComponent<SleepingZ>();
			return z;
		}).transform;
		successNote = Engine.MakePrefab(() =>
		{
			GameObject note = Body("SuccessNote", Vector3.zero, Color.yellow);
			note.AddComponent<AudioSource>().playOnAwake = false;
			Clips(note, "float", 1);
			note.AddComponent<MusicalNoteSuccess>().audioClips.Add(Clip("successNote", 1));
			return note;
		}).transform;
		wrench = Engine.MakePrefab(() => Body("Wrench", Vector3.zero, Color.gray)).transform;
		itemHitEffect = Effect("ItemHitEffect", ParticleEffectType.ItemHitProper);
		itemBrokenEffect = Effect("ItemBrokenEffect", ParticleEffectType.ItemBroken);
		splash = Effect("Splash", ParticleEffectType.ItemBroken);
		// The electric item rides on a belt item; its larger box takes the touches at that place.
		electricItem = Engine.MakePrefab(() =>
		{
			GameObject item = BeltItem("ElectricItem", Vector3.zero);
			item.GetComponent<BoxCollider>().size = Vector3.one * 1.5f;
			// Its colour pulses between white and electric blue.
			ElectricEffect pulse = item.AddComponent<ElectricEffect>();
			pulse.sourceColour = Color.white;
			pulse.targetColour = new Color(0, 1, 1);
			return item;
		}).transform;
		roboPowerItem = Engine.MakePrefab(() => BeltItem("RoboPowerItem", Vector3.zero)).transform;
		electricPowerItem = Engine.MakePrefab(() =>
		{
			GameObject electric = Body("ElectricPowerItem", Vector3.zero, new Color(0, 1, 1));
			electric.tag = "Electric";
			Box(electric, new Vector3(0.5f, 0.5f, 0.5f), true);
			electric.AddComponent<DeactivateDelayed>().destroyAfterSeconds = 4;
			return electric;
		}).transform;
		helperAudio = Engine.MakePrefab(() =>
		{
			GameObject audio = new GameObject("HelperAudio");
			audio.AddComponent<AudioSource>().playOnAwake = false;
			audio.AddComponent<LevelAudio>();
			return audio;
		}).transform;
		energyBall = Engine.MakePrefab(() =>
		{
			GameObject ball = new GameObject("EnergyBall");
			Body("Ball1", Vector3.zero, Color.red).transform.parent = ball.transform;
			Body("Ball2", Vector3.zero, new Color(1, 0, 1)).transform.parent = ball.transform;
			ball.AddComponent<TurrisWeapon>();
			return ball;
		}).transform;
	}

	/// <summary>
	/// A help HUD: one text element per line (the first of several points at the middle of the screen),
	/// in the tap mode list and the msuc mode list. The main help HUDs start disabled (MainMenu enables
	/// them); the hints are enabled as they come.
	/// </summary>
	private static GameObject Hud(string name, bool enabled, string[] tapTexts, string[] msucTexts)
	{
		return Engine.MakePrefab(() =>
		{
			GameObject root = new GameObject(name);
			HUD hud = root.AddComponent<HUD>();
			hud.tapModeElements = HudTexts(root, "Tap", tapTexts);
			hud.msucModeElements = msucTexts == null ? new List<HUDElement>(hud.tapModeElements) : HudTexts(root, "Msuc", msucTexts);
			hud.enabled = enabled;
			return root;
		});
	}

	private static List<HUDElement> HudTexts(GameObject root, string mode, string[] texts)
	{
		List<HUDElement> elements = new List<HUDElement>();
		for (int i = 0; i < texts.Length; i++)
		{
			GameObject element = new GameObject(mode + "Hint" + (i + 1));
			element.transform.parent = root.transform;
			HUDText text;
			if (i == 0)
			{
				HUDTextWithPointer pointer = element.AddComponent<HUDTextWithPointer>();
				pointer.image = Texture("pointer");
				pointer.startPosition = new Vector2(0.3f, 0.2f);
				pointer.targetPosition = new Vector2(0.45f, 0.4f);
				pointer.targetAngle = 30;
				text = pointer;
			}
			else
			{
				text = element.AddComponent<HUDText>();
			}
			text.text = texts[i];
			elements.Add(text);
		}
		return elements;
	}

	/// <summary>A sound effect object: plays its clip when it comes and removes itself after it.</summary>
	private static GameObject Sound(string name, float length)
	{
		return Engine.MakePrefab(() =>
		{
			GameObject sound = new GameObject(name);
			sound.AddComponent<AudioSource>().clip = Clip(name, length);
			sound.AddComponent<DestroyDelayed>().destroyAfterSeconds = length;
			return sound;
		});
	}

	/// <summary>A musical note the slots send up (toward the turris on boss levels).</summary>
	private static Transform Note(string name, string tag)
	{
		return Engine.MakePrefab(() =>
		{
			GameObject note = Body(name, Vector3.zero, Color.green);
			note.tag = tag;
			Clips(note, "spin", 1);
			note.AddComponent<MusicalNote>();
			return note;
		}).transform;
	}

	private static Transform Effect(string name, ParticleEffectType type)
	{
		return Engine.MakePrefab(() =>
		{
			GameObject effect = new GameObject(name);
			effect.AddComponent<ParticleEmitter>();
			effect.AddComponent<ParticleBurstEffect>().type = type;
			return effect;
		}).transform;
	}

	/// <summary>An item on the belt: a trigger box the size of the item, lit by its emission colour.</summary>
	public static GameObject BeltItem(string name, Vector3 position)
	{
		GameObject item = Body(name, position, Color.white);
		item.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
		item.renderer.material.SetColor("_Emission", new Color(0.3f, 0.3f, 0.8f));
		Box(item, Vector3.one, true);
		item.AddComponent<Item>();
		return item;
	}

	/// <summary>An object with a mesh renderer and its own material of the colour.</summary>
	public static GameObject Body(string name, Vector3 position, Color color)
	{
		GameObject body = new GameObject(name);
		body.transform.position = position;
		body.AddComponent<MeshRenderer>().material = Material(name, color);
		return body;
	}

	public static Material Material(string name, Color color)
	{
		Material material = new Material();
		material.name = name;
		material.color = color;
		return material;
	}

	public static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>An Animation with clips of the given names and lengths (name, length, name, length...).</summary>
	public static Animation Clips(GameObject go, params object[] clips)
	{
		Animation animation = go.AddComponent<Animation>();
		for (int i = 0; i < clips.Length; i += 2)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = (string)clips[i];
			clip.length = System.Convert.ToSingle(clips[i + 1]);
			animation.AddClip(clip, clip.name);
		}
		return animation;
	}

	public static Texture2D Texture(string name)
	{
		Texture2D texture = new Texture2D(256, 256);
		texture.name = name;
		return texture;
	}

	public static AudioClip Clip(string name, float length)
	{
		AudioClip clip = new AudioClip();
		clip.name = name;
		clip.length = length;
		return clip;
	}
}
