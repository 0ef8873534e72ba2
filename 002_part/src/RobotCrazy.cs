/*
 * Counts rapid taps on a robot and, once enough arrive in quick succession, blends in a looping
 * crazy animation on a high layer. Each touch message runs CheckCrazy, which grows or resets
 * numTouches by comparing the time since the last touch with minDelay. IsCrazy then drives the
 * help HUD, a randomised animation start and the victory and stop-audio messages. Reset, also run
 * on the move-to-menu message, fades the animation out and clears the count.
 */
using UnityEngine;

public class RobotCrazy : MonoBehaviour {

	private const string helpPrefKey = "crazyhelp";
	/// <summary>
	/// Static, so every robot shares the count, and the help HUD is shown at most showHelpTimes
	/// times in total.
	/// </summary>
	private static int helpShownToUser = 0;

	private float minDelay = 0.3f;
	private int touchesNeeded = 7;
	public float lastTouch = 0.0f;
	public int numTouches = 0;
	private int showHelpTimes = 3;

	private GameObject instructions;
	private HUD instructionHUD;

	public bool IsCrazy {
		get {
			if(Robofonics.IsTutorialLevel) {
				return false;
			}
			else {
				return numTouches >= touchesNeeded;
			}
		}
	}
	private Robot robot;

	// Use this for initialization
	void Start () {
		animation["crazy"].layer=12;
		animation["crazy"].wrapMode=WrapMode.Loop;
		animation["crazy"].weight=0;
		robot=GetComponent<Robot>();
	}
	
	public void EaseUp(float delay) {
		minDelay=delay;
		touchesNeeded=8;
	}

	private void TouchedHandler() {
		if(enabled) {
			CheckCrazy();
		}
	}

	private void CheckCrazy() {
		if(!IsCrazy && !robot.IsBroken && !Robofonics.LevelCompletedCached && (GameplayTests.tapModeListen || GameplayTests.msucTap || GameplayTests.msucTapHardcore) && !Robot.IsInProperPlace(transform)) {
				// With minDelay 0.3 and touchesNeeded 7, eight taps each under 0.3 s apart raise
				// numTouches to 7; any slower tap drops it back to 0. Counting stops once IsCrazy
				// is true.
				if(Time.time-lastTouch<minDelay) {
					numTouches++;
				}
				else {
					numTouches=0;
				}
		}


		if(IsCrazy) {
			if(helpShownToUser < showHelpTimes) {
				if(instructions == null)
					ShowHUDScreen();
				else if(!instructionHUD.enabled)
				{
					helpShownToUser++;
					instructionHUD.enabled = true;
				}
			}
			
			animation.Blend("crazy", 1, 0.3f);
			// A random start point and a speed of 0.9 to 1.2, reversed half the time, keep crazy
			// robots out of step with each other.
			animation["crazy"].normalizedTime=Random.value;
			animation["crazy"].speed=0.9f+Random.value*0.3f;
			if(Random.value<0.5f) {
				animation["crazy"].speed*=-1;
			}
			SendMessage("CheckVictoryHandler");
			SendMessage("StopAudioHandler");
		}
		lastTouch=Time.time;
	}
	
	private void ShowHUDScreen()
	{
		if(instructions == null)
		{
			Camera.main.SendMessage("HideHelpHandler");
			instructions = Resources.Load("Prefabs/RobotCrazyHUD") as GameObject;
			instructions = Instantiate(instructions) as GameObject;
			instructionHUD = instructions.GetComponent<HUD>();
			helpShownToUser++;
			Camera.main.SendMessage("RefetchAllHUDsHandler");
		}
	}

	public void Reset() {
		animation.Blend("crazy", 0, 1);
		numTouches=0;
		if(robot.IsElectrified) {
			robot.SendMessage("ForceSuccessHandler");
		}
	}
	
	private void MoveToMenuHandler() {
		Reset();
	}
}
