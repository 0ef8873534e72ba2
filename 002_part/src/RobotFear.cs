/*
 * Puts a robot into fear in tap-listen mode when it sits in a slot beside an incompatible robot or
 * lacks a required neighbour. CheckFear drives it: IsNextToIncompatibleRobot scans neighbouring
 * robots, then fear starts delayed effects, repeated attack animations by the neighbour and one of
 * two help HUDs. When the condition clears, CheckFear undoes all of these. The main help is hidden
 * while a fear HUD shows and restored afterwards from a shared cached flag.
 */
using UnityEngine;
using System.Globalization;

public class RobotFear : MonoBehaviour {
#region Private Variables
	private bool hasFear = false;
	/// <summary>
	/// Records whether the main help was visible before a fear HUD hid it; static, so all robots
	/// share it, and every Awake clears it.
	/// </summary>
	private static bool mainHelpVisibleCached = false;
	private float pitch = 1;
	private Robot robot;
	
	private HUD instructionHUDLone;
	private HUD instructionHUDAttacked;
#endregion
	public bool IsFeared {
		get {
			return hasFear;
		}
		set {
			hasFear=value;
		}
	}
	private void Start () {
		if(animation.GetClip("fear")) {
			animation["fear"].layer=11;
			animation["fear"].normalizedTime=Random.value;
		}
		if(animation.GetClip("attackl")) {
			animation["attackl"].layer=12;
		}
		if(animation.GetClip("attackr")) {
			animation["attackr"].layer=12;
		}
		
		// Requires a RobotSuccess on the same object; its pitch is passed to the slot when the
		// fear sound plays.
		pitch=GetComponent<RobotSuccess>().pitch;
	}

	private void Awake() {
		robot = GetComponent<Robot>();
		mainHelpVisibleCached = false;
	}
	
	private void OnDestroy() {
		CancelInvoke();
	}

	private void StartDragHandler() {
		if(FearHelpVisible() && mainHelpVisibleCached) {
			Camera.main.SendMessage("ShowHelpHandler");
		}

		if(instructionHUDLone != null)
			instructionHUDLone.enabled = false;
		if(instructionHUDAttacked != null)
			instructionHUDAttacked.enabled = false;
		
	}

	public void CheckFear() {
		if(GameplayTests.tapModeListen && robot != null) {
			Robot incompatibleRobot;
			bool attackTapAvailable = IsNextToIncompatibleRobot(out incompatibleRobot);

			// The attack animation starts after 1 s and repeats every 2 s; the effects run after
			// 0.1 s, by which time hasFear is already true for PlayFearEffects.
			if(attackTapAvailable && !robot.IsBroken && !IsFeared) {
				if(incompatibleRobot != null)
				{
					InvokeRepeating("GetAttackedHandler", 1, 2);
				}
				
				Invoke("PlayFearEffects", 0.1f);
				hasFear=true;
				// The attacked HUD is used when a specific incompatible neighbour was found,
				// otherwise the lone HUD; the main help state is cached before being hidden.
				if(!FearHelpVisible() && incompatibleRobot != null) {
					if(instructionHUDAttacked == null) {
						mainHelpVisibleCached = Camera.main.GetComponent<MainMenu>().IsHelpVisible;
						ShowHUDScreenAttacked();
					}
					else if(!instructionHUDAttacked.enabled) {
						mainHelpVisibleCached = Camera.main.GetComponent<MainMenu>().IsHelpVisible;
						Camera.main.SendMessage("HideHelpHandler");
						instructionHUDAttacked.enabled = true;
					}
				}
				else if(!FearHelpVisible()) {
					if(instructionHUDLone == null) {
						mainHelpVisibleCached = Camera.main.GetComponent<MainMenu>().IsHelpVisible;
						ShowHUDScreenLone();
					}
					else if(!instructionHUDLone.enabled) {
						mainHelpVisibleCached = Camera.main.GetComponent<MainMenu>().IsHelpVisible;
						Camera.main.SendMessage("HideHelpHandler");
						instructionHUDLone.enabled = true;
					}
				}
			}
			else if(!attackTapAvailable) {
				// Ends fear when the robot was feared, or when it has no fear clip and is broken;
				// it fades the clip, stops attacks, hides both HUDs and restores the main help if
				// it was visible.
				if(IsFeared || (animation.GetClip("fear") == null && robot.IsBroken)) {
					animation.Blend("fear", 0, 0.2f);
					CancelInvoke("GetAttackedHandler");
					hasFear=false;
					if(robot.msucMode)
						robot.ToggleMaterialColor();
					
					if(instructionHUDLone != null)
						instructionHUDLone.enabled = false;
					if(instructionHUDAttacked != null)
						instructionHUDAttacked.enabled = false;
					if(mainHelpVisibleCached) {
						Camera.main.SendMessage("ShowHelpHandler");
					}
				}
			}
		}
		else {
			Debug.Log ("RobotFear:CheckFear() robot == null");
		}
	}

	private bool FearHelpVisible() {
		return (instructionHUDLone != null && instructionHUDLone.enabled) || (instructionHUDAttacked != null && instructionHUDAttacked.enabled);
	}

	private void PlayFearEffects() {
		if(IsFeared && robot.IsInSlot) 
		{
			animation.Blend("fear", 1, 0.2f);
			robot.LastSlot.SendMessage("PlayRobotFear", pitch);
			SendMessage("StopAudioHandler");
		}
	}

	private bool IsNextToIncompatibleRobot(out Robot robotOut) {
		robotOut = null;
		bool result=false;
		// Both flags start true, so a robot outside a slot never counts as missing a neighbour and
		// the method returns false.
		bool hasDependentRobotNeighbour = true;
		bool hasLovedRobotNeighbour = true;
		if(robot.IsInSlot) {
			hasDependentRobotNeighbour = robot.dependentRobots.Count == 0;
			hasLovedRobotNeighbour = robot.lovedRobots.Count == 0;

			foreach(Transform otherRobot in Robofonics.robotList) {
				if(otherRobot != transform ) {
					// Only horizontal distance is compared; any slotted robot closer than 1.1 item
					// spacings counts as a neighbour.
					if(Mathf.Abs(otherRobot.position.x-transform.position.x)<Item.distanceBetweenItems*1.1f) {
						Robot otherRobotObj = otherRobot.GetComponent<Robot>();
						if(otherRobotObj.IsInSlot) {
							if(!result) {
								foreach(RobotTypes type in robot.incompatibleRobots) {
								
									if(otherRobot.name.ToLower(CultureInfo.InvariantCulture).Contains(type.ToString().ToLower(CultureInfo.InvariantCulture))) {
										robotOut = otherRobotObj;
										result=true;
									}
								}
							}
							
							if(!hasDependentRobotNeighbour) {
								
								foreach(RobotTypes type in robot.dependentRobots) {
									if(otherRobot.name.ToLower().Contains(type.ToString().ToLower())) {
										hasDependentRobotNeighbour = true;
									}
								}
							}
							
							if(!hasLovedRobotNeighbour) {
								
								foreach(RobotTypes type in robot.lovedRobots) {
									if(otherRobot.name.ToLower().Contains(type.ToString().ToLower())) {
										hasLovedRobotNeighbour = true;
									}
								}
							}
						}
					}
				}
			}
		}

		// True when a required neighbour is missing, or when an incompatible neighbour is present
		// and no loved neighbour offsets it. For example, a robot with one dependent type and no
		// matching neighbour returns true with robotOut null, so the lone HUD is used.
		return !hasDependentRobotNeighbour || (result && (robot.lovedRobots.Count == 0 || !hasLovedRobotNeighbour));
	}

	private void GetAttackedHandler()
	{
		if(robot != null)
		{
			Robot otherRobot = null;
			bool incompatibleRobotIsNear = IsNextToIncompatibleRobot(out otherRobot);

			if(incompatibleRobotIsNear && otherRobot != null && !otherRobot.IsCrazy())
			{
				// A neighbour to the left plays attackr and one to the right plays attackl.
				if(otherRobot.transform.position.x < transform.position.x) {
					otherRobot.animation.Play("attackr");
				}
				else {
					otherRobot.animation.Play("attackl");
				}
			}
		}
		else
			Debug.Log ("RobotFear:GetAttackedHandler() robot == null");
	}

	/// <summary>
	/// Hides the main help, instantiates the prefab once and keeps its HUD, then asks the main
	/// camera to refetch all HUDs.
	/// </summary>
	private void ShowHUDScreenLone() {
		if(instructionHUDLone == null)
		{
			Camera.main.SendMessage("HideHelpHandler");
			GameObject instructions = Resources.Load("Prefabs/LoneBotHUD") as GameObject;
			instructions = Instantiate(instructions) as GameObject;
			instructionHUDLone = instructions.GetComponent<HUD>();
		
			Camera.main.SendMessage("RefetchAllHUDsHandler");
		}
	}
	private void ShowHUDScreenAttacked() {
		if(instructionHUDAttacked == null)
		{
			Camera.main.SendMessage("HideHelpHandler");
			GameObject instructions = Resources.Load("Prefabs/AttackedBotHUD") as GameObject;
			instructions = Instantiate(instructions) as GameObject;
			instructionHUDAttacked = instructions.GetComponent<HUD>();
			Camera.main.SendMessage("RefetchAllHUDsHandler");
		}
	}
}
