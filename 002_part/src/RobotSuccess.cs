/*
 * On the proper-mood message, plays the mood clip and spawns a success note on the robot, muted
 * for no-tap or auto-sync robots. Update destroys the note once the robot sits in a wrong slot.
 */
using UnityEngine;

public class RobotSuccess : MonoBehaviour {
	public Transform successIcon;
	public float pitch = 1;
	
	private Transform note=null;
	private Robot robot;
	
	// Use this for initialization
	void Start () {
		animation["mood"].layer=3;
		robot = GetComponent<Robot>();
	}
	
	void Update()
	{
		if(note != null && !Robot.IsInProperPlace(transform) && robot.IsInSlot)
		{
			Destroy (note.gameObject);
		}
	}
	
	void ProperMoodHandler() {
		// A destroyed note tests as null here, so a new one can spawn.
		if(!note) {
			animation.Play("mood");
			Vector3 center = collider.bounds.center+Vector3.left*0.2f*transform.localScale.x+Vector3.up*0.1f*transform.localScale.y;
			note = Instantiate(successIcon, center, successIcon.rotation) as Transform;
			
			note.audio.pitch = pitch;
			
			note.parent = transform;
			Robot otherRobot = GetComponent<Robot>();
			if(otherRobot.noTap || otherRobot.autoSync) {
				note.audio.volume = 0;
			}	
		}
	}
}
