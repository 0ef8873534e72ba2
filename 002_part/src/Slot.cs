/*
 * Manages one slot a robot can sit in. It tracks which bot occupies the slot and which second bot
 * has been dropped on top of it. It resolves each drop by snapping the bot in place, swapping
 * bots, or sending a bot to the menu, and it plays the occupant's notes. Awake builds the shared
 * note pools, the particle instances and two child audio players, and subscribes to the global
 * volume events that OnDestroy removes. Start hides the placeholders and caches the belt and the
 * material. Messages sent by name drive the slot, and Update counts frames down to fade clips in
 * and out without popping.
 */
using UnityEngine;
using System.Collections.Generic;

public class Slot : MonoBehaviour 
{
	public Transform botPlaceholder;
	public Transform particlePlaceholder;
	public AudioClip percussion;
	public List<Transform> breakItemParticleEffects = new List<Transform>();
	public float audioVolume = 1.0f;
	
	public Transform perfectNotePrefab;
  	public Transform goodNotePrefab;
  	public Transform badNotePrefab;
	
	/// <summary>
	/// One instance per prefab in breakItemParticleEffects, created in Awake at the particle
	/// placeholder; TriggerEffects broadcasts to these.
	/// </summary>
	private List<Transform> particleEffects = new List<Transform>();
	
	/// <summary>
	/// Bot resting in this slot; null means the slot is empty. onTopCollider holds a second bot
	/// that entered while another already occupied the slot, and EndBotDragHandler resolves it.
	/// </summary>
	private Collider currentCollider;
	private Collider onTopCollider;
	private float[] samples;
	private Vector3 avOriginalScale;
	
	private Transform belt;
	private Material material;
	private Color originalColour;
	
	// For simultaneous playing of multiple notes.
	private GameObject[] audioPlayers = new GameObject[2];
	/// <summary>
	/// Player chosen by the latest AudioClipHandler call. It alternates 0, 1, 0 so a new note can
	/// start while the previous one still sounds. SyncAudioHandler and the fade-in in Update act on
	/// this player.
	/// </summary>
	private int audioIndex;
	
	private AudioClip robotFearClip;
	
	private bool suppressVolume;
	
	/// <summary>
	/// Update calls left before a silently started clip is raised from 0 to targetVolume.
	/// </summary>
	private int targetVolumeCnt;
	private float targetVolume;
	
	/// <summary>
	/// Update calls left before all players are stopped after StopAudio muted them.
	/// </summary>
	private int stopAudioCnt;
	
	void Start ()
	{
    	botPlaceholder.gameObject.active = false;
    	particlePlaceholder.gameObject.active = false; 
    	RestoreVolume(audioVolume); 

		// Store the belt.
		BeltAnimator beltAnimator = FindObjectOfType(typeof(BeltAnimator)) as BeltAnimator;
		if(beltAnimator != null)
		{
			belt = beltAnimator.transform;
		}
		
		material = renderer.material;
		originalColour = material.color;
	}

	/// <summary>
	/// Static, so all slots share one set of pools. Awake fills them only while badNotePool is
	/// still null, using the first slot's prefabs and six objects each.
	/// </summary>
	private static GameObjectPool goodNotePool;
  	private static GameObjectPool perfectNotePool;
  	private static GameObjectPool badNotePool = null;
  	
	void Awake()
	{
		if (badNotePool == null)
		{
		    badNotePool = new GameObjectPool(6, badNotePrefab);
		    Robofonics.PoolManager.AddPool(badNotePool);
		    
		    goodNotePool = new GameObjectPool(6, goodNotePrefab);
		    Robofonics.PoolManager.AddPool(goodNotePool);
		    
		    perfectNotePool = new GameObjectPool(6, perfectNotePrefab);
		    Robofonics.PoolManager.AddPool(perfectNotePool);
		}

		foreach (Transform tsf in breakItemParticleEffects)
		{
			Transform effect = Instantiate(tsf,Vector3.zero,Quaternion.identity) as Transform;
    		effect.position = particlePlaceholder.transform.position;
			particleEffects.Add(effect);
		}
		
		// Unsubscribed in OnDestroy so the static events don't call a destroyed slot.
		Robofonics.SuppressVolume += SuppressVolume;
		Robofonics.RestoreVolume += RestoreVolume;
    	
    	// Create the audio player objects.
    	audioPlayers[0] = new GameObject();
    	audioPlayers[0].AddComponent<AudioSource>();
    	audioPlayers[0].name = name + "_AudioPlayer0";
    	audioPlayers[0].audio.playOnAwake = false;
    	audioPlayers[0].transform.parent = transform;
    	
    	audioPlayers[1] = new GameObject();
        audioPlayers[1].AddComponent<AudioSource>();    	
        audioPlayers[1].name = name + "_AudioPlayer1";
        audioPlayers[1].audio.playOnAwake = false;        
        audioPlayers[1].transform.parent = transform;         
	}
	
	void OnDestroy()
	{
		CancelInvoke();
		
		// Puts the material colour back in case CancelInvoke dropped a pending blink reset.
		ResetBlinkHandler();
		
		Robofonics.SuppressVolume -= SuppressVolume;
		Robofonics.RestoreVolume -= RestoreVolume;
	}
	
	void PlayRobotFear(float pitch)
	{
		audio.pitch = pitch;
		audio.Play();
	}
	
	#region VolumeHandling
	
	void SuppressVolume(float newVolume)
	{
      	foreach (GameObject player in audioPlayers)
		{
			player.audio.volume = newVolume;
		}
		// Any volume other than about 1 marks the slot as suppressed, which makes AudioClipHandler
		// use the reduced level for later clips.
		suppressVolume = !Mathf.Approximately(newVolume,1.0f);
	}
	
	void RestoreVolume(float newVolume)
	{
      	// Players go back to this slot's own audioVolume rather than the passed value; Start
      	// relies on this to set the initial volume.
      	foreach (GameObject player in audioPlayers)
		{
			player.audio.volume = audioVolume;
		}
		suppressVolume = false;
	}
	#endregion
	
	void OnTriggerEnter(Collider other)
	{
		if (Robot.ShouldDragBeEnabled(other.transform))
		{
			// A second bot entering an occupied slot is kept apart as onTopCollider so the
			// occupant is not overwritten; re-entry by the occupant just refreshes
			// currentCollider.
			if(currentCollider != null && currentCollider != other)
			{
				onTopCollider = other;
			}
			else
			{
				currentCollider = other;
			}
		
			// Need to make sure that no other slot registers this as a slot trigger, or they will defer to each other and
			// leave the bot without a slot to go back to (particular problem at the last slot)
			foreach (Transform slot in Robofonics.slotList)
			{
				if(slot!= transform)
				{	
					slot.SendMessage("OnTriggerExit", other);	
				}
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (Robot.ShouldDragBeEnabled(other.transform))
		{
			if(currentCollider == other)
			{
				currentCollider = null;
			}
			
			if(onTopCollider == other)
			{
				onTopCollider = null;
			}
		}
	}
	
	// Called by User who has clicked on a slot with a bot on it where he hasn't dragged the bot away.
	void ReturnToSlotHandler(GameObject bot)
	{
		onTopCollider = null;
		currentCollider = bot.collider; // Corner case. If two bots are on top of each other, need to have a current collider.
		
		SetBotToSlotPosition(bot.transform);
		
		bot.SendMessage("SlotHandler",1);
	}

	void SetBotHandler(GameObject bot)
	{
		currentCollider = bot.collider;
		onTopCollider = null;
		
		// Records this slot as the bot's last slot, so a later failed drop can send it back here.
		bot.SendMessage("LastSlotHandler", transform);
		bot.SendMessage("SlotHandler", 1);
		SetBotToSlotPosition(bot.transform);
	}

	/// <summary>
	/// Called when a drag ends. A bot that is the slot's sole occupant is snapped in place. A bot
	/// dropped onto an occupied slot either swaps the occupant into the dropped bot's last slot or
	/// pushes the occupant to the menu. If the occupant cannot be dragged, the dropped bot goes
	/// back to its own last slot or to the menu instead. A bot dropped into the menu is cleared
	/// from this slot.
	/// </summary>
	void EndBotDragHandler(GameObject bot)
	{
		RoboMenu roboMenu = Camera.main.GetComponent<RoboMenu>();
		if(!roboMenu.IsInMenu(bot.transform))
		{
			Robot robot = bot.GetComponent<Robot>();
			
			if(currentCollider != null && onTopCollider == null && currentCollider.gameObject == bot)
			{	
				bot.SendMessage("LastSlotHandler", transform); 
				SetBotToSlotPosition(bot.transform);
				bot.SendMessage("SlotHandler",1);
			}
			
			if(currentCollider != null && onTopCollider != null && onTopCollider.gameObject == bot)
			{		
				StopAudio();
			
				// The occupant is movable, so the dropped bot takes this slot and the occupant is
				// displaced.
				if (Robot.ShouldDragBeEnabled(currentCollider.transform))
				{
					if(robot.LastSlot != null && !robot.LastSlot.GetComponent<Slot>().ContainsBot())
					{	
						// The old slot's audio is silenced before the occupant is moved into it.
						robot.LastSlot.SendMessage("StopAudioHandler");
						robot.LastSlot.SendMessage("SetBotHandler", currentCollider.gameObject);
						SetBotHandler(bot);
					}
					else
					{
						// There is no free slot to swap into, so the occupant leaves for the menu.
						currentCollider.gameObject.SendMessage("MoveToMenuHandler");
						SetBotHandler(bot);
					}
				}
				else
				{
					// Return to last if it's free
					if(robot.LastSlot != null && !robot.LastSlot.GetComponent<Slot>().ContainsBot())
					{
						robot.LastSlot.SendMessage("SetBotHandler", bot );	
					}
					else // Send to menu
					{
						robot.SendMessage("MoveToMenuHandler");
					}
				}
			}
		}
		else
		{
		   if(currentCollider == bot.collider)
		   {
			   SetBotHandler(bot);
		       currentCollider.gameObject.SendMessage("MoveToMenuHandler");
			   currentCollider = null;
			}
		}
		
		// Re-applies the snap whenever the dragged bot is still this slot's occupant after the
		// branches above.
		if(currentCollider != null && currentCollider.gameObject == bot)
		{
			SetBotHandler(bot);
		}
	}
			
	public bool ContainsBot(GameObject bot)
	{
		if(currentCollider != null && currentCollider.gameObject == bot)
		{
			return true;
		}
		return false;
	}
	
	public Transform GetBot()
	{
		if(currentCollider != null)
		{
			return currentCollider.transform;
		}
		return null;
	}
	
	public bool ContainsBot()
	{
		return (currentCollider != null);
	}
	
	void StopAudioHandler()
	{
		StopAudio();
	} 
	
	/// <summary>
	/// Volume drops to 0 at once, and the players are stopped on the third Update after this call,
	/// so a clip is already silent when it is cut.
	/// </summary>
	void StopAudio()
	{
		// Need to fade audio out over two frames.
		stopAudioCnt = 3;
		foreach (GameObject player in audioPlayers)
		{
			player.audio.volume = 0.0f;
		}
	}
	
	void SyncAudioHandler(double offset)
	{
		LevelAudio.SyncAudio(audioPlayers[audioIndex].audio, offset);
	}
	
	void Update()
	{
		// Used to set the volume for new audio clips to 0 for the first
		// two frames, to prevent popping.
		if(targetVolumeCnt > 0)
		{
			targetVolumeCnt--;
			if(targetVolumeCnt == 0)
			{
				// Fires on the second Update after AudioClipHandler started a silent clip.
				audioPlayers[audioIndex].audio.volume = targetVolume;
			}			
		}
		
		// Used to stop clips after two frames of silence, to prevent popping.
		if(stopAudioCnt > 0)
		{
			stopAudioCnt--;
			if(stopAudioCnt == 0)
			{
				foreach (GameObject player in audioPlayers)
				{
					player.audio.Stop();
				}
			}
		}
  	}

	/// <summary>
	/// Plays the note described by info on the next of the two players. A silent request with no
	/// offset and no music mode is ignored, and a silent request is also ignored while any player
	/// still sounds. Silent requests seek into the clip by Offset and fade in after two frames. A
	/// percussion clip, when set, replaces info.Clip.
	/// </summary>
	void AudioClipHandler(ref SoundInfo info)
	{
		if (!info.Silent || (info.Offset > 0) || info.MsucMode)
		{
      		if (info.Silent)
      		{
		        foreach (GameObject player in audioPlayers)
          		{
            		if (player.audio.isPlaying)
            		{
					    return;
					}
				}
      		}		
       		
       		// Select a player to use.
			audioIndex = (audioIndex + 1) % audioPlayers.Length;
        	AudioSource audioSource = audioPlayers[audioIndex].audio;

        	if(percussion != null)
        	{
        	   audioSource.clip = percussion;
        	}
        	else
        	{
        		audioSource.clip = info.Clip;	
        	}
        	
        	if (((info.Clip != null) || (percussion != null)) && !Robofonics.AudioMuted)
			{
				// Stopping first lets Play restart a player that is still sounding from an earlier
				// note.
				audioSource.Stop();

				if(info.Silent)
				{
					// Starts the clip where it would be had it been playing all along; an Offset
					// of 1.5 gives time 1.505.
					audioSource.time = 0.005f + (float)info.Offset;
				}
				else
				{
					audioSource.time = 0.005f;
				}
				
				if(!suppressVolume)
				{
					audioSource.volume = info.Volume;
				}
				else
				{
					// While suppressed, the level is 0.3 scaled by the clip's multiplier, and
					// info.Volume is not used.
					audioSource.volume = 0.3f * info.AudioSuppressMultiplier;
				}

				if(info.Silent)
				{
					targetVolume = audioSource.volume;
					audioSource.volume = 0.0f;
					targetVolumeCnt = 2;
				}
				
				// An Offset past the end leaves the clip unplayed: with a clip 1.2 long, time
				// 1.505 fails this check.
				if(audioSource.time < audioSource.clip.length)
				{
					audioSource.Play(info.Delay);
				}
			}
		}
	}

	void SetBotToSlotPosition(Transform bot)
	{
		Vector3 position = botPlaceholder.position;
		
		if(belt != null)
		{
			// x and y come from the placeholder, and z puts the bot beside the belt's far face. A
			// belt at z 0 with depth 2 and a bot of depth 1 give z = 0 + 1 + 0.5 = 1.5.
			position = new Vector3(botPlaceholder.position.x, botPlaceholder.position.y, 
				   			belt.position.z + belt.renderer.bounds.size.z / 2.0f + bot.collider.bounds.size.z / 2.0f);
		}
		bot.localPosition = position;
	}
	     
     
	void TriggerEffects(ParticleEffectType type)
	{
		foreach (Transform effect in particleEffects)
		{
			effect.BroadcastMessage("StartEmit", type);
		}	
	}
	
	void TriggerEffectPerfectHandler()
    {
        TriggerMusicalNote(perfectNotePool);
    }

    void TriggerEffectGoodHandler()
    {
        TriggerMusicalNote(goodNotePool);
    }

    void TriggerEffectBadHandler()
    {
        TriggerMusicalNote(badNotePool);
    }
	
	void TriggerMusicalNote(GameObjectPool pool)
	{
		// Needs an occupant. The note appears 0.2 left of and 0.1 above the bot's bounds centre,
		// and it is told to follow that bot.
		Vector3 position = currentCollider.bounds.center + Vector3.left * 0.2f + Vector3.up * 0.1f;
    
		Transform noteInstance = pool.GetNextFree();
		
		noteInstance.position = position;
		noteInstance.rotation = pool.Prefab.rotation;
		noteInstance.SendMessage("SetParentRobotHandler", currentCollider.transform);
	}
	
	void BlinkHandler()
	{
	    material.color = new Color(0.4f, 1.0f, 0.4f);
	    // Cancelling first restarts the 0.6 s timer on repeated blinks, so the tint lasts 0.6 s
	    // after the last blink.
	    CancelInvoke("ResetBlinkHandler");
	    Invoke("ResetBlinkHandler", 0.6f);
	}

	void ResetBlinkHandler()
	{
	    material.color = originalColour;
	} 
	
	public Transform FindItemInFront()
	{
	    Transform matchingItem = null;
	    float closest = float.MaxValue;

	    foreach (Transform item in Robofonics.itemList)
	    {
	        // Only the x distance counts, and the strict test keeps the first of equally near
	        // items.
	        float dist = Mathf.Abs(transform.position.x - item.position.x);
	        if (dist < closest)
	        {
	            closest = dist;
	            matchingItem = item;
	        }
	    }

		// The nearest item counts only within 0.44 of the item spacing on either side. With a
		// spacing of 1, an item 0.3 away is returned and one 0.5 away gives null. An empty
		// itemList also gives null.
		float threshold = Item.distanceBetweenItems * 0.44f;
	
	    if (matchingItem != null)
	    {
	    	if(transform.position.x > matchingItem.position.x - threshold)
    		{
				if(transform.position.x < matchingItem.position.x + threshold)
				{
			        return matchingItem;
				}  			
	    	}
	    }	
	    return null;	
	}
}
