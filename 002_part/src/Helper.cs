/*
 * Lets a touch on the helper object start a 16-beat hint. At Start, one audio player per robot
 * follows the drumming pattern of that robot's first winning mood, and each PlayLevelAudio call
 * from one of those players during the hint blinks the mapped slot and the item in front of it.
 * beatsLeft and helperPlayer are static, so other code can read the state. Awake runs first and
 * nulls helper when it is hidden, which skips all setup and toggling.
 */
using System.Collections.Generic;
using UnityEngine;

public class Helper : MonoBehaviour {
	
	public static Transform helperPlayer = null;
	
	public Transform helper;
	public Transform levelAudioPrefab;
	
	private Dictionary<Transform, Slot> audioPlayers = new Dictionary<Transform, Slot>();
	
	private double drummingTimer = 0.0;
	private double drummingLimit;
	
	private static int beatsLeft = 0;
	
	public static bool IsPlaying
	{
		get
		{
			return beatsLeft > 0;
		}
	}
	
	private Material material;
	private Color originalColor;
	
	// Use this for initialization
	void Start ()
	{		
		if (helper != null)
		{
			foreach (Transform robot in Robofonics.robotList)
			{
					Transform audioPlayer = (Transform)Instantiate(levelAudioPrefab);
					audioPlayer.name = "HelperAudio";
					audioPlayer.audio.clip = null;
					audioPlayer.SendMessage("AudioStartTimerHandler");
					audioPlayer.SendMessage("AdvanceHandler");
					
					LevelAudio levelAudio = audioPlayer.GetComponent<LevelAudio>();
					Robot robot1 = robot.GetComponent<Robot>();
					// Requires each robot to have a winning condition with at least one mood.
					levelAudio.drummingPattern = robot1.moods[robot1.winningConditions[0].moods[0]].drummingPattern;
					levelAudio.ignoreAudioMute = true;
					
					audioPlayers[audioPlayer] = robot1.winningConditions[0].slot.GetComponent<Slot>();
			}
			
			material = helper.GetComponentInChildren<Renderer>().material;
			originalColor = material.color;
		}
	}

	void Awake ()
	{
		// With the default belt speed of 3.3, a beat lasts 1.65 time units, scaled below by
		// Robofonics.Speed.
		drummingLimit = Item.beltDefaultSpeed / 2.0;
		
		if (!GameplayTests.helperVisible)
		{
			helper.gameObject.active = false;
			helper = null;
		}
		helperPlayer = helper;
		beatsLeft = 0;
	}
	
	void UpdateHandler (double dt)
	{
		drummingTimer += dt * Robofonics.Speed;
		
		if (drummingTimer >= drummingLimit)
		{
			// Subtracting keeps the overshoot so beats do not drift.
			drummingTimer -= drummingLimit;
			// Counts down only while running; the last beat stops the hint.
			if (beatsLeft > 0 && --beatsLeft == 0)
			{
				StopHelperHandler();
			}
		}
		
		foreach (KeyValuePair<Transform, Slot> pair in audioPlayers)
		{
			pair.Key.SendMessage("AudioTimerHandler", dt);
		}
	}
	
	void PlayLevelAudio (LevelAudio source)
	{
		Slot target;
		// Ignores sources not created here and any call made outside a hint.
		if (beatsLeft > 0 && audioPlayers.TryGetValue(source.transform, out target))
		{
			target.SendMessage("BlinkHandler");
			Transform item = target.FindItemInFront();
			if (item)
			{
				source.audio.clip = null;
				item.SendMessage("BlinkHandler");
			} else {
				source.audio.clip = null;
			}
		}
	}
	
	void SingleTouchHandler (Transform touched)
	{
		if (touched == helper)
		{
			if (beatsLeft == 0)
			{
				StartHelperHandler();
			}
			else
			{
				StopHelperHandler();
			}
		}
	}
	
	void StartHelperHandler ()
	{
		if (helper != null)
		{
			beatsLeft = 16;
			material.color = new Color(1, 1, 1);
		}
	}
	void StopHelperHandler ()
	{
		if (helper != null)
		{
			beatsLeft = 0;
			foreach (KeyValuePair<Transform, Slot> pair in audioPlayers)
			{
				pair.Key.audio.clip = null;
			}
			material.color = originalColor;
		}
	}
	void LevelCompletedHandler ()
	{
		if (helper != null)
		{
			StopHelperHandler();
			helper.gameObject.active = false;
		}
	}
}
